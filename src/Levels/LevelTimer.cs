using Crossing.Interface;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// Counts TimeLeft down while Enabled and the level is in play; at zero the run is over for Reason.
    /// </summary>
    public class LevelTimer : BaseBehavior
    {
        public static LevelTimer Instance;

        [InspectorCategory("Setup")]
        public string Reason = "time";

        [InspectorCategory("Debug")]
        public bool Enabled;

        [InspectorCategory("Debug")]
        public float TimeLeft;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void SetTime(int seconds)
        {
            TimeLeft = seconds;
        }

        private void Update()
        {
            if (!Enabled || StateManager.Instance.State != State.Level)
            {
                return;
            }

            TimeLeft -= Time.deltaTime;
            if (TimeLeft <= 0f)
            {
                TimeLeft = 0f;
                Enabled = false;
                GameMenu.Instance.GameOver(Reason);
            }
        }
    }
}
