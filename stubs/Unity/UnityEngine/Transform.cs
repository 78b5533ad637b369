// Stand-in for UnityEngine.Transform: the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public partial class Transform : Component, IEnumerable
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		protected Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT is null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT is null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT is null ? lr : parentT.rotation * lr; }
			set { lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

		public Matrix4x4 localToWorldMatrix
		{
			get { var m = Matrix4x4.TRS(lp, lr, ls); return parentT is null ? m : parentT.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT is object) p = parentT.InverseTransformPoint(p);
			var q = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
		public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.World ? t : TransformDirection(t); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space relativeTo)
		{
			var q = Quaternion.Euler(euler);
			if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p is object && p.IsChildOf(this))) return;
			Vector3 wp = position, wl = lossyScale;
			Quaternion wr = rotation;
			var was = go.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p is null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(wl.x, ps.x), Div(wl.y, ps.y), Div(wl.z, ps.z));
			}
			go.ActiveChanged(was);
		}
		// Moves the transform under p without messages or world-position fixes.
		internal void SetParentRaw(Transform p)
		{
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
		}
		public Transform root { get { var t = this; while (t.parentT is object) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public bool IsChildOf(Transform p)
		{
			for (var t = this; t is object; t = t.parentT) if (t == p) return true;
			return false;
		}
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.children) if (c.go.name == part && !c.destroyed) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public void DetachChildren() { foreach (var c in children.ToArray()) c.parent = null; }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public int GetSiblingIndex() { return parentT is null ? EngineHost.RootIndex(this) : parentT.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub, whereas Unity's SetSiblingIndex also
			// reorders root objects within the scene.
			if (parentT is null) return;
			var l = parentT.children;
			l.Remove(this);
			l.Insert(System.Math.Max(0, System.Math.Min(index, l.Count)), this);
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
