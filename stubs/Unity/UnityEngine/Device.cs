// Stand-in for UnityEngine.Screen and SystemInfo: a fixed portrait Android phone.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static float dpi { get { return 320f; } }
		/// <summary>
		/// Setting a landscape orientation leaves width and height as they are, while Unity reports
		/// the rotated size.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		/// <summary>
		/// This is ignored, so width and height stay 720 by 1280, while Unity switches the
		/// resolution.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Android Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		// Stable per data folder: made once and kept in device-id.txt.
		public static string deviceUniqueIdentifier
		{
			get
			{
				var file = Path.Combine(EngineHost.DataPath, "device-id.txt");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				var id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(EngineHost.DataPath);
				File.WriteAllText(file, id);
				return id;
			}
		}
	}
}
