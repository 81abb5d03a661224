// Stand-in for the engine's Transform: hierarchy, sibling order, and world pose from positions and rotations (no scale).
using System.Collections.Generic;

namespace UnityEngine
{
	// Position, rotation and place in the hierarchy of a GameObject.
	public class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root => (object)parentT == null ? this : parentT.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 position
		{
			get { return (object)parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
		public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public int GetSiblingIndex() => (object)parentT == null ? 0 : parentT.children.IndexOf(this);
		public void SetAsFirstSibling() { MoveTo(0); }
		public void SetAsLastSibling() { MoveTo(-1); }

		void MoveTo(int index)
		{
			if ((object)parentT == null) return;
			var list = parentT.children;
			list.Remove(this);
			list.Insert(index < 0 ? list.Count : index, this);
		}

		// Moves this under p (null: a root in the scene of its old root), as the last child.
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (ReferenceEquals(p, parentT)) return;
			for (var t = p; (object)t != null; t = t.parentT) if (t == this) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			var slot = root.go.slot;
			parentT?.children.Remove(this);
			parentT = p;
			if ((object)p == null) go.slot = slot;
			else p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			go.ActiveChanged(was);
		}

		internal void ReplaceWith(Transform t)
		{
			t.go = go;
			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.parentT = parentT;
			t.children = children;
			foreach (var child in children) child.parentT = t;
			if ((object)parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
			go.components[go.components.IndexOf(this)] = t;
			go.transform = t;
			destroyed = true;
		}
	}

	// The Transform of UI objects; added with AddComponent, it replaces the plain Transform.
	public class RectTransform : Transform { }
}
