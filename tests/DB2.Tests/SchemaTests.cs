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
				StandIn.Run(connection, "CREATE VIEW cheap AS SELECT name FROM fruit");
				StandIn.Run(connection, "CREATE PROCEDURE PICK (IN a INTEGER, OUT b INTEGER) LANGUAGE SQL BEGIN SET b = a; END");
				Assert.Equal("cheap", connection.GetSchema("Views").Rows[0]["TABLE_NAME"]);
				Assert.Equal("PROCEDURE", Assert.Single(connection.GetSchema("Procedures", new[] { "TESTER", "PICK" }).Rows.Cast<DataRow>())["PROCEDURE_TYPE"]);
				Assert.Equal(new[] { "INPUT", "OUTPUT" }, connection.GetSchema("ProcedureParameters").Rows.Cast<DataRow>().Select(r => (string)r["PARAMETER_TYPE"]));
				Assert.Throws<System.ArgumentException>(() => connection.GetSchema("Tables", new[] { "a", "b", "c", "d" }));
			}
		}
	}
}
