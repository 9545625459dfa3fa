using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class SchemaTests
	{
		private readonly ServerFixture server;

		public SchemaTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void AnswersTheStandardAndCatalogCollections()
		{
			using (SybaseConnection connection = server.Open("schema"))
			{
				ServerFixture.Execute(connection, "create table orders (id int primary key, customer varchar(40), total decimal(9,2))");
				ServerFixture.Execute(connection, "create table other (x int)");
				ServerFixture.Execute(connection, "create view big_orders as select id from orders where total > 100");
				ServerFixture.Execute(connection, "create procedure p_count @min int as select count(*) from orders where total > @min");
				DataTable collections = connection.GetSchema();
				Assert.Contains("Tables", collections.Rows.Cast<DataRow>().Select(r => (string)r[DbMetaDataColumnNames.CollectionName]));
				DataRow information = Assert.Single(connection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "15.0.0.0", "15.00.00.00" }, new[] { information[DbMetaDataColumnNames.DataSourceProductVersion], information[DbMetaDataColumnNames.DataSourceProductVersionNormalized] });
				Assert.Contains("varchar", connection.GetSchema(DbMetaDataCollectionNames.DataTypes).Rows.Cast<DataRow>().Select(r => (string)r["TypeName"]));
				Assert.Equal(4, connection.GetSchema(DbMetaDataCollectionNames.Restrictions).Select("CollectionName = 'Columns'").Length);

				DataTable tables = connection.GetSchema("Tables", new[] { null, "orders" });
				Assert.Single(tables.Rows);
				Assert.Equal("dbo", tables.Rows[0]["TABLE_SCHEMA"]);
				Assert.Equal("TABLE", tables.Rows[0]["TABLE_TYPE"]);

				DataTable columns = connection.GetSchema("Columns", new[] { null, null, "orders" });
				Assert.Equal(new[] { "id", "customer", "total" }, columns.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]).ToArray());
				Assert.Equal(2, columns.Rows[1]["ORDINAL_POSITION"]);
				Assert.Equal(40, columns.Rows[1]["CHARACTER_MAXIMUM_LENGTH"]);
				Assert.Equal(2, columns.Rows[2]["NUMERIC_SCALE"]);
				Assert.Equal((int)SybaseDbType.Decimal, columns.Rows[2]["PROVIDER_DEFINED_TYPE"]);

				DataTable keys = connection.GetSchema("PrimaryKeys", new[] { null, "orders" });
				Assert.Equal("id", Assert.Single(keys.Rows.Cast<DataRow>())["COLUMN_NAME"]);
				Assert.Equal("dbo", Assert.Single(connection.GetSchema("Schemata").Rows.Cast<DataRow>())[0]);
				Assert.Equal("big_orders", Assert.Single(connection.GetSchema("Views").Rows.Cast<DataRow>())["TABLE_NAME"]);
				Assert.Equal("p_count", Assert.Single(connection.GetSchema("Procedures", new[] { null, null, "p_count" }).Rows.Cast<DataRow>())["PROCEDURE_NAME"]);
				DataRow parameter = Assert.Single(connection.GetSchema("ProcedureParameters", new[] { null, null, "p_count" }).Rows.Cast<DataRow>());
				Assert.Equal("@min", parameter["PARAMETER_NAME"]);
				Assert.Equal((int)SybaseDbType.Int, parameter["PROVIDER_DEFINED_TYPE"]);

				ServerFixture.Execute(connection, "create table lines (order_id int references orders on delete cascade, item varchar(20))");
				ServerFixture.Execute(connection, "create unique index lines_item on lines (item, order_id)");
				DataRow key = Assert.Single(connection.GetSchema("ForeignKeys", new[] { null, null, null, "lines" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "orders", "id", "order_id", "0" }, new[] { key["PK_TABLE_NAME"], key["PK_COLUMN_NAME"], key["FK_COLUMN_NAME"], key["DELETE_RULE"] });
				DataTable indexes = connection.GetSchema("Indexes", new[] { null, null, "lines" });
				Assert.Equal(new[] { "item", "order_id" }, indexes.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]).ToArray());
				Assert.True((bool)indexes.Rows[1]["UNIQUE"]);
				Assert.Equal(5, connection.GetSchema("TablePrivileges", new[] { null, null, "lines" }).Rows.Count);

				// The designer's (VS.*) collections: owner first, then the object.
				Assert.Equal(new[] { "lines", "orders", "other" }, connection.GetSchema("VS.Tables", new[] { "dbo" }).Rows.Cast<DataRow>().Select(r => (string)r["Name"]).ToArray());
				Assert.Equal("big_orders", Assert.Single(connection.GetSchema("VS.Views").Rows.Cast<DataRow>())["Name"]);
				Assert.Equal(new object[] { "customer", 40 }, connection.GetSchema("VS.Columns", new[] { "dbo", "orders", "customer" }).Rows[0].ItemArray.Where((v, i) => i == 3 || i == 7));
				Assert.Equal("orders", Assert.Single(connection.GetSchema("VS.ForeignKeys", new[] { "dbo", "lines" }).Rows.Cast<DataRow>())["ReferencedTableName"]);
				Assert.Equal("id", Assert.Single(connection.GetSchema("VS.ForeignKeyColumns", new[] { "dbo", "lines" }).Rows.Cast<DataRow>())["ReferencedTableColumn"]);
				Assert.Equal("lines_item", Assert.Single(connection.GetSchema("VS.Indexes", new[] { "dbo", "lines" }).Rows.Cast<DataRow>())["Name"]);
				Assert.Equal(2, connection.GetSchema("VS.IndexColumns", new[] { "dbo", "lines", "lines_item" }).Rows.Count);
				Assert.Equal("lines_item", Assert.Single(connection.GetSchema("VS.UniqueKeys", new[] { "dbo", "lines" }).Rows.Cast<DataRow>())["Name"]);
				Assert.True((bool)Assert.Single(connection.GetSchema("VS.UniqueKeys", new[] { "dbo", "orders" }).Rows.Cast<DataRow>())["IsPrimary"]);
				ServerFixture.Execute(connection, "create procedure p_total @id int, @total decimal(9,2) OUTPUT as select @total = total from orders where id = @id");
				Assert.Equal(new[] { "p_count", "p_total" }, connection.GetSchema("VS.Procedures").Rows.Cast<DataRow>().Select(r => (string)r["Name"]).ToArray());
				Assert.Equal(new[] { "Input", "Output" }, connection.GetSchema("VS.Parameters", new[] { null, "p_total" }).Rows.Cast<DataRow>().Select(r => (string)r["Direction"]).ToArray());
				Assert.Equal(new[] { "IN", "OUT" }, connection.GetSchema("ProcedureParameters", new[] { null, null, "p_total" }).Rows.Cast<DataRow>().Select(r => (string)r["PARAMETER_TYPE"]).ToArray());
				ServerFixture.Execute(connection, "create trigger lines_check after insert on lines begin select 1; end");
				DataRow trigger = Assert.Single(connection.GetSchema("VS.Triggers", new[] { "dbo", "lines" }).Rows.Cast<DataRow>());
				Assert.Equal(new object[] { "schema", "dbo", "lines", "lines_check" }, trigger.ItemArray.Take(4));
				Assert.Empty(connection.GetSchema("VS.ScalarFunctions", new[] { "dbo" }).Rows);
			}
		}
	}
}
