using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BackEnd.Tests.Programs
{
	public class IntegrationToolTests
	{
		const string LicenceKey = @"Software\TalraRa\Connect for ADO.NET 3.5";
		const string VS2008 = @"Software\Microsoft\VisualStudio\9.0";
		const string XADLL = @"Software\Microsoft\MSDTC\XADLL";
		const string Package = VS2008 + @"\Packages\{53DB11ED-470E-4685-BBA2-9E82D59C1D45}";
		const string OracleProvider = VS2008 + @"\DataProviders\{8A881BD0-083F-4d7d-8FA1-5BB701321245}";
		const string DB2Provider = VS2008 + @"\DataProviders\{4C265A67-0C8E-48d1-A97F-462FC80AF696}";
		const string OracleItem = "Progress TalraRa  Oracle Class.zip";

		readonly string root = ProgramRunner.NewFolder();
		string Registry => Path.Combine(root, "reg");
		string Licence => Path.Combine(root, "lic");
		string Tools => Path.Combine(Licence, "tools");
		string VisualStudio => Path.Combine(root, "vs");
		string InstalledItem => Path.Combine(VisualStudio, "ItemTemplates", "CSharp", "1033", OracleItem);

		/// <summary>
		/// A licence folder with two provider assemblies (only their presence is probed) and the tools,
		/// a Visual Studio 2008 folder, and the registry as Windows and Visual Studio leave it.
		/// </summary>
		public IntegrationToolTests()
		{
			ProgramRunner.Place(Tools, "CopyTemplatesSil.exe", "MachineConfigSil.exe");
			foreach (string provider in new[] { "Oracle", "SQLServer" })
				File.WriteAllText(Path.Combine(Licence, "JalroNia." + provider + ".dll"), "");
			string items = Path.Combine(Tools, "templates", "ItemTemplates", "CSharp");
			Directory.CreateDirectory(items);
			File.WriteAllText(Path.Combine(items, OracleItem), "zip");
			ProgramRunner.Place(VisualStudio, "devenv.exe");
			Directory.CreateDirectory(Path.GetDirectoryName(InstalledItem));
			// Folders end with a backslash, as the programs join them.
			MonoRegistry.Set(Registry, LicenceKey, "LicFileLocation", Licence + "\\");
			MonoRegistry.Set(Registry, VS2008, "InstallDir", VisualStudio + "\\");
			MonoRegistry.Set(Registry, VS2008 + @"\Menus");
			MonoRegistry.Set(Registry, XADLL);
		}

		/// <summary>The licence-folder check looks only for a file of this name; an empty one serves the test.</summary>
		void LicenceFolder()
		{
			File.WriteAllText(Path.Combine(Licence, "JalroNia.Lic"), "");
		}

		void Run(string arguments)
		{
			ProgramRunner.Run("IntegrationTool.exe", arguments, root, new Dictionary<string, string>
			{
				["MONO_REGISTRY_PATH"] = Registry, ["TMPDIR"] = root, ["ProgramFiles(x86)"] = null,
			});
		}

		[Fact]
		public void InstallWithoutArgumentsRegistersTheProvidersFoundAndStartsTheTools()
		{
			LicenceFolder();

			Run("");

			Assert.Equal(Licence + @"\\net20\32-bit\JalroNia.OracleHelper.dll", MonoRegistry.Get(Registry, XADLL, "JalroNia.OracleHelper.dll"));
			Assert.Null(MonoRegistry.Get(Registry, XADLL, "JalroNia.DB2Helper.dll"));
			Assert.Equal("JalroNia.VisualStudio.DataTools.Common.DataPackage", MonoRegistry.Get(Registry, Package, "Class"));
			Assert.Equal("JalroNia.Oracle", MonoRegistry.Get(Registry, OracleProvider, "InvariantName"));
			Assert.False(MonoRegistry.Exists(Registry, DB2Provider));
			Assert.Equal(",1000,2", MonoRegistry.Get(Registry, VS2008 + @"\Menus", "{53DB11ED-470E-4685-BBA2-9E82D59C1D45}"));
			Assert.Equal(new[]
			{
				"MachineConfigSil.exe /Action:install /Revision:3.5 /ProviderList:JalroNia.Oracle,JalroNia.SQLServer",
				"MachineConfigSil.exe /Action:install /Revision:3.5 /ProviderList:JalroNia.Oracle,JalroNia.SQLServer",
				"MachineConfigSil.exe /Action:install /Revision:3.5 /Version:10.0 /ProviderList:JalroNia.Oracle,JalroNia.SQLServer",
			}, ProgramRunner.Started(Tools));
			Assert.True(ProgramRunner.WaitFor(() => File.Exists(InstalledItem)));
			Assert.True(ProgramRunner.WaitFor(() => ProgramRunner.Started(VisualStudio).Length == 1));
			Assert.Equal("devenv.exe /setup", ProgramRunner.Started(VisualStudio)[0]);
		}

		[Fact]
		public void InstallAndUninstallForTheListedVisualStudio()
		{
			LicenceFolder();

			Run("/Action:install /VSList:VS2008");

			Assert.Equal("JalroNia.Oracle", MonoRegistry.Get(Registry, OracleProvider, "InvariantName"));
			Assert.True(ProgramRunner.WaitFor(() => File.Exists(InstalledItem)));
			Assert.Empty(ProgramRunner.Started(Tools));

			Run("/Action:uninstall /VSList:VS2008");

			Assert.Null(MonoRegistry.Get(Registry, XADLL, "JalroNia.OracleHelper.dll"));
			Assert.False(MonoRegistry.Exists(Registry, Package));
			Assert.False(MonoRegistry.Exists(Registry, OracleProvider));
			Assert.Null(MonoRegistry.Get(Registry, VS2008 + @"\Menus", "{53DB11ED-470E-4685-BBA2-9E82D59C1D45}"));
			Assert.True(ProgramRunner.WaitFor(() => !File.Exists(InstalledItem)));
			Assert.True(ProgramRunner.WaitFor(() => ProgramRunner.Started(VisualStudio).Length == 2));
		}

		[Fact]
		public void WithoutTheLicenceFolderNothingIsInstalled()
		{
			Run("");
			Run("/Action:install /VSList:VS2008");

			Assert.Null(MonoRegistry.Get(Registry, XADLL, "JalroNia.OracleHelper.dll"));
			Assert.False(MonoRegistry.Exists(Registry, Package));
			Assert.False(MonoRegistry.Exists(Registry, OracleProvider));
			Assert.Empty(ProgramRunner.Started(Tools));
			Assert.Empty(ProgramRunner.Started(VisualStudio));
			Assert.False(File.Exists(InstalledItem));
		}
	}
}
