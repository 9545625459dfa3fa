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
	public class OracleWizardTests
	{
		readonly OracleServer server;

		public OracleWizardTests(OracleServer server)
		{
			this.server = server;
		}

		internal static void Execute(CommonDataViewCommandHandler commands, int item, int command)
		{
			commands.ExecuteCommand(item, new OleCommand(CommonDataViewCommands.guidVSPackageBasedProviderCmdSet, command), OleCommandExecutionOption.DoDefault, null);
		}

		internal static string[] Columns(DataConnection connection, string table)
		{
			return ((DbConnection)connection.ConnectionSupport.ProviderObject).GetSchema("Columns", new[] { null, table }).Rows.Cast<DataRow>().Select(row => (string)row["COLUMN_NAME"]).ToArray();
		}

		/// <summary>
		/// The Edit Table wizard's steps on a table of a not-null ID (the key) and BODY: BODY
		/// made nullable, a nullable TEXT column of length 30 added, the primary key given up.
		/// </summary>
		internal static System.Action<Form> EditSteps(string textType)
		{
			return wizard =>
			{
				SybaseWizardTests.Next(wizard);
				SybaseWizardTests.Next(wizard);
				ListBox columns = Windows.Find<ListBox>(wizard, "listBoxColumn");
				columns.SelectedIndex = columns.FindStringExact("BODY");
				Windows.Find<CheckBox>(wizard, "checkBoxAllowNull").Checked = true;
				columns.SelectedIndex = -1;
				SybaseWizardTests.Select(Windows.Find<ComboBox>(wizard, "comboDataType"), textType);
				Windows.Find<TextBox>(wizard, "textBoxLength").Text = "30";
				SybaseWizardTests.AddColumn(wizard, "TEXT", textType, true);
				SybaseWizardTests.Next(wizard);
				Windows.Find<RadioButton>(wizard, "radioButtonNoPrimaryKey").Checked = true;
				for (int step = 0; step < 4; step++)
				{
					SybaseWizardTests.Next(wizard);
				}
			};
		}

		/// <summary>
		/// On an Oracle table's node (schema, table) the commands open their wizards, Copy
		/// Definition creates the copy, and Drop (answered Yes) drops it.
		/// </summary>
		[Fact]
		public void TableCommandsReachTheirWizardsAndStatements()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE ORDERS (ID NUMBER(10) NOT NULL, CUSTOMER VARCHAR2(40), CONSTRAINT ORDERS_PK PRIMARY KEY (ID))");
			CommonDataViewCommandHandler commands = SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, new object[] { "SCOTT", "ORDERS" } }, { 2, new object[] { "SCOTT", "ORDERS_2" } } });
			using (Windows windows = new Windows())
			{
				foreach (int command in new[] { CommonDataViewCommands.cmdidCreateTable, CommonDataViewCommands.cmdidOpenDefinition, CommonDataViewCommands.cmdidUpdateDefinition,
					CommonDataViewCommands.cmdidAddNewView, CommonDataViewCommands.cmdidPerformanceTuning, CommonDataViewCommands.cmdidCopyDefinition })
				{
					Execute(commands, 1, command);
				}
				Assert.Equal(new[] { "AddTableWizard", "AddTableWizard", "AddTableWizard", "AddViewWizard", "PerformanceTuningWizard" }, windows.Opened);
			}
			Assert.Equal(new[] { "ID", "CUSTOMER" }, Columns(connection, "ORDERS_2"));
			using (new Windows(Windows.Answer(DialogResult.Yes)))
			{
				Execute(commands, 2, CommonDataViewCommands.cmdidDropTable);
			}
			Assert.Empty(Columns(connection, "ORDERS_2"));
			connection.Close();
		}

		/// <summary>
		/// Create Table: name, columns and primary key give Oracle's CREATE TABLE and the key's
		/// ALTER TABLE, which run.
		/// </summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			DataConnection connection = server.Open();
			using (new Windows(SybaseWizardTests.AddTableSteps("SCOTT", "CUSTOMERS", "Number", "VarChar2", "40", true)))
			{
				Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]>()), 0, CommonDataViewCommands.cmdidCreateTable);
			}
			SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (1, 'one')");
			Assert.Equal(new[] { "ID", "NAME" }, Columns(connection, "CUSTOMERS"));
			Assert.ThrowsAny<System.Data.Common.DbException>(() => SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (1, 'again')"));
			connection.Close();
		}

		/// <summary>
		/// Edit Table: on a table read from the catalog, a NOT NULL column made nullable, a column
		/// added and the primary key given up give Oracle's ALTER TABLE ... DROP CONSTRAINT,
		/// MODIFY and ADD, which run.
		/// </summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE NOTES (ID NUMBER(10) NOT NULL, BODY VARCHAR2(10) NOT NULL, CONSTRAINT NOTES_PK PRIMARY KEY (ID))");
			using (new Windows(EditSteps("VarChar2"), Windows.Answer(DialogResult.Yes)))
			{
				Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, new object[] { "SCOTT", "NOTES" } } }), 1, CommonDataViewCommands.cmdidUpdateDefinition);
			}
			Assert.Equal(new[] { "ID", "BODY", "TEXT" }, Columns(connection, "NOTES"));
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, NULL)");
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, 'again')");
			connection.Close();
		}

		/// <summary>
		/// Add View: the view's name and the table picked give Oracle's CREATE VIEW, which runs.
		/// </summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			DataConnection connection = server.Open();
			SybaseCommandTests.Query(connection, "CREATE TABLE ITEMS (ID NUMBER(10) NOT NULL, TITLE VARCHAR2(20))");
			SybaseCommandTests.Query(connection, "INSERT INTO ITEMS VALUES (1, 'one')");
			using (new Windows(SybaseWizardTests.AddViewSteps("SCOTT", "ITEM_TITLES", "ITEMS")))
			{
				Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]>()), 0, CommonDataViewCommands.cmdidAddNewView);
			}
			Assert.Equal("one", SybaseCommandTests.Query(connection, "SELECT TITLE FROM ITEM_TITLES").Rows[0][0]);
			connection.Close();
		}
	}
}
