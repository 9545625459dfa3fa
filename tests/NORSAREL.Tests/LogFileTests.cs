using System;
using System.IO;
using NORSAREL.Logging;
using Xunit;

namespace NORSAREL.Tests
{
	public class LogFileTests
	{
		[Fact]
		public void LogErrorFallsBackToTheFileAndRollsIt()
		{
			string name = "norsarel-test-" + Guid.NewGuid().ToString("N");
			string file = Path.Combine(Path.GetTempPath(), name + ".log");
			string saved = NORSAREL.Constants.Logging.LogFile;
			long savedSize = NORSAREL.Constants.Logging.MaxLogSize;
			NORSAREL.Constants.Logging.LogFile = file;
			NORSAREL.Constants.Logging.MaxLogSize = 10;
			try
			{
				// A level that does not fit the database's byte column is refused there, and the
				// entry goes to the file instead.
				Logger.LogError(Logger.Project.MV, (Logger.ErrorLevel)300, "first");
				Assert.EndsWith(" │    3 │  300 │ first" + Environment.NewLine, File.ReadAllText(file));

				// The file is now past MaxLogSize: it is rolled into the working directory first.
				Logger.LogError(Logger.Project.Meta, (Logger.ErrorLevel)301, "second");
				Assert.EndsWith(" │    2 │  301 │ second" + Environment.NewLine, File.ReadAllText(file));
				Assert.DoesNotContain("first", File.ReadAllText(file));
				string[] rolled = Directory.GetFiles(Environment.CurrentDirectory, name + "_*.log");
				Assert.Single(rolled);
				Assert.Contains("first", File.ReadAllText(rolled[0]));
				File.Delete(rolled[0]);
			}
			finally
			{
				NORSAREL.Constants.Logging.LogFile = saved;
				NORSAREL.Constants.Logging.MaxLogSize = savedSize;
				File.Delete(file);
			}
		}
	}
}
