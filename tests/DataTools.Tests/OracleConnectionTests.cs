using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Oracle;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class OracleConnectionTests
	{
		readonly OracleServer server;

		public OracleConnectionTests(OracleServer server)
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
			SybaseConnectionTests.Enumerate(new DataConnection(new OracleDataProviderObjectFactory(), server.ConnectionString), server.Open, "CREATE TABLE DEPT (DEPTNO NUMBER(2) NOT NULL, DNAME VARCHAR2(14))", "SCOTT");
		}

		/// <summary>
		/// The Add Connection page shows the string's host, port and SID; an edited port goes back
		/// into the connection properties as the provider types it.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			DataConnectionProperties written = SybaseConnectionWindowsTests.Page(new OracleDataProviderObjectFactory(), "Host=127.0.0.1;Port=1521;SID=ORCL;User ID=scott;Password=tiger", page =>
			{
				Assert.Equal("127.0.0.1", Windows.Find<TextBox>(page, "hostTextBox").Text);
				Assert.Equal("ORCL", Windows.Find<TextBox>(page, "sidTextBox").Text);
				Windows.Find<TextBox>(page, "portTextBox").Text = "1522";
			});
			Assert.Equal(1522, written["Port"]);
			Assert.Equal("scott", written["User ID"]);
		}

		/// <summary>
		/// The prompt dialog, the string being complete, asks only for the password, which on OK
		/// goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			OracleConnectionProperties written = new OracleConnectionProperties(SybaseConnectionWindowsTests.Prompt(new OracleDataProviderObjectFactory(), "Host=127.0.0.1;Port=1521;SID=ORCL;User ID=scott", prompt =>
			{
				Assert.True(Windows.Find<TextBox>(prompt, "userIdTextBox").ReadOnly);
				Assert.Equal("ORCL", Windows.Find<TextBox>(prompt, "sidTextBox").Text);
				Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "tiger";
			}));
			Assert.Equal("tiger", written.Password);
			Assert.Equal("ORCL", written.SID);
			Assert.Equal("1521", written.Port);
		}
	}
}
