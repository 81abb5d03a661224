using System.Collections.Generic;
using Crossing.Levels;
using Crossing.Levels.Goals;
using cydarel.Interface;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
	/// <summary>
	/// The level intro: shows the Dispatcher's intro texts in turn while the camera flies; Forward skips to the game.
	/// </summary>
	public class IntroScreen : MenuScreen
	{
		#region Inspector

		[InspectorCategory("Hierarchy")]
		public Text DispatcherLineText;

		#endregion

		private List<DispatcherText> lines;
		private int line;
		private float lineTimeLeft;

		#region MenuState

		public override void StateEnter()
		{
			base.StateEnter();

			GoogleAnalytics.Client.SendScreenHit("intro");

			StateManager.Instance.State = State.LevelIntro;
			Social.SocialMenu.Instance.Hide();

			Level level = LevelParent.Instance.LoadedLevel;
			Dispatcher dispatcher = level ? level.GetComponentInChildren<Dispatcher>() : null;
			lines = dispatcher ? dispatcher.IntroTexts : new List<DispatcherText>();
			lineTimeLeft = 0f;
			ShowLine(0);
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			lineTimeLeft -= Time.deltaTime;
			if (lineTimeLeft <= 0f && line < lines.Count)
			{
				ShowLine(line + 1);
			}

			if (!InTransition && InputWrapper.Instance.Forward)
			{
				Cameras.CrossingCamera.Instance.FinishIntro();
			}
		}

		#endregion

		/// <summary>
		/// Shows the line at index for its Duration; past the last line the text is emptied.
		/// </summary>
		private void ShowLine(int index)
		{
			line = index;
			bool shown = line < lines.Count;
			lineTimeLeft += shown ? lines[line].Duration : 0f;

			if (DispatcherLineText)
			{
				DispatcherLineText.text = shown ? lines[line].Text : string.Empty;
			}
		}
	}
}
