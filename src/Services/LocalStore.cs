using System.Collections.Generic;

namespace Crossing.Services
{
	/// <summary>
	/// The player's owned item ids, as last read by DataService.RefreshData.
	/// </summary>
	public static class LocalStore
	{
		public static List<string> Inventory = new List<string>();
	}
}
