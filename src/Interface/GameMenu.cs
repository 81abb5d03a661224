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
		/// Unloads the loaded level, loads scene unless it is empty, then changes to T.
		/// </summary>
		public void Loading<T>(string scene) where T : MenuScreen
		{
			LevelParent.Instance.Unload();
			if (!string.IsNullOrEmpty(scene))
			{
				LevelParent.Instance.Load(scene);
			}

			ChangeScreen<T>(true);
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
