/*
 * Shows a pooled dialog bubble that follows a world transform or a fixed world point and eases
 * toward its projected interface position. After DestroyTime seconds it returns itself to
 * EffectInterface's DialogPool. An Initialize overload sets the text, colors and target and resets
 * the timer, so a reused instance starts afresh.
 */
using Crossing.Levels.Traffic;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Effects
{
    public class DialogEffect : MonoBehaviour
    {
        public float DestroyTime;
        public float Interpolation;
        public Transform TargetTransform;
        public Vector3 TargetPosition;
        public Vector3 TargetPositionOffset;
        public Vector2 Offset;

        [Header("Tweens")]
        public Color StartingImageColor;
        public Color StartingTextColor;

        private Vector2 desiredPosition;
        private RectTransform rectTransform;
        private Image image;
        private Text text;
        private float time;

        protected virtual void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            text = GetComponentInChildren<Text>();
            image = GetComponentInChildren<Image>();
        }
        public void Initialize(Transform target, string line, Color color)
        {
            TargetTransform = target;
            // The easing target starts at the bubble's current place, so it stays put until a
            // projection succeeds.
            desiredPosition = rectTransform.localPosition;
            text.text = line;
            time = 0;
            text.color = StartingTextColor;
            image.color = color;
        }
        public void Initialize(Vector3 position, string line, Color color)
        {
            TargetTransform = null;
            TargetPosition = position;
            desiredPosition = rectTransform.localPosition;
            text.text = line;
            time = 0;
            text.color = StartingTextColor;
            image.color = color;
        }
        private void Update()
        {
            time += Time.deltaTime;
            if (time > DestroyTime)
            {
                EffectInterface.Instance.DialogPool.FastDestroy(gameObject);
                return;
            }
            if (TargetTransform)
            {
                // A live transform overrides TargetPosition every frame, and TargetPositionOffset
                // applies only in this case.
                TargetPosition = TargetTransform.position + TargetPositionOffset;
            }
            var desiredPosition = EffectInterface.Instance.WorldToInterfacePosition(TargetPosition);
            // With no projected value the last target is kept; Offset is added in interface space.
            if (desiredPosition.HasValue) {
                this.desiredPosition = desiredPosition.Value + Offset;
            }
            // Closes an Interpolation*deltaTime fraction of the gap each frame; the Vector2 target
            // converts with z = 0.
            rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, this.desiredPosition, Interpolation * Time.deltaTime);
        }
    }
}
