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
				DataTable schemata = connection.GetSchema(SQLServerMetaDataCollectionNames.Schemata);
				Assert.Equal(new[] { "dbo" }, schemata.Rows.Cast<DataRow>().Select(r => (string)r[0]));
			}
		}
	}
}
