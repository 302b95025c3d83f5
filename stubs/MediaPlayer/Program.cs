// A stand-in for the outside media player that WMPlayer starts on an audio file, written for this project.
// It plays nothing: it says which file it was given (on standard error, apart from the screen) and runs
// until it is ended.
using System;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		Console.Error.WriteLine("media player: " + string.Join(" ", args));
		Thread.Sleep(Timeout.Infinite);
	}
}
