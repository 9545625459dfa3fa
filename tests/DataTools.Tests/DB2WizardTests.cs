using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Common;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class DB2WizardTests : IClassFixture<DB2Server>
	{
		readonly DB2Server server;

		public DB2WizardTests(DB2Server server)
		{
			this.server = server;
		}

		/// <summary>
		/// On a DB2 table's node (schema, table) the commands open their wizards, Copy Definition
		/// creates the copy (read through VS.Columns, PrimaryKeys, VS.UniqueKeys and
		/// VS.ForeignKeys), and Drop (answered Yes) drops it.
		/// </summary>
		[Fact]
		public void TableCommandsReachTheirWizardsAndStatements()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE ORDERS (ID INTEGER NOT NULL PRIMARY KEY, CUSTOMER VARCHAR(40))");
			CommonDataViewCommandHandler commands = SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, new object[] { "TESTER", "ORDERS" } }, { 2, new object[] { "TESTER", "ORDERS_2" } } });
			using (Windows windows = new Windows())
			{
				foreach (int command in new[] { CommonDataViewCommands.cmdidCreateTable, CommonDataViewCommands.cmdidOpenDefinition, CommonDataViewCommands.cmdidUpdateDefinition,
					CommonDataViewCommands.cmdidAddNewView, CommonDataViewCommands.cmdidPerformanceTuning, CommonDataViewCommands.cmdidCopyDefinition })
				{
					OracleWizardTests.Execute(commands, 1, command);
				}
				Assert.Equal(new[] { "AddTableWizard", "AddTableWizard", "AddTableWizard", "AddViewWizard", "PerformanceTuningWizard" }, windows.Opened);
			}
			Assert.Equal(new[] { "ID", "CUSTOMER" }, OracleWizardTests.Columns(connection, "ORDERS_2"));
			using (new Windows(Windows.Answer(DialogResult.Yes)))
			{
				OracleWizardTests.Execute(commands, 2, CommonDataViewCommands.cmdidDropTable);
			}
			Assert.Empty(OracleWizardTests.Columns(connection, "ORDERS_2"));
			connection.Close();
		}

		/// <summary>
		/// Create Table: schema, name and columns give DB2's CREATE TABLE on the schema-qualified
		/// name, which runs; the NOT NULL column refuses a null, and the connection reads on.
		/// </summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			DataConnection connection = server.Open();
			using (new Windows(SybaseWizardTests.AddTableSteps("TESTER", "CUSTOMERS", "Integer", "VarChar", "40", false)))
			{
				OracleWizardTests.Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]>()), 0, CommonDataViewCommands.cmdidCreateTable);
			}
			SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (1, NULL)");
			Assert.ThrowsAny<DbException>(() => SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (NULL, 'none')"));
			Assert.Equal(new[] { "ID", "NAME" }, OracleWizardTests.Columns(connection, "CUSTOMERS"));
			connection.Close();
		}

		/// <summary>
		/// Edit Table: on a table read from the catalog, a column added and the primary key given
		/// up give DB2's ALTER TABLE ... DROP CONSTRAINT, ALTER COLUMN ... SET DATA TYPE and ADD,
		/// which run.
		/// </summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE NOTES (ID INTEGER NOT NULL PRIMARY KEY, BODY VARCHAR(10) NOT NULL)");
			using (new Windows(OracleWizardTests.EditSteps("VarChar"), Windows.Answer(DialogResult.Yes)))
			{
				OracleWizardTests.Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, new object[] { "TESTER", "NOTES" } } }), 1, CommonDataViewCommands.cmdidUpdateDefinition);
			}
			Assert.Equal(new[] { "ID", "BODY", "TEXT" }, OracleWizardTests.Columns(connection, "NOTES"));
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, 'one')");
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, 'again')");
			connection.Close();
		}

		/// <summary>
		/// Add View: the view's name and the table picked (its columns read through VS.Columns)
		/// give DB2's CREATE VIEW, which runs.
		/// </summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE ITEMS (ID INTEGER NOT NULL, TITLE VARCHAR(20))");
			SybaseCommandTests.Query(connection, "INSERT INTO ITEMS VALUES (1, 'one')");
			using (new Windows(SybaseWizardTests.AddViewSteps("TESTER", "ITEM_TITLES", "ITEMS")))
			{
				OracleWizardTests.Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]>()), 0, CommonDataViewCommands.cmdidAddNewView);
			}
			Assert.Equal("one", SybaseCommandTests.Query(connection, "SELECT TITLE FROM ITEM_TITLES").Rows[0][0]);
			connection.Close();
		}
	}
}
