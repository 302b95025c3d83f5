// A stand-in for the Unity engine, written for this project: frame time. Every frame lasts exactly
// 1/60 s (scaled by timeScale), so runs repeat exactly; the frame loop (Host) advances it.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal const float FrameLength = 1f / 60f;

		internal static double s_Time;
		static double s_Realtime;
		static int s_FrameCount;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = FrameLength;

		public static float deltaTime { get { return FrameLength * s_TimeScale; } }

		public static float time { get { return (float)s_Time; } }

		public static float timeSinceLevelLoad { get { return (float)s_Time; } }

		internal static void Advance()
		{
			s_Time += (double)FrameLength * s_TimeScale;
			s_Realtime += FrameLength;
			s_FrameCount++;
		}

		internal static void ResetTime()
		{
			s_Time = 0;
			s_Realtime = 0;
			s_FrameCount = 0;
			s_TimeScale = 1f;
			s_FixedDeltaTime = FrameLength;
		}
	}
}
