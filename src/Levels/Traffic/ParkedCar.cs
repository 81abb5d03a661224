namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// A traffic car that stays where it is parked.
	/// </summary>
	public class ParkedCar : TrafficCar
	{
		protected override void FixedUpdate()
		{
		}
	}
}
