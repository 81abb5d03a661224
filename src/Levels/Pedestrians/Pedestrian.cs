/*
 * Pedestrian shows lines through EffectInterface after a delay and marks itself Dead when a car
 * hits it hard enough; Die only sets the flag.
 */
using System.Collections;
using Crossing.Effects;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels.Pedestrians
{
	/// <summary>
	/// A pedestrian that speaks through speech bubbles and dies when a car hits it hard enough.
	/// </summary>
	public class Pedestrian : MonoBehaviour
	{
		[Header("Setup")]
		public Transform Head;
		public float KillVelocity = 3f;

		[Header("Debug")]
		public bool Dead;
		public Car CurrentCar;

		private DialogEffect dialog;

		private void Awake()
		{
			// Without a Head assigned, speech bubbles anchor to the pedestrian's own transform.
			if (!Head)
			{
				Head = transform;
			}
		}

		public void Die()
		{
			Dead = true;
		}

		public void Speak(string line, float delay, bool force)
		{
			// Each call starts its own coroutine, so several delayed lines can be pending at once.
			StartCoroutine(SpeakAfter(line, delay, force));
		}

		private IEnumerator SpeakAfter(string line, float delay, bool force)
		{
			yield return new WaitForSeconds(delay);

			// The previous bubble goes back in and the result is stored, so each call works with
			// the latest one.
			dialog = EffectInterface.Instance.Dialog(dialog, Head, line, force);
		}

		private void OnCollisionEnter(Collision collision)
		{
			// At the default 3, a car meeting the pedestrian at 3.5 kills it and one at exactly 3
			// does not.
			if (collision.gameObject.GetComponentInParent<Car>() && collision.relativeVelocity.magnitude > KillVelocity)
			{
				Die();
			}
		}
	}
}
