// Stand-in for HelpSetup08.exe, the Visual Studio 2008 help-integration setup that MivoLor (007) starts from <licence folder>\tools\.
// It does none of that work: it only reports how it was started, by printing its
// arguments and appending a line "HelpSetup08.exe <arguments>" to started.txt beside itself.
using System;
using System.IO;

namespace Stubs.HelpSetup08
{
	static class Program
	{
		static void Main(string[] args)
		{
			string line = "HelpSetup08.exe " + string.Join(" ", args);
			Console.WriteLine(line);
			// Under Mono the path may keep the caller's backslashes (e.g. "/x/support\setup32.exe").
			string self = typeof(Program).Assembly.Location.Replace('\\', '/');
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "started.txt"), line + Environment.NewLine);
		}
	}
}
