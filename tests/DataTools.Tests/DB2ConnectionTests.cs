using System;
using System.Linq;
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
		/// Refused without a licence; behind the check the connection support opens the provider
		/// connection, and the object enumerator lists the tables and their columns through GetSchema.
		/// </summary>
		[Fact]
		public void EnumeratorListsTablesAndColumns()
		{
			DataConnection refused = new DataConnection(new DB2DataProviderObjectFactory(), server.ConnectionString);
			Assert.Throws<InvalidOperationException>(() => refused.Open());
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE DEPT (DEPTNO INTEGER NOT NULL, DNAME VARCHAR(14))");
			DataObjectSupport objects = (DataObjectSupport)connection.GetService(typeof(DataObjectSupport));
			Assert.Contains("TESTER.DEPT", Read(objects.EnumerateObjects(connection, "Table", null), "TABLE_SCHEMA", "TABLE_NAME"));
			Assert.Equal(new[] { "DEPT.DEPTNO", "DEPT.DNAME" }, Read(objects.EnumerateObjects(connection, "Column", new object[] { null, "DEPT" }), "TABLE_NAME", "COLUMN_NAME"));
			connection.Close();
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

		static string[] Read(DataReader reader, string first, string second)
		{
			using (reader)
			{
				return Enumerable.Range(0, int.MaxValue).TakeWhile(i => reader.Read()).Select(i => reader.GetItem(first) + "." + reader.GetItem(second)).ToArray();
			}
		}

		/// <summary>
		/// The Add Connection page shows the string's host, database and package collection; an
		/// edited port and a security mechanism picked go back into the connection properties.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			DB2DataProviderObjectFactory factory = new DB2DataProviderObjectFactory();
			DataConnectionUIControl page = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			page.ConnectionProperties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			page.ConnectionProperties.Parse("Host=127.0.0.1;Port=50000;Database Name=TOOLS;Package Collection=NULLID;User ID=tester;Password=secret");
			using (Form addConnection = new Form())
			{
				addConnection.Controls.Add(page);
				page.LoadProperties();
				addConnection.Show();
				Assert.Equal("127.0.0.1", Windows.Find<TextBox>(page, "hostTextBox").Text);
				Assert.Equal("TOOLS", Windows.Find<TextBox>(page, "databaseTextBox").Text);
				Assert.Equal("NULLID", Windows.Find<TextBox>(page, "collectionTextBox").Text);
				Assert.Equal("ClearText", Windows.Find<ComboBox>(page, "comboBoxSecurityMechanism").SelectedItem);
				Windows.Find<TextBox>(page, "portTextBox").Text = "50001";
				Windows.Find<ComboBox>(page, "comboBoxSecurityMechanism").SelectedItem = "EncryptedPassword";
			}
			Assert.Equal(50001, page.ConnectionProperties["Port"]);
			Assert.Equal("tester", page.ConnectionProperties["User ID"]);
			Assert.Equal("EncryptedPassword", page.ConnectionProperties["Authentication Method"].ToString());
		}

		/// <summary>
		/// The prompt dialog, the string being complete, asks only for the password, which on OK
		/// goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			DB2DataProviderObjectFactory factory = new DB2DataProviderObjectFactory();
			DataConnection connection = new DataConnection(factory, "Host=127.0.0.1;Port=50000;Database Name=TOOLS;Package Collection=NULLID;User ID=tester");
			using (DataConnectionPromptDialog prompt = (DataConnectionPromptDialog)factory.CreateObject(typeof(DataConnectionPromptDialog)))
			{
				prompt.ConnectionSupport = connection.ConnectionSupport;
				prompt.Shown += delegate
				{
					Assert.True(Windows.Find<TextBox>(prompt, "userIDTextBox").ReadOnly);
					Assert.Equal("NULLID", Windows.Find<TextBox>(prompt, "collectionTextBox").Text);
					Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "secret";
					prompt.AcceptButton.PerformClick();
				};
				Assert.Equal(DialogResult.OK, prompt.ShowDialog());
			}
			DB2ConnectionProperties written = new DB2ConnectionProperties(connection.ConnectionSupport.ConnectionString);
			Assert.Equal("secret", written.Password);
			Assert.Equal("NULLID", written.PackageCollection);
			Assert.Equal("50000", written.Port);
		}
	}
}
