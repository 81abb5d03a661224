// Stand-in for the engine's player loop and editor: builds scenes, runs frames, feeds keys and resets the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	// Drives the stand-in engine headless: scenes, frames, keys, platform, logs.
	public static class Host
	{
		internal sealed class Slot { internal string name; }

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<(Object obj, float due)> Doomed = new List<(Object, float)>();
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static Slot Default, Kept;
		static readonly List<Slot> loaded = new List<Slot>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> toLoad = new List<string>();
		static readonly List<Component> pending = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static int depth;
		static float fixedTime;

		// Inactive root that never unloads: templates are built under it.
		public static Transform Prefabs { get; private set; }
		public static RuntimePlatform Platform { get; set; }
		public static bool IsEditor { get; set; }
		public static List<string> Logs { get; } = new List<string>();
		// The persistent data folder: the product's folder in the user's local application data; tests set one of their own.
		public static string DataPath { get; set; }
		internal static Slot NewRootSlot => loaded.Count > 0 ? loaded[loaded.Count - 1] : Default;

		static Host()
		{
			Reset();
		}

		// Destroys everything (running OnDestroy) and puts every setting back to its start.
		public static void Reset()
		{
			for (int pass = 0; pass < 3 && Objects.Count > 0; pass++)
				foreach (var go in Objects.ToArray()) if ((object)go.transform.parentT == null) DestroyNow(go);
			Objects.Clear(); Doomed.Clear(); pending.Clear(); coroutines.Clear(); loaded.Clear(); scenes.Clear(); toLoad.Clear();
			held.Clear(); down.Clear(); pressed.Clear(); Logs.Clear();
			depth = Time.frameCount = 0;
			fixedTime = Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.levelLoad = 0;
			(Default, Kept) = (new Slot(), new Slot { name = "DontDestroyOnLoad" });
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			Screen.SetResolution(1280, 720, false);
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			QualitySettings.SetQualityLevel(0);
			Random.rng = new System.Random(1);
			Platform = RuntimePlatform.LinuxPlayer;
			IsEditor = false;
			DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Application.productName);
			Prefabs = new GameObject("Prefabs") { active = false, slot = Kept }.transform;
			Physics.ResetState();
			Camera.ResetState();
			Backend.GameBackend.Reset();
		}

		// Runs build; the Awake of what it adds waits until it returns, then runs in creation order.
		public static void Build(Action build)
		{
			depth++;
			try { build(); }
			finally
			{
				if (--depth == 0)
					while (pending.Count > 0)
					{
						var batch = pending.ToArray();
						pending.Clear();
						foreach (var c in batch) c.queued = false;
						foreach (var c in batch) if (c && c.go.activeInHierarchy) Wake(c);
					}
			}
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Queues the scene: it is built at the start of the next frame.
		internal static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name)) throw new ArgumentException("No scene registered as '" + name + "'.", nameof(name));
			toLoad.Add(name);
		}

		static void BuildScenes()
		{
			var names = toLoad.ToArray();
			toLoad.Clear();
			foreach (var name in names)
			{
				loaded.Add(new Slot { name = name });
				Time.levelLoad = Time.time;
				Build(scenes[name]);
				SceneManagement.SceneManager.Loaded(name);
			}
		}

		internal static bool UnloadScene(string name)
		{
			var gone = loaded.FindAll(s => s.name == name);
			loaded.RemoveAll(s => s.name == name);
			foreach (var go in Objects.ToArray())
				if ((object)go.transform.parentT == null && gone.Contains(go.slot)) DestroyNow(go);
			return gone.Count > 0;
		}

		// One frame: keys, time, the scenes loaded in the last frame, Start, fixed steps (FixedUpdate, physics), Update, coroutines, LateUpdate,
		// end-of-frame coroutines, then the deferred Destroy calls that are due.
		public static void Frame(float dt = 1 / 60f)
		{
			down = new HashSet<KeyCode>(pressed);
			pressed.Clear();
			Time.frameCount++;
			Time.unscaledTime += Time.unscaledDeltaTime = dt;
			float delta = Time.deltaTime = dt * Time.timeScale;
			Time.time += delta;
			BuildScenes();

			foreach (var b in Behaviours())
				if (b && !b.started && b.awoken && b.enabled && b.go.activeInHierarchy)
				{
					b.started = true;
					Call(Find(b.GetType(), "Start"), b);
				}

			fixedTime += delta;
			Time.deltaTime = Time.fixedDeltaTime;
			while (Time.fixedDeltaTime > 0 && fixedTime >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedTime -= Time.fixedDeltaTime;
				Phase("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = delta;

			Phase("Update");
			Resume(false);
			Phase("LateUpdate");
			Resume(true);

			for (List<(Object obj, float due)> now; (now = Doomed.FindAll(d => d.due <= Time.time + 1e-5f)).Count > 0;)
			{
				Doomed.RemoveAll(d => d.due <= Time.time + 1e-5f);
				foreach (var d in now) DestroyNow(d.obj);
			}
		}

		// Frames of dt until that much unscaled time has passed.
		public static void Run(float seconds, float dt = 1 / 60f)
		{
			for (int n = (int)Math.Ceiling(seconds / dt - 1e-3); n > 0; n--) Frame(dt);
		}

		public static void Press(KeyCode key) { if (held.Add(key)) pressed.Add(key); }
		public static void Release(KeyCode key) { held.Remove(key); }

		public static void Tap(KeyCode key)
		{
			Press(key);
			Frame();
			Release(key);
		}

		public static void Click(Button button)
		{
			if (button && button.interactable && button.gameObject.activeInHierarchy) button.onClick.Invoke();
		}

		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			foreach (var go in Objects) foreach (var c in go.components) if (c is Behaviour b) list.Add(b);
			return list;
		}

		static void Phase(string name)
		{
			foreach (var b in Behaviours())
			{
				var m = Find(b.GetType(), name);
				if (m != null && b.started && b.enabled && b && b.go.activeInHierarchy) Call(m, b);
			}
		}

		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			if (depth > 0)
			{
				if (!c.queued) pending.Add(c);
				c.queued = true;
			}
			else
			{
				c.awoken = true;
				Call(Find(c.GetType(), "Awake"), c);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (!o || o.dying || o is Transform) return;
			o.dying = true;
			if (o is GameObject go)
			{
				foreach (var c in go.components.ToArray()) DestroyNow(c);
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.go);
				go.transform.parentT?.children.Remove(go.transform);
				go.transform.destroyed = true;
				Objects.Remove(go);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b) StopCoroutines(b);
				if (c.awoken) Call(Find(c.GetType(), "OnDestroy"), c);
				c.go.components.Remove(c);
			}
			o.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var co in coroutines) if (ReferenceEquals(co.owner, owner)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			try { co.done = !co.routine.MoveNext(); }
			catch (Exception e)
			{
				co.done = true;
				Debug.LogException(e);
			}
			if (co.done) return;
			co.wait = co.routine.Current;
			co.frame = Time.frameCount;
			if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
		}

		// Steps the coroutines waiting for this point of the frame (endOfFrame: WaitForEndOfFrame; else the rest).
		static void Resume(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (!co.owner || !co.owner.go.activeInHierarchy) co.done = true;
				if (co.done) continue;
				bool eof = co.wait is WaitForEndOfFrame;
				if (endOfFrame ? eof : !eof && co.frame < Time.frameCount && (!(co.wait is WaitForSeconds) || Time.time >= co.until - 1e-5f))
					Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		// The method of that name (no parameter, or at most one for messages), public or not, most derived first.
		internal static MethodInfo Find(Type type, string name, bool message = false)
		{
			if (methods.TryGetValue((type, name, message), out var found)) return found;
			const BindingFlags all = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; found == null && t != null; t = t.BaseType)
				found = Array.Find(t.GetMethods(all), m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (message ? 1 : 0));
			return methods[(type, name, message)] = found;
		}

		// Invokes a script method (if any); an exception it throws is logged, as the engine does.
		internal static object Call(MethodInfo method, object target, params object[] args)
		{
			try { return method?.Invoke(target, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}
