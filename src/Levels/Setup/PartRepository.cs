/*
 * Lists the available player cars, traffic cars and car attachments, reachable through a static
 * Instance that the most recently awoken repository sets.
 */
using System.Collections.Generic;
using Crossing.Levels.Traffic;
using FullInspector;

namespace Crossing.Levels.Setup
{
	public class PartRepository : BaseBehavior
	{
		public static PartRepository Instance;
		
		public List<PlayerCar> PlayerCars = new List<PlayerCar>();
		public List<TrafficCar> TrafficCars = new List<TrafficCar>();
		public List<Attachment> CarAttachments = new List<Attachment>();

		protected override void Awake()
		{
			base.Awake();

			Instance = this;
		}
	}
}
