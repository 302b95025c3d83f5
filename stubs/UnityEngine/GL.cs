// A stand-in for the Unity engine, written for this project: immediate-mode drawing (inert).
using System;

namespace UnityEngine
{
	/// <summary>Immediate-mode drawing. Nothing is drawn; the calls are accepted and ignored.</summary>
	public static class GL
	{
		public const int LINES = 1;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void MultMatrix(Matrix4x4 mat)
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Color(Color c)
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}
	}
}
