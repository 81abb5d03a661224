/*
 * Plays a camera intro by stepping through its child waypoints in order, holding each one for its
 * own Time. Start collects the waypoints, selects the first one, registers with
 * CrossingCamera.Instance and snaps the camera there. Each Waypoint coroutine then calls
 * NextWaypoint, which starts the next coroutine, so the chain runs until the last waypoint is
 * done.
 */
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Cameras
{
    public class CameraIntro : BaseBehavior
    {
        [InspectorCategory("Setup")]
        public bool AutoFinish;
        [InspectorCategory("Setup")]
        public float MoveInterpolation;
        [InspectorCategory("Setup")]
        public float LookInterpolation;

        [InspectorCategory("Debug")]
        public CameraIntroWaypoint CurrentWaypoint;
        [InspectorCategory("Debug")]
        public List<CameraIntroWaypoint> Waypoints = new List<CameraIntroWaypoint>();

        private void Start()
        {
            GetComponentsInChildren<CameraIntroWaypoint>(Waypoints);
            NextWaypoint();
            CrossingCamera.Instance.Intro = this;
            CrossingCamera.Instance.TeleportToIntro();
        }
        private IEnumerator Waypoint()
        {
            if (!CurrentWaypoint)
            {
                yield break;
            }
            yield return new WaitForSeconds(CurrentWaypoint.Time);
            NextWaypoint();
        }
        private void NextWaypoint()
        {
            // The index is -1 when nothing is selected or the current waypoint is not in the list,
            // so the increment lands on 0. With three waypoints the index runs 0, 1, 2; at 2 it is
            // >= Count - 1 and the intro ends. An empty list ends the intro at once.
            var index = -1;
            if (CurrentWaypoint)
            {
                index = Waypoints.IndexOf(CurrentWaypoint);
            }
            if (index >= Waypoints.Count - 1)
            {
                if (AutoFinish)
                {
                    CrossingCamera.Instance.FinishIntro();
                }
                return;
            }
            ++index;
            CurrentWaypoint = Waypoints[index];
            StartCoroutine(Waypoint());
        }
        private void OnDestroy()
        {
            if (CrossingCamera.Instance.Intro == this)
            {
                CrossingCamera.Instance.Intro = null;
            }
        }
    }
}
