using Xunit;

namespace DataTools.Tests
{
	/// <summary>SQL Server's statements from the wizards and commands, through OracleWizardTests' helpers.</summary>
	[Collection("Display")]
	public class SQLServerWizardTests
	{
		readonly SQLServerServer server;

		public SQLServerWizardTests(SQLServerServer server)
		{
			this.server = server;
		}

		/// <summary>
		/// Copy Definition on a node of (database, schema, table) gives SQL Server's CREATE TABLE of
		/// the copy; Drop drops it.
		/// </summary>
		[Fact]
		public void CopyDefinitionAndDropRun()
		{
			OracleWizardTests.CopyAndDrop(server.Open(), "CREATE TABLE ORDERS (ID INT NOT NULL, CUSTOMER VARCHAR(40) NULL, CONSTRAINT ORDERS_PK PRIMARY KEY (ID))", new object[] { "tools", "dbo", "ORDERS" }, new object[] { "tools", "dbo", "ORDERS_2" });
		}

		/// <summary>Create Table: schema, name, columns and primary key give SQL Server's CREATE TABLE and the key's ALTER TABLE.</summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			OracleWizardTests.AddTable(server.Open(), SybaseWizardTests.AddTableSteps("dbo", "CUSTOMERS", "Int", "VarChar", "40", true), "(1, 'again')");
		}

		/// <summary>Edit Table: SQL Server's ALTER TABLE ... DROP CONSTRAINT, ALTER COLUMN and ADD.</summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			OracleWizardTests.EditTable(server.Open(), "CREATE TABLE NOTES (ID INT NOT NULL, BODY VARCHAR(10) NOT NULL, CONSTRAINT NOTES_PK PRIMARY KEY (ID))", new object[] { "tools", "dbo", "NOTES" }, "VarChar", "NULL");
		}

		/// <summary>Add View: SQL Server's CREATE VIEW.</summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			OracleWizardTests.AddView(server.Open(), "CREATE TABLE ITEMS (ID INT NOT NULL, TITLE VARCHAR(20) NULL)", "dbo");
		}
	}
}
