// Stand-in for the engine's scene objects: GameObject, Component, Behaviour, MonoBehaviour and coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// A node of the scene: name, layer, tag, active flag, a Transform and components.
	public sealed class GameObject : Object
	{
		public int layer;
		public string tag = "Untagged";
		internal bool active = true;
		internal Host.Slot slot;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			slot = Host.NewRootSlot;
			transform = new Transform { go = this };
			components.Add(transform);
			Host.Objects.Add(this);
		}

		public Transform transform { get; internal set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && ((object)transform.parentT == null || transform.parentT.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			ActiveChanged(was);
		}

		// Wakes what became active, stops the coroutines of what became inactive.
		internal void ActiveChanged(bool was)
		{
			if (activeInHierarchy != was) Walk(!was);
		}

		void Walk(bool wake)
		{
			foreach (var c in components.ToArray())
				if (wake) Host.Wake(c);
				else if (c is MonoBehaviour b) Host.StopCoroutines(b);
			foreach (var child in transform.children.ToArray())
				if (!wake || child.go.active) child.go.Walk(wake);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(transform)) transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
				return transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy) Host.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default(T);
		}

		// Searches this object and its children, skipping inactive ones (by activeSelf) unless told not to.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			results.Clear();
			Collect(results, false);
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !active) return;
			foreach (var c in components) if (c is T t) found.Add(t);
			foreach (var child in transform.children) child.go.Collect(found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; (object)t != null; t = t.parentT)
				foreach (var c in t.go.components) if (c is T found) return found;
			return default(T);
		}

		// Calls the method (no parameter or one) on every MonoBehaviour of this object, enabled or not.
		public void SendMessage(string methodName, object value)
		{
			foreach (var c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c) continue;
				var m = Host.Find(c.GetType(), methodName, true);
				if (m == null) continue;
				var ps = m.GetParameters();
				if (ps.Length == 0) Host.Call(m, c);
				else if (value == null || ps[0].ParameterType.IsInstanceOfType(value)) Host.Call(m, c, value);
			}
		}
	}

	// A part of a GameObject.
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, queued, started;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(results); }
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	// A component that can be disabled; only enabled ones get Start and the updates.
	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	// Base of the scripts; runs coroutines.
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}

	// Resumes a coroutine after that many seconds of scaled time.
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes a coroutine after LateUpdate of the frame.
	public sealed class WaitForEndOfFrame { }
}
