using Backend;
using Promises;

namespace Crossing.Services
{
	/// <summary>
	/// Signs in to the backend and keeps the account's user name and display name.
	/// </summary>
	public class MainService
	{
		public string Username { get; private set; }
		public string DisplayName { get; private set; }

		public IPromise SignIn()
		{
			return ServiceManager.Request(() => Read(GameBackend.SignIn()));
		}

		public IPromise ChangeDisplayName(string name)
		{
			return ServiceManager.Request(() => GameBackend.ChangeDisplayName(name));
		}

		public IPromise RefreshService()
		{
			return ServiceManager.Request(() => Read(GameBackend.GetAccount()));
		}

		private void Read(Account account)
		{
			Username = account.UserName;
			DisplayName = account.DisplayName;
		}
	}
}
