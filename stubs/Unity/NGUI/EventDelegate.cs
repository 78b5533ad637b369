// Stand-in for NGUI's EventDelegate: a callback, or a method named on a MonoBehaviour and found by reflection, that Execute runs.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// The target and method named in the inspector are serialized: a clone's delegate calls the clone.
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;

	readonly Callback mCallback;
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	// Runs the delegate; false when there is nothing to run (no callback, or a destroyed target).
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(mMethodName, flags, null, System.Type.EmptyTypes, null);
			if (method == null) continue;
			try { method.Invoke(mTarget, null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			return true;
		}
		return false;
	}

	// Runs every delegate of the list in order; one-shot ones are taken out once they ran.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	// Appends the callback, also when the list already holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	// Makes the callback the list's only delegate.
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}
}
