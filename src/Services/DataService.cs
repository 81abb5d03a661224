using Backend;
using Promises;

namespace Crossing.Services
{
	/// <summary>
	/// Reads the player's inventory and the message of the day from the backend.
	/// </summary>
	public class DataService
	{
		public string MessageOfTheDay { get; private set; }

		public IPromise RefreshData()
		{
			return ServiceManager.Request(() =>
			{
				LocalStore.Inventory = GameBackend.GetInventory();
				MessageOfTheDay = GameBackend.MessageOfTheDay;
			});
		}
	}
}
