/*
 * Ability that kills each pedestrian found in a sphere of ForceRadius around the car on
 * ForceLayers and pushes the other rigidbodies found there outward with a force scaled by their
 * mass. It then spawns an optional effect parented to the car and has the car speak a random line.
 */
using Crossing.Effects;
using Crossing.Levels.Pedestrians;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public class Shockwave : Ability
	{
		[InspectorCategory("Setup")]
		public float ForceMultiplier;
		[InspectorCategory("Setup")]
		public float ForceRadius;
		[InspectorCategory("Setup")]
		public LayerMask ForceLayers;

		[InspectorCategory("Setup")]
		public string[] Lines;

		[InspectorCategory("Setup")]
		public GameObject EffectPrefab;
		[InspectorCategory("Setup")]
		public Vector3 EffectOffset;

		protected override void Start()
		{
			base.Start();
		}

		public override void Power()
		{
			var colliders = Physics.OverlapSphere(transform.position, ForceRadius, ForceLayers);

			foreach (var collider in colliders)
			{
				var pedestrian = collider.GetComponentInParent<Pedestrian>();
				if (pedestrian)
				{
					pedestrian.Die();
				}

				var rigidbody = collider.GetComponentInParent<Rigidbody>();
				// Skips the car's own body; a body with several colliders in range is pushed once
				// per collider.
				if (rigidbody && rigidbody != Car.Rigidbody)
				{
					// Scaling by mass accelerates heavy and light bodies alike before distance
					// falloff.
					rigidbody.AddExplosionForce(rigidbody.mass * ForceMultiplier, transform.position, ForceRadius, 1f);
				}
			}

			if (EffectPrefab)
			{
				var effect = EffectsFactory.Spawn(EffectPrefab, transform.position + EffectOffset, Quaternion.LookRotation(transform.forward, Vector3.up));
				effect.transform.SetParent(transform, true);
			}

			if (Lines.Length > 0)
			{
				var line = Lines[Random.Range(0, Lines.Length)];
				Car.Speak(line);
			}
		}
	}
}
