using System;
using Crossing.Levels;
using cydarel.Interface;

namespace Crossing.Interface
{
	/// <summary>
	/// The game's main menu: loads levels between screens and ends runs.
	/// </summary>
	public class GameMenu : Menu
	{
		public static GameMenu Instance;

		protected override void Awake()
		{
			Instance = this;

			base.Awake();
		}

		/// <summary>
		/// The current screen leaves while its level is still loaded; then unloads the level, loads
		/// scene unless it is empty, and changes to T once it has loaded.
		/// </summary>
		public void Loading<T>(string scene) where T : MenuScreen
		{
			ExitScreen();
			LevelParent.Instance.Unload();
			if (string.IsNullOrEmpty(scene))
			{
				ChangeScreen<T>(true);
				return;
			}

			Action<Level> loaded = null;
			loaded = level =>
			{
				LevelParent.Instance.OnLoadLevel.RemoveListener(loaded);
				ChangeScreen<T>(true);
			};
			LevelParent.Instance.OnLoadLevel.AddListener(loaded);
			LevelParent.Instance.Load(scene);
		}

		/// <summary>
		/// Ends the run while GameScreen is current; leaving it makes later calls do nothing.
		/// </summary>
		public void GameOver(string reason)
		{
			if (!(CurrentScreen is GameScreen))
			{
				return;
			}

			GoogleAnalytics.Client.SendEventHit("game", "game over", reason, -1, false);
			ChangeScreen<ShareScreen>(true);
		}
	}
}
