// Stand-in for Unity's Time: the clock that EngineHost advances frame by frame.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_fDeltaTime = 0f;
		private static float s_fFrameDeltaTime = 0f;

		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float deltaTime
		{
			get { return s_fDeltaTime; }
		}

		internal static void BeginFrame(float fDeltaTime)
		{
			frameCount++;
			s_fFrameDeltaTime = fDeltaTime;
			s_fDeltaTime = fDeltaTime;
			time += fDeltaTime;
		}

		// Inside FixedUpdate, deltaTime is the fixed step, as in Unity.
		internal static void BeginFixedStep()
		{
			s_fDeltaTime = fixedDeltaTime;
		}

		internal static void EndFixedStep()
		{
			s_fDeltaTime = s_fFrameDeltaTime;
		}

		internal static void ResetClock()
		{
			time = 0f;
			frameCount = 0;
			s_fDeltaTime = 0f;
			s_fFrameDeltaTime = 0f;
		}
	}
}
