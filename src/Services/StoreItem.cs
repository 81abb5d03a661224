namespace Crossing.Services
{
	/// <summary>
	/// An item of the store's catalogue, priced in coins.
	/// </summary>
	public class StoreItem
	{
		public string ID;
		public string Name;
		public string Description;
		public int VirtualCurrencyPrice;
	}
}
