// Stand-in for UnityEngine.Time (Unity 4 engine); not the real engine. Time advances by a fixed step per Host.Frame.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_levelLoadTime;
		static readonly Stopwatch s_clock = Stopwatch.StartNew();

		public static float fixedDeltaTime => 0.02f;
		public static float deltaTime => fixedDeltaTime;
		public static float time => (float)s_time;
		public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);
		public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			s_time += fixedDeltaTime;
		}

		internal static void Reset()
		{
			s_time = s_levelLoadTime = 0;
			frameCount = 0;
		}
	}
}
