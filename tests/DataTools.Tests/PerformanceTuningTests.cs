using System;
using System.Linq;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Common;
using JalroNia.VisualStudio.DataTools.Wizards;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class PerformanceTuningTests : IClassFixture<DB2Server>
	{
		readonly SybaseServer sybase;
		readonly OracleServer oracle;
		readonly SQLServerServer sqlServer;
		readonly DB2Server db2;

		public PerformanceTuningTests(SybaseServer sybase, OracleServer oracle, SQLServerServer sqlServer, DB2Server db2)
		{
			this.sybase = sybase;
			this.oracle = oracle;
			this.sqlServer = sqlServer;
			this.db2 = db2;
		}

		/// <summary>
		/// Performance Tuning from the connection's node, its first answers taken, ends with
		/// "reconfigure the connection": the connection opens again with the options added.
		/// </summary>
		static void Tune(DataConnection connection)
		{
			string before = connection.DisplayConnectionString;
			OracleWizardTests.Run(connection, null, CommonDataViewCommands.cmdidPerformanceTuning, form =>
			{
				PerformanceTuningWizard wizard = (PerformanceTuningWizard)form;
				while (wizard.CurrentStep.Name != "ShowResult")
				{
					SybaseWizardTests.Next(wizard);
				}
				Windows.Find<RadioButton>(wizard, "radioButtonReconfigConn").Checked = true;
				SybaseWizardTests.Next(wizard);
			});
			Assert.StartsWith(before + ";", connection.DisplayConnectionString);
			Assert.Equal(DataConnectionState.Open, connection.State);
			connection.Close();
		}

		[Fact]
		public void EachProviderOpensTheTunedConnection()
		{
			Tune(sybase.Open("tuning"));
			Tune(oracle.Open());
			Tune(sqlServer.Open());
			Tune(db2.Open());
		}

		/// <summary>
		/// Walking the DB2 Performance Tuning wizard with its first answers ends on the result page
		/// with the connection-string options those answers give.
		/// </summary>
		[Fact]
		public void AnswersBecomeConnectionStringOptions()
		{
			using (PerformanceTuningWizard wizard = new PerformanceTuningWizard("DB2", null))
			{
				wizard.Show();
				Button next = (Button)wizard.Controls.Find("next", true).Single();
				for (int page = 0; page < 60 && wizard.CurrentStep.Name != "ShowResult"; page++)
				{
					next.PerformClick();
					Application.DoEvents();
				}
				Assert.Equal("ShowResult", wizard.CurrentStep.Name);
				// The options come from a Hashtable, so in no set order; the DB2 data adapter message
				// follows them on the next line.
				string options = wizard.CurrentStep.Controls.Find("labelConnectionString", true).Single().Text;
				string[] pairs = options.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0].TrimEnd(';').Split(';');
				Assert.Equal(new[] { "Connection Reset=False", "Cursor Description Cache=True", "Cursors With Hold=False",
					"Defer Prepare=True", "Enlist=False", "Load Balance Timeout=0", "Max Pool Size=100", "Pooling=True" },
					pairs.OrderBy(pair => pair, StringComparer.Ordinal));
				Assert.Contains("DB2DataAdapter to 0.", options);
			}
		}
	}
}
