// A stand-in for the Unity engine, written for this project: the console log (Debug).
using System;

namespace UnityEngine
{
	/// <summary>The kind of a logged message (Unity's values).</summary>
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	/// <summary>
	/// Logs to the console (errors and exceptions to stderr). Line drawing is inert.
	/// </summary>
	public static class Debug
	{
		/// <summary>A release player: false.</summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Write(LogType.Log, Text(message));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception == null ? "Null" : exception.ToString());
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		static string Text(object message)
		{
			if (message == null)
				return "Null";
			string s = message.ToString();
			return s == null ? "Null" : s;
		}

		static void Write(LogType type, string text)
		{
			switch (type)
			{
			case LogType.Error:
			case LogType.Exception:
				Console.Error.WriteLine(text);
				break;
			case LogType.Warning:
				Console.Out.WriteLine("Warning: " + text);
				break;
			default:
				Console.Out.WriteLine(text);
				break;
			}
		}
	}
}
