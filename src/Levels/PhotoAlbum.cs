/*
 * Renders a small still of each score event with an off-screen camera and reads it into a
 * Texture2D on the event. The camera objects stay until ClearCameras. DumpScreenshots writes the
 * photos of LevelScore's events as PNG files in the persistent data folder, numbered by their
 * index in Events, and ClearScreenshots drops the textures from the events.
 */
using System.Collections.Generic;
using System.IO;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// Photographs score events with a camera placed at each, into ScoreEvent.Screenshot.
    /// </summary>
    public class PhotoAlbum : BaseBehavior
    {
        public static PhotoAlbum Instance;

        [InspectorCategory("Setup")]
        public int Width = 320;

        [InspectorCategory("Setup")]
        public int Height = 180;

        private readonly List<GameObject> cameras = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void TakePhoto(ScoreEvent scoreEvent)
        {
            // The camera looks down at the event from above and behind.
            GameObject cameraObject = new GameObject("PhotoCamera");
            // Example: an event at (10, 0, 20) puts the camera at (10, 4, 14), 4 up and 6 back
            // along world Z, aimed at the event.
            cameraObject.transform.position = scoreEvent.Position + new Vector3(0f, 4f, -6f);
            cameraObject.transform.rotation = Quaternion.LookRotation(scoreEvent.Position - cameraObject.transform.position);
            cameras.Add(cameraObject);

            Camera photoCamera = cameraObject.AddComponent<Camera>();
            // Disabled so it renders only on the explicit Render call below, not every frame.
            photoCamera.enabled = false;
            // The third argument is the depth buffer size in bits.
            RenderTexture renderTexture = new RenderTexture(Width, Height, 24);
            photoCamera.targetTexture = renderTexture;
            photoCamera.Render();

            // ReadPixels reads the active render texture.
            RenderTexture active = RenderTexture.active;
            RenderTexture.active = renderTexture;
            scoreEvent.Screenshot = new Texture2D(Width, Height);
            scoreEvent.Screenshot.ReadPixels(new Rect(0, 0, Width, Height), 0, 0);
            scoreEvent.Screenshot.Apply();
            // Restoring the previously active texture leaves later reads and rendering as they
            // were.
            RenderTexture.active = active;
            // The target is detached before the render texture is destroyed, so the camera keeps
            // no reference to it.
            photoCamera.targetTexture = null;
            Destroy(renderTexture);
        }

        public void ClearCameras()
        {
            cameras.ForEach(c => Destroy(c));
            cameras.Clear();
        }

        public void DumpScreenshots()
        {
            List<ScoreEvent> events = LevelScore.Instance.Events;
            for (int i = 0; i < events.Count; i++)
            {
                if (events[i].Screenshot)
                {
                    // Events without a photo are skipped but keep their index, so the file numbers
                    // can have gaps.
                    File.WriteAllBytes(Application.persistentDataPath + "/screenshot_" + i + ".png", events[i].Screenshot.EncodeToPNG());
                }
            }
        }

        public void ClearScreenshots()
        {
            LevelScore.Instance.Events.ForEach(e => e.Screenshot = null);
        }
    }
}
