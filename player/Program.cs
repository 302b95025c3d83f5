// The start (player/): the program. It does the engine player's part: builds the scene, runs the frames and
// turns typed lines into the user's input.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		/// <summary>
		/// player desktop [file.dgn] | player mobile. The data folder is
		/// &lt;temp&gt;/design-player; the game's own log goes to the error stream, the screens and
		/// the commands' errors to the output.
		/// </summary>
		public static int Main(string[] args)
		{
			string mode = args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty;
			if (mode != "desktop" && mode != "mobile")
			{
				Console.Error.WriteLine("usage: player desktop [file.dgn] | player mobile");
				return 2;
			}

			TextWriter output = Console.Out;
			Console.SetOut(Console.Error);
			string work = Scene.PrepareData(Path.Combine(Path.GetTempPath(), "design-player"));

			// The screen reads a file argument in its Awake, against the folder it was given in.
			if (mode == "desktop")
				Scene.BuildDesktop();
			else
				Scene.BuildMobile();
			Directory.SetCurrentDirectory(work);
			Host.Frames(2);

			Commands commands = new Commands(output);
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (!commands.Run(line))
					break;
				output.Flush();
			}
			output.Flush();
			return 0;
		}
	}
}
