/*
 * Holds one scoring moment: its world position, score and label, an optional assist score and
 * label, an optional velocity, and screenshot fields with a delay that defaults to 0.1 s.
 */
using UnityEngine;

namespace Crossing.Levels
{
	public class ScoreEvent 
	{
		public int Score;
		public string Text;
		public int AssistScore;
		public string AssistText;
		public Vector3 Position;
		public Vector3? Velocity;
		public Texture2D Screenshot;
		public Texture2D[] Animation;
		public float ScreenshotDelay;

		public ScoreEvent(Vector3 position, int score, string text, int assistScore = 0, string assistText = "", Vector3? velocity = null, float screenshotDelay = 0.1f)
		{
			this.Position = position;
			this.Velocity = velocity;

			this.Score = score;
			this.Text = text;

			this.AssistScore = assistScore;
			this.AssistText = assistText;

			this.ScreenshotDelay = screenshotDelay;
		}
	}
}
