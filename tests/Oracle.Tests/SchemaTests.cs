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

		// The collections the design tools ask for, with their restrictions in the tools' order.
		[Fact]
		public void ServesTheDesignToolCollections()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE BOOKS (ID NUMBER(10) PRIMARY KEY, TITLE VARCHAR2(40) NOT NULL)";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE TABLE LOANS (ID NUMBER(10), BOOK NUMBER(10) REFERENCES BOOKS(ID))";
				command.ExecuteNonQuery();

				DataTable columns = connection.GetSchema("VS.Columns", new string[] { "SCOTT", "BOOKS", null });
				Assert.Equal(new object[] { "TITLE", 2, "VARCHAR2", 40 }, new object[] { columns.Rows[1]["Name"], columns.Rows[1]["Ordinal"], columns.Rows[1]["NativeDataType"], columns.Rows[1]["Length"] });
				DataRow foreignKey = Assert.Single(connection.GetSchema("VS.ForeignKeys", new string[] { "SCOTT", "LOANS", null }).Rows.Cast<DataRow>());
				Assert.Equal("BOOKS", foreignKey["ReferencedTableName"]);
				Assert.Equal(true, Assert.Single(connection.GetSchema("VS.UniqueKeys", new string[] { "SCOTT", "BOOKS" }).Rows.Cast<DataRow>())["IsPrimary"]);
				Assert.Equal("ID", Assert.Single(connection.GetSchema("PrimaryKeys", new string[] { "SCOTT", "BOOKS" }).Rows.Cast<DataRow>())["COLUMN_NAME"]);
				Assert.Equal("BOOK", Assert.Single(connection.GetSchema("ForeignKeys", new string[] { null, null, "SCOTT", "LOANS" }).Rows.Cast<DataRow>())["FK_COLUMN_NAME"]);
				Assert.Equal("ID", Assert.Single(connection.GetSchema("Indexes", new string[] { "SCOTT", null, "BOOKS" }).Rows.Cast<DataRow>())["COLUMN_NAME"]);
				Assert.Equal("SCOTT", Assert.Single(connection.GetSchema("Schemata").Rows.Cast<DataRow>())["SCHEMA_NAME"]);
			}
		}

		[Fact]
		public void ViewsListTheUsersViews()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE BOOKS (ID NUMBER(10) PRIMARY KEY, TITLE VARCHAR2(40) NOT NULL)";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE VIEW TITLES AS SELECT TITLE FROM BOOKS";
				command.ExecuteNonQuery();

				DataRow view = Assert.Single(connection.GetSchema("Views").Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "SCOTT", "TITLES", "SELECT TITLE FROM BOOKS" }, new object[] { view["TABLE_SCHEMA"], view["TABLE_NAME"], view["VIEW_DEFINITION"] });
				Assert.Equal("TITLES", Assert.Single(connection.GetSchema("VS.Views", new string[] { "SCOTT", null, "USER" }).Rows.Cast<DataRow>())["Name"]);
			}
		}

		// Every index of the table: the primary key's under the key's name, and a plain one.
		[Fact]
		public void IndexesListTheKeyAndPlainIndexes()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE BOOKS (ID NUMBER(10) PRIMARY KEY, TITLE VARCHAR2(40) NOT NULL)";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE INDEX BOOKS_TITLE ON BOOKS (TITLE)";
				command.ExecuteNonQuery();

				DataTable indexes = connection.GetSchema("Indexes", new string[] { "SCOTT", null, "BOOKS" });
				Assert.Equal(new[] { "BOOKS_TITLE TITLE False", "PK_BOOKS ID True" }, indexes.Rows.Cast<DataRow>().Select(r => r["INDEX_NAME"] + " " + r["COLUMN_NAME"] + " " + r["UNIQUE"]).ToArray());
			}
		}
	}
}
