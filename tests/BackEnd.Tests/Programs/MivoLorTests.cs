using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using MivoLor;
using Xunit;

namespace BackEnd.Tests.Programs
{
	/// <summary>
	/// The MivoLor window in this process, on an Xvfb display of the fixture's own, with Mono's
	/// registry in a folder of its own (both are read once per process, so they are set before use).
	/// </summary>
	public sealed class MivoLorDisplay : IDisposable
	{
		readonly Process xvfb;
		public readonly string Root = ProgramRunner.NewFolder();

		public MivoLorDisplay()
		{
			xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
			Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "reg"));
		}

		public void Dispose()
		{
			xvfb.Kill();
			xvfb.WaitForExit();
		}
	}

	public class MivoLorTests : IClassFixture<MivoLorDisplay>
	{
		readonly MivoLorDisplay display;

		public MivoLorTests(MivoLorDisplay display)
		{
			this.display = display;
		}

		static string Text(Form form, string control)
		{
			return form.Controls.Find(control, true).Single().Text;
		}

		static void Click(Form form, string link)
		{
			var label = (LinkLabel)form.Controls.Find(link, true).Single();
			typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
		}

		[Fact]
		public void WindowShowsTheUserAndTheCounterLinksCreateTheCategories()
		{
			using (var form = new MivoLorForm())
			{
				form.Show();

				Assert.Equal("Current User: " + Environment.UserDomainName + "\\" + Environment.UserName, Text(form, "labelCurrentUser"));
				// Provider tests in this process may have made a category already (categories live per process);
				// the Sybase provider makes none, so its links are the ones clicked.
				foreach (string[] provider in new[] { new[] { "DB2", "DB2" }, new[] { "Oracle", "Oracle" }, new[] { "SQLServer", "SQL Server" }, new[] { "Sybase", "Sybase" } })
				{
					string not = PerformanceCounterCategory.Exists("JalroNia." + provider[0]) ? "" : "not ";
					Assert.Equal(provider[1] + " counters are " + not + "installed.", Text(form, "label" + provider[0] + "CounterStatus"));
				}

				Click(form, "linkLabelSybaseCountersInstall");

				Assert.Equal("Sybase counters are installed.", Text(form, "labelSybaseCounterStatus"));
				Assert.Equal("Re-Install Sybase Counters", Text(form, "linkLabelSybaseCountersInstall"));
				var counters = typeof(MivoLorForm).Assembly.GetType("JalroNia.Data.Common.Utilities.CreationData").GetFields(BindingFlags.Static | BindingFlags.NonPublic)
					.Select(field => field.GetValue(null)).OfType<CounterCreationData>().ToList();
				Assert.Equal(6, counters.Count);
				Assert.All(counters, counter => Assert.True(PerformanceCounterCategory.CounterExists(counter.CounterName, "JalroNia.Sybase")));

				Click(form, "linkLabelSybaseCountersInstall");

				Assert.Equal("Sybase counters are installed.", Text(form, "labelSybaseCounterStatus"));
			}
		}

		[Fact]
		public void VisualStudioLinksStartTheToolsOfTheLicenceFolderOnlyWhenItHoldsTheLicence()
		{
			string licence = Path.Combine(display.Root, "lic");
			string tools = Path.Combine(licence, "tools");
			ProgramRunner.Place(tools, "HelpSetup08.exe", "IntegrationTool.exe", "MachineConfigSil.exe");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\TalraRa\Connect for ADO.NET 3.5"))
				key.SetValue("LicFileLocation", licence + "/");
			using (var form = new MivoLorForm())
			{
				form.Show();
				Click(form, "linkLabelHelpIntegrationInstall");
				Click(form, "linkLabelIntegrationToolInstall");

				// The check looks only for a file of this name in the folder; an empty one serves the test.
				File.WriteAllText(Path.Combine(licence, "JalroNia.Lic"), "");
				Click(form, "linkLabelHelpIntegrationInstall");

				Assert.True(ProgramRunner.WaitFor(() => ProgramRunner.Started(tools).Length > 0));
				Assert.Equal(new[] { "HelpSetup08.exe " }, ProgramRunner.Started(tools));

				// IntegrationTool installs (it starts MachineConfigSil three times); without a display its
				// closing message box fails, so it ends by itself. Its logs go to the test's folder.
				string shown = Environment.GetEnvironmentVariable("DISPLAY"), temp = Environment.GetEnvironmentVariable("TMPDIR");
				Environment.SetEnvironmentVariable("DISPLAY", null);
				Environment.SetEnvironmentVariable("TMPDIR", display.Root);
				try
				{
					Click(form, "linkLabelIntegrationToolInstall");
				}
				finally
				{
					Environment.SetEnvironmentVariable("DISPLAY", shown);
					Environment.SetEnvironmentVariable("TMPDIR", temp);
				}
				Assert.True(ProgramRunner.WaitFor(() => ProgramRunner.Started(tools).Length == 4));
				Assert.StartsWith("MachineConfigSil.exe /Action:install", ProgramRunner.Started(tools)[1]);
			}
		}
	}
}
