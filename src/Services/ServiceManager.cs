using System;
using FullInspector;
using Promises;
using UnityEngine;

namespace Crossing.Services
{
	/// <summary>
	/// Creates the game's services in the menu scene and signs in to the backend on Awake, so that
	/// the screens and attachments that wake later find an active store.
	/// </summary>
	public class ServiceManager : BaseBehavior
	{
		public static ServiceManager Instance;

		public IStoreService StoreService { get; private set; }
		public DataService DataService { get; private set; }
		public MainService MainService { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			Instance = this;

			MainService = new MainService();
			DataService = new DataService();
			StoreService = new BackendStoreService(MainService);

			// The local inventory is static: a new run starts from the backend's state, not the last run's.
			LocalStore.Inventory.Clear();
			MainService.SignIn().Then(() => DataService.RefreshData()).Catch(Debug.LogException);
		}

		/// <summary>
		/// Runs a backend call and returns a promise that resolves after it, or rejects with the
		/// backend's refusal.
		/// </summary>
		internal static IPromise Request(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				return Promise.Rejected(e);
			}
			return Promise.Resolved();
		}
	}
}
