// Stand-in for BestHTTP's cache service: maintenance removes cached files older than the age limit, then the oldest until under the size limit.
using System;
using System.IO;
using System.Linq;

namespace BestHTTP.Caching
{
	public sealed class HTTPCacheMaintananceParams
	{
		public TimeSpan DeleteOlder { get; private set; }
		public ulong MaxCacheSize { get; private set; }

		public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
		{
			DeleteOlder = deleteOlder;
			MaxCacheSize = maxCacheSize;
		}
	}

	public static class HTTPCacheService
	{
		public static string CacheFolder {
			get { return Path.Combine(HTTPManager.GetRootCacheFolder(), "HTTPCache"); }
		}

		/// <summary>
		/// Maintenance runs synchronously in this stub, unlike BestHTTP, which runs it on a
		/// background thread and throws on a null parameter.
		/// </summary>
		public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam)
		{
			var dir = new DirectoryInfo(CacheFolder);
			if (!dir.Exists) {
				return;
			}
			var limit = DateTime.UtcNow - maintananceParam.DeleteOlder;
			var files = dir.GetFiles().OrderBy(f => f.LastWriteTimeUtc).ToList();
			foreach (var f in files.Where(f => f.LastWriteTimeUtc < limit).ToList()) {
				f.Delete();
				files.Remove(f);
			}
			ulong size = (ulong)files.Sum(f => f.Length);
			foreach (var f in files) {
				if (size <= maintananceParam.MaxCacheSize) break;
				size -= (ulong)f.Length;
				f.Delete();
			}
		}
	}
}
