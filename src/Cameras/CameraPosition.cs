/*
 * Describes one camera preset that CrossingCamera reads: fixed or car-relative placement, look-at
 * offsets, easing and occlusion layers. Awake removes any Camera on the object. Start adds the
 * preset to CrossingCamera.Instance.Positions and makes it current when Default is set. OnDestroy
 * removes it again.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Cameras
{
    public class CameraPosition : BaseBehavior
    {
        public enum CameraPositionGroup
        {
            Default,
            CarIngame,
            CarDead,
            CarPaused,
            CarGoal,
            CarSlomo
        }

        [InspectorCategory("Setup")]
        public string Name;
        [InspectorCategory("Setup")]
        public CameraPositionGroup Group;
        [InspectorCategory("Setup")]
        public Vector3 AbsoluteOffset;
        [InspectorCategory("Setup")]
        public Vector3 RelativeOffset;
        [InspectorCategory("Setup")]
        public Vector3 RelativeLookAtOffset;
        [InspectorCategory("Setup")]
        public float VelocityLookAtOffsetStrength;
        [InspectorCategory("Setup")]
        public float VelocityMaxLookAtOffset;
        [InspectorCategory("Setup")]
        public bool UseWorldUp = true;
        [InspectorCategory("Setup")]
        public float LookInterpolation;
        [InspectorCategory("Setup")]
        public float MoveInterpolation;
        [InspectorCategory("Setup")]
        public bool FixedPosition;
        [InspectorCategory("Setup")]
        public bool FixedRotation;
        [InspectorCategory("Setup")]
        public bool Default;
        [InspectorCategory("Setup")]
        public int Index;
        [InspectorCategory("Setup")]
        public LayerMask OcculdingLayers;

        protected override void Awake()
        {
            base.Awake();

            var camera = GetComponent<Camera>();
            if (camera)
            {
                Destroy(camera);
            }
        }
        private void Start()
        {
            // When several presets have Default set, the one whose Start runs last stays current.
            if (Default)
            {
                CrossingCamera.Instance.Position = this;
            }
            CrossingCamera.Instance.Positions.Add(this);
            // Sorting again after each add keeps the list ordered by Index. That order sets the
            // cycle order of ChangePosition() and decides which preset a group lookup picks first.
            // List.Sort is unstable, so presets with equal Index values have no fixed order.
            CrossingCamera.Instance.Positions.Sort((CameraPosition a, CameraPosition b) => {
                return a.Index.CompareTo(b.Index);
            });
        }
        private void OnDestroy()
        {
            // Clears the camera's current preset only if it is this one, and the camera then falls
            // back to its default easing.
            if (CrossingCamera.Instance.Position == this)
            {
                CrossingCamera.Instance.Position = null;
            }
            CrossingCamera.Instance.Positions.Remove(this);
        }
    }
}
