/*
 * Pulls an object back into the level bounds: when its child zone registry reports leaving the
 * Bounds zone, a spring joint anchored at the exit point is added, and re-entering removes it.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels {
	public class BoundsSpring : BaseBehavior {

		public float SpringForce;

		public float DamperForce;

		public float MaxDistance;

		private LevelZoneRegisty zones;

		private SpringJoint spring;
		
		private bool lastInBounds;

		private bool inBounds;

		protected override void Awake() {
			base.Awake();
			
			zones = GetComponentInChildren<LevelZoneRegisty>();

			if (!zones) {
				Destroy(this);
			}

		}

		/// <summary>
		/// inBounds starts false, so an object that starts inside fires only OnBoundsEnter, which
		/// has no joint to remove.
		/// </summary>
		private void Update() {
			lastInBounds = inBounds;
			inBounds = zones.InZone(LevelZone.ZoneType.Bounds);

			if (lastInBounds == true && inBounds == false) {
				OnBoundsLeave();
			}

			if (lastInBounds == false && inBounds == true) {
				OnBoundsEnter();
			}
		}

		private void OnBoundsEnter() {
			if (spring) {
				Destroy(spring);
			}
		}

		private void OnBoundsLeave() {
			if (!spring) {
				spring = gameObject.AddComponent<SpringJoint>();
				// With no connected body the connected anchor is in world space, so the spring
				// pulls toward where the object crossed out.
				spring.connectedAnchor = transform.position;
				spring.spring = SpringForce;
				spring.damper = DamperForce;
				spring.maxDistance = MaxDistance;
			}
		}

	}

}
