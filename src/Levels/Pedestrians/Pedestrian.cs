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
		public Color DialogColor = Color.white;

		[Header("Debug")]
		public bool Dead;
		public Car CurrentCar;

		private DialogEffect dialog;

		private void Awake()
		{
			if (!Head)
			{
				Head = transform;
			}
		}

		public void Die()
		{
			if (Dead)
			{
				return;
			}
			Dead = true;

			// Falls over, and its body is left to the physics.
			transform.rotation = Quaternion.AngleAxis(90f, transform.right) * transform.rotation;
			var body = GetComponent<Rigidbody>();
			if (body)
			{
				body.isKinematic = false;
			}
		}

		public void Speak(string line, float delay, bool force)
		{
			StartCoroutine(SpeakAfter(line, delay, force));
		}

		private IEnumerator SpeakAfter(string line, float delay, bool force)
		{
			yield return new WaitForSeconds(delay);

			if (!EffectInterface.Instance)
			{
				yield break;
			}

			// A bubble of this pedestrian that is still up is kept, unless forced.
			if (dialog && dialog.gameObject.activeSelf && dialog.TargetTransform == Head)
			{
				if (!force)
				{
					yield break;
				}
				EffectInterface.Instance.DialogPool.FastDestroy(dialog.gameObject);
			}

			dialog = EffectInterface.Instance.Dialog(Head, line, DialogColor);
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (collision.gameObject.GetComponentInParent<Car>() && collision.relativeVelocity.magnitude > KillVelocity)
			{
				Die();
			}
		}
	}
}
