// A stand-in for the Unity engine, written for this project: the application (paths, platform, quit).
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>The platforms the code tests for (Unity's values).</summary>
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		IPhonePlayer = 8,
		Android = 11
	}

	/// <summary>The languages the code names (Unity's values).</summary>
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 40
	}

	/// <summary>
	/// The running player. Paths and platform have public setters for the host; Quit hands on to the
	/// frame loop (Host.RequestQuit), which ends it.
	/// </summary>
	public static class Application
	{
		static string s_DataPath;
		static string s_PersistentDataPath;
		static RuntimePlatform s_Platform = RuntimePlatform.WindowsPlayer;
		static int s_TargetFrameRate = -1;

		/// <summary>The game's data folder: by default the folder "Assets" beside the running program.</summary>
		public static string dataPath
		{
			get
			{
				if (s_DataPath == null)
					s_DataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
				return s_DataPath;
			}
			set { s_DataPath = value; }
		}

		/// <summary>The writable data folder: by default a folder under the system's temporary folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");
					Directory.CreateDirectory(s_PersistentDataPath);
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return s_Platform; }
			set { s_Platform = value; }
		}

		public static int targetFrameRate
		{
			get { return s_TargetFrameRate; }
			set { s_TargetFrameRate = value; }
		}

		/// <summary>Asks the frame loop to end (it sends OnApplicationQuit first).</summary>
		public static void Quit()
		{
			Host.RequestQuit();
		}

		/// <summary>Called from OnApplicationQuit, keeps the program running.</summary>
		public static void CancelQuit()
		{
			Host.CancelQuit();
		}

		/// <summary>Prints the address; nothing is opened.</summary>
		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}
	}
}
