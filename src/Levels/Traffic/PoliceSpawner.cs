using UnityEngine;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// Spawns Prefab at its pose under Parent (else its own parent) every Interval seconds while
	/// the player is wanted.
	/// </summary>
	public class PoliceSpawner : MonoBehaviour
	{
		[Header("Setup")]
		public Transform Parent;
		public PoliceCar Prefab;
		public float Interval = 5f;

		private float timer;

		private void Update()
		{
			timer -= Time.deltaTime;
			if (timer > 0f || !Prefab || !PoliceController.Instance || PoliceController.Instance.WantedLevel <= 0f)
			{
				return;
			}
			timer = Interval;

			var car = Instantiate(Prefab, transform.position, transform.rotation);
			car.transform.SetParent(Parent ? Parent : transform.parent, true);
		}
	}
}
