using System;
using System.Data.Common;
using System.Linq;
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
		/// Refused without a licence; behind the check the connection support opens the provider
		/// connection, and the object enumerator lists the tables and their columns through GetSchema.
		/// </summary>
		[Fact]
		public void EnumeratorListsTablesAndColumns()
		{
			DataConnection refused = new DataConnection(new SQLServerDataProviderObjectFactory(), server.ConnectionString);
			Assert.Throws<InvalidOperationException>(() => refused.Open());
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE DEPT (DEPTNO INT NOT NULL, DNAME VARCHAR(14))");
			DataObjectSupport objects = (DataObjectSupport)connection.GetService(typeof(DataObjectSupport));
			Assert.Contains("dbo.DEPT", Read(objects.EnumerateObjects(connection, "Table", null), "TABLE_SCHEMA", "TABLE_NAME"));
			Assert.Equal(new[] { "DEPT.DEPTNO", "DEPT.DNAME" }, Read(objects.EnumerateObjects(connection, "Column", new object[] { null, "DEPT" }), "TABLE_NAME", "COLUMN_NAME"));
			connection.Close();
		}

		static string[] Read(DataReader reader, string first, string second)
		{
			using (reader)
			{
				return Enumerable.Range(0, int.MaxValue).TakeWhile(i => reader.Read()).Select(i => reader.GetItem(first) + "." + reader.GetItem(second)).ToArray();
			}
		}

		/// <summary>
		/// The Add Connection page shows the string's host and database; an edited port goes back
		/// into the connection properties as the provider types it.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			SQLServerDataProviderObjectFactory factory = new SQLServerDataProviderObjectFactory();
			DataConnectionUIControl page = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			page.ConnectionProperties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			page.ConnectionProperties.Parse("Host=127.0.0.1;Port=1433;Database Name=tools;User ID=tester;Password=secret");
			using (Form addConnection = new Form())
			{
				addConnection.Controls.Add(page);
				page.LoadProperties();
				addConnection.Show();
				Assert.Equal("127.0.0.1", Windows.Find<ComboBox>(page, "hostComboBox").Text);
				Assert.Equal("tools", Windows.Find<ComboBox>(page, "databaseComboBox").Text);
				Windows.Find<TextBox>(page, "portTextBox").Text = "1434";
			}
			Assert.Equal(1434, page.ConnectionProperties["Port"]);
			Assert.Equal("tester", page.ConnectionProperties["User ID"]);
		}

		/// <summary>
		/// The prompt dialog, the string being complete, asks only for the password, which on OK
		/// goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			SQLServerDataProviderObjectFactory factory = new SQLServerDataProviderObjectFactory();
			DataConnection connection = new DataConnection(factory, "Host=127.0.0.1;Port=1433;Database Name=tools;User ID=tester");
			using (DataConnectionPromptDialog prompt = (DataConnectionPromptDialog)factory.CreateObject(typeof(DataConnectionPromptDialog)))
			{
				prompt.ConnectionSupport = connection.ConnectionSupport;
				prompt.Shown += delegate
				{
					Assert.True(Windows.Find<TextBox>(prompt, "userIDTextBox").ReadOnly);
					Assert.Equal("tools", Windows.Find<TextBox>(prompt, "databaseTextBox").Text);
					Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "secret";
					prompt.AcceptButton.PerformClick();
				};
				Assert.Equal(DialogResult.OK, prompt.ShowDialog());
			}
			SQLServerConnectionProperties written = new SQLServerConnectionProperties(connection.ConnectionSupport.ConnectionString);
			Assert.Equal("secret", written.Password);
			Assert.Equal("tools", written.DatabaseName);
			Assert.Equal("1433", written.Port);
		}
	}
}
