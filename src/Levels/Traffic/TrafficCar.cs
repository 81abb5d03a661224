using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// A traffic car that drives straight ahead at Speed until it explodes.
	/// </summary>
	public class TrafficCar : Car
	{
		[InspectorCategory("Setup")]
		public float Speed;

		protected virtual void FixedUpdate()
		{
			if (!Exploded && Rigidbody)
			{
				Rigidbody.velocity = transform.forward * Speed;
			}
		}
	}
}
