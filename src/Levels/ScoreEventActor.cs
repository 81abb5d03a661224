/*
 * Turns fast collisions with important actors into delayed score events. A hit from an important
 * actor on ScoreLayers makes this actor important too, records it as the origin, and keeps the
 * best score offered; a joint break can raise that to the break score. Once ScoreGraceTime has
 * passed since the last hit, Update sends one combined temporary score to LevelScore and resets
 * the pending values.
 */
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
	public class ScoreEventActor : MonoBehaviour
	{
		[InspectorCategory("Setup")]
		public string Name;

		[InspectorCategory("Setup")]
		public bool Important;

		[InspectorCategory("Setup")]
		public int AssistScore;

		[InspectorCategory("Setup")]
		public int HitScore;

		[InspectorCategory("Setup")]
		public string HitScoreText;

		[InspectorCategory("Setup")]
		public int BreakScore;

		[InspectorCategory("Setup")]
		public string BreakScoreText;

		[InspectorCategory("Setup")]
		public float MinHitScoreVelocity;

		[InspectorCategory("Setup")]
		public float ScoreGraceTime = 0.1f;

		[InspectorCategory("Setup")]
		public float ScreenshotGraceTime = 0.1f;

		[InspectorCategory("Setup")]
		public LayerMask ScoreLayers;

		[InspectorCategory("Setup")]
		public bool Once;

		[InspectorCategory("Debug")]
		public bool Broken;

		[InspectorCategory("Debug")]
		public ScoreEventActor Origin;

		[InspectorCategory("Debug")]
		public int Hits;

		/// <summary>
		/// Null while no score is pending; scoring hits and breaks set it, which starts the grace
		/// timer.
		/// </summary>
		private float? lastHitTime;

		private int tempScore;
		private string tempText;
		private int tempAssistScore;
		private string tempAssistText;

		private void Update()
		{
			if (lastHitTime != null && Time.time - lastHitTime > ScoreGraceTime)
			{
				var score = new ScoreEvent(transform.position, tempScore, tempText, tempAssistScore, tempAssistText, null, ScreenshotGraceTime);
				LevelScore.Instance.AddTemp(score);
				lastHitTime = null;
				tempScore = tempAssistScore = 0;
				tempText = tempAssistText = null;
			}
		}

		private void OnJointBreak(float force)
		{
			this.Broken = true;

			// Replaces the pending score only if the break score plus the assist beats it; for
			// example, pending 10 + 5 against a break of 30 + 5 picks the break.
			if (Important && Origin && (BreakScore + Origin.AssistScore) > (tempScore + tempAssistScore))
			{
				tempScore = BreakScore;
				tempText = BreakScoreText;
				tempAssistScore = Origin.AssistScore;
				tempAssistText = Origin.Name;
				lastHitTime = Time.time;
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			// Once Broken, whether by a joint break or by Once, further collisions score nothing.
			if (collision.contacts.Length <= 0 || this.Broken)
			{
				return;
			}

			var contact = collision.contacts[0];

			var otherRigidbody = collision.rigidbody;

			// Prop
			if ((ScoreLayers & (1 << collision.gameObject.layer)) == 1 << collision.gameObject.layer)
			{
				// Uses the other body's own speed when it has a rigidbody and the relative speed
				// otherwise; comparing squared values avoids a square root.
				var velocitySqrd = MinHitScoreVelocity * MinHitScoreVelocity;

				// Check hit by velocity
				if (
					(collision.rigidbody && collision.rigidbody.velocity.sqrMagnitude > velocitySqrd) ||
					(!collision.rigidbody && collision.relativeVelocity.sqrMagnitude > velocitySqrd))
				{
					var otherActor = collision.gameObject.GetComponentInParent<ScoreEventActor>();
					if (otherActor && otherActor.Important)
					{
						Origin = otherActor;
						Important = true;

						// Every qualifying hit restarts the grace window, so a rapid chain of hits
						// sends one event after the last of them.
						lastHitTime = Time.time;

						if ((HitScore + Origin.AssistScore) > (tempScore + tempAssistScore))
						{
							tempScore = HitScore;
							tempText = HitScoreText;
							tempAssistScore = Origin.AssistScore;
							tempAssistText = Origin.Name;
						}
					
						Hits++;

						if (Once)
						{
							Broken = true;		
						}
					}
				}
			}
		}
	}
}
