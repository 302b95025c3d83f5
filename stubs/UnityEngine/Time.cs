// A stand-in for the Unity engine, written for this project: frame time. Every frame lasts exactly
// 1/60 s, so runs repeat exactly; the frame loop (Host) advances it.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal const float FrameLength = 1f / 60f;

		internal static double s_Time;

		public static float deltaTime { get { return FrameLength; } }

		public static float time { get { return (float)s_Time; } }

		public static float timeSinceLevelLoad { get { return (float)s_Time; } }

		internal static void Advance()
		{
			s_Time += FrameLength;
		}

		internal static void ResetTime()
		{
			s_Time = 0;
		}
	}
}
