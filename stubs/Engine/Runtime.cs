// Stand-in for the engine's runtime services: Time, Input, Screen, Application, QualitySettings, Debug, attributes and SceneManager.
using System;

namespace UnityEngine
{
	// Clock advanced by Host.Frame.
	public static class Time
	{
		internal static float levelLoad;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad => time - levelLoad;
	}

	// Keys held and pressed through Host.Press, Host.Release and Host.Tap.
	public static class Input
	{
		public static bool GetKey(KeyCode key) => Host.held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => Host.down.Contains(key);
	}

	public enum KeyCode
	{
		Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, Q = 113, S = 115, W = 119,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer }

	// What the program runs on, as the host sets it.
	public static class Application
	{
		public static RuntimePlatform platform => Host.Platform;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool isEditor => Host.IsEditor;
		public static string productName => "Crossing";
		public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public static class QualitySettings
	{
		static int level;

		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, 5); }
	}

	// Prints messages and keeps them in Host.Logs.
	public static class Debug
	{
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Write("Error: " + message); }

		public static void LogException(Exception exception)
		{
			Host.Logs.Add("Exception: " + exception.GetType().Name + ": " + exception.Message);
			Console.WriteLine("Exception: " + exception);
		}

		static void Write(string line)
		{
			Host.Logs.Add(line);
			Console.WriteLine(line);
		}
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }

	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}
}

namespace UnityEngine.Serialization
{
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	// Loads the scenes registered with Host.RegisterScene.
	public static class SceneManager
	{
		// Raised once a scene has loaded: after the Awake of its objects, before their Start.
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void Loaded(string sceneName) { sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Additive); }

		// The scene loads beside the others in the next frame; unknown names throw ArgumentException.
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.LoadScene(sceneName); }

		// Destroys the scene's root objects at once; false when no scene of that name is loaded.
		public static bool UnloadScene(string sceneName) => Host.UnloadScene(sceneName);
	}
}
