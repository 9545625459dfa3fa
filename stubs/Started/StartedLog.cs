// Shared by the plain stand-ins in stubs/ (setup32, setup64, MachineConfigSil, devenv, HelpSetup08):
// it reports how a stand-in was started, by printing "<name>.exe <arguments>" and appending
// that line to started.txt beside the stand-in's .exe.
using System;
using System.IO;

namespace Stubs
{
	static class StartedLog
	{
		public static void Report(string[] args)
		{
			// Under Mono the path may keep the caller's backslashes (e.g. "/x/support\setup32.exe").
			string self = typeof(StartedLog).Assembly.Location.Replace('\\', '/');
			string line = Path.GetFileName(self) + " " + string.Join(" ", args);
			Console.WriteLine(line);
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "started.txt"), line + Environment.NewLine);
		}
	}
}
