// Stand-in for the Unity engine (UnityEngine): Time, the simulated clock. Frames are 1/60 s of real time;
// game time is scaled by timeScale; inside FixedUpdate deltaTime is fixedDeltaTime and time is fixedTime.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_FixedTime;
		internal static double s_UnscaledTime;
		internal static double s_Realtime;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static int s_FrameCount;
		static float s_FixedDeltaTime = 0.02f;
		static float s_TimeScale = 1f;
		const float MaximumDeltaTime = 1f / 3f;

		internal static void BeginFrame(float realSeconds)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = realSeconds;
			s_UnscaledTime += realSeconds;
			s_Realtime += realSeconds;
			s_DeltaTime = Math.Min(realSeconds * s_TimeScale, MaximumDeltaTime);
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_FixedTime = 0;
			s_UnscaledTime = 0;
			s_Realtime = 0;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
		}

		/// <summary> Game time of this frame in seconds (fixedTime inside FixedUpdate). </summary>
		public static float time
		{
			get { return (float)(Engine.s_InFixed ? s_FixedTime : s_Time); }
		}

		/// <summary> Game seconds since the last frame (fixedDeltaTime inside FixedUpdate). </summary>
		public static float deltaTime
		{
			get { return Engine.s_InFixed ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = Math.Max(value, 0.0001f); }
		}

		public static float fixedTime
		{
			get { return (float)s_FixedTime; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f || value > 100f)
				{
					Debug.LogError("Time.timeScale is out of range. The value must be between 0.0 and 100.0.");
					return;
				}
				s_TimeScale = value;
			}
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_Realtime; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}
	}
}
