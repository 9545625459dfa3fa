using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace BackEnd.Tests.Programs
{
	/// <summary>Starts a built program of the solution the way its callers do, with MONO_IOMAP=all.</summary>
	static class ProgramRunner
	{
		public static string Bin(string exe)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
		}

		/// <summary>
		/// Runs exe with the given extra environment (a null value removes the variable) and the test
		/// run's registry; DISPLAY is removed.
		/// </summary>
		public static string Run(string exe, string arguments, string workingDirectory = null, IDictionary<string, string> environment = null)
		{
			var start = new ProcessStartInfo(Bin(exe), arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				WorkingDirectory = workingDirectory ?? AppDomain.CurrentDomain.BaseDirectory,
			};
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = MonoRegistry.Root;
			start.EnvironmentVariables.Remove("DISPLAY");
			foreach (var pair in environment ?? new Dictionary<string, string>())
			{
				start.EnvironmentVariables.Remove(pair.Key);
				if (pair.Value != null)
					start.EnvironmentVariables[pair.Key] = pair.Value;
			}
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

		/// <summary>Copies built programs (of the solution or of stubs/) into folder.</summary>
		public static void Place(string folder, params string[] exes)
		{
			Directory.CreateDirectory(folder);
			foreach (string exe in exes)
				File.Copy(Bin(exe), Path.Combine(folder, exe), true);
		}

		/// <summary>The lines that the stand-ins placed in folder wrote to started.txt.</summary>
		public static string[] Started(string folder)
		{
			string log = Path.Combine(folder, "started.txt");
			return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
		}

		/// <summary>Waits for what programs started without being awaited do.</summary>
		public static bool WaitFor(Func<bool> done, int seconds = 20)
		{
			for (int i = 0; i < seconds * 10 && !done(); i++)
				Thread.Sleep(100);
			return done();
		}
	}
}
