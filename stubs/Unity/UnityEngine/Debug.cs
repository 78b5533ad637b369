// Stand-in for UnityEngine.Debug: logs to the console and to Application's log callbacks; drawing does nothing.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Debug
	{
		/// <summary>
		/// This is fixed at false, while Unity reports true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context is ignored, while Unity uses it to point the console entry at that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		/// <summary>
		/// This does nothing here, while Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }

		static void Write(LogType type, object message)
		{
			string text, stack = "";
			if (message is Exception e) { text = e.GetType().FullName + ": " + e.Message; stack = e.StackTrace ?? ""; }
			else text = message == null ? "Null" : message.ToString();
			var prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			Console.WriteLine(prefix + text + (stack.Length > 0 ? "\n" + stack : ""));
			Application.Logged(text, stack, type);
		}
	}
}
