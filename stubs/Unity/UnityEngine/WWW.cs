// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (and file://) requests over HttpClient, finished on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static readonly Dictionary<string, KeyValuePair<int, byte[]>> cache = new Dictionary<string, KeyValuePair<int, byte[]>>();

		byte[] body;
		string failure;
		bool done, bundleAsked;
		AssetBundle bundle;

		readonly string url;

		public WWW(string url)
		{
			this.url = url;
			Start(() => Fetch(url), null);
		}
		WWW(string url, int version)
		{
			this.url = url;
			string key = CacheKey(url);
			lock (cache)
			{
				if (cache.TryGetValue(key, out var hit) && hit.Key == version)
				{
					Start(() => Task.FromResult(new Answer { bytes = hit.Value }), null);
					return;
				}
			}
			// The cache here lives only in memory for as long as the process runs, unlike Unity's
			// download cache, which is kept on disk across runs.
			Start(() => Fetch(url), a => { lock (cache) cache[key] = new KeyValuePair<int, byte[]>(version, a.bytes); });
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, version); }

		internal static string CacheKey(string url) { int q = url.IndexOf('?'); return q < 0 ? url : url.Substring(0, q); }

		class Answer { public byte[] bytes; public string error; }

		void Start(Func<Task<Answer>> request, Action<Answer> onSuccess)
		{
			EngineHost.BeginWork();
			Task.Run(async () =>
			{
				Answer a;
				try { a = await request(); }
				catch (Exception e) { a = new Answer { error = (e.InnerException ?? e).Message }; }
				if (a.error == null && onSuccess != null) onSuccess(a);
				EngineHost.PostAndEndWork(() => { body = a.bytes ?? new byte[0]; failure = a.error; done = true; });
			});
		}

		static async Task<Answer> Fetch(string url)
		{
			var uri = new Uri(url);
			if (uri.IsFile)
			{
				string path = uri.LocalPath;
				if (!File.Exists(path)) return new Answer { error = "Couldn't open file " + path };
				return new Answer { bytes = await File.ReadAllBytesAsync(path) };
			}
			using (var res = await client.GetAsync(uri))
			{
				var a = new Answer { bytes = await res.Content.ReadAsByteArrayAsync() };
				if (!res.IsSuccessStatusCode) a.error = (int)res.StatusCode + " " + res.ReasonPhrase;
				return a;
			}
		}

		protected internal override bool IsDone { get { return done; } }
		public string error { get { return failure; } }
		public string text
		{
			get
			{
				var b = done ? body : new byte[0];
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (!bundleAsked && done && failure == null)
				{
					bundle = AssetBundle.FromDownload(url, body);
					bundleAsked = true;
				}
				return bundle;
			}
		}

		public void Dispose() { }
	}
}
