using System.IO;
using Xunit;

namespace BackEnd.Tests.Programs
{
	public class CopyTemplatesTests
	{
		static readonly string[] ProviderArchives =
		{
			"Progress TalraRa  DB2 Class.zip", "Progress TalraRa  Oracle Class.zip", "Progress TalraRa  SQL Server Class.zip",
			"Progress TalraRa  Sybase Class.zip", "Progress TalraRa  Generic Provider Class.zip",
		};

		[Fact]
		public void RemoveItemTemplatesDeletesTheProviderArchivesOnly()
		{
			string root = ProgramRunner.NewFolder();
			string items = Path.Combine(root, "vs", "ItemTemplates", "CSharp", "1033");
			Directory.CreateDirectory(items);
			foreach (string name in ProviderArchives)
				File.WriteAllText(Path.Combine(items, name), "zip");
			File.WriteAllText(Path.Combine(items, "Other Class.zip"), "zip");

			// The seven arguments as IntegrationTool passes them: folders end with a backslash.
			ProgramRunner.Run("CopyTemplatesSil.exe", "\"" + root + "/lic\\\\\"  CSharp   1   Item    32   9.0  \"" + root + "/vs\\\\\"");

			foreach (string name in ProviderArchives)
				Assert.False(File.Exists(Path.Combine(items, name)), name);
			Assert.True(File.Exists(Path.Combine(items, "Other Class.zip")));
		}
	}
}
