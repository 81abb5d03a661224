using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Effects
{
    /// <summary>
    /// A floating goal text that stays until its goal changes or removes it.
    /// </summary>
    public class GoalTextEffect : DialogEffect
    {
        private Text text;

        protected override void Awake()
        {
            base.Awake();

            // Never handed back to the dialog pool by DialogEffect.Update.
            DestroyTime = float.MaxValue;
            text = GetComponentInChildren<Text>();
        }

        private void LateUpdate()
        {
            // Goes with its goal, as the text lives in the menu scene beyond the level.
            if (!TargetTransform)
            {
                Destroy();
            }
        }

        public void SetLine(string line)
        {
            text.text = line;
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
