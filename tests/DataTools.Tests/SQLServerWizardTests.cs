using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Common;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class SQLServerWizardTests
	{
		readonly SQLServerServer server;

		public SQLServerWizardTests(SQLServerServer server)
		{
			this.server = server;
		}

		/// <summary>
		/// On a SQL Server table's node (database, schema, table) the commands open their wizards,
		/// and Drop (answered Yes) drops the table.
		/// </summary>
		[Fact]
		public void TableCommandsReachTheirWizardsAndStatements()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE ORDERS (ID INT NOT NULL, CUSTOMER VARCHAR(40) NULL, CONSTRAINT ORDERS_PK PRIMARY KEY (ID))");
			CommonDataViewCommandHandler commands = SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, new object[] { "tools", "dbo", "ORDERS" } }, { 2, new object[] { "tools", "dbo", "ORDERS_2" } } });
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
		/// Create Table: schema, name, columns and primary key give SQL Server's CREATE TABLE and
		/// the key's ALTER TABLE, which run.
		/// </summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			DataConnection connection = server.Open();
			using (new Windows(SybaseWizardTests.AddTableSteps("dbo", "CUSTOMERS", "Int", "VarChar", "40", true)))
			{
				OracleWizardTests.Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]>()), 0, CommonDataViewCommands.cmdidCreateTable);
			}
			SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (1, NULL)");
			Assert.Equal(new[] { "ID", "NAME" }, OracleWizardTests.Columns(connection, "CUSTOMERS"));
			Assert.ThrowsAny<DbException>(() => SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (1, 'again')"));
			connection.Close();
		}

		/// <summary>
		/// Edit Table: on a table read from the catalog, a NOT NULL column made nullable, a column
		/// added and the primary key given up give SQL Server's ALTER TABLE ... DROP CONSTRAINT,
		/// ALTER COLUMN and ADD, which run.
		/// </summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE NOTES (ID INT NOT NULL, BODY VARCHAR(10) NOT NULL, CONSTRAINT NOTES_PK PRIMARY KEY (ID))");
			using (new Windows(OracleWizardTests.EditSteps("VarChar"), Windows.Answer(DialogResult.Yes)))
			{
				OracleWizardTests.Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, new object[] { "tools", "dbo", "NOTES" } } }), 1, CommonDataViewCommands.cmdidUpdateDefinition);
			}
			Assert.Equal(new[] { "ID", "BODY", "TEXT" }, OracleWizardTests.Columns(connection, "NOTES"));
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, NULL)");
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, 'again')");
			connection.Close();
		}

		/// <summary>
		/// Add View: the view's name and the table picked give SQL Server's CREATE VIEW, which runs.
		/// </summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE ITEMS (ID INT NOT NULL, TITLE VARCHAR(20) NULL)");
			SybaseCommandTests.Query(connection, "INSERT INTO ITEMS VALUES (1, 'one')");
			using (new Windows(SybaseWizardTests.AddViewSteps("dbo", "ITEM_TITLES", "ITEMS")))
			{
				OracleWizardTests.Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]>()), 0, CommonDataViewCommands.cmdidAddNewView);
			}
			Assert.Equal("one", SybaseCommandTests.Query(connection, "SELECT TITLE FROM ITEM_TITLES").Rows[0][0]);
			connection.Close();
		}
	}
}
