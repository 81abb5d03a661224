/*
 * AddTemp collects score events with the time each arrived. Each frame, Update takes those whose
 * ScreenshotDelay has passed, photographs them if a PhotoAlbum exists, appends them to Events and
 * adds their score and assist score. Coins add up separately and go to the store service when this
 * component is destroyed.
 */
using System.Collections.Generic;
using Crossing.Services;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// The run's score and coins. Score events wait their ScreenshotDelay for a photo before they
    /// count; the coins go to the store when the level unloads.
    /// </summary>
    public class LevelScore : BaseBehavior
    {
        public static LevelScore Instance;

        [InspectorCategory("Debug")]
        public int Score;

        [InspectorCategory("Debug")]
        public int Coins;

        public List<ScoreEvent> Events = new List<ScoreEvent>();

        /// <summary>
        /// Each entry pairs an event with the Time.time at which it was added.
        /// </summary>
        private readonly List<KeyValuePair<ScoreEvent, float>> pending = new List<KeyValuePair<ScoreEvent, float>>();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void AddTemp(ScoreEvent scoreEvent)
        {
            pending.Add(new KeyValuePair<ScoreEvent, float>(scoreEvent, Time.time));
        }

        public void AddCoin(int coins)
        {
            Coins += coins;
        }

        private void Update()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                ScoreEvent scoreEvent = pending[i].Key;
                // Example: an event added at time 10 with a delay of 0.5 waits until Time.time
                // reaches 10.5.
                if (Time.time - pending[i].Value < scoreEvent.ScreenshotDelay)
                {
                    continue;
                }

                // Stepping i back keeps the loop on the entry that slid into this slot: removing
                // index 2 of 5 moves the old index 3 to 2, and i++ returns to 2.
                pending.RemoveAt(i--);
                if (PhotoAlbum.Instance)
                {
                    PhotoAlbum.Instance.TakePhoto(scoreEvent);
                }

                Events.Add(scoreEvent);
                Score += scoreEvent.Score + scoreEvent.AssistScore;
            }
        }

        private void OnDestroy()
        {
            // Zero or negative coins are not added, and nothing is added without a ServiceManager.
            if (Coins > 0 && ServiceManager.Instance)
            {
                ServiceManager.Instance.StoreService.AddCurrency(Coins);
            }
        }
    }
}
