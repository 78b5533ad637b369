// Stand-in for UnityEngine.Time: a frame clock of 1/30 s a frame, fixed steps of 0.02 s, and a real clock.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameStep = 1f / 30f;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float now, fixedNow, unscaledNow, levelStart, scale = 1f;
		static bool inFixed;

		public static float time { get { return inFixed ? fixedNow : now; } }
		/// <summary>
		/// Outside fixed steps, deltaTime here is always 1/30 s times timeScale, and
		/// maximumDeltaTime never caps it, unlike Unity, which measures each frame's real length.
		/// </summary>
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : FrameStep * scale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledTime { get { return unscaledNow; } }
		public static float unscaledDeltaTime { get { return FrameStep; } }
		public static float fixedTime { get { return fixedNow; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return now - levelStart; } }

		internal static void BeginFrame()
		{
			frameCount++;
			unscaledNow += FrameStep;
			now += FrameStep * scale;
		}
		internal static void BeginFixedStep() { fixedNow += fixedDeltaTime; inFixed = true; }
		internal static void EndFixedStep() { inFixed = false; }
		internal static void LevelLoaded() { levelStart = now; }
		internal static void Reset() { now = fixedNow = unscaledNow = levelStart = 0; scale = 1f; frameCount = 0; inFixed = false; }
	}
}
