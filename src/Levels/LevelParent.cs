/*
 * Tracks the single additive level scene by its name in loadedScene. Load unloads any earlier
 * level first. The loaded callback reports only the scene whose name matches, so other scenes that
 * load are ignored.
 */
using System.Collections.Generic;
using cydarel.Utilities;
using FullInspector;
using UnityEngine.SceneManagement;

namespace Crossing.Levels
{
    /// <summary>
    /// Loads one level scene at a time next to the menu scene and reports loads and unloads; a
    /// scene loads in the next frame.
    /// </summary>
    public class LevelParent : BaseBehavior
    {
        public static LevelParent Instance;

        [InspectorCategory("Setup")]
        public List<LevelInfo> Levels = new List<LevelInfo>();

        [InspectorCategory("Debug")]
        public Level LoadedLevel;

        public SafeEvent<Level> OnLoadLevel = new SafeEvent<Level>();
        public SafeEvent OnUnloadLevel = new SafeEvent();

        private string loadedScene;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            // Subscribed here and dropped in OnDestroy, so a destroyed parent gets no more
            // callbacks.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        public void Load(string sceneName)
        {
            Unload();

            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            loadedScene = sceneName;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == loadedScene)
            {
                // FindObjectOfType searches all loaded scenes, not only the scene that just
                // loaded.
                LoadedLevel = FindObjectOfType<Level>();
                OnLoadLevel.Invoke(LoadedLevel);
            }
        }

        public void Unload()
        {
            // With nothing loaded, no unload event is raised.
            if (loadedScene == null)
            {
                return;
            }

            // Listeners hear of the unload while LoadedLevel still refers to the old level, before
            // it is cleared.
            OnUnloadLevel.Invoke();
            SceneManager.UnloadScene(loadedScene);
            loadedScene = null;
            LoadedLevel = null;
        }
    }
}
