using System.Data;
using System.Data.Common;
using System.Linq;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class SchemaTests
	{
		private readonly ServerFixture server;

		public SchemaTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void AnswersTheMetadataCollections()
		{
			using (SQLServerConnection connection = server.Open("schema"))
			{
				DataTable collections = connection.GetSchema();
				Assert.Contains(collections.Rows.Cast<DataRow>(), r => (string)r[DbMetaDataColumnNames.CollectionName] == SQLServerMetaDataCollectionNames.Tables);
				Assert.False(collections.Columns.Contains("PopulationMechanism"));

				DataTable types = connection.GetSchema(DbMetaDataCollectionNames.DataTypes);
				Assert.Contains(types.Rows.Cast<DataRow>(), r => (string)r["TypeName"] == "int" && (string)r["DataType"] == "System.Int32");

				DataTable restrictions = connection.GetSchema(DbMetaDataCollectionNames.Restrictions);
				Assert.Equal(3, restrictions.Select("CollectionName = 'Columns'").Length);

				DataTable information = connection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);
				Assert.Equal(connection.ServerVersion, information.Rows[0][DbMetaDataColumnNames.DataSourceProductVersionNormalized]);
				Assert.Equal("dbo", information.Rows[0]["DefaultSchema"]);
			}
		}

		[Fact]
		public void AnswersTablesAndColumns()
		{
			using (SQLServerConnection connection = server.Open("catalog"))
			{
				new SQLServerCommand("CREATE TABLE parts (id int NOT NULL, label varchar(30), cost decimal(9,2))", connection).ExecuteNonQuery();
				DataTable tables = connection.GetSchema(SQLServerMetaDataCollectionNames.Tables, new string[] { null, "parts" });
				Assert.Equal(1, tables.Rows.Count);
				DataTable columns = connection.GetSchema(SQLServerMetaDataCollectionNames.Columns, new string[] { null, "parts" });
				Assert.Equal(new[] { "id", "label", "cost" }, columns.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
				Assert.Equal(30, columns.Rows[1]["CHARACTER_MAXIMUM_LENGTH"]);
				Assert.Equal(false, columns.Rows[0]["IS_NULLABLE"]);
				new SQLServerCommand("CREATE TABLE labels (text nvarchar(12))", connection).ExecuteNonQuery();
				DataRow text = Assert.Single(connection.GetSchema(SQLServerMetaDataCollectionNames.Columns, new string[] { null, "labels" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { 12, 24 }, new[] { text["CHARACTER_MAXIMUM_LENGTH"], text["CHARACTER_OCTET_LENGTH"] });
				DataTable schemata = connection.GetSchema(SQLServerMetaDataCollectionNames.Schemata);
				Assert.Equal(new[] { "dbo" }, schemata.Rows.Cast<DataRow>().Select(r => (string)r[0]));
			}
		}

		[Fact]
		public void AnswersKeysIndexesPrivilegesAndProcedures()
		{
			using (SQLServerConnection connection = server.Open("keys"))
			{
				new SQLServerCommand("CREATE TABLE owners (id int CONSTRAINT owners_pk PRIMARY KEY, name varchar(20))", connection).ExecuteNonQuery();
				new SQLServerCommand("CREATE TABLE pets (id int, owner int CONSTRAINT pets_owner_fk REFERENCES owners (id))", connection).ExecuteNonQuery();
				new SQLServerCommand("CREATE UNIQUE INDEX pets_owner ON pets (owner, id)", connection).ExecuteNonQuery();
				new SQLServerCommand("CREATE PROCEDURE feed @pet int, @amount decimal(5,2) OUTPUT AS SET @amount = 1", connection).ExecuteNonQuery();

				DataTable keys = connection.GetSchema(SQLServerMetaDataCollectionNames.PrimaryKeys, new string[] { null, "owners" });
				Assert.Equal("id", Assert.Single(keys.Rows.Cast<DataRow>())["COLUMN_NAME"]);
				DataRow foreign = Assert.Single(connection.GetSchema(SQLServerMetaDataCollectionNames.ForeignKeys, new string[] { null, null, null, "pets" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "owners", "id", "owners_pk", "pets", "owner", "pets_owner_fk" },
					new[] { foreign["PK_TABLE_NAME"], foreign["PK_COLUMN_NAME"], foreign["PK_NAME"], foreign["FK_TABLE_NAME"], foreign["FK_COLUMN_NAME"], foreign["FK_NAME"] });
				// restrictions: schema, index, table (as the design tools give them)
				DataTable indexes = connection.GetSchema(SQLServerMetaDataCollectionNames.Indexes, new string[] { null, null, "pets" });
				Assert.Equal(new[] { "owner", "id" }, indexes.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
				Assert.Equal(true, indexes.Rows[0]["UNIQUE"]);
				DataTable privileges = connection.GetSchema(SQLServerMetaDataCollectionNames.TablePrivileges, new string[] { null, "owners" });
				Assert.Contains(privileges.Rows.Cast<DataRow>(), r => (string)r["PRIVILEGE_TYPE"] == "SELECT" && (bool)r["IS_GRANTABLE"]);

				Assert.Equal("feed", Assert.Single(connection.GetSchema(SQLServerMetaDataCollectionNames.Procedures).Rows.Cast<DataRow>())["PROCEDURE_NAME"]);
				DataTable parameters = connection.GetSchema(SQLServerMetaDataCollectionNames.ProcedureParameters, new string[] { null, "feed" });
				Assert.Equal(new[] { "@RETURN_VALUE:RETURNVALUE", "@pet:INPUT", "@amount:INPUTOUTPUT" },
					parameters.Rows.Cast<DataRow>().Select(r => r["PARAMETER_NAME"] + ":" + r["PARAMETER_TYPE"]));
				Assert.Equal(5, parameters.Rows[2]["NUMERIC_PRECISION"]);
			}
		}

		[Fact]
		public void AnswersTheDesignToolsCollections()
		{
			using (SQLServerConnection connection = server.Open("design"))
			{
				new SQLServerCommand("CREATE TABLE kinds (id int CONSTRAINT kinds_pk PRIMARY KEY, label nvarchar(12) NOT NULL, CONSTRAINT kinds_label UNIQUE (label))", connection).ExecuteNonQuery();
				new SQLServerCommand("CREATE TABLE things (id int, kind int CONSTRAINT things_kind_fk REFERENCES kinds (id))", connection).ExecuteNonQuery();
				new SQLServerCommand("CREATE INDEX things_kind ON things (kind)", connection).ExecuteNonQuery();
				new SQLServerCommand("CREATE PROCEDURE rename @id int, @label nvarchar(12) AS UPDATE kinds SET label = @label WHERE id = @id", connection).ExecuteNonQuery();

				DataTable columns = connection.GetSchema("VS.Columns", new string[] { "dbo", "kinds" });
				Assert.Equal(new[] { "id", "label" }, columns.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
				Assert.Equal(new object[] { "design", "nvarchar", 12, false }, new[] { columns.Rows[1]["Catalog"], columns.Rows[1]["NativeDataType"], columns.Rows[1]["Length"], columns.Rows[1]["Nullable"] });
				DataTable parameters = connection.GetSchema("VS.Parameters", new string[] { "dbo", "rename" });
				Assert.Equal(new[] { "@id:IN", "@label:IN" }, parameters.Rows.Cast<DataRow>().Select(r => r["Name"] + ":" + r["Direction"]));
				new SQLServerCommand("CREATE PROCEDURE flag @id int, @done bit AS UPDATE kinds SET id = @id WHERE @done = 1", connection).ExecuteNonQuery();
				Assert.Equal(new object[] { 4, 1 }, connection.GetSchema("VS.Parameters", new string[] { "dbo", "flag" }).Rows.Cast<DataRow>().Select(r => r["Length"]));
				DataRow index = Assert.Single(connection.GetSchema("VS.Indexes", new string[] { "dbo", "things" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "things_kind", false }, new[] { index["Name"], index["IsUnique"] });
				DataRow foreign = Assert.Single(connection.GetSchema("VS.ForeignKeyColumns", new string[] { "dbo", "things" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "kind", "id" }, new[] { foreign["Name"], foreign["ReferencedTableColumn"] });
				DataTable keys = connection.GetSchema("VS.UniqueKeys", new string[] { "dbo", "kinds" });
				Assert.Equal(new[] { "kinds_pk:True", "kinds_label:False" }, keys.Rows.Cast<DataRow>().Select(r => r["Name"] + ":" + r["IsPrimary"]));
				foreign = Assert.Single(connection.GetSchema("VS.ForeignKeys", new string[] { "dbo", "things", null }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "things_kind_fk", "kinds", "kinds_pk" }, new[] { foreign["Name"], foreign["ReferencedTableName"], foreign["PrimaryKeyName"] });
			}
		}
	}
}
