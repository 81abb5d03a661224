/*
 * Social main screen that, every frame, copies the display name, message of the day and currency
 * from the services into its labels, skipping any label or service that is missing.
 */
using FullInspector;
using Crossing.Services;
using UnityEngine;
using UnityEngine.UI;
using cydarel.Interface;

namespace Crossing.Interface.Social {
	public class SocialMainScreen : MenuScreen {

		#region Inspector

		[InspectorCategory("Hierarchy")]
		public Text Username;

		[InspectorCategory("Hierarchy")]
		public Text MessageOfTheDay;

		[InspectorCategory("Hierarchy")]
		public Text Currency;

		[InspectorCategory("Setup")]
		public string DefaultCurrencyText;

		#endregion

		#region MenuState
		
		public override void StateReady() {
			base.StateReady();
		}

		/// <summary>
		/// An empty name or message leaves the previous text in place rather than blanking it.
		/// </summary>
		public override void StateUpdate() {
			base.StateUpdate();

			// Update the username.
			if (Username && ServiceManager.Instance.MainService != null &&
				!string.IsNullOrEmpty(ServiceManager.Instance.MainService.DisplayName) == true) {
					Username.text = ServiceManager.Instance.MainService.DisplayName;
				}

			if (MessageOfTheDay && ServiceManager.Instance.DataService != null &&
				          !string.IsNullOrEmpty(ServiceManager.Instance.DataService.MessageOfTheDay)) {

					MessageOfTheDay.text = ServiceManager.Instance.DataService.MessageOfTheDay;
				}

			IStoreService storeService = ServiceManager.Instance.StoreService;

			if (Currency != null && storeService != null) {
				int currency = storeService.GetCurrency();

				// A currency of zero or less shows DefaultCurrencyText instead of the number, e.g.
				// 0 shows the default text and 25 shows "25".
				if (currency <= 0) {
					Currency.text = DefaultCurrencyText;
				} else {
					Currency.text = currency.ToString();
				}
			}
		}

		#endregion

	}

}
