// A stand-in for the Unity engine, written for this project: editor gizmos (inert).
using System;

namespace UnityEngine
{
	/// <summary>Editor gizmo drawing. Nothing is drawn.</summary>
	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
