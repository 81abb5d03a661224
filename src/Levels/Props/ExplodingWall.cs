/*
 * Keeps a wall intact until the state manager enters the Level state, then waits Delay seconds,
 * sets off an explosion at ExplosionOffset in the wall's local space, and swaps the undamaged
 * model for the damaged one. Start subscribes to state changes and OnDestroy unsubscribes.
 */
using Crossing.Effects;
using UnityEngine;
using System.Collections;

namespace Crossing.Levels.Props
{
	public class ExplodingWall : MonoBehaviour
	{
		public GameObject Damaged;
		public GameObject Undamaged;
		public float Delay;

		public Vector3 ExplosionOffset;
		public float ExplosionRadius;
		public float ExplosionForce;
		public float ExplosionDamage;
		public LayerMask ExplosionLayers;

		private void Start()
		{
			Damaged.SetActive(false);
			Undamaged.SetActive(true);

			// Paired with RemoveListener in OnDestroy, so a destroyed wall is no longer called
			// back.
			StateManager.Instance.OnEnter.AddListener(OnStateEnter, true);
		}

		private void Update()
		{

		}

		private IEnumerator Sequence()
		{
			// Wait
			yield return new WaitForSeconds(Delay);

			// Explosion
			EffectsFactory.Explosion(
				transform.TransformPoint(ExplosionOffset),
				ExplosionRadius,
				ExplosionForce,
				ExplosionDamage,
				ExplosionLayers);

			// State
			Damaged.SetActive(true);
			Undamaged.SetActive(false);
		}

		private void OnStateEnter(State state)
		{
			if (state == State.Level)
			{
				StartCoroutine(Sequence());
			}
		}

		private void OnDestroy()
		{
			StateManager.Instance.OnEnter.RemoveListener(OnStateEnter);
		}
	}
}
