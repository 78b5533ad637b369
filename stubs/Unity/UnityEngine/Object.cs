// Stand-in for UnityEngine.Object: identity, Unity's null for destroyed objects, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public partial class Object
	{
		static int lastId;
		int id = Interlocked.Increment(ref lastId);
		string objectName = "";
		internal bool destroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			// Here two distinct destroyed objects compare equal. Unity treats a dead object as
			// equal only to a real null, and compares two non-null references by instance ID, so
			// they differ there.
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroy takes effect at the end of the frame (or after t seconds of scaled time), as in Unity.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			EngineHost.ScheduleDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity refuses
		/// to destroy assets unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (obj is null || obj.destroyed) return;
			obj.DestroyNow();
		}
		// Marks the object dead; GameObject and Component add the messages and the hierarchy.
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is object) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			var all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var o in EngineHost.LiveObjects())
			{
				if (!type.IsInstanceOfType(o)) continue;
				if (o is GameObject g && !g.activeInHierarchy) continue;
				if (o is Component c && !c.gameObject.activeInHierarchy) continue;
				list.Add(o);
			}
			// The array has the asked element type, as Unity's does, so `as X[]` works on it.
			var result = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(result);
			return result;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, t => { t.position = position; t.rotation = rotation; });
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		static Object Clone(Object original, Action<Transform> place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go is null)
			{
				// MemberwiseClone leaves reference-type fields shared with the original, whereas
				// Unity's copy duplicates serialized fields.
				var copy = (Object)original.MemberwiseClone();
				copy.Renew(original.name + "(Clone)");
				return copy;
			}
			var clone = go.CloneHierarchy(place);
			if (original is Component comp)
				return clone.GetComponents<Component>()[Array.IndexOf(go.GetComponents<Component>(), comp)];
			return clone;
		}
		// A memberwise copy gets its own identity.
		internal void Renew(string newName)
		{
			id = Interlocked.Increment(ref lastId);
			objectName = newName;
			destroyed = false;
		}
	}
}
