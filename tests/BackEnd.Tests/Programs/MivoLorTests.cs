using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MivoLor;
using Xunit;

namespace BackEnd.Tests.Programs
{
	/// <summary>
	/// The MivoLor window in this process, on an Xvfb display of the fixture's own, with the test run's
	/// registry (both are read once per process, so they are set before use).
	/// </summary>
	public sealed class MivoLorDisplay : IDisposable
	{
		readonly Process xvfb;
		public readonly string Root = ProgramRunner.NewFolder();

		public MivoLorDisplay()
		{
			xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
			Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
			_ = MonoRegistry.Root;
		}

		public void Dispose()
		{
			xvfb.Kill();
			xvfb.WaitForExit();
		}
	}

	[Collection(RegistryCollection.Name)]
	public class MivoLorTests : IClassFixture<MivoLorDisplay>
	{
		const string LicenceKey = @"Software\TalraRa\Connect for ADO.NET 3.5";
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
		public void VisualStudioLinksStartNothingWithoutTheLicenceFile()
		{
			// The links start these from the licence folder; stand-ins that log their start take their names.
			string licence = Path.Combine(display.Root, "lic");
			string tools = Path.Combine(licence, "tools");
			ProgramRunner.Place(tools, "HelpSetup08.exe");
			File.Copy(ProgramRunner.Bin("HelpSetup08.exe"), Path.Combine(tools, "IntegrationTool.exe"));
			MonoRegistry.Set(LicenceKey, "LicFileLocation", licence + "/");
			try
			{
				using (var form = new MivoLorForm())
				{
					form.Show();
					Click(form, "linkLabelHelpIntegrationInstall");
					Click(form, "linkLabelIntegrationToolInstall");
				}
				Assert.False(ProgramRunner.WaitFor(() => ProgramRunner.Started(tools).Length > 0, 3));
			}
			finally
			{
				MonoRegistry.Delete(LicenceKey);
			}
		}
	}
}
