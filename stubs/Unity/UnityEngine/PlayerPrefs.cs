// Stand-in for UnityEngine.PlayerPrefs: kept in memory and written as JSON to PlayerPrefs.json under EngineHost.DataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		/// <summary>
		/// The lock lets these methods run on any thread, whereas Unity allows PlayerPrefs to be
		/// called only from the main thread.
		/// </summary>
		static readonly object gate = new object();
		static Store store;
		static string file;
		static bool dirty;

		static Store Data
		{
			get
			{
				if (store != null) return store;
				file = Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");
				store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
				return store;
			}
		}

		static void Remove(string key) { var d = Data; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }
		public static void SetInt(string key, int value) { lock (gate) { Remove(key); Data.ints[key] = value; dirty = true; } }
		public static void SetFloat(string key, float value) { lock (gate) { Remove(key); Data.floats[key] = value; dirty = true; } }
		public static void SetString(string key, string value) { lock (gate) { Remove(key); Data.strings[key] = value; dirty = true; } }
		public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { lock (gate) return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { lock (gate) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); } }
		public static void DeleteKey(string key) { lock (gate) { Remove(key); dirty = true; } }
		public static void DeleteAll() { lock (gate) { var _ = Data; store = new Store(); dirty = true; } }
		public static void Save() { lock (gate) { dirty = true; Flush(); } }

		// Written at the end of every frame that changed something, and on Save.
		internal static void Flush()
		{
			lock (gate)
			{
				if (!dirty || store == null) return;
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonConvert.SerializeObject(store, Formatting.Indented));
				dirty = false;
			}
		}
		internal static void Forget() { lock (gate) { Flush(); store = null; file = null; } }
	}
}
