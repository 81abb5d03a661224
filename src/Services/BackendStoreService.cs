/*
 * Adapts the GameBackend catalogue, coins and purchases to IStoreService, counting as active once
 * the given MainService holds a Username. Purchases and coin grants go through
 * ServiceManager.Request, so a backend exception becomes a rejected promise.
 */
using System.Collections.Generic;
using Backend;
using Promises;

namespace Crossing.Services
{
	/// <summary>
	/// The store backed by the game's backend; active once the main service has signed in.
	/// </summary>
	public class BackendStoreService : IStoreService
	{
		private readonly MainService mainService;

		public BackendStoreService(MainService mainService)
		{
			this.mainService = mainService;
		}

		public bool IsActive()
		{
			return mainService.Username != null;
		}

		public List<StoreItem> GetStoreItems()
		{
			return GameBackend.GetCatalogue().ConvertAll(i => new StoreItem { ID = i.Id, Name = i.Name, Description = i.Description, VirtualCurrencyPrice = i.Price });
		}

		public int GetCurrency()
		{
			// Before sign-in sets Username, the balance reads 0 and the backend is not asked.
			return IsActive() ? GameBackend.GetCoins() : 0;
		}

		public IPromise PurchaseItem(StoreItem item)
		{
			return ServiceManager.Request(() => GameBackend.Purchase(item.ID));
		}

		public IPromise AddCurrency(int amount)
		{
			return ServiceManager.Request(() => GameBackend.AddCoins(amount));
		}
	}
}
