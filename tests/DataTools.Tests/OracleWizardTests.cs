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

		/// <summary>Runs a command on node 1 (the identifier given) or on no node, the steps acting on the windows it opens.</summary>
		internal static void Run(DataConnection connection, object[] node, int command, params System.Action<Form>[] steps)
		{
			using (new Windows(steps))
			{
				Execute(SybaseWizardTests.Commands(connection, new Dictionary<int, object[]> { { 1, node } }), node == null ? 0 : 1, command);
			}
		}

		/// <summary>
		/// Copy Definition on the node of ORDERS (made by the given SQL: ID, CUSTOMER) creates the
		/// copy, and Drop (answered Yes) on the copy's node drops it.
		/// </summary>
		internal static void CopyAndDrop(DataConnection connection, string createOrders, object[] orders, object[] copy)
		{
			SybaseCommandTests.Query(connection, createOrders);
			Run(connection, orders, CommonDataViewCommands.cmdidCopyDefinition);
			Assert.Equal(new[] { "ID", "CUSTOMER" }, Columns(connection, "ORDERS_2"));
			Run(connection, copy, CommonDataViewCommands.cmdidDropTable, Windows.Answer(DialogResult.Yes));
			Assert.Empty(Columns(connection, "ORDERS_2"));
			connection.Close();
		}

		/// <summary>Add Table through the steps makes CUSTOMERS (ID, NAME), which takes a null NAME and refuses the given row.</summary>
		internal static void AddTable(DataConnection connection, System.Action<Form> steps, string refused)
		{
			Run(connection, null, CommonDataViewCommands.cmdidCreateTable, steps);
			SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES (1, NULL)");
			Assert.ThrowsAny<DbException>(() => SybaseCommandTests.Query(connection, "INSERT INTO CUSTOMERS (ID, NAME) VALUES " + refused));
			Assert.Equal(new[] { "ID", "NAME" }, Columns(connection, "CUSTOMERS"));
			connection.Close();
		}

		/// <summary>
		/// Edit Table (EditSteps) on the node of NOTES (made by the given SQL: ID key, BODY not
		/// null) adds TEXT and gives up the key: the given BODY and a second ID 1 go in.
		/// </summary>
		internal static void EditTable(DataConnection connection, string createNotes, object[] notes, string textType, string body)
		{
			SybaseCommandTests.Query(connection, createNotes);
			Run(connection, notes, CommonDataViewCommands.cmdidUpdateDefinition, EditSteps(textType), Windows.Answer(DialogResult.Yes));
			Assert.Equal(new[] { "ID", "BODY", "TEXT" }, Columns(connection, "NOTES"));
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, " + body + ")");
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, 'again')");
			connection.Close();
		}

		/// <summary>Add View on ITEMS (made by the given SQL: ID, TITLE) makes ITEM_TITLES in the schema, which reads the row.</summary>
		internal static void AddView(DataConnection connection, string createItems, string schema)
		{
			SybaseCommandTests.Query(connection, createItems);
			SybaseCommandTests.Query(connection, "INSERT INTO ITEMS VALUES (1, 'one')");
			Run(connection, null, CommonDataViewCommands.cmdidAddNewView, SybaseWizardTests.AddViewSteps(schema, "ITEM_TITLES", "ITEMS"));
			Assert.Equal("one", SybaseCommandTests.Query(connection, "SELECT TITLE FROM ITEM_TITLES").Rows[0][0]);
			connection.Close();
		}

		/// <summary>Copy Definition gives Oracle's CREATE TABLE of the copy; Drop drops it.</summary>
		[Fact]
		public void CopyDefinitionAndDropRun()
		{
			CopyAndDrop(server.Open(), "CREATE TABLE ORDERS (ID NUMBER(10) NOT NULL, CUSTOMER VARCHAR2(40), CONSTRAINT ORDERS_PK PRIMARY KEY (ID))", new object[] { "SCOTT", "ORDERS" }, new object[] { "SCOTT", "ORDERS_2" });
		}

		/// <summary>Create Table: name, columns and primary key give Oracle's CREATE TABLE and the key's ALTER TABLE.</summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			AddTable(server.Open(), SybaseWizardTests.AddTableSteps("SCOTT", "CUSTOMERS", "Number", "VarChar2", "40", true), "(1, 'again')");
		}

		/// <summary>Edit Table: Oracle's ALTER TABLE ... DROP CONSTRAINT, MODIFY and ADD.</summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			EditTable(server.Open(), "CREATE TABLE NOTES (ID NUMBER(10) NOT NULL, BODY VARCHAR2(10) NOT NULL, CONSTRAINT NOTES_PK PRIMARY KEY (ID))", new object[] { "SCOTT", "NOTES" }, "VarChar2", "NULL");
		}

		/// <summary>Add View: Oracle's CREATE VIEW.</summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			AddView(server.Open(), "CREATE TABLE ITEMS (ID NUMBER(10) NOT NULL, TITLE VARCHAR2(20))", "SCOTT");
		}
	}
}
