/*
 * The title screen wires its buttons once in Initialize, sends a screen hit on each entry, and
 * lets the Forward key act as Play when no transition runs; Settings and Profile change screens
 * directly.
 */
using Crossing.Levels;
using Crossing.Levels.Setup;
using cydarel.Interface;
using FullInspector;
using UnityEngine.UI;

namespace Crossing.Interface
{
	/// <summary>
	/// The title screen: Play, Settings and Profile.
	/// </summary>
	public class MainScreen : BaseMenuScreen
	{
		#region Inspector

		[InspectorCategory("Hierarchy")]
		public Button PlayButton;

		[InspectorCategory("Hierarchy")]
		public Button SettingsButton;

		[InspectorCategory("Hierarchy")]
		public Button ProfileButton;

		#endregion

		#region Menu

		public override void Initialize(Menu menu)
		{
			base.Initialize(menu);

			// Each button is optional; a missing one is skipped, and Play stays reachable through
			// Forward.
			if (PlayButton)
			{
				PlayButton.onClick.AddListener(Play);
			}
			if (SettingsButton)
			{
				SettingsButton.onClick.AddListener(() => { Menu.ChangeScreen<SettingsScreen>(true); });
			}
			if (ProfileButton)
			{
				ProfileButton.onClick.AddListener(() => { Menu.ChangeScreen<ProfileScreen>(true); });
			}
		}

		#endregion

		#region MenuState

		public override void StateEnter()
		{
			base.StateEnter();

			GoogleAnalytics.Client.SendScreenHit("main");
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			// This is the same transition check BaseMenuScreen uses for Quit.
			if (!InTransition && InputWrapper.Instance.Forward)
			{
				Play();
			}
		}

		#endregion

		/// <summary>
		/// Several levels go to the level list; a single one goes straight to the car choice, as ChooseCarScreen.Back mirrors.
		/// </summary>
		private void Play()
		{
			// With no levels, neither branch runs and Play leaves the screen as it is.
			if (LevelParent.Instance.Levels.Count > 1)
			{
				Menu.ChangeScreen<LevelsScreen>(true);
			}
			else if (LevelParent.Instance.Levels.Count == 1)
			{
				// The single level is stored before the screen change, so it is already set when
				// ChooseCarScreen is entered.
				LevelConfigurator.Instance.Level = LevelParent.Instance.Levels[0];
				Menu.ChangeScreen<ChooseCarScreen>(true);
			}
		}
	}
}
