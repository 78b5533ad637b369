// Stand-in for UnityEngine.Application: scene loading through EngineHost, paths under EngineHost.DataPath, an Android device.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static readonly List<string> levels = new List<string>();
		static LogCallback logCallback;
		static string levelName = "";
		static int levelIndex = -1;

		public static string loadedLevelName { get { return levelName; } }
		public static int loadedLevel { get { return levelIndex; } }
		public static bool isLoadingLevel { get { return EngineHost.pendingScene != null; } }

		// Unity loads at the end of the current frame.
		public static void LoadLevel(string name) { EngineHost.pendingScene = name; }
		/// <summary>
		/// An index resolves only to scenes already loaded once in this run, in the order they were
		/// first loaded, while Unity uses the build settings order; an index not seen yet throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static void LoadLevel(int index) { LoadLevel(levels[index]); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			EngineHost.pendingScene = name;
			EngineHost.pendingOp = op;
			return op;
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(levels[index]); }
		internal static void SceneLoaded(string name)
		{
			if (!levels.Contains(name)) levels.Add(name);
			levelName = name;
			levelIndex = levels.IndexOf(name);
			Time.LevelLoaded();
		}
		internal static void ResetScenes() { levelName = ""; levelIndex = -1; }

		static string Folder(string name)
		{
			var p = Path.Combine(EngineHost.DataPath, name);
			Directory.CreateDirectory(p);
			return p;
		}
		public static string persistentDataPath { get { return Folder("files"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }
		public static string dataPath { get { return Folder("app"); } }

		/// <summary>
		/// Platform, editor and mobile flags, version strings, bundle identifier, reachability and
		/// system language are fixed values in this stub, while Unity reports the running player
		/// and device.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }

		/// <summary>
		/// Only logs the address, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.BroadcastAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { logCallback = handler; }
		public static event LogCallback logMessageReceived;
		internal static void Logged(string text, string stack, LogType type)
		{
			try { logCallback?.Invoke(text, stack, type); logMessageReceived?.Invoke(text, stack, type); }
			catch (Exception e) { Console.WriteLine("Log callback failed: " + e); }
		}
	}
}
