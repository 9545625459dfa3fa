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

		[Fact]
		public void InstallItemTemplatesCopiesTheSourceFilesInto1033()
		{
			string root = ProgramRunner.NewFolder();
			string source = Path.Combine(root, "lic", "tools", "templates", "ItemTemplates", "VisualBasic");
			string items = Path.Combine(root, "vs", "ItemTemplates", "VisualBasic", "1033");
			Directory.CreateDirectory(source);
			Directory.CreateDirectory(items);
			File.WriteAllText(Path.Combine(source, ProviderArchives[0]), "zip");

			ProgramRunner.Run("CopyTemplatesSil.exe", "\"" + root + "/lic\\\\\"  VisualBasic   0   Item    32   9.0  \"" + root + "/vs\\\\\"");

			Assert.Equal("zip", File.ReadAllText(Path.Combine(items, ProviderArchives[0])));
		}

		[Fact]
		public void ProjectTemplatesInstallAndRemoveWhenThePathsHoldSpaces()
		{
			// A path with a space reaches the program split in two, its quotes kept: the long form.
			string root = Path.Combine(ProgramRunner.NewFolder(), "a b");
			string source = Path.Combine(root, "lic", "tools", "templates", "ProjectTemplates", "CSharp");
			Directory.CreateDirectory(source);
			File.WriteAllText(Path.Combine(source, "Console.zip"), "zip");
			File.WriteAllText(Path.Combine(source, "Templateindex.vstdir"), "index");
			string folders = "\\\"" + root + "/lic\\\\\\\" {0}   Project    32   9.0  \\\"" + root + "/vs\\\\\\\"";

			ProgramRunner.Run("CopyTemplatesSil.exe", string.Format(folders, "CSharp   0"));

			string product = Path.Combine(root, "vs", "ProjectTemplates", "CSharp", "QuaveRio");
			Assert.Equal("zip", File.ReadAllText(Path.Combine(product, "1033", "Console.zip")));
			Assert.Equal("index", File.ReadAllText(Path.Combine(product, "Templateindex.vstdir")));
			Assert.False(File.Exists(Path.Combine(product, "1033", "Templateindex.vstdir")));
			string cache = Path.Combine(root, "vs", "ProjectTemplatesCache", "CSharp", "QuaveRio", "Templateindex.vstdir");
			Assert.Equal("index", File.ReadAllText(cache));

			ProgramRunner.Run("CopyTemplatesSil.exe", string.Format(folders, "CSharp   1"));

			Assert.False(Directory.Exists(product));
			Assert.True(File.Exists(cache));
		}
	}
}
