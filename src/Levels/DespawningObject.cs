/*
 * Removes this component once its object has stayed off camera for longer than Delay after being
 * seen at least once, raising OnDespawn just before. Each frame the position is projected into the
 * main camera's viewport and tested against the screen edges, widened by the margins.
 */
using FullInspector;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels
{
    public class DespawningObject : BaseBehavior
    {
        [InspectorCategory("Setup")]
        public float Delay = 10f;

        [InspectorCategory("Setup")]
        public float VerticalMargin = 0.01f;

        [InspectorCategory("Setup")]
        public float HorizontalMargin = 0.02f;

        [InspectorCategory("Debug")]
        public bool Visible;

        public SafeEvent OnDespawn = new SafeEvent();

        private float lastVisibleTime;
        private MeshRenderer[] meshRenderers;
        private SkinnedMeshRenderer[] skinnedMeshRenderers;

        protected override void Awake()
        {
            base.Awake();
            
            meshRenderers = GetComponentsInChildren<MeshRenderer>();
            skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

            // A negative value means the object has not been seen yet, so an object that never
            // comes into view is never despawned.
            lastVisibleTime = -1f;
            Visible = false;
        }

        private void Update()
        {            
            Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
            // z > 0 means the point is in front of the camera; with HorizontalMargin 0.02, any x
            // between -0.02 and 1.02 counts as on screen.
            Visible = pos.z > 0f && pos.x > -HorizontalMargin && pos.x < 1f + HorizontalMargin && pos.y > -VerticalMargin && pos.y < 1f + VerticalMargin;

            if (Visible)
            {
                lastVisibleTime = Time.time;
            }

            // Example: with Delay 10 and the last visible frame at 5 seconds, despawn happens on
            // the first frame after 15 seconds.
            if (lastVisibleTime > 0f && Time.time - lastVisibleTime > Delay)
            {
                OnDespawn.Invoke();
                Destroy(this);
            }
        }
    }
}
