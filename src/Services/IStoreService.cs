using System.Collections.Generic;
using Promises;

namespace Crossing.Services
{
	/// <summary>
	/// The store: its items, the player's coins and purchases.
	/// </summary>
	public interface IStoreService
	{
		bool IsActive();
		List<StoreItem> GetStoreItems();
		int GetCurrency();
		IPromise PurchaseItem(StoreItem item);
		/// <summary>
		/// Hands a run's coins on to the player's currency.
		/// </summary>
		IPromise AddCurrency(int amount);
	}
}
