using System;
using System.Diagnostics;
using Xunit;

namespace DataTools.Tests
{
	/// <summary>
	/// An Xvfb display of the tests' own for the windows (Mono reads DISPLAY once per process).
	/// </summary>
	public sealed class Display : IDisposable
	{
		readonly Process xvfb;

		public Display()
		{
			xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
			Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
		}

		public void Dispose()
		{
			xvfb.Kill();
			xvfb.WaitForExit();
		}
	}

	[CollectionDefinition("Display")]
	public class DisplayCollection : ICollectionFixture<Display>, ICollectionFixture<SybaseServer>, ICollectionFixture<OracleServer>, ICollectionFixture<SQLServerServer>
	{
	}
}
