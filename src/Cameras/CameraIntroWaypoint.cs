/*
 * Marks an intro stop with its dwell Time and destroys any Camera on it or its children in Awake.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Cameras
{
    public class CameraIntroWaypoint : MonoBehaviour
    {
        public float Time;

        private void Awake()
        {
            Camera camera = GetComponentInChildren<Camera>();
            if (camera)
            {
                Destroy(camera);
            }
        }
    }
}
