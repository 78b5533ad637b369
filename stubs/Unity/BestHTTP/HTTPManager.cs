// Stand-in for BestHTTP's HTTPManager: the shared settings, and one HttpClient per proxy that sends every request.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace BestHTTP
{
	public static class HTTPManager
	{
		public static bool IsCookiesEnabled { get; set; }
		public static bool KeepAliveDefaultValue { get; set; }
		public static byte MaxConnectionPerServer { get; set; }
		public static TimeSpan ConnectTimeout { get; set; }
		public static TimeSpan RequestTimeout { get; set; }
		public static TimeSpan MaxConnectionIdleTime { get; set; }
		public static bool IsCachingDisabled { get; set; }
		public static Func<string> RootCacheFolderProvider { get; set; }

		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

		static HTTPManager()
		{
			IsCookiesEnabled = true;
			KeepAliveDefaultValue = true;
			MaxConnectionPerServer = 4;
			ConnectTimeout = TimeSpan.FromSeconds(20);
			RequestTimeout = TimeSpan.FromSeconds(60);
			MaxConnectionIdleTime = TimeSpan.FromSeconds(30);
		}

		/// <summary>Settings changed before Setup apply to the connections made after it.</summary>
		public static void Setup()
		{
			lock (clients) {
				foreach (var c in clients.Values) c.Dispose();
				clients.Clear();
			}
		}

		internal static string GetRootCacheFolder()
		{
			// With no provider, this stub falls back to the system temp folder, whereas BestHTTP
			// uses Unity's Application.persistentDataPath.
			return RootCacheFolderProvider != null ? RootCacheFolderProvider() : System.IO.Path.GetTempPath();
		}

		internal static HttpClient GetClient(HTTPProxy proxy)
		{
			string key = proxy == null ? "" : proxy.Address.ToString();
			lock (clients) {
				HttpClient client;
				if (!clients.TryGetValue(key, out client)) {
					var handler = new SocketsHttpHandler {
						UseCookies = IsCookiesEnabled,
						AllowAutoRedirect = false,
						MaxConnectionsPerServer = Math.Max(1, (int)MaxConnectionPerServer),
						ConnectTimeout = ConnectTimeout,
						PooledConnectionIdleTimeout = MaxConnectionIdleTime,
						UseProxy = proxy != null,
						Proxy = proxy == null ? null : new WebProxy(proxy.Address),
					};
					client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
					clients[key] = client;
				}
				return client;
			}
		}
	}

	public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

	public class HTTPProxy
	{
		public Uri Address { get; private set; }

		public HTTPProxy(Uri address)
		{
			Address = address;
		}
	}
}
