using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class SchemaTests
	{
		[Fact]
		public void ServesTheMetaDataAndCatalogCollections()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE BOOKS (ID NUMBER(10) PRIMARY KEY, TITLE VARCHAR2(40) NOT NULL)";
				command.ExecuteNonQuery();

				DataTable collections = connection.GetSchema(DbMetaDataCollectionNames.MetaDataCollections);
				Assert.Contains(collections.Rows.Cast<DataRow>(), r => (string)r["CollectionName"] == "Tables");
				Assert.Equal("SCOTT", connection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation).Rows[0]["DefaultSchema"]);
				Assert.Contains(connection.GetSchema(DbMetaDataCollectionNames.DataTypes).Rows.Cast<DataRow>(), r => (string)r["TypeName"] == "VARCHAR2");
				Assert.Contains(connection.GetSchema(DbMetaDataCollectionNames.Restrictions).Rows.Cast<DataRow>(), r => (string)r["CollectionName"] == "Columns");

				DataRow table = Assert.Single(connection.GetSchema("Tables", new string[] { null, "BOOKS" }).Rows.Cast<DataRow>());
				Assert.Equal("TABLE", table["TABLE_TYPE"]);
				DataTable columns = connection.GetSchema("Columns", new string[] { null, "BOOKS" });
				Assert.Equal(2, columns.Rows.Count);
				Assert.Equal("TITLE", columns.Rows[1]["COLUMN_NAME"]);
				Assert.Equal(typeof(string), columns.Rows[1]["DATA_TYPE"]);
			}
		}
	}
}
