using System;
using System.Data;
using System.Data.Common;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class CommandTests
	{
		private readonly ServerFixture server;

		public CommandTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void RunsStatementsQueriesAndParameters()
		{
			using (SQLServerConnection connection = server.Open("commands"))
			{
				SQLServerCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE items (id int PRIMARY KEY, price decimal(10,2), name varchar(40), made datetime, data varbinary(16), note varchar(10) NULL)";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO items VALUES (1, 2.50, 'one', '2020-01-02 03:04:05', 0x0102, NULL)";
				Assert.Equal(1, command.ExecuteNonQuery());
				command.CommandText = "INSERT INTO items (id, price, name) VALUES (?, ?, ?)";
				command.Parameters.Add(new SQLServerParameter("id", 2));
				command.Parameters.Add(new SQLServerParameter("price", 10.25m));
				command.Parameters.Add(new SQLServerParameter("name", "two"));
				Assert.Equal(1, command.ExecuteNonQuery());
				command.Parameters.Clear();
				command.CommandText = "UPDATE items SET name = name + 'x'";
				Assert.Equal(2, command.ExecuteNonQuery());
				command.CommandText = "SELECT COUNT(*) FROM items";
				Assert.Equal(2, Convert.ToInt32(command.ExecuteScalar()));

				command.CommandText = "SELECT id, price, name, made, data, note FROM items ORDER BY id; SELECT name FROM items WHERE id = 2";
				using (SQLServerDataReader reader = command.ExecuteReader())
				{
					DataTable schema = reader.GetSchemaTable();
					Assert.Equal("price", schema.Rows[1][SchemaTableColumn.ColumnName]);
					Assert.Equal(typeof(decimal), reader.GetFieldType(1));
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal(2.50m, reader.GetDecimal(1));
					Assert.Equal("onex", reader.GetString(2));
					Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), reader.GetDateTime(3));
					Assert.Equal(new byte[] { 1, 2 }, (byte[])reader.GetValue(4));
					Assert.True(reader.IsDBNull(5));
					Assert.True(reader.Read());
					Assert.Equal(10.25m, reader.GetDecimal(1));
					Assert.False(reader.Read());
					Assert.True(reader.NextResult());
					Assert.True(reader.Read());
					Assert.Equal("twox", reader.GetString(0));
					Assert.False(reader.NextResult());
				}

				// a reader closed before its end leaves the connection ready for the next command
				command.CommandText = "SELECT id FROM items";
				using (SQLServerDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
				}
				command.CommandText = "DELETE FROM items WHERE id = ?";
				command.Parameters.Add(new SQLServerParameter("id", 1));
				Assert.Equal(1, command.ExecuteNonQuery());

				command.Parameters.Clear();
				command.CommandText = "CREATE PROCEDURE item_count @min int, @n int OUTPUT AS SET @n = (SELECT COUNT(*) FROM items WHERE id >= @min)";
				command.ExecuteNonQuery();
				// the output marker is sent as "@p1 output"
				command.CommandText = "EXEC item_count ?, ?";
				command.Parameters.Add(new SQLServerParameter("min", 2));
				SQLServerParameter count = command.Parameters.Add("n", SQLServerDbType.Int);
				count.Direction = ParameterDirection.Output;
				command.ExecuteNonQuery();
				Assert.Equal(1, count.Value);
			}
		}

		[Fact]
		public void NamedParameterMarkersBindByName()
		{
			using (SQLServerConnection connection = server.Open("named", ";Parameter Mode=NativeByName"))
			{
				new SQLServerCommand("CREATE TABLE n (id int, name varchar(10))", connection).ExecuteNonQuery();
				// in collection order other than the markers', with and without the prefix
				SQLServerCommand insert = new SQLServerCommand("INSERT INTO n VALUES (@id, @name)", connection);
				insert.Parameters.Add(new SQLServerParameter("@name", "x"));
				insert.Parameters.Add(new SQLServerParameter("id", 3));
				Assert.Equal(1, insert.ExecuteNonQuery());
				SQLServerCommand select = new SQLServerCommand("SELECT name FROM n WHERE id = @id AND id = @id", connection);
				select.Parameters.Add(new SQLServerParameter("@id", 3));
				Assert.Equal("x", select.ExecuteScalar());
			}
		}

		[Fact]
		public void AStringOrCharArrayParameterKeepsItsCharacters()
		{
			using (SQLServerConnection connection = server.Open("unicode"))
			{
				new SQLServerCommand("CREATE TABLE u (id int, name nvarchar(20))", connection).ExecuteNonQuery();
				SQLServerCommand insert = new SQLServerCommand("INSERT INTO u VALUES (1, ?)", connection);
				insert.Parameters.Add(new SQLServerParameter("name", "Καλημέρα 世界"));
				Assert.Equal(1, insert.ExecuteNonQuery());
				Assert.Equal("Καλημέρα 世界", new SQLServerCommand("SELECT name FROM u", connection).ExecuteScalar());
				insert = new SQLServerCommand("INSERT INTO u VALUES (2, ?)", connection);
				insert.Parameters.Add(new SQLServerParameter("name", "abc".ToCharArray()));
				Assert.Equal(1, insert.ExecuteNonQuery());
				Assert.Equal("abc", new SQLServerCommand("SELECT name FROM u WHERE id = 2", connection).ExecuteScalar());
			}
		}

		[Fact]
		public void ReadsThroughAServerCursor()
		{
			using (SQLServerConnection connection = server.Open("cursors", ";Select Method=cursor"))
			{
				new SQLServerCommand("CREATE TABLE c (id int)", connection).ExecuteNonQuery();
				new SQLServerCommand("INSERT INTO c VALUES (1); INSERT INTO c VALUES (2); INSERT INTO c VALUES (3); INSERT INTO c VALUES (4)", connection).ExecuteNonQuery();
				// one row a fetch: sp_cursoropen, sp_cursorfetch until no row comes, sp_cursorclose
				SQLServerCommand select = new SQLServerCommand("SELECT id FROM c WHERE id > ? ORDER BY id", connection);
				select.Parameters.Add(new SQLServerParameter("min", 1));
				using (SQLServerDataReader reader = select.ExecuteReader())
				{
					var ids = new System.Collections.Generic.List<int>();
					while (reader.Read())
					{
						ids.Add(reader.GetInt32(0));
					}
					Assert.Equal(new[] { 2, 3, 4 }, ids);
				}
				Assert.Equal(4, Convert.ToInt32(new SQLServerCommand("SELECT COUNT(*) FROM c", connection).ExecuteScalar()));
			}
		}

		[Fact]
		public void ArrayBoundParametersRunOnceARow()
		{
			using (SQLServerConnection connection = server.Open("arrays"))
			{
				new SQLServerCommand("CREATE TABLE a (id int PRIMARY KEY, name nvarchar(10))", connection).ExecuteNonQuery();
				SQLServerCommand insert = new SQLServerCommand("INSERT INTO a VALUES (?, ?)", connection);
				insert.ArrayBindCount = 3;
				insert.Parameters.Add(new SQLServerParameter("id", new[] { 1, 2, 3 }));
				insert.Parameters.Add(new SQLServerParameter("name", new[] { "a", null, "c" }));
				Assert.Equal(3, insert.ExecuteNonQuery());
				Assert.Equal(new[] { SQLServerRowStatus.OK, SQLServerRowStatus.OK, SQLServerRowStatus.OK }, insert.ArrayBindStatus);
				Assert.Equal("c", new SQLServerCommand("SELECT name FROM a WHERE id = 3 AND (SELECT name FROM a WHERE id = 2) IS NULL", connection).ExecuteScalar());
				// a failed row is marked, the others run, and the server's error reaches the caller
				insert.Parameters[0].Value = new[] { 4, 1, 5 };
				Assert.Equal(2627, Assert.Throws<SQLServerException>(() => insert.ExecuteNonQuery()).Number);
				Assert.Equal(new[] { SQLServerRowStatus.OK, SQLServerRowStatus.Failed, SQLServerRowStatus.OK }, insert.ArrayBindStatus);
				Assert.Equal(5, Convert.ToInt32(new SQLServerCommand("SELECT COUNT(*) FROM a", connection).ExecuteScalar()));
			}
		}
	}
}
