// Stand-in for the engine's base Object: identity that treats destroyed objects as null, Destroy, Instantiate and the finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Base of every engine object; a destroyed one compares equal to null.
	public class Object
	{
		internal bool destroyed, dying;

		public virtual string name { get; set; }

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => ReferenceEquals(this, o) || o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();

		// Destroyed at the end of the frame, or after t seconds of scaled time.
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj) Host.Doomed.Add((obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

		public static T FindObjectOfType<T>() where T : Object
		{
			var all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Objects and components on active objects, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (var go in Host.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) found.Add(g);
				foreach (var c in go.components) if (c is T t) found.Add(t);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, null, position, rotation); }
		// Under parent, at the same local pose the original has.
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, null, null); }

		// Clones a GameObject, or a component with its GameObject.
		static T Clone<T>(T original, Transform parent, Vector3? pos, Quaternion? rot) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? ((Component)(object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(object, object)>();
			Host.Build(() =>
			{
				var t = Copy(src, map, pairs).transform;
				t.gameObject.name = src.name + "(Clone)";
				if (parent) t.SetParent(parent, false);
				else
				{
					t.position = pos ?? src.transform.position;
					t.rotation = rot ?? src.transform.rotation;
				}
				foreach (var (s, d) in pairs) CopyFields(s, d, map);
			});
			return (T)map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<(object, object)> pairs)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, active = src.active };
			if (src.transform is RectTransform) go.AddComponent<RectTransform>();
			Transform s = src.transform, t = go.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			map[src] = go;
			map[s] = t;
			foreach (var c in src.components.ToArray())
			{
				if (c is Transform) continue;
				var n = go.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (var child in s.children.ToArray()) Copy(child.gameObject, map, pairs).transform.SetParent(t, false);
			return go;
		}

		// Copies the serialised instance fields: public or [SerializeField], not [NonSerialized], not readonly.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			const BindingFlags all = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = src.GetType(); t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(all))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField))))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				// A null field stays null in the clone. The engine's serializer instead gives null
				// arrays, lists and serializable-class fields an empty or default-constructed
				// value on the copy.
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a:
					var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
				case IList l:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) list.Add(CopyValue(e, map));
					return list;
			}
			if (v.GetType().IsValueType) return v;
			var copy = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, copy, map);
			return copy;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType && t.Assembly == typeof(Object).Assembly
				|| t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
		}
	}
}
