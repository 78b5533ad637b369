// Stand-in for UnityEngine.Component and Behaviour: the lifecycle state behind Awake/OnEnable/OnDisable/OnDestroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject go;
		// AddComponent sets the owner before the constructor runs, so a constructor may already use gameObject.
		protected Component() { go = GameObject.constructing; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go?.name; } set { if (go is object) go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// This is a plain string comparison, so a tag that is not defined just gives false here,
		/// while Unity reports an error for it.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return go.GetComponentInChildren(type, includeInactive); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return go.GetComponentsInParent(type, includeInactive); }
		public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return go.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }

		// Lifecycle hooks, driven by GameObject activation and Destroy. Behaviour adds the messages.
		internal virtual void Activated() { }
		internal virtual void Deactivated() { }
		internal virtual void OnRemoved() { }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (go.activeInHierarchy) Deactivated();
			DestroyComponent();
		}
		// OnDestroy (for woken behaviours) and removal; OnDisable has already been sent.
		internal void DestroyComponent()
		{
			if (destroyed) return;
			OnRemoved();
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public partial class Behaviour : Component
	{
		bool enabledSelf = true;
		internal bool awoken, live;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value) return;
				enabledSelf = value;
				if (destroyed || go is null || !go.activeInHierarchy || !awoken) return;
				if (value && !live) { live = true; Message("OnEnable"); }
				else if (!value && live) { live = false; Message("OnDisable"); }
			}
		}
		public bool isActiveAndEnabled { get { return live && !destroyed; } }

		internal virtual void Message(string method) { }

		internal override void Activated()
		{
			if (!awoken)
			{
				awoken = true;
				Message("Awake");
				if (destroyed || !go.activeInHierarchy) return;
			}
			if (enabledSelf && !live) { live = true; Message("OnEnable"); }
		}
		internal override void Deactivated()
		{
			if (live) { live = false; Message("OnDisable"); }
		}
		internal override void OnRemoved()
		{
			if (awoken) Message("OnDestroy");
		}
	}
}
