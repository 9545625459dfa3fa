// Stand-in for setup64.exe, the native 64-bit setup bootstrapper that ADONETInstaller (008) starts from support\.
// It does none of that work: it only reports how it was started, by printing its
// arguments and appending a line "setup64.exe <arguments>" to started.txt beside itself.
using System;
using System.IO;

namespace Stubs.Setup64
{
	static class Program
	{
		static void Main(string[] args)
		{
			string line = "setup64.exe " + string.Join(" ", args);
			Console.WriteLine(line);
			// Under Mono the path may keep the caller's backslashes (e.g. "/x/support\setup32.exe").
			string self = typeof(Program).Assembly.Location.Replace('\\', '/');
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "started.txt"), line + Environment.NewLine);
		}
	}
}
