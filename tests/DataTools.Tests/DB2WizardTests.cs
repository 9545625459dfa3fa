using Xunit;

namespace DataTools.Tests
{
	/// <summary>DB2's statements from the wizards and commands, through OracleWizardTests' helpers.</summary>
	[Collection("Display")]
	public class DB2WizardTests : IClassFixture<DB2Server>
	{
		readonly DB2Server server;

		public DB2WizardTests(DB2Server server)
		{
			this.server = server;
		}

		/// <summary>
		/// Copy Definition gives DB2's CREATE TABLE of the copy (read through VS.Columns, PrimaryKeys,
		/// VS.UniqueKeys and VS.ForeignKeys); Drop drops it.
		/// </summary>
		[Fact]
		public void CopyDefinitionAndDropRun()
		{
			OracleWizardTests.CopyAndDrop(server.Open(), "CREATE TABLE ORDERS (ID INTEGER NOT NULL PRIMARY KEY, CUSTOMER VARCHAR(40))", new object[] { "TESTER", "ORDERS" }, new object[] { "TESTER", "ORDERS_2" });
		}

		/// <summary>Create Table: DB2's CREATE TABLE on the schema-qualified name and the key's ALTER TABLE ... ADD CONSTRAINT; the key refuses a second ID.</summary>
		[Fact]
		public void AddTableWizardCreatesTheTable()
		{
			OracleWizardTests.AddTable(server.Open(), SybaseWizardTests.AddTableSteps("TESTER", "CUSTOMERS", "Integer", "VarChar", "40", true), "(1, 'again')");
		}

		/// <summary>Edit Table: DB2's ALTER TABLE ... DROP CONSTRAINT, ALTER COLUMN ... SET DATA TYPE, ALTER COLUMN ... DROP NOT NULL and ADD.</summary>
		[Fact]
		public void EditTableWizardAltersTheTable()
		{
			OracleWizardTests.EditTable(server.Open(), "CREATE TABLE NOTES (ID INTEGER NOT NULL PRIMARY KEY, BODY VARCHAR(10) NOT NULL)", new object[] { "TESTER", "NOTES" }, "VarChar", "NULL");
		}

		/// <summary>Add View: DB2's CREATE VIEW (the table's columns read through VS.Columns).</summary>
		[Fact]
		public void AddViewWizardCreatesTheView()
		{
			OracleWizardTests.AddView(server.Open(), "CREATE TABLE ITEMS (ID INTEGER NOT NULL, TITLE VARCHAR(20))", "TESTER");
		}
	}
}
