// Stand-in for the Unity player: loads the first scene, runs frames until the scene is idle and calls button handlers as taps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GamePlayer
{
	public static class Player
	{
		public const string FirstScene = "Title";
		// Frames the scene must stay quiet before it counts as idle, so polling loops and timers settle (the rank cut-in takes taps after 4 s).
		public static int SettleFrames = 150;
		// Whether a battle that plays itself keeps the scene busy (so with taps from the command line); the
		// standard-input mode runs its frames on between taps anyway, at the pace the other player's moves arrive.
		public static bool WaitForBattles = true;

		// Asset bundles whose main asset is one of the game's data objects, served as JSON (bundle name -> type).
		public static readonly Dictionary<string, string> DataBundles = new Dictionary<string, string>
		{
			["versions"] = "AssetBundleVersion",
		};

		// Registers the scene table and loads the first scene (it is built at the end of the next frame).
		public static void Start()
		{
			Placeholders.Clear();
			EngineHost.SceneLoader = Scenes.Build;
			AssetBundle.MainAssetLoader = b => DataAsset(b) ?? BattleAssets.Build(b); BattleAssets.Register(); RoomAssets.Register();
			Application.LoadLevel(FirstScene);
		}

		static Object DataAsset(AssetBundle bundle)
		{
			string typeName;
			var type = DataBundles.TryGetValue(bundle.name, out typeName) ? Placeholders.GameType(typeName) : null;
			if (type == null) return null;
			var asset = ScriptableObject.CreateInstance(type);
			asset.name = bundle.name;
			Newtonsoft.Json.JsonConvert.PopulateObject(System.Text.Encoding.UTF8.GetString(bundle.bytes), asset);
			return asset;
		}

		// Runs frames until nothing is pending for SettleFrames frames in a row; false when maxFrames ran out first
		// (for a battle that plays itself, maxFrames from its last change of state, so it stops only when it stops moving).
		public static bool RunUntilIdle(int maxFrames = 9000)
		{
			int quiet = 0;
			object battleState = null;
			for (int i = 0; i < maxFrames; i++)
			{
				EngineHost.Frame();
				var busy = Busy();
				if (busy == null) { if (++quiet >= SettleFrames) return true; continue; }
				quiet = 0;
				var state = busy == "battle playing" ? (object)Object.FindObjectOfType<BattleController>().state : null;
				if (state != null && !state.Equals(battleState)) { battleState = state; i = 0; }
			}
			return false;
		}

		// What keeps the scene from being idle, or null: a request or load in flight, the loading screen, an input lock, a fade.
		public static string Busy()
		{
			if (!EngineHost.Idle) return "work in flight";
			var loading = Placeholders.GameType("NowLoadingGUIController");
			var instance = loading?.GetField("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as Component;
			if (instance != null && instance.gameObject.activeSelf) return "loading screen";
			var locks = Placeholders.GameType("OperationLockManager");
			if (locks != null)
				foreach (var m in Object.FindObjectsOfType(locks))
				{
					var list = locks.GetField("retainCountList", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(m) as IList;
					if (list != null && list.Count > 0) return "input locked";
				}
			foreach (var t in Object.FindObjectsOfType<EMTransition>()) if (t.isPlaying) return "fading";
			if (WaitForBattles && BattlePlaysItself()) return "battle playing";
			return null;
		}

		// A battle plays itself (the computer's or the other player's turn, an auto battle, the cut-ins, the end)
		// until it waits for the local player's shot, for an answer to its game over dialog or for its description dialog to be closed.
		static bool BattlePlaysItself()
		{
			var controller = Object.FindObjectOfType<BattleController>();
			if (controller == null || controller.state == Battle.State.Suspend) return false;
			if (Object.FindObjectOfType<TutorialDescriptionDialog>() != null) return false;
			return !(controller.state == Battle.State.Selecting && controller.battle.currentPlayer.isLocalPlayer);
		}

		// A tap on a button: calls Type.Method on the first active object of that type (Type.Method#N: the Nth), with default arguments.
		public static void Tap(string typeDotMethod)
		{
			var hash = typeDotMethod.LastIndexOf('#');
			int nth = hash > 0 ? int.Parse(typeDotMethod.Substring(hash + 1)) : 1;
			if (hash > 0) typeDotMethod = typeDotMethod.Substring(0, hash);
			var dot = typeDotMethod.LastIndexOf('.');
			if (dot <= 0) throw new ArgumentException("a tap is Type.Method: " + typeDotMethod);
			var type = Placeholders.GameType(typeDotMethod.Substring(0, dot));
			if (type == null) throw new ArgumentException("no type " + typeDotMethod.Substring(0, dot));
			var name = typeDotMethod.Substring(dot + 1);
			MethodInfo method = null;
			for (var t = type; t != null && method == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition) { method = m; break; }
			// Type.field: a tap on that button or toggle of the view (its OnClick).
			var field = method == null ? Placeholders.Field(type, name) : null;
			if (method == null && field == null) throw new ArgumentException("no method " + typeDotMethod);
			var all = Object.FindObjectsOfType(type);
			object target = nth >= 1 && nth <= all.Length ? all[nth - 1] : null;
			if (target == null) throw new InvalidOperationException("no active " + type.Name + " to tap");
			if (method == null)
			{
				target = field.GetValue(target);
				method = target?.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method == null) throw new ArgumentException(typeDotMethod + " is no button");
			}
			var ps = method.GetParameters();
			var args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
			Console.WriteLine("[player] tap " + typeDotMethod);
			try { method.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		// The scene and the views open on each navigation stack, as a user would see them.
		public static string Screen()
		{
			var views = new List<string>();
			var nav = Placeholders.GameType("UINavigationController");
			if (nav != null)
				foreach (var n in Object.FindObjectsOfType(nav))
				{
					var names = nav.GetProperty("viewNames")?.GetValue(n) as string[];
					if (names != null && names.Length > 0) views.Add(string.Join(" > ", names));
				}
			return Application.loadedLevelName + (views.Count > 0 ? ": " + string.Join("; ", views) : "");
		}
	}
}
