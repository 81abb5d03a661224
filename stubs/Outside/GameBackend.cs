// Stand-in for the game's backend server: one player account (names, coins, inventory), the store catalogue and the message of the day, in memory.
using System;
using System.Collections.Generic;

namespace Backend
{
	/// <summary>The signed-in player's account as the backend keeps it.</summary>
	public class Account
	{
		public string UserName { get; internal set; }
		public string DisplayName { get; internal set; }
		internal int Coins;
		internal List<string> Inventory = new List<string>();
	}

	/// <summary>An item of the backend's store catalogue.</summary>
	public class CatalogueItem
	{
		public string Id;
		public string Name;
		public string Description;
		public int Price;
	}

	/// <summary>The backend's calls; each refused call throws an InvalidOperationException.</summary>
	public static class GameBackend
	{
		private static Account account;
		private static List<CatalogueItem> catalogue = new List<CatalogueItem>();

		/// <summary>Set by the host; read by the game when it refreshes its data.</summary>
		public static string MessageOfTheDay { get; set; }

		/// <summary>Clears the account, the catalogue and the message of the day.</summary>
		public static void Reset()
		{
			account = null;
			catalogue.Clear();
			MessageOfTheDay = null;
		}

		/// <summary>Adds an item to the catalogue (the host fills it).</summary>
		public static void AddCatalogueItem(string id, string name, string description, int price)
		{
			catalogue.Add(new CatalogueItem { Id = id, Name = name, Description = description, Price = price });
		}

		public static List<CatalogueItem> GetCatalogue()
		{
			return new List<CatalogueItem>(catalogue);
		}

		/// <summary>Returns the account, creating one with a generated user name on the first sign-in.</summary>
		public static Account SignIn()
		{
			if (account == null)
			{
				string userName = "player" + Guid.NewGuid().ToString("N").Substring(0, 8);
				account = new Account { UserName = userName, DisplayName = userName };
			}
			return account;
		}

		public static Account GetAccount()
		{
			return SignedIn();
		}

		public static void ChangeDisplayName(string displayName)
		{
			if (string.IsNullOrWhiteSpace(displayName))
			{
				throw new InvalidOperationException("The display name is empty.");
			}
			SignedIn().DisplayName = displayName;
		}

		public static int GetCoins()
		{
			return SignedIn().Coins;
		}

		public static void AddCoins(int amount)
		{
			SignedIn().Coins += amount;
		}

		public static List<string> GetInventory()
		{
			return new List<string>(SignedIn().Inventory);
		}

		/// <summary>Takes the item's price from the coins and adds the item to the inventory.</summary>
		public static void Purchase(string itemId)
		{
			Account buyer = SignedIn();
			CatalogueItem item = catalogue.Find(i => i.Id == itemId);
			if (item == null)
			{
				throw new InvalidOperationException("Unknown item: " + itemId);
			}
			if (buyer.Inventory.Contains(itemId))
			{
				throw new InvalidOperationException("Item already owned: " + itemId);
			}
			if (buyer.Coins < item.Price)
			{
				throw new InvalidOperationException("Not enough coins for " + itemId);
			}
			buyer.Coins -= item.Price;
			buyer.Inventory.Add(itemId);
		}

		private static Account SignedIn()
		{
			if (account == null)
			{
				throw new InvalidOperationException("Not signed in.");
			}
			return account;
		}
	}
}
