using Crossing.Utility.Pools;
using FullInspector;
using UnityEngine;

namespace Crossing.Effects
{
    /// <summary>
    /// The interface layer of the effects: speech bubbles from a pool and goal texts, placed on
    /// screen from world positions.
    /// </summary>
    public class EffectInterface : BaseBehavior
    {
        public static EffectInterface Instance;

        [InspectorCategory("Setup")]
        public ObjectPool DialogPool;
        [InspectorCategory("Setup")]
        public GameObject GoalTextPrefab;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        /// <summary>
        /// A speech bubble over target, replacing current; a current bubble of target's that is
        /// still up is kept instead, unless forced.
        /// </summary>
        public DialogEffect Dialog(DialogEffect current, Transform target, string line, bool force)
        {
            if (current && current.gameObject.activeSelf && current.TargetTransform == target)
            {
                if (!force)
                {
                    return current;
                }
                DialogPool.FastDestroy(current.gameObject);
            }

            var dialog = DialogPool.Spawn().GetComponent<DialogEffect>();
            dialog.Initialize(target, line, Color.white);
            return dialog;
        }

        /// <summary>
        /// The screen point of a world position; null without a main camera or behind it.
        /// </summary>
        public Vector2? WorldToInterfacePosition(Vector3 world)
        {
            var camera = Camera.main;
            if (!camera)
            {
                return null;
            }

            var point = camera.WorldToScreenPoint(world);
            if (point.z <= 0f)
            {
                return null;
            }
            return new Vector2(point.x, point.y);
        }

        public GoalTextEffect GoalText(Transform target, string line)
        {
            var goalText = Instantiate(GoalTextPrefab, transform).GetComponent<GoalTextEffect>();
            goalText.Initialize(target, line, goalText.StartingImageColor);
            return goalText;
        }
    }
}
