using Crossing.Levels.Traffic;
using FullInspector;

namespace Crossing.Interface
{
	/// <summary>
	/// A car shown in the menu, matched to its PlayerCar by Name.
	/// </summary>
	public class PlayerMenuCar : Car
	{
		[InspectorCategory("Setup")]
		public string Name;
	}
}
