using System.Data;
using System.Linq;
using JalroNia.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>GetSchema: the static collections from the provider's metadata, and the catalog collections from the server's catalog with their restrictions.</summary>
	public class SchemaTests
	{
		[Fact]
		public void DataSourceInformationGivesTheServerVersion()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				DataRow information = connection.GetSchema("DataSourceInformation").Rows[0];
				// The version the server reported at login (ACCRDB's product id), not its host.
				Assert.Equal(connection.ServerVersion, information["DataSourceProductVersion"]);
			}
		}

		[Fact]
		public void UseCurrentSchemaRestrictsTheCollectionsToTheUsersSchema()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port, ";use current schema=true"))
			{
				StandIn.Run(connection, "CREATE TABLE fruit (id INTEGER)");
				Assert.Equal("fruit", Assert.Single(connection.GetSchema("Tables").Rows.Cast<DataRow>())["TABLE_NAME"]);
			}
		}

		[Fact]
		public void GetSchemaServesStaticAndCatalogCollections()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				StandIn.Run(connection, "CREATE TABLE fruit (id INTEGER, name VARCHAR(20))");
				StandIn.Run(connection, "CREATE TABLE other (x INTEGER PRIMARY KEY, y INTEGER UNIQUE)");
				StandIn.Run(connection, "CREATE TABLE third (z INTEGER REFERENCES other ON DELETE CASCADE)");
				DataTable collections = connection.GetSchema();
				Assert.Contains(collections.Rows.Cast<DataRow>(), r => (string)r["CollectionName"] == "Tables");
				Assert.Equal(1, connection.GetSchema("DataSourceInformation").Rows.Count);
				Assert.Contains(connection.GetSchema("DataTypes").Rows.Cast<DataRow>(), r => (string)r["TypeName"] == "INTEGER");
				Assert.Contains(connection.GetSchema("Restrictions").Rows.Cast<DataRow>(), r => (string)r["CollectionName"] == "Columns");
				DataTable tables = connection.GetSchema("Tables", new[] { "TESTER", null, "TABLE" });
				Assert.Equal(new[] { "fruit", "other", "third" }, tables.Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]));
				Assert.Equal("TESTER", Assert.Single(connection.GetSchema("Schemata").Rows.Cast<DataRow>())["SCHEMA_NAME"]);
				DataRow foreignKey = Assert.Single(connection.GetSchema("ForeignKeys").Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "other", "x", "third", "z", "CASCADE" }, new[] { "PK_TABLE_NAME", "PK_COLUMN_NAME", "FK_TABLE_NAME", "FK_COLUMN_NAME", "DELETE_RULE" }.Select(c => foreignKey[c]));
				DataTable columns = connection.GetSchema("Columns", new[] { null, "fruit" });
				Assert.Equal(new[] { "id", "name" }, columns.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
				Assert.Equal("VARCHAR", columns.Rows[1]["NATIVE_DATA_TYPE"]);
				Assert.Equal("x", Assert.Single(connection.GetSchema("PrimaryKeys", new[] { null, "other" }).Rows.Cast<DataRow>())["COLUMN_NAME"]);
				Assert.Equal(new[] { "x", "y" }, connection.GetSchema("Indexes", new[] { null, "other" }).Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]).OrderBy(c => c));
				// The VS.* collections: typed as their classes map them, restrictions bound as parameters.
				DataTable vsColumns = connection.GetSchema("VS.Columns", new[] { "TESTER", "fruit", "name" });
				Assert.Equal(new object[] { "name", true, "VARCHAR", 20, "System.String" }, new[] { "Name", "Nullable", "NativeDataType", "Length", "FrameworkDataType" }.Select(c => Assert.Single(vsColumns.Rows.Cast<DataRow>())[c]));
				DataTable uniqueKeys = connection.GetSchema("VS.UniqueKeys", new[] { "TESTER", "other" });
				Assert.Equal(new[] { false, true }, uniqueKeys.Rows.Cast<DataRow>().Select(r => (bool)r["IsPrimary"]).OrderBy(p => p));
				DataRow vsForeignKey = Assert.Single(connection.GetSchema("VS.ForeignKeys", new[] { "TESTER", "third", null }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "third", "other", "PK_other" }, new[] { "Table", "ReferencedTableName", "PrimaryKeyName" }.Select(c => vsForeignKey[c]));
				Assert.Empty(connection.GetSchema("VS.ForeignKeys", new[] { "TESTER", "other'--" }).Rows);
				Assert.Equal(new[] { "fruit", "other", "third" }, connection.GetSchema("VS.Tables", new[] { "TESTER", null, "USER" }).Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
				Assert.Equal(new[] { true, true }, connection.GetSchema("VS.Indexes", new[] { "TESTER", "other" }).Rows.Cast<DataRow>().Select(r => (bool)r["IsUnique"]));
				Assert.Equal("y", Assert.Single(connection.GetSchema("VS.IndexColumns", new[] { "TESTER", "other" }).Rows.Cast<DataRow>(), r => (string)r["Index"] != "PK_other")["Name"]);
				DataRow fkColumn = Assert.Single(connection.GetSchema("VS.ForeignKeyColumns", new[] { "TESTER", "third" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "z", 1, "x" }, new[] { "Name", "Ordinal", "ReferencedTableColumn" }.Select(c => fkColumn[c]));
				Assert.Equal(new[] { "DELETE", "INSERT", "REFERENCES", "SELECT", "UPDATE" }, connection.GetSchema("TablePrivileges", new[] { "TESTER", "fruit" }).Rows.Cast<DataRow>().Select(r => (string)r["PRIVILEGE_TYPE"]));
				StandIn.Run(connection, "CREATE TRIGGER fruit_added AFTER INSERT ON fruit FOR EACH ROW BEGIN UPDATE other SET y = y + 1; END");
				DataRow trigger = Assert.Single(connection.GetSchema("VS.Triggers", new[] { "TESTER", "fruit" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "fruit", "fruit_added", "AFTER", "INSERT", "ROW" }, new[] { "Table", "Name", "TriggerTime", "TriggerEvent", "Granularity" }.Select(c => trigger[c]));
				StandIn.Run(connection, "CREATE VIEW cheap AS SELECT name FROM fruit");
				StandIn.Run(connection, "CREATE PROCEDURE PICK (IN a INTEGER, OUT b INTEGER) LANGUAGE SQL BEGIN SET b = a; END");
				Assert.Equal("cheap", connection.GetSchema("Views").Rows[0]["TABLE_NAME"]);
				Assert.Equal("PROCEDURE", Assert.Single(connection.GetSchema("Procedures", new[] { "TESTER", "PICK" }).Rows.Cast<DataRow>())["PROCEDURE_TYPE"]);
				Assert.Equal(new[] { "INPUT", "OUTPUT" }, connection.GetSchema("ProcedureParameters").Rows.Cast<DataRow>().Select(r => (string)r["PARAMETER_TYPE"]));
				Assert.Equal("cheap", Assert.Single(connection.GetSchema("VS.Views").Rows.Cast<DataRow>())["Name"]);
				Assert.Equal("PICK", Assert.Single(connection.GetSchema("VS.Procedures", new[] { "TESTER", null, "USER" }).Rows.Cast<DataRow>())["Name"]);
				Assert.Empty(connection.GetSchema("VS.Procedures", new[] { "TESTER", null, "SYSTEM" }).Rows);
				DataTable vsParameters = connection.GetSchema("VS.Parameters", new[] { "TESTER", "PICK" });
				Assert.Equal(new[] { "IN", "OUT" }, vsParameters.Rows.Cast<DataRow>().Select(r => (string)r["Direction"]));
				Assert.Equal("System.Int32", vsParameters.Rows[0]["FrameworkDataType"]);
				Assert.Throws<System.ArgumentException>(() => connection.GetSchema("Tables", new[] { "a", "b", "c", "d" }));
				// A foreign key's column is no primary key column; a view without a check option has none.
				StandIn.Run(connection, "CREATE TABLE fourth (k INTEGER PRIMARY KEY, r INTEGER REFERENCES other)");
				Assert.Equal("k", Assert.Single(connection.GetSchema("PrimaryKeys", new[] { null, "fourth" }).Rows.Cast<DataRow>())["COLUMN_NAME"]);
				Assert.Equal(false, connection.GetSchema("Views").Rows[0]["CHECK_OPTION"]);
			}
		}
	}
}
