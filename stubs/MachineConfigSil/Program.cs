// Stand-in for MachineConfigSil.exe, the outside tool that IntegrationTool (009) starts from <licence folder>tools\ to install the provider list.
// It does none of that work: it only reports how it was started, by printing its
// arguments and appending a line "MachineConfigSil.exe <arguments>" to started.txt beside itself.
using System;
using System.IO;

namespace Stubs.MachineConfigSil
{
	static class Program
	{
		static void Main(string[] args)
		{
			string line = "MachineConfigSil.exe " + string.Join(" ", args);
			Console.WriteLine(line);
			// Under Mono the path may keep the caller's backslashes (e.g. "/x/support\setup32.exe").
			string self = typeof(Program).Assembly.Location.Replace('\\', '/');
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "started.txt"), line + Environment.NewLine);
		}
	}
}
