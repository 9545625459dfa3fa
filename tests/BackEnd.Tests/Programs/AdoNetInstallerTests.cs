using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BackEnd.Tests.Programs
{
	public class AdoNetInstallerTests
	{
		[Fact]
		public void StartsTheSetupThatMatchesTheProcessor()
		{
			string root = ProgramRunner.NewFolder();
			string support = Path.Combine(root, "support");
			ProgramRunner.Place(support, "setup32.exe", "setup64.exe");

			foreach (string processor in new[] { "x86 Family 6 Model 158", "Intel64 Family 6 Model 158" })
				ProgramRunner.Run("ADONETInstaller.exe", "", root, new Dictionary<string, string> { ["PROCESSOR_IDENTIFIER"] = processor });

			Assert.Equal(new[] { "setup32.exe ", "setup64.exe " }, ProgramRunner.Started(support));
		}
	}
}
