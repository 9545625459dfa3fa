using System;
using System.Data;
using System.Data.Common;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class CommandTests
	{
		private readonly ServerFixture server;

		public CommandTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void RunsStatementsQueriesAndParameters()
		{
			using (SybaseConnection connection = server.Open("commands"))
			{
				ServerFixture.Execute(connection, "create table items (id int, price decimal(10,2), name varchar(20), made datetime, code varbinary(8), note varchar(10) null)");
				SybaseCommand insert = new SybaseCommand("insert into items values (@id, @price, @name, @made, @code, null)", connection);
				insert.Parameters.Add("@id", 1);
				insert.Parameters.Add("@price", 12.5m);
				insert.Parameters.Add("@name", "first");
				insert.Parameters.Add("@made", new DateTime(2020, 2, 29, 13, 45, 10));
				insert.Parameters.Add("@code", new byte[] { 1, 2, 255 });
				Assert.Equal(1, insert.ExecuteNonQuery());
				Assert.Equal(2, ServerFixture.Execute(connection, "insert into items select id + 1, price * 2, 'second', made, code, 'x' from items; insert into items select id + 2, price, 'third', made, code, 'y' from items where id = 1"));
				Assert.Equal(2, ServerFixture.Execute(connection, "update items set note = 'z' where id > 1"));
				SybaseCommand scalar = new SybaseCommand("select count(*) from items where id >= ?", connection);
				scalar.Parameters.Add(new SybaseParameter { Value = 2 });
				Assert.Equal(2L, Convert.ToInt64(scalar.ExecuteScalar()));

				SybaseCommand select = new SybaseCommand("select id, price, name, made, code, note from items order by id; select name from items where id = 3", connection);
				select.StatementCacheBehavior = SybaseStatementCacheBehavior.DoNotCache;
				using (SybaseDataReader reader = select.ExecuteReader())
				{
					DataTable schema = reader.GetSchemaTable();
					Assert.Equal("price", schema.Rows[1][SchemaTableColumn.ColumnName]);
					Assert.Equal(typeof(decimal), schema.Rows[1][SchemaTableColumn.DataType]);
					Assert.Equal(typeof(string), reader.GetFieldType(2));
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal(12.50m, reader.GetDecimal(1));
					Assert.Equal("first", reader.GetString(2));
					Assert.Equal(new DateTime(2020, 2, 29, 13, 45, 10), reader.GetDateTime(3));
					Assert.Equal(new byte[] { 1, 2, 255 }, (byte[])reader["code"]);
					Assert.True(reader.IsDBNull(5));
					Assert.True(reader.Read());
					Assert.Equal(25m, reader.GetDecimal(1));
					Assert.Equal("z", reader.GetString(5));
					Assert.True(reader.Read());
					Assert.False(reader.Read());
					Assert.True(reader.NextResult());
					Assert.True(reader.Read());
					Assert.Equal("third", reader.GetString(0));
					Assert.False(reader.NextResult());
				}
				Assert.Equal(1, ServerFixture.Execute(connection, "delete from items where id = 3"));

				SybaseCommand output = new SybaseCommand("select @total = sum(price) from items where id >= @from", connection);
				output.Parameters.Add("@from", 1);
				SybaseParameter total = output.Parameters.Add("@total", SybaseDbType.Decimal);
				total.Direction = ParameterDirection.Output;
				output.ExecuteNonQuery();
				Assert.Equal(37.5m, Convert.ToDecimal(total.Value));
			}
		}
	}
}
