// Stand-in for the game's server: the master tables and content, read from the JSON files in data/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    /// <summary>
    /// Every data/*.json file by its name without extension: arrays of rows (a master table or a
    /// content list) or single objects (MasterVersions, NewAccount, AssetVersion).
    /// </summary>
    public sealed class Data
    {
        public readonly string Dir;
        private readonly Dictionary<string, JsonNode> files = new Dictionary<string, JsonNode>();
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public Data(string dir)
        {
            Dir = dir;
            foreach (string file in Directory.GetFiles(dir, "*.json")) {
                string name = Path.GetFileNameWithoutExtension(file);
                texts[name] = File.ReadAllText(file);
                files[name] = JsonNode.Parse(texts[name]);
            }
        }

        public bool Has(string name) { return files.ContainsKey(name); }

        /// <summary>The file as it lies on disk (the master tables are served this way).</summary>
        public string Text(string name) { return texts.TryGetValue(name, out var t) ? t : "[]"; }

        public JsonObject Obj(string name) { return files[name].AsObject(); }

        public IEnumerable<JsonObject> Rows(string name)
        {
            if (!files.TryGetValue(name, out var node)) return Enumerable.Empty<JsonObject>();
            return node.AsArray().Select(n => n.AsObject());
        }

        public JsonObject Row(string name, int id)
        {
            return Rows(name).FirstOrDefault(r => r.I("id") == id);
        }

        /// <summary>Rows whose start_at/stop_at window holds now (a missing stop_at is open).</summary>
        public IEnumerable<JsonObject> Active(string name)
        {
            DateTime now = DateTime.UtcNow;
            return Rows(name).Where(r => (r.D("start_at") ?? DateTime.MinValue) <= now && (r.D("stop_at") ?? DateTime.MaxValue) >= now);
        }
    }

    public static class JsonRow
    {
        public static int I(this JsonObject o, string key, int def = 0) { return NI(o, key) ?? def; }

        public static int? NI(this JsonObject o, string key)
        {
            if (o == null || !o.TryGetPropertyValue(key, out var n) || n == null) return null;
            return (int)Num(n);
        }

        private static double Num(JsonNode n)
        {
            var v = n.AsValue();
            if (v.TryGetValue(out double d)) return d;
            if (v.TryGetValue(out int i)) return i;
            if (v.TryGetValue(out float f)) return f;
            return v.GetValue<long>();
        }

        public static float F(this JsonObject o, string key)
        {
            if (o == null || !o.TryGetPropertyValue(key, out var n) || n == null) return 0f;
            return (float)Num(n);
        }

        public static string S(this JsonObject o, string key)
        {
            if (o == null || !o.TryGetPropertyValue(key, out var n) || n == null) return null;
            return n.ToString();
        }

        public static bool B(this JsonObject o, string key)
        {
            return o != null && o.TryGetPropertyValue(key, out var n) && n != null && n.GetValue<bool>();
        }

        public static DateTime? D(this JsonObject o, string key)
        {
            string s = S(o, key);
            if (s == null) return null;
            return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }
    }
}
