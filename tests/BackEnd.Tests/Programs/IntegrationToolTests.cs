using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace BackEnd.Tests.Programs
{
	[Collection(RegistryCollection.Name)]
	public class IntegrationToolTests : IDisposable
	{
		const string LicenceKey = @"Software\TalraRa\Connect for ADO.NET 3.5";
		const string VS2008 = @"Software\Microsoft\VisualStudio\9.0";
		const string XADLL = @"Software\Microsoft\MSDTC\XADLL";
		const string Package = VS2008 + @"\Packages\{53DB11ED-470E-4685-BBA2-9E82D59C1D45}";
		const string OracleProvider = VS2008 + @"\DataProviders\{8A881BD0-083F-4d7d-8FA1-5BB701321245}";
		const string DB2Provider = VS2008 + @"\DataProviders\{4C265A67-0C8E-48d1-A97F-462FC80AF696}";
		const string OracleItem = "Progress TalraRa  Oracle Class.zip";

		readonly string root = ProgramRunner.NewFolder();
		string Licence => Path.Combine(root, "lic");
		string Tools => Path.Combine(Licence, "tools");
		string VisualStudio => Path.Combine(root, "vs");
		string InstalledItem => Path.Combine(VisualStudio, "ItemTemplates", "CSharp", "1033", OracleItem);

		/// <summary>
		/// A licence folder without the licence file, with two provider assemblies (only their presence
		/// is probed) and the tools, a Visual Studio 2008 folder, and the registry as Windows and Visual
		/// Studio leave it.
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
			MonoRegistry.Set(LicenceKey, "LicFileLocation", Licence + "\\");
			MonoRegistry.Set(VS2008, "InstallDir", VisualStudio + "\\");
			MonoRegistry.Set(VS2008 + @"\Menus");
			MonoRegistry.Set(XADLL);
		}

		public void Dispose()
		{
			MonoRegistry.Delete(LicenceKey, VS2008, XADLL);
		}

		void Run(string arguments)
		{
			ProgramRunner.Run("IntegrationTool.exe", arguments, root, new Dictionary<string, string> { ["TMPDIR"] = root, ["ProgramFiles(x86)"] = null });
		}

		/// <summary>
		/// The layer that the licence check guards, called as Main calls it on a 32-bit machine once the
		/// check has passed: with the licence folder and the Visual Studio 2008 folder found.
		/// </summary>
		void Install()
		{
			Type tool = Assembly.LoadFrom(ProgramRunner.Bin("IntegrationTool.exe")).GetType("IntegrationTool.IntegrationTool", true);
			using (var log = new StreamWriter(Path.Combine(root, "IntegrationLog2.txt")))
			{
				const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
				tool.GetField("tw2", statics).SetValue(null, log);
				tool.GetField("Platform", statics).SetValue(null, "");
				tool.GetField("PlatformNumber", statics).SetValue(null, "32");
				tool.GetMethod("UpdateIntegrationTool", statics).Invoke(null, new object[] { Licence + "\\", new[] { null, VisualStudio + "\\", null } });
			}
		}

		[Fact]
		public void InstallRegistersTheProvidersFoundAndUninstallRemovesTheirEntries()
		{
			Install();

			Assert.Equal(Licence + @"\\net20\32-bit\JalroNia.OracleHelper.dll", MonoRegistry.Get(XADLL, "JalroNia.OracleHelper.dll"));
			Assert.Null(MonoRegistry.Get(XADLL, "JalroNia.DB2Helper.dll"));
			Assert.Equal("JalroNia.VisualStudio.DataTools.Common.DataPackage", MonoRegistry.Get(Package, "Class"));
			Assert.Equal("JalroNia.Oracle", MonoRegistry.Get(OracleProvider, "InvariantName"));
			Assert.False(MonoRegistry.Exists(DB2Provider));
			Assert.Equal(",1000,2", MonoRegistry.Get(VS2008 + @"\Menus", "{53DB11ED-470E-4685-BBA2-9E82D59C1D45}"));
			Assert.True(ProgramRunner.WaitFor(() => File.Exists(InstalledItem)));
			Assert.True(ProgramRunner.WaitFor(() => ProgramRunner.Started(VisualStudio).Length == 1));
			Assert.Equal("devenv.exe /setup", ProgramRunner.Started(VisualStudio)[0]);

			// Uninstalling the registry entries needs no licence folder: the program itself, through Main.
			Run("/Action:uninstall /VSList:VS2008");

			Assert.Null(MonoRegistry.Get(XADLL, "JalroNia.OracleHelper.dll"));
			Assert.False(MonoRegistry.Exists(Package));
			Assert.False(MonoRegistry.Exists(OracleProvider));
			Assert.Null(MonoRegistry.Get(VS2008 + @"\Menus", "{53DB11ED-470E-4685-BBA2-9E82D59C1D45}"));
		}

		[Fact]
		public void WithoutTheLicenceFolderNothingIsInstalled()
		{
			Run("");
			Run("/Action:install /VSList:VS2008");

			Assert.Null(MonoRegistry.Get(XADLL, "JalroNia.OracleHelper.dll"));
			Assert.False(MonoRegistry.Exists(Package));
			Assert.False(MonoRegistry.Exists(OracleProvider));
			Assert.Empty(ProgramRunner.Started(Tools));
			Assert.Empty(ProgramRunner.Started(VisualStudio));
			Assert.False(File.Exists(InstalledItem));
		}
	}
}
