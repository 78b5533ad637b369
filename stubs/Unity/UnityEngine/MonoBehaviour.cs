// Stand-in for UnityEngine.MonoBehaviour: message methods found by name (private too), coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();
		public bool useGUILayout = true;

		internal override void Message(string method) { Messages.Send(this, method, null, false); }
		internal override void Deactivated()
		{
			base.Deactivated();
			StopAllCoroutines();
		}
		internal override void OnRemoved()
		{
			base.OnRemoved();
			StopAllCoroutines();
			CancelInvoke();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (destroyed || go is null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.Start(this, routine, null);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var e = (IEnumerator)Messages.Invoke(this, m, value);
			var c = e == null ? null : StartCoroutine(e);
			if (c != null) c.methodName = methodName;
			return c;
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in routines.ToArray()) if (c.routine == routine) Scheduler.Stop(c);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) Scheduler.Stop(routine); }
		public void StopCoroutine(string methodName)
		{
			foreach (var c in routines.ToArray()) if (c.methodName == methodName) Scheduler.Stop(c);
		}
		public void StopAllCoroutines() { foreach (var c in routines.ToArray()) Scheduler.Stop(c); }

		public void Invoke(string methodName, float time) { Scheduler.AddTimer(this, methodName, time, 0f); }
		/// <summary>
		/// repeatRate reaches AddTimer unchecked, so a rate of 0 makes the same call that Invoke
		/// makes; Unity throws for a repeat rate at or below 0.00001.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddTimer(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelTimers(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelTimers(this, methodName); }
		public bool IsInvoking() { return Scheduler.HasTimer(this, null); }
		public bool IsInvoking(string methodName) { return Scheduler.HasTimer(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	// Finds message methods by name up the class chain (private ones too) and calls them, logging what they throw.
	internal static class Messages
	{
		static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			return cache.GetOrAdd((type, name), key =>
			{
				var list = new List<MethodInfo>();
				for (var t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
							&& !list.Exists(o => o.GetParameters().Length == m.GetParameters().Length))
							list.Add(m);
				return list.ToArray();
			});
		}
		internal static MethodInfo Find(Type type, string name, bool hasArg)
		{
			MethodInfo none = null, one = null;
			foreach (var m in Candidates(type, name)) if (m.GetParameters().Length == 0) none = m; else one = m;
			return hasArg ? one ?? none : none ?? one;
		}
		internal static bool Has(Type type, string name) { return Candidates(type, name).Length > 0; }

		// Calls the method if the target has it; true when it had one.
		internal static bool Send(object target, string name, object arg, bool hasArg)
		{
			var m = Find(target.GetType(), name, hasArg);
			if (m == null) return false;
			var result = Invoke(target, m, arg);
			if (result is IEnumerator e && target is MonoBehaviour mb && mb.go is object && mb.go.activeInHierarchy)
				Scheduler.Start(mb, e, null);
			return true;
		}
		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				var pt = ps[0].ParameterType;
				args = new[] { arg != null || !pt.IsValueType ? arg : Activator.CreateInstance(pt) };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}
	}
}
