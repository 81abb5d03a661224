/*
 * Pushes a litter prop's child rigidbody away whenever a collider on one of TriggerLayers enters
 * its trigger volume.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	public class Litter : BaseBehavior
	{
		[InspectorCategory("Setup")]
		public LayerMask TriggerLayers;

		[InspectorCategory("Setup")]
		public float Force;

		private Rigidbody rigidbody;

		protected override void Awake()
		{
			base.Awake();

			rigidbody = this.GetComponentInChildren<Rigidbody>();
		}

		private void OnTriggerEnter(Collider collider)
		{
			// Passes only when the bit for the entering object's layer is set in TriggerLayers.
			if ((TriggerLayers & (1 << collider.gameObject.layer)) == 1 << collider.gameObject.layer)
			{
				// Lifts the body slightly with upward modifier 5, radius 10, pushed away from
				// whatever entered.
				rigidbody.AddExplosionForce(Force, collider.transform.position, 10f, 5f);
			}
		}
	}
}
