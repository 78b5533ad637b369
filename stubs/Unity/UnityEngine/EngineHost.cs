// Stand-in for the Unity player loop: the host drives frames, scene loads and callbacks posted from other threads.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static Action<string> SceneLoader;

		static readonly object gate = new object();
		static List<Action> posted = new List<Action>();
		static int work;
		static List<GameObject> gameObjects = new List<GameObject>();
		// The objects that got a Rigidbody2D or Collider2D, kept in the order of gameObjects (by seq, the order of Register).
		static readonly List<GameObject> physicsObjects = new List<GameObject>();
		static int lastSeq, resetSeq;
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static int fixedSteps;
		internal static string pendingScene;
		internal static AsyncOperation pendingOp;
		// The hook for 2D physics, another stand-in in this assembly, after each FixedUpdate step.
		internal static Action FixedStepHook;

		public static void Frame()
		{
			// While work from other threads is in flight, a frame waits for it up to a frame's real time,
			// so that game-time timeouts run at the pace of the answers they wait for.
			lock (gate) if (Volatile.Read(ref work) > 0 && posted.Count == 0) Monitor.Wait(gate, 33);
			Time.BeginFrame();
			Compact();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.BeginFixedStep();
				try
				{
					Broadcast("FixedUpdate");
					Guard(FixedStepHook);
					fixedSteps++;
					Scheduler.Resume(Wait.FixedUpdate);
				}
				finally { Time.EndFixedStep(); }
			}
			Broadcast("Update");
			Scheduler.Resume(Wait.NextFrame);
			Scheduler.RunTimers();
			Broadcast("LateUpdate");
			Scheduler.Resume(Wait.EndOfFrame);
			RunDestroys();
			if (pendingScene != null) LoadScene();
			List<Action> actions;
			lock (gate) { actions = posted; posted = new List<Action>(); }
			foreach (var a in actions) Guard(a);
			PlayerPrefs.Flush();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames = 100000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		public static void Post(Action action) { lock (gate) { posted.Add(action); Monitor.PulseAll(gate); } }
		// Posts the end of work begun with BeginWork: the action, then EndWork even if it throws.
		internal static void PostAndEndWork(Action action) { Post(() => { try { action(); } finally { EndWork(); } }); }
		public static void BeginWork() { Interlocked.Increment(ref work); }
		public static void EndWork() { if (Interlocked.Decrement(ref work) < 0) Interlocked.Exchange(ref work, 0); }
		public static bool Idle
		{
			get { lock (gate) return Volatile.Read(ref work) == 0 && posted.Count == 0 && pendingScene == null; }
		}

		public static void Reset()
		{
			foreach (var g in gameObjects.ToArray()) if (!g.destroyed && g.transform.parent is null) Guard(g.DestroyNow);
			gameObjects.Clear();
			physicsObjects.Clear();
			resetSeq = lastSeq;
			behaviours.Clear();
			destroys.Clear();
			Scheduler.Clear();
			lock (gate) posted.Clear();
			Interlocked.Exchange(ref work, 0);
			pendingScene = null;
			pendingOp = null;
			fixedSteps = 0;
			Time.Reset();
			Application.ResetScenes();
			PlayerPrefs.Forget();
		}

		public static string DataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
				return System.IO.Path.GetFullPath(dir);
			}
		}

		// A prefab asset: a root outside the scene. It and its children get no messages, are not found by Find,
		// survive scene loads, and Instantiate makes live scene copies of it.
		public static GameObject CreatePrefab(string name) { return new GameObject(name) { isAsset = true }; }

		internal static void Register(GameObject g) { g.seq = ++lastSeq; gameObjects.Add(g); }
		internal static void Register(MonoBehaviour b) { behaviours.Add(b); }
		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (var g in gameObjects.ToArray()) if (!g.destroyed) yield return g;
		}
		internal static IEnumerable<Object> LiveObjects()
		{
			foreach (var g in LiveGameObjects())
			{
				yield return g;
				foreach (var c in g.components.ToArray()) if (!c.destroyed) yield return c;
			}
		}
		// A Rigidbody2D or Collider2D was added to g. An object from before the last Reset is no longer in gameObjects.
		internal static void JoinPhysics(GameObject g)
		{
			if (g.inPhysics || g.seq <= resetSeq) return;
			g.inPhysics = true;
			int i = physicsObjects.Count;
			while (i > 0 && physicsObjects[i - 1].seq > g.seq) i--;
			physicsObjects.Insert(i, g);
		}
		// The Rigidbody2D and Collider2D components among LiveObjects, in its order.
		internal static List<Component> LivePhysicsComponents()
		{
			physicsObjects.RemoveAll(g => g.destroyed);
			var list = new List<Component>();
			foreach (var g in physicsObjects)
				foreach (var c in g.components) if (!c.destroyed && (c is Rigidbody2D || c is Collider2D)) list.Add(c);
			return list;
		}
		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (var g in gameObjects) { if (g.transform == t) return i; if (!g.destroyed && g.transform.parent is null) i++; }
			return -1;
		}

		internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		static void RunDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var due = new List<KeyValuePair<Object, float>>();
				var rest = new List<KeyValuePair<Object, float>>();
				foreach (var d in destroys) (d.Value <= Time.time ? due : rest).Add(d);
				if (due.Count == 0) return;
				destroys = rest;
				foreach (var d in due) if (!d.Key.destroyed) Guard(d.Key.DestroyNow);
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var any = false;
				foreach (var b in behaviours.ToArray())
				{
					if (b.started || !b.live || b.destroyed) continue;
					b.started = any = true;
					b.Message("Start");
				}
				if (!any) return;
			}
		}
		internal static void Broadcast(string method, object arg = null)
		{
			foreach (var b in behaviours.ToArray())
				if (b.started && b.live && !b.destroyed) Messages.Send(b, method, arg, arg != null);
		}
		internal static void BroadcastAll(string method, object arg)
		{
			foreach (var b in behaviours.ToArray())
				if (b.live && !b.destroyed) Messages.Send(b, method, arg, true);
		}

		static void LoadScene()
		{
			var name = pendingScene;
			var op = pendingOp;
			pendingScene = null;
			pendingOp = null;
			foreach (var g in gameObjects.ToArray())
				if (!g.destroyed && g.transform.parent is null && !g.dontDestroyOnLoad && !g.isAsset) Guard(g.DestroyNow);
			destroys.RemoveAll(d => d.Key.destroyed);
			Compact();
			Application.SceneLoaded(name);
			Guard(() => SceneLoader?.Invoke(name));
			BroadcastAll("OnLevelWasLoaded", Application.loadedLevel);
			op?.Complete();
		}

		static void Compact()
		{
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Guard(Action a)
		{
			if (a == null) return;
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
