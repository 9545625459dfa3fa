using System.Windows.Forms;
using JalroNia.DB2;
using JalroNia.VisualStudio.DataTools.DB2;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class DB2ConnectionTests : IClassFixture<DB2Server>
	{
		readonly DB2Server server;

		public DB2ConnectionTests(DB2Server server)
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
			SybaseConnectionTests.Enumerate(new DataConnection(new DB2DataProviderObjectFactory(), server.ConnectionString), server.Open, "CREATE TABLE DEPT (DEPTNO INTEGER NOT NULL, DNAME VARCHAR(14))", "TESTER");
		}

		/// <summary>
		/// Opened with a prompt, a login the provider refuses for its missing password (SQLSTATE
		/// 28000) asks for the prompt dialog instead of failing.
		/// </summary>
		[Fact]
		public void MissingPasswordAsksForThePrompt()
		{
			DataConnection connection = new DataConnection(new DB2DataProviderObjectFactory(), server.ConnectionString.Replace(";Password=secret", ";Authentication Method=EncryptedPassword"));
			((DB2Connection)connection.ConnectionSupport.ProviderObject).SkipLicCheck = true;
			Assert.False(connection.ConnectionSupport.Open(true));
			Assert.Equal(DataConnectionState.Closed, connection.State);
		}

		/// <summary>
		/// The Add Connection page shows the string's host, database and package collection; an
		/// edited port and a security mechanism picked go back into the connection properties.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			DataConnectionProperties written = SybaseConnectionWindowsTests.Page(new DB2DataProviderObjectFactory(), "Host=127.0.0.1;Port=50000;Database Name=TOOLS;Package Collection=NULLID;User ID=tester;Password=secret", page =>
			{
				Assert.Equal("127.0.0.1", Windows.Find<TextBox>(page, "hostTextBox").Text);
				Assert.Equal("TOOLS", Windows.Find<TextBox>(page, "databaseTextBox").Text);
				Assert.Equal("NULLID", Windows.Find<TextBox>(page, "collectionTextBox").Text);
				Assert.Equal("ClearText", Windows.Find<ComboBox>(page, "comboBoxSecurityMechanism").SelectedItem);
				Windows.Find<TextBox>(page, "portTextBox").Text = "50001";
				Windows.Find<ComboBox>(page, "comboBoxSecurityMechanism").SelectedItem = "EncryptedPassword";
			});
			Assert.Equal(50001, written["Port"]);
			Assert.Equal("tester", written["User ID"]);
			Assert.Equal("EncryptedPassword", written["Authentication Method"].ToString());
		}

		/// <summary>
		/// The prompt dialog, the string being complete, asks only for the password, which on OK
		/// goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			DB2ConnectionProperties written = new DB2ConnectionProperties(SybaseConnectionWindowsTests.Prompt(new DB2DataProviderObjectFactory(), "Host=127.0.0.1;Port=50000;Database Name=TOOLS;Package Collection=NULLID;User ID=tester", prompt =>
			{
				Assert.True(Windows.Find<TextBox>(prompt, "userIDTextBox").ReadOnly);
				Assert.Equal("NULLID", Windows.Find<TextBox>(prompt, "collectionTextBox").Text);
				Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "secret";
			}));
			Assert.Equal("secret", written.Password);
			Assert.Equal("NULLID", written.PackageCollection);
			Assert.Equal("50000", written.Port);
		}

		/// <summary>Cancel on the prompt dialog leaves the connection's string as it was.</summary>
		[Fact]
		public void PromptDialogCancelKeepsTheString()
		{
			const string given = "Host=127.0.0.1;Port=50000;Database Name=TOOLS;Package Collection=NULLID;User ID=tester";
			DB2DataProviderObjectFactory factory = new DB2DataProviderObjectFactory();
			DataConnection connection = new DataConnection(factory, given);
			using (DataConnectionPromptDialog prompt = (DataConnectionPromptDialog)factory.CreateObject(typeof(DataConnectionPromptDialog)))
			{
				prompt.ConnectionSupport = connection.ConnectionSupport;
				prompt.Shown += delegate
				{
					Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "secret";
					prompt.CancelButton.PerformClick();
				};
				Assert.Equal(DialogResult.Cancel, prompt.ShowDialog());
			}
			Assert.Equal(given, connection.ConnectionSupport.ConnectionString);
		}
	}
}
