// A stand-in for the Unity engine, written for this project: quality settings (only the level is kept).
using System;

namespace UnityEngine
{
	/// <summary>Keeps the current quality level among Unity's six default levels; nothing renders differently.</summary>
	public static class QualitySettings
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Math.Max(0, Math.Min(index, s_Names.Length - 1));
		}
	}
}
