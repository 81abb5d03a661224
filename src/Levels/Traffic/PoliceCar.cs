using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// A police car that turns toward the player and drives at Speed while the player is wanted.
	/// </summary>
	public class PoliceCar : Car
	{
		[InspectorCategory("Setup")]
		public float Speed;

		private void FixedUpdate()
		{
			if (Exploded || !Rigidbody || !PlayerCar.Instance || !PoliceController.Instance || PoliceController.Instance.WantedLevel <= 0f)
			{
				return;
			}

			var direction = PlayerCar.Instance.transform.position - transform.position;
			direction.y = 0f;
			if (direction.sqrMagnitude > 0.01f)
			{
				transform.rotation = Quaternion.LookRotation(direction);
			}
			Rigidbody.velocity = transform.forward * Speed;
		}
	}
}
