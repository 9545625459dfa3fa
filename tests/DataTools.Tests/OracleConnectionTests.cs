using System;
using System.Data.Common;
using System.Linq;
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
		/// Refused without a licence; behind the check the connection support opens the provider
		/// connection, and the object enumerator lists the tables and their columns through GetSchema.
		/// </summary>
		[Fact]
		public void EnumeratorListsTablesAndColumns()
		{
			DataConnection refused = new DataConnection(new OracleDataProviderObjectFactory(), server.ConnectionString);
			Assert.Throws<InvalidOperationException>(() => refused.Open());
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE DEPT (DEPTNO NUMBER(2) NOT NULL, DNAME VARCHAR2(14))");
			DataObjectSupport objects = (DataObjectSupport)connection.GetService(typeof(DataObjectSupport));
			Assert.Contains("SCOTT.DEPT", Read(objects.EnumerateObjects(connection, "Table", null), "TABLE_SCHEMA", "TABLE_NAME"));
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
		/// The Add Connection page shows the string's host, port and SID; an edited port goes back
		/// into the connection properties as the provider types it.
		/// </summary>
		[Fact]
		public void ConnectionPageShowsAndWritesBackTheString()
		{
			OracleDataProviderObjectFactory factory = new OracleDataProviderObjectFactory();
			DataConnectionUIControl page = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			page.ConnectionProperties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			page.ConnectionProperties.Parse("Host=127.0.0.1;Port=1521;SID=ORCL;User ID=scott;Password=tiger");
			using (Form addConnection = new Form())
			{
				addConnection.Controls.Add(page);
				page.LoadProperties();
				addConnection.Show();
				Assert.Equal("127.0.0.1", Windows.Find<TextBox>(page, "hostTextBox").Text);
				Assert.Equal("ORCL", Windows.Find<TextBox>(page, "sidTextBox").Text);
				Windows.Find<TextBox>(page, "portTextBox").Text = "1522";
			}
			Assert.Equal(1522, page.ConnectionProperties["Port"]);
			Assert.Equal("scott", page.ConnectionProperties["User ID"]);
		}

		/// <summary>
		/// The prompt dialog, the string being complete, asks only for the password, which on OK
		/// goes into the connection's string.
		/// </summary>
		[Fact]
		public void PromptDialogWritesThePasswordBack()
		{
			OracleDataProviderObjectFactory factory = new OracleDataProviderObjectFactory();
			DataConnection connection = new DataConnection(factory, "Host=127.0.0.1;Port=1521;SID=ORCL;User ID=scott");
			using (DataConnectionPromptDialog prompt = (DataConnectionPromptDialog)factory.CreateObject(typeof(DataConnectionPromptDialog)))
			{
				prompt.ConnectionSupport = connection.ConnectionSupport;
				prompt.Shown += delegate
				{
					Assert.True(Windows.Find<TextBox>(prompt, "userIdTextBox").ReadOnly);
					Assert.Equal("ORCL", Windows.Find<TextBox>(prompt, "sidTextBox").Text);
					Windows.Find<TextBox>(prompt, "passwordTextBox").Text = "tiger";
					prompt.AcceptButton.PerformClick();
				};
				Assert.Equal(DialogResult.OK, prompt.ShowDialog());
			}
			OracleConnectionProperties written = new OracleConnectionProperties(connection.ConnectionSupport.ConnectionString);
			Assert.Equal("tiger", written.Password);
			Assert.Equal("ORCL", written.SID);
			Assert.Equal("1521", written.Port);
		}
	}
}
