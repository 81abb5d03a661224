using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// Owns Time.timeScale: 0 while any owner pauses, else the slow-motion scale while it lasts,
    /// else 1.
    /// </summary>
    public class TimeManager : BaseBehavior
    {
        public static TimeManager Instance;

        private readonly HashSet<object> pausedBy = new HashSet<object>();
        private float slowScale = 1f;
        private float slowTimeLeft;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void Pause(object owner)
        {
            pausedBy.Add(owner);
            Apply();
        }

        public void Resume(object owner)
        {
            pausedBy.Remove(owner);
            Apply();
        }

        /// <summary>
        /// Slow motion at scale for seconds of unscaled time.
        /// </summary>
        public void Set(float scale, float seconds)
        {
            slowScale = scale;
            slowTimeLeft = seconds;
            Apply();
        }

        private void Update()
        {
            slowTimeLeft -= Time.unscaledDeltaTime;
            Apply();
        }

        private void Apply()
        {
            Time.timeScale = pausedBy.Count > 0 ? 0f : slowTimeLeft > 0f ? slowScale : 1f;
        }
    }
}
