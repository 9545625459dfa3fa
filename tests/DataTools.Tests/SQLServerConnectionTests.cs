using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.SQLServer;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class SQLServerConnectionTests
	{
		readonly SQLServerServer server;

		public SQLServerConnectionTests(SQLServerServer server)
		{
			this.server = server;
		}

		/// <summary>
		/// Refused without a licence; behind the check the enumerator lists the tables and their
		/// columns (SybaseConnectionTests.Enumerate).
		/// </summary>
		[Fact]
		public void EnumeratorListsTablesAndColumns()
		{
			SybaseConnectionTests.Enumerate(new DataConnection(new SQLServerDataProviderObjectFactory(), server.ConnectionString), server.Open, "CREATE TABLE DEPT (DEPTNO INT NOT NULL, DNAME VARCHAR(14))", "dbo");
		}

		/// <summary>
		/// The Add Connection page shows the string's host and database; an edited port goes back
		/// into the connection properties as the provider types it.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			DataConnectionProperties written = SybaseConnectionWindowsTests.Page(new SQLServerDataProviderObjectFactory(), "Host=127.0.0.1;Port=1433;Database Name=tools;User ID=tester;Password=secret", page =>
			{
				Assert.Equal("127.0.0.1", Windows.Find<ComboBox>(page, "hostComboBox").Text);
				Assert.Equal("tools", Windows.Find<ComboBox>(page, "databaseComboBox").Text);
				Windows.Find<TextBox>(page, "portTextBox").Text = "1434";
			});
			Assert.Equal(1434, written["Port"]);
			Assert.Equal("tester", written["User ID"]);
		}

		/// <summary>
		/// The prompt dialog, the string being complete, asks only for the password, which on OK
		/// goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			SQLServerConnectionProperties written = new SQLServerConnectionProperties(SybaseConnectionWindowsTests.Prompt(new SQLServerDataProviderObjectFactory(), "Host=127.0.0.1;Port=1433;Database Name=tools;User ID=tester", prompt =>
			{
				Assert.True(Windows.Find<TextBox>(prompt, "userIDTextBox").ReadOnly);
				Assert.Equal("tools", Windows.Find<TextBox>(prompt, "databaseTextBox").Text);
				Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "secret";
			}));
			Assert.Equal("secret", written.Password);
			Assert.Equal("tools", written.DatabaseName);
			Assert.Equal("1433", written.Port);
		}
	}
}
