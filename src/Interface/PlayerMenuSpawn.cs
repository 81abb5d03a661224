using System;
using FullInspector;

namespace Crossing.Interface
{
	/// <summary>
	/// Shows a copy of the chosen menu car at this spot.
	/// </summary>
	public class PlayerMenuSpawn : BaseBehavior
	{
		public static PlayerMenuSpawn Instance;

		/// <summary>
		/// The spawned copy.
		/// </summary>
		[NonSerialized]
		public PlayerMenuCar Car;

		protected override void Awake()
		{
			base.Awake();

			Instance = this;
		}

		/// <summary>
		/// Replaces the spawned copy with a copy of car.
		/// </summary>
		public void SpawnCar(PlayerMenuCar car)
		{
			if (Car)
			{
				Destroy(Car.gameObject);
			}

			Car = Instantiate(car, transform.position, transform.rotation);
		}
	}
}
