/*
 * Ability that applies Force to the car's rigidbody as a single impulse, then has the car speak a
 * random line from Lines when any are set.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public class Bouncy : Ability
	{
		[InspectorCategory("Setup")]
		public Vector3 Force;
		[InspectorCategory("Setup")]
		public string[] Lines;

		protected override void Start()
		{
			base.Start();
		}

		public override void Power()
		{
			Car.Rigidbody.AddForce(Force, ForceMode.Impulse);

			if (Lines.Length > 0)
			{
				var line = Lines[Random.Range(0, Lines.Length)];
				Car.Speak(line);
			}
		}
	}
}
