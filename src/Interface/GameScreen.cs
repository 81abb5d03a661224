/*
 * Entering this screen marks the level as in play, moves the camera to the in-car view and shows
 * or hides each touch control by the chosen input type; while the screen is not moving in or out,
 * Quit or Back opens the pause screen.
 */
using Crossing.Cameras;
using Crossing.Levels;
using cydarel.Interface;

namespace Crossing.Interface
{
	/// <summary>
	/// Shown while playing: touch controls unless the input is the keyboard; Quit or Back pauses.
	/// </summary>
	public class GameScreen : MenuScreen
	{
		#region MenuState

		public override void StateEnter()
		{
			base.StateEnter();

			GoogleAnalytics.Client.SendScreenHit("game");

			StateManager.Instance.State = State.Level;
			CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame);

			ControlButton.Reset();
			bool touch = Settings.Values.InputType != InputType.Keyboard;
			// Passing true includes inactive buttons, so buttons hidden on an earlier entry can be
			// shown again.
			foreach (ControlButton button in GetComponentsInChildren<ControlButton>(true))
			{
				button.gameObject.SetActive(touch);
			}
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			if (!InTransition && (InputWrapper.Instance.Quit || InputWrapper.Instance.Back))
			{
				Menu.ChangeScreen<PauseScreen>();
			}
		}

		#endregion
	}
}
