// Stand-in for Unity's coroutine scheduler and yield instructions.
// Extension point: a yielded YieldInstruction (other than the built-in waits) is polled once a frame, after Update,
// through `protected internal virtual bool IsDone`; override it (WWW, AssetBundleCreateRequest...) to hold the
// coroutine until the work is done. A yielded IEnumerator runs as a nested routine (Thread Ninja's tasks can be one).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		protected internal virtual bool IsDone { get { return true; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public partial class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal float prog;
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : prog; } }
		public int priority { get; set; }
		/// <summary>
		/// Unity holds a scene load at progress 0.9 while this is false; LoadScene in EngineHost
		/// completes the operation without checking it.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		protected internal override bool IsDone { get { return done; } }
		internal void Complete() { prog = 1f; done = true; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Wait wait;
		internal int waitFrame, waitStep;
		internal float waitUntil;
		internal YieldInstruction waitOn;
		internal bool done;
		internal List<Coroutine> waiters;
		protected internal override bool IsDone { get { return done; } }
	}

	internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Other, Poll }

	internal static class Scheduler
	{
		internal static List<Coroutine> running = new List<Coroutine>();
		internal static List<Timer> timers = new List<Timer>();

		internal sealed class Timer { public MonoBehaviour owner; public string method; public float at, repeat; public bool dead; }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			owner.routines.Add(c);
			running.Add(c);
			Step(c);
			return c;
		}

		// Runs the routine until its next wait; nested IEnumerators run in place.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				var y = top.Current;
				c.waitFrame = Time.frameCount;
				c.waitOn = null;
				if (y is Coroutine other)
				{
					if (other.done) { c.wait = Wait.NextFrame; return; }
					c.wait = Wait.Other;
					(other.waiters ?? (other.waiters = new List<Coroutine>())).Add(c);
					return;
				}
				if (y is WaitForSeconds ws) { c.wait = Wait.Seconds; c.waitUntil = Time.time + ws.seconds; return; }
				if (y is WaitForEndOfFrame) { c.wait = Wait.EndOfFrame; return; }
				if (y is WaitForFixedUpdate) { c.wait = Wait.FixedUpdate; c.waitStep = EngineHost.fixedSteps; return; }
				if (y is IEnumerator nested && !(y is YieldInstruction)) { c.stack.Push(nested); continue; }
				if (y is YieldInstruction yi) { c.wait = Wait.Poll; c.waitOn = yi; return; }
				c.wait = Wait.NextFrame;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			if (c.done) return;
			c.done = true;
			c.owner.routines.Remove(c);
			var w = c.waiters;
			c.waiters = null;
			if (w != null) foreach (var x in w) if (!x.done && x.wait == Wait.Other) Step(x);
		}
		internal static void Stop(Coroutine c) { Finish(c); }

		// One pass over the routines waiting in the given phase of the frame.
		internal static void Resume(Wait phase)
		{
			foreach (var c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner == null) { Finish(c); continue; }
				bool ready;
				switch (c.wait)
				{
					case Wait.NextFrame: ready = phase == Wait.NextFrame && Time.frameCount > c.waitFrame; break;
					case Wait.Seconds: ready = phase == Wait.NextFrame && Time.frameCount > c.waitFrame && Time.time >= c.waitUntil; break;
					case Wait.Poll: ready = phase == Wait.NextFrame && Time.frameCount > c.waitFrame && Done(c); break;
					case Wait.EndOfFrame: ready = phase == Wait.EndOfFrame; break;
					case Wait.FixedUpdate: ready = phase == Wait.FixedUpdate && EngineHost.fixedSteps > c.waitStep; break;
					default: ready = false; break;
				}
				if (ready) Step(c);
			}
			running.RemoveAll(c => c.done);
		}
		static bool Done(Coroutine c)
		{
			try { return c.waitOn.IsDone; }
			catch (Exception e) { Debug.LogException(e); return true; }
		}

		internal static void AddTimer(MonoBehaviour owner, string method, float time, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelTimers(MonoBehaviour owner, string method)
		{
			foreach (var t in timers) if (t.owner == (object)owner && (method == null || t.method == method)) t.dead = true;
		}
		internal static bool HasTimer(MonoBehaviour owner, string method)
		{
			return timers.Exists(t => !t.dead && t.owner == (object)owner && (method == null || t.method == method));
		}
		internal static void RunTimers()
		{
			foreach (var t in timers.ToArray())
			{
				if (t.dead || Time.time < t.at) continue;
				if (t.owner == null) { t.dead = true; continue; }
				// A repeat of zero or less fires once and ends here, whereas Unity's
				// InvokeRepeating rejects a rate that is not above zero with an exception.
				if (t.repeat > 0) t.at += t.repeat; else t.dead = true;
				var m = Messages.Find(t.owner.GetType(), t.method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
				else Messages.Invoke(t.owner, m, null);
			}
			timers.RemoveAll(t => t.dead);
		}

		internal static void Clear() { running.Clear(); timers.Clear(); }
	}
}
