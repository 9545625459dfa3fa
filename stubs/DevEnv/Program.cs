// Stand-in for devenv.exe, the Visual Studio host that IntegrationTool (009) starts as <InstallDir>devenv.exe /setup.
// It does none of that work: it only reports how it was started, by printing its
// arguments and appending a line "devenv.exe <arguments>" to started.txt beside itself.
using System;
using System.IO;

namespace Stubs.DevEnv
{
	static class Program
	{
		static void Main(string[] args)
		{
			string line = "devenv.exe " + string.Join(" ", args);
			Console.WriteLine(line);
			// Under Mono the path may keep the caller's backslashes (e.g. "/x/support\setup32.exe").
			string self = typeof(Program).Assembly.Location.Replace('\\', '/');
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "started.txt"), line + Environment.NewLine);
		}
	}
}
