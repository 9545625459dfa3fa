using System;
using System.Diagnostics;
using System.IO;

namespace BackEnd.Tests.Programs
{
	/// <summary>Starts a built program of the solution the way its callers do, with MONO_IOMAP=all.</summary>
	static class ProgramRunner
	{
		public static string Bin(string exe)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
		}

		public static string Run(string exe, string arguments, string workingDirectory = null)
		{
			var start = new ProcessStartInfo(Bin(exe), arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				WorkingDirectory = workingDirectory ?? AppDomain.CurrentDomain.BaseDirectory,
			};
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				if (!process.WaitForExit(60000))
					throw new TimeoutException(exe);
				return output;
			}
		}

		public static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
