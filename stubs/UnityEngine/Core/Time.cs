// Stand-in for UnityEngine.Time: simulated, deterministic time advanced by EngineLoop.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time, s_DeltaTime, s_RealTime, s_FixedTime, s_LevelLoadTime;
		internal static bool s_InFixedUpdate;
		static float s_TimeScale = 1f;

		public static float time { get { return s_InFixedUpdate ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
		public static float realtimeSinceStartup { get { return s_RealTime; } }
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		/// <summary>
		/// Returns the raw frame delta, unlike Unity, which smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return s_DeltaTime; } }

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_RealTime = s_FixedTime = s_LevelLoadTime = 0f;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
			s_InFixedUpdate = false;
		}
	}
}
