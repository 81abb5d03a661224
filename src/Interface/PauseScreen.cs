/*
 * Pause menu screen. Entering it pauses time with this screen as the key, moves the camera to the
 * paused car view and lets the device sleep; leaving it resumes time under the same key and
 * restores the in-game camera. Buttons and input lead to three exits: back to the game screen, to
 * the main screen with the social menu shown, or reloading the current level's scene through the
 * intro screen.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using Crossing.Levels;
using Crossing.Utility;
using cydarel.Interface;

namespace Crossing.Interface {
	public class PauseScreen : MenuScreen {
		
		#region Inspector

		[InspectorCategory("Hierarchy")]
		public Button ResumeButton;

		[InspectorCategory("Hierarchy")]
		public Button MenuButton;
		
		[InspectorCategory("Hierarchy")]
		public Button RetryButton;

		#endregion

		#region Menu

		/// <summary>
		/// Every button is optional; any left unassigned gets no listener.
		/// </summary>
		public override void Initialize(Menu menu) {
			base.Initialize(menu);

			if (ResumeButton) {
				ResumeButton.onClick.AddListener(() => { Menu.ChangeScreen<GameScreen>(); });
			}

			if (MenuButton) {
				MenuButton.onClick.AddListener(() => {
					GameMenu.Instance.Loading<MainScreen>(string.Empty);
					Social.SocialMenu.Instance.Show();
				});
			}
			
			if (RetryButton) {
				RetryButton.onClick.AddListener(() => {
					GameMenu.Instance.Loading<IntroScreen>(LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
				});
			}
		}

		#endregion

		#region MenuState
		
		public override void StateEnter() {
			base.StateEnter();
			
			// Analytics
			GoogleAnalytics.Client.SendScreenHit("pause");
			
			// Camera change.
			Cameras.CrossingCamera.Instance.ChangePosition(Cameras.CameraPosition.CameraPositionGroup.CarPaused, false);
			
			// Time pause.
			TimeManager.Instance.Pause(this);
			
			// Let the device sleep as the system setting says.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		public override void StateUpdate() {
			base.StateUpdate();
			
			// Input is ignored while the screen animates, so one key press cannot start a second
			// screen change mid-transition.
			if (InTransition == true) {
				return;
			}

			if (InputWrapper.Instance.Quit == true || InputWrapper.Instance.Forward == true) {
				Menu.ChangeScreen<GameScreen>();
			} else if (InputWrapper.Instance.Back == true) {
				GameMenu.Instance.Loading<MainScreen>(string.Empty);
				Social.SocialMenu.Instance.Show();
			}
		}

		/// <summary>
		/// Resumes with the same key StateEnter paused with, so the pause taken on entry is the one
		/// released here.
		/// </summary>
		public override void StateExit() {
			base.StateExit();
			
			// The time back on.
			TimeManager.Instance.Resume(this);

			// Back to top-down.
			Cameras.CrossingCamera.Instance.ChangePosition(Cameras.CameraPosition.CameraPositionGroup.CarIngame, false);
		}

		#endregion MenuState

	}

}
