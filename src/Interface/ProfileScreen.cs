/*
 * Profile screen that shows the account's username and an editable display name; leaving sends the
 * edited name to the main service, refreshes the service, then returns to the main screen.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using Crossing.Levels;
using Crossing.Services;
using cydarel.Interface;

namespace Crossing.Interface {
	public class ProfileScreen : BaseMenuScreen {
		
		#region Inspector
		
		[InspectorCategory("Hierarchy")]
		public Button BackButton;

		[InspectorCategory("Hierarchy")]
		public Text UsernameText;

		[InspectorCategory("Hierarchy")]
		public InputField DisplayNameInput;

		[InspectorCategory("Hierarchy")]
		public Text SavingText;

		#endregion
		
		#region Menu

		public override void Initialize(Menu menu) {
			base.Initialize(menu);

			// The button stays disabled and the saving label shown until both chained calls
			// finish, so repeated taps cannot send the name again; the screen changes only after
			// the refresh completes.
			BackButton.onClick.AddListener(() => {
				BackButton.interactable = false;
				SavingText.enabled = true;

				ServiceManager.Instance.MainService.ChangeDisplayName(DisplayNameInput.text).Finally(() => {
					ServiceManager.Instance.MainService.RefreshService().Finally(() => {
						SavingText.enabled = false;
						BackButton.interactable = true;
						Menu.ChangeScreen<MainScreen>();
					});
				});
			});
		}

		#endregion
		
		#region MenuState

		/// <summary>
		/// Both texts are refilled from the service on each entry.
		/// </summary>
		public override void StateEnter() {
			base.StateEnter();
			
			// Analytics
			GoogleAnalytics.Client.SendScreenHit("profile");

			// Hide the saving text.
			SavingText.enabled = false;
			
			// Set the username text.
			UsernameText.text = ServiceManager.Instance.MainService.Username;

			// Set the screen name.
			DisplayNameInput.text = ServiceManager.Instance.MainService.DisplayName;
		}

		#endregion
		
	}

}
