/*
 * Holds the chosen level, the player car and the attachments per slot, reachable through a static
 * Instance set in Awake; Clear resets all three.
 */
using System.Collections.Generic;
using Crossing.Levels.Traffic;
using FullInspector;

namespace Crossing.Levels.Setup
{
	public class LevelConfigurator : BaseBehavior
	{
		[InspectorCategory("Debug")]
		public LevelInfo Level;

		[InspectorCategory("Debug")]
		public PlayerCar PlayerCar;

		[InspectorCategory("Debug")]
		public Dictionary<AttachmentSlot, Attachment> Attachments = new Dictionary<AttachmentSlot, Attachment>();

		public static LevelConfigurator Instance;

		protected override void Awake()
		{
			base.Awake();

			// The last LevelConfigurator to wake replaces any earlier one.
			Instance = this;
		}

		public void Clear()
		{
			Level = null;
			PlayerCar = null;
			Attachments.Clear();
		}
	}
}
