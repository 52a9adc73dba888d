// Stand-in for the Unity engine: Time; each frame advances a fixed 1/60 s, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float k_FrameStep = 1f / 60f;

		internal static double s_Time;
		internal static double s_Unscaled;
		internal static double s_LevelLoadTime;
		internal static double s_FixedTime;
		internal static double s_NextFixedTime;
		internal static bool s_InFixedStep;
		internal static int s_FrameCount;
		static float s_DeltaTime;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		internal static void BeginFrame()
		{
			s_FrameCount++;
			s_DeltaTime = k_FrameStep * s_TimeScale;
			s_Time += s_DeltaTime;
			s_Unscaled += k_FrameStep;
		}

		internal static void Reset()
		{
			s_Time = s_Unscaled = s_LevelLoadTime = s_FixedTime = s_NextFixedTime = 0;
			s_InFixedStep = false;
			s_FrameCount = 0;
			s_DeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}

		// in FixedUpdate, time and deltaTime are those of the fixed step, as in Unity
		public static float time
		{
			get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			// Any value is stored, negative ones too, while Unity rejects a timeScale outside 0 to
			// 100 with an error.
			set { s_TimeScale = value; }
		}

		public static float realtimeSinceStartup
		{
			// This moves only by the fixed frame step when a frame begins, so it stays constant
			// within a frame, unlike Unity's, which follows the real clock.
			get { return (float)s_Unscaled; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(s_Time - s_LevelLoadTime); }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}
	}
}
