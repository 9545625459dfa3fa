using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class SybaseWizardTests
	{
		readonly SybaseServer server;

		public SybaseWizardTests(SybaseServer server)
		{
			this.server = server;
		}

		sealed class Hierarchy : IVsUIHierarchy
		{
			public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
			{
				return 0;
			}
		}

		internal static void Next(Form wizard)
		{
			Windows.Find<Button>(wizard, "next").PerformClick();
			Application.DoEvents();
		}

		internal static void Select(ComboBox box, string text)
		{
			box.SelectedIndex = box.FindStringExact(text);
		}

		/// <summary>Adds a column on the Add Column step: Add, then its name, type and nullability.</summary>
		internal static void AddColumn(Form wizard, string name, string type, bool allowNull)
		{
			Windows.Find<Button>(wizard, "btnAdd").PerformClick();
			Select(Windows.Find<ComboBox>(wizard, "comboDataType"), type);
			Windows.Find<TextBox>(wizard, "txtColName").Text = name;
			Windows.Find<CheckBox>(wizard, "checkBoxAllowNull").Checked = allowNull;
		}

		/// <summary>
		/// The Add Table wizard's steps: schema and name, a not-null ID and a nullable NAME column
		/// (of the given length, if any), ID as primary key if asked, then on to Finish.
		/// </summary>
		internal static Action<Form> AddTableSteps(string schema, string table, string idType, string textType, string length, bool primaryKey)
		{
			return wizard =>
			{
				Next(wizard);
				Select(Windows.Find<ComboBox>(wizard, "comboBoxTableSchema"), schema);
				Windows.Find<TextBox>(wizard, "textBoxTableName").Text = table;
				Next(wizard);
				AddColumn(wizard, "ID", idType, false);
				AddColumn(wizard, "NAME", textType, true);
				if (length != null)
				{
					Windows.Find<TextBox>(wizard, "textBoxLength").Text = length;
				}
				Next(wizard);
				if (primaryKey)
				{
					Windows.Find<RadioButton>(wizard, "radioButtonCreatePrimaryKey").Checked = true;
					Windows.Find<ListBox>(wizard, "listBoxAvailableColumn").SelectedIndex = 0;
					Windows.Find<Button>(wizard, "buttonSelect").PerformClick();
				}
				for (int step = 0; step < 4; step++)
				{
					Next(wizard);
				}
			};
		}

		/// <summary>The Add View wizard's steps: schema and name, the table picked in the tree, then Finish.</summary>
		internal static Action<Form> AddViewSteps(string schema, string view, string table)
		{
			return wizard =>
			{
				Next(wizard);
				Select(Windows.Find<ComboBox>(wizard, "comboBoxViewSchema"), schema);
				Windows.Find<TextBox>(wizard, "textBoxViewName").Text = view;
				Next(wizard);
				TreeView tables = Windows.Find<TreeView>(wizard, "treeViewTableColumns");
				tables.SelectedNode = tables.Nodes.Cast<TreeNode>().Single(n => n.Text == table);
				Windows.Find<Button>(wizard, "buttonSelectTables").PerformClick();
				Next(wizard);
				Next(wizard);
			};
		}

		internal static CommonDataViewCommandHandler Commands(DataConnection connection, Dictionary<int, object[]> nodes)
		{
			CommonDataViewCommandHandler commands = new CommonDataViewCommandHandler();
			commands.DataViewHierarchyAccessor = new DataViewHierarchyAccessor(connection, nodes, new Hierarchy());
			return commands;
		}

		/// <summary>
		/// Create Table: the wizard's steps (name, columns, primary key) build the table, and its
		/// CREATE TABLE and the ALTER TABLE that adds the key run.
		/// </summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			DataConnection connection = server.Open("addtable");
			OracleWizardTests.Run(connection, null, CommonDataViewCommands.cmdidCreateTable, AddTableSteps("dbo", "customers", "Int", "VarChar", null, true));
			SybaseCommandTests.Query(connection, "insert into customers (id, name) values (1, 'one')");
			Assert.Equal(new[] { "ID", "NAME" }, SybaseCommandTests.Query(connection, "select * from customers").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.ThrowsAny<System.Data.Common.DbException>(() => SybaseCommandTests.Query(connection, "insert into customers (id, name) values (1, 'again')"));
			connection.Close();
		}

		/// <summary>
		/// Add Table with an existing table's name: the wizard shows its error and stays on the name step.
		/// </summary>
		[Fact]
		public void AddTableWizardRefusesAnExistingName()
		{
			DataConnection connection = server.Open("existing");
			SybaseCommandTests.Query(connection, "create table customers (id int not null)");
			string caption = null, step = null;
			OracleWizardTests.Run(connection, null, CommonDataViewCommands.cmdidCreateTable, wizard =>
			{
				Next(wizard);
				Select(Windows.Find<ComboBox>(wizard, "comboBoxTableSchema"), "dbo");
				Windows.Find<TextBox>(wizard, "textBoxTableName").Text = "customers";
				Next(wizard);
				step = ((JalroNia.VisualStudio.DataTools.WizardFramework.BaseWizard)wizard).CurrentStep.Name;
			}, box => caption = box.Text);
			Assert.Equal(JalroNia.VisualStudio.DataTools.Resources.Error_title, caption);
			Assert.Equal("TableName", step);
			connection.Close();
		}

		/// <summary>
		/// Edit Table (OracleWizardTests.EditSteps) drops the key, makes BODY nullable and adds TEXT:
		/// a null BODY and a second ID 1 go in.
		/// </summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			DataConnection connection = server.Open("edittable");
			SybaseCommandTests.Query(connection, "CREATE TABLE NOTES (ID INT NOT NULL, BODY VARCHAR(10) NOT NULL, CONSTRAINT NOTES_PK PRIMARY KEY (ID))");
			OracleWizardTests.Run(connection, new object[] { "edittable", "dbo", "NOTES" }, CommonDataViewCommands.cmdidUpdateDefinition, OracleWizardTests.EditSteps("VarChar"), Windows.Answer(DialogResult.Yes));
			Assert.Equal(new[] { "ID", "BODY", "TEXT" }, SybaseCommandTests.Columns(connection, "NOTES"));
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, NULL)");
			SybaseCommandTests.Query(connection, "INSERT INTO NOTES (ID, BODY) VALUES (1, 'again')");
			connection.Close();
		}

		/// <summary>
		/// Add View: the view's name and the table picked in the tree give a CREATE VIEW, which runs.
		/// </summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			OracleWizardTests.AddView(server.Open("addview"), "CREATE TABLE ITEMS (ID INT NOT NULL, TITLE VARCHAR(20) NULL)", "dbo");
		}
	}
}
