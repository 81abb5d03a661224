using FullInspector;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// The level's wanted level; police chase the player while it is above zero.
	/// </summary>
	public class PoliceController : BaseBehavior
	{
		public static PoliceController Instance;

		[InspectorCategory("Debug")]
		public float WantedLevel;

		protected override void Awake()
		{
			base.Awake();

			Instance = this;
		}

		public void Add(float amount)
		{
			WantedLevel += amount;
		}
	}
}
