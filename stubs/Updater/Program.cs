// A stand-in for the outside updater that the update check runs (UpdateCheck), written for this project.
// It talks to no server: the installed version is the first line of installed-version.txt beside it, and the
// published version is the first line of the file that the environment variable UPDATER_PUBLISHED_VERSION
// names. With /justcheck it only compares them; the exit code answers as UpdateCheck reads it.
using System;
using System.IO;

static class Program
{
	const int NoUpdate = 0;
	const int Error = 1;
	const int UpdateAvailable = 2;

	static int Main(string[] args)
	{
		bool justCheck = Array.IndexOf(args, "/justcheck") >= 0;
		bool noErrors = Array.IndexOf(args, "/noerr") >= 0;
		try
		{
			Version installed = Read(Path.Combine(AppContext.BaseDirectory, "installed-version.txt"));
			string published = Environment.GetEnvironmentVariable("UPDATER_PUBLISHED_VERSION");
			if (string.IsNullOrEmpty(published))
				throw new InvalidOperationException("UPDATER_PUBLISHED_VERSION names no file");
			Version latest = Read(published);
			bool newer = latest > installed;
			if (!justCheck)
				Console.Error.WriteLine(newer ? "version " + latest + " is published; this stand-in installs nothing" : "version " + installed + " is the latest");
			return newer ? UpdateAvailable : NoUpdate;
		}
		catch (Exception e)
		{
			if (!noErrors)
				Console.Error.WriteLine("update check failed: " + e.Message);
			return Error;
		}
	}

	static Version Read(string file)
	{
		return Version.Parse(File.ReadAllLines(file)[0].Trim());
	}
}
