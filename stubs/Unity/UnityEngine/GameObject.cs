// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), hierarchy cloning and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad, isAsset, inPhysics;
		internal int seq;
		bool self = true;
		/// <summary>
		/// The layer is a plain field with no range check, where Unity rejects a layer outside 0 to
		/// 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// The tag is a plain field that takes any string, where Unity throws when a tag that is
		/// not defined in the project is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)CreateComponent(typeof(Transform));
			EngineHost.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get { return self && !destroyed && (transform.parent is null ? !isAsset : transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// This only compares strings, so a tag that is not defined simply gives false; Unity logs
		/// an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (self == value || destroyed) return;
			var was = activeInHierarchy;
			self = value;
			ActiveChanged(was);
		}
		// Sends Awake/OnEnable or OnDisable over the subtree when activeInHierarchy changed from `was`.
		internal void ActiveChanged(bool was)
		{
			var now = activeInHierarchy;
			if (was == now) return;
			if (now) Activate(); else Deactivate();
		}
		internal void Activate()
		{
			foreach (var c in components.ToArray())
			{
				if (!activeInHierarchy) return;
				if (!c.destroyed && c.gameObject == this) c.Activated();
			}
			foreach (var t in transform.children.ToArray())
				if (t.gameObject.self && activeInHierarchy && t.parent == transform) t.gameObject.Activate();
		}
		internal void Deactivate()
		{
			foreach (var c in components.ToArray()) if (!c.destroyed) c.Deactivated();
			foreach (var t in transform.children.ToArray())
				if (t.gameObject.self) t.gameObject.Deactivate();
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) Deactivate();
			DestroyTree();
			transform.SetParentRaw(null);
		}
		void DestroyTree()
		{
			foreach (var c in components.ToArray()) c.DestroyComponent();
			destroyed = true;
			foreach (var t in transform.children.ToArray()) t.gameObject.DestroyTree();
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			var c = CreateComponent(type);
			if (activeInHierarchy) c.Activated();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(FindType(className, typeof(Component))); }

		[ThreadStatic] internal static GameObject constructing;
		internal Component CreateComponent(Type type)
		{
			Component c;
			var outer = constructing;
			constructing = this;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { constructing = outer; }
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.Register(mb);
			if (c is Rigidbody2D || c is Collider2D) EngineHost.JoinPhysics(this);
			return c;
		}
		internal static Type FindType(string name, Type baseType)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var t in types) if (t != null && (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t)) return t;
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { var l = new List<Component>(); Collect(type, l); return l.ToArray(); }
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in components) if (c is T t && !c.destroyed) results.Add(t); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var t in transform.children)
			{
				c = t.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var l = new List<Component>(); CollectChildren(type, l, includeInactive); return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			var l = new List<Component>();
			CollectChildren(typeof(T), l, includeInactive);
			results.Clear();
			foreach (var c in l) results.Add((T)(object)c);
		}
		void Collect(Type type, List<Component> into)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) into.Add(c);
		}
		void CollectChildren(Type type, List<Component> into, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			Collect(type, into);
			foreach (var t in transform.children) t.gameObject.CollectChildren(type, into, includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var l = new List<Component>();
			for (var t = transform; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.Collect(type, l);
			return l.ToArray();
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInParent(typeof(T), includeInactive), c => (T)(object)c); }

		// Messages go to every MonoBehaviour of the object, enabled or not, as in Unity.
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			var any = Deliver(methodName, parameter);
			foreach (var t in transform.children.ToArray()) any |= t.gameObject.Broadcast(methodName, parameter);
			return any;
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var any = false;
			for (var t = transform; t != null; t = t.parent) any |= t.gameObject.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		internal bool Deliver(string methodName, object value)
		{
			var any = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Messages.Send(mb, methodName, value, value != null);
			return any;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				var first = path.Split('/')[0];
				foreach (var g in EngineHost.LiveGameObjects())
				{
					if (g.transform.parent != null || g.name != first || !g.activeInHierarchy) continue;
					var t = path == first ? g.transform : g.transform.Find(path.Substring(first.Length + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var g in EngineHost.LiveGameObjects()) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// An undefined tag just finds nothing and returns null in this stub, unlike Unity, which
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var g in EngineHost.LiveGameObjects()) if (g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var l = new List<GameObject>();
			foreach (var g in EngineHost.LiveGameObjects()) if (g.tag == tag && g.activeInHierarchy) l.Add(g);
			return l.ToArray();
		}
		/// <summary>
		/// This gives an empty object carrying only its Transform, named after the enum value.
		/// Unity also adds a mesh filter, a mesh renderer and a matching collider to a primitive.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

		// Instantiate: the clone tree is built inactive, fields are copied as Unity's serializer would, then it wakes.
		internal GameObject CloneHierarchy(Action<Transform> place)
		{
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(map);
			clone.name = name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform)) FieldCopier.Copy(src, (Component)pair.Value, map);
			clone.transform.localPosition = transform.position;
			clone.transform.localRotation = transform.rotation;
			place?.Invoke(clone.transform);
			if (clone.activeInHierarchy) clone.Activate();
			return clone;
		}
		GameObject CloneTree(Dictionary<Object, Object> map)
		{
			var c = new GameObject(name) { layer = layer, tag = tag, self = self, hideFlags = hideFlags };
			map[this] = c;
			var t = transform;
			c.transform.localPosition = t.localPosition; c.transform.localRotation = t.localRotation; c.transform.localScale = t.localScale;
			foreach (var comp in components)
			{
				if (comp.destroyed) continue;
				map[comp] = comp is Transform ? c.transform : c.CreateComponent(comp.GetType());
			}
			foreach (var child in t.children)
			{
				if (child.gameObject.destroyed) continue;
				var cc = child.gameObject.CloneTree(map);
				cc.transform.SetParentRaw(c.transform);
			}
			return c;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
