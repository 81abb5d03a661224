/*
 * Lets the player pick a level from LevelParent.Levels by buttons or keys, hands the pick to
 * LevelConfigurator and moves on to the car choice. Back returns to the main screen. The index is
 * kept between visits, so entering again shows the last level stepped to.
 */
using Crossing.Levels;
using Crossing.Levels.Setup;
using cydarel.Interface;
using FullInspector;
using UnityEngine.UI;

namespace Crossing.Interface
{
	/// <summary>
	/// Steps through LevelParent's levels; Next picks the shown one.
	/// </summary>
	public class LevelsScreen : BaseMenuScreen
	{
		#region Inspector

		[InspectorCategory("Hierarchy")]
		public Button BackButton;

		[InspectorCategory("Hierarchy")]
		public Button NextButton;

		[InspectorCategory("Hierarchy")]
		public Button LeftButton;

		[InspectorCategory("Hierarchy")]
		public Button RightButton;

		[InspectorCategory("Hierarchy")]
		public Text LevelNameText;

		#endregion

		private int index;

		#region Menu

		public override void Initialize(Menu menu)
		{
			base.Initialize(menu);

			// Each button is optional; without one, only its key does that action.
			if (BackButton)
			{
				BackButton.onClick.AddListener(Back);
			}
			if (NextButton)
			{
				NextButton.onClick.AddListener(Next);
			}
			if (LeftButton)
			{
				LeftButton.onClick.AddListener(() => { Step(-1); });
			}
			if (RightButton)
			{
				RightButton.onClick.AddListener(() => { Step(1); });
			}
		}

		#endregion

		#region MenuState

		public override void StateEnter()
		{
			base.StateEnter();

			GoogleAnalytics.Client.SendScreenHit("levels");

			// Stepping by zero keeps the index and only refreshes the name text.
			Step(0);
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			// No key acts while the screen is moving in or out.
			if (InTransition)
			{
				return;
			}

			// At most one key acts per frame, in this order.
			if (InputWrapper.Instance.Forward)
			{
				Next();
			}
			else if (InputWrapper.Instance.Back)
			{
				Back();
			}
			else if (InputWrapper.Instance.Left)
			{
				Step(-1);
			}
			else if (InputWrapper.Instance.Right)
			{
				Step(1);
			}
		}

		#endregion

		/// <summary>
		/// Moves by delta levels, wrapping around, and shows the level's scene name.
		/// </summary>
		private void Step(int delta)
		{
			int count = LevelParent.Instance.Levels.Count;
			// Adding count after the first modulo keeps the result non-negative, because C# %
			// keeps the sign of the dividend: with 4 levels, index 0 and delta -1 give (-1 % 4 +
			// 4) % 4 = 3.
			index = ((index + delta) % count + count) % count;

			if (LevelNameText)
			{
				LevelNameText.text = LevelParent.Instance.Levels[index].SceneName;
			}
		}

		private void Next()
		{
			LevelConfigurator.Instance.Level = LevelParent.Instance.Levels[index];
			Menu.ChangeScreen<ChooseCarScreen>(true);
		}

		private void Back()
		{
			Menu.ChangeScreen<MainScreen>(true);
		}
	}
}
