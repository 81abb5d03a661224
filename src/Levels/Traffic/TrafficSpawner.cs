using Crossing.Levels.Setup;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// Spawns a random traffic car of the PartRepository at its pose under Parent (else its own
	/// parent) at once and then every Interval seconds while active.
	/// </summary>
	public class TrafficSpawner : MonoBehaviour
	{
		[Header("Setup")]
		public Transform Parent;
		public float Interval = 5f;

		// A timer rather than OnEnable, so pooled modules that come back carry on spawning.
		private float timer;

		private void Update()
		{
			timer -= Time.deltaTime;
			if (timer > 0f || !PartRepository.Instance || PartRepository.Instance.TrafficCars.Count == 0)
			{
				return;
			}
			timer = Interval;

			var cars = PartRepository.Instance.TrafficCars;
			var car = Instantiate(cars[Random.Range(0, cars.Count)], transform.position, transform.rotation);
			car.transform.SetParent(Parent ? Parent : transform.parent, true);
		}
	}
}
