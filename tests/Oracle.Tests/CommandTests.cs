using System;
using System.Data;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class CommandTests
	{
		[Fact]
		public void RunsStatementsQueriesAndParameters()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE ITEMS (ID NUMBER(10), PRICE NUMBER(10,2), NAME VARCHAR2(20), MADE DATE, CODE RAW(4))";
				Assert.Equal(-1, command.ExecuteNonQuery());

				command.CommandText = "INSERT INTO ITEMS VALUES (:id, :price, :name, :made, :code)";
				DateTime made = new DateTime(2024, 2, 29, 13, 45, 10);
				command.Parameters.Add("id", OracleDbType.Int32).Value = 1;
				command.Parameters.Add("price", OracleDbType.Number).Value = 12.5m;
				command.Parameters.Add("name", OracleDbType.VarChar).Value = "first";
				command.Parameters.Add("made", OracleDbType.Date).Value = made;
				command.Parameters.Add("code", OracleDbType.Raw).Value = new byte[] { 1, 2, 254 };
				Assert.Equal(1, command.ExecuteNonQuery());
				command.Parameters[0].Value = 2;
				command.Parameters[1].Value = -0.75m;
				command.Parameters[2].Value = DBNull.Value;
				command.Parameters[4].Value = DBNull.Value;
				Assert.Equal(1, command.ExecuteNonQuery());
				command.Parameters.Clear();

				command.CommandText = "UPDATE ITEMS SET PRICE = PRICE * 2";
				Assert.Equal(2, command.ExecuteNonQuery());
				command.CommandText = "SELECT COUNT(*) FROM ITEMS WHERE PRICE > 0";
				Assert.Equal(1m, command.ExecuteScalar());

				command.CommandText = "SELECT ID, PRICE, NAME, MADE, CODE FROM ITEMS ORDER BY ID";
				using (OracleDataReader reader = command.ExecuteReader())
				{
					DataTable schema = reader.GetSchemaTable();
					Assert.Equal("NAME", schema.Rows[2]["ColumnName"]);
					Assert.Equal(typeof(DateTime), schema.Rows[3]["DataType"]);
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal(25m, reader.GetDecimal(1));
					Assert.Equal("first", reader.GetString(2));
					Assert.Equal(made, reader.GetDateTime(3));
					Assert.Equal(new byte[] { 1, 2, 254 }, (byte[])reader.GetValue(4));
					Assert.True(reader.Read());
					Assert.Equal(-1.5, reader.GetDouble(1));
					Assert.True(reader.IsDBNull(2));
					Assert.True(reader.IsDBNull(4));
					Assert.False(reader.Read());
					Assert.False(reader.NextResult());
				}

				// SingleRow fetches two rows at once, here more than the fetch array size holds.
				using (OracleConnection narrow = server.Open(";Fetch Array Size=50"))
				{
					OracleCommand single = narrow.CreateCommand();
					single.CommandText = "SELECT ID, PRICE, NAME, MADE, CODE FROM ITEMS ORDER BY ID";
					using (OracleDataReader reader = single.ExecuteReader(CommandBehavior.SingleRow))
					{
						Assert.True(reader.Read());
						Assert.Equal("first", reader.GetString(2));
					}
				}

				command.CommandText = "DELETE FROM ITEMS WHERE ID = :id";
				command.Parameters.Add("id", OracleDbType.Int32).Value = 2;
				Assert.Equal(1, command.ExecuteNonQuery());

				// Output parameters: a block that assigns its bind variables.
				command.Parameters.Clear();
				command.CommandText = "BEGIN :total := :a + :b; :label := 'sum of ' || :a; END;";
				OracleParameter total = command.Parameters.Add("total", OracleDbType.Int32);
				total.Direction = ParameterDirection.Output;
				command.Parameters.Add("a", OracleDbType.Int32).Value = 40;
				command.Parameters.Add("b", OracleDbType.Int32).Value = 2;
				OracleParameter label = command.Parameters.Add("label", OracleDbType.VarChar, 20);
				label.Direction = ParameterDirection.Output;
				command.Parameters.Add("a2", OracleDbType.Int32).Value = 40;
				command.ExecuteNonQuery();
				Assert.Equal(42, total.Value);
				Assert.Equal("sum of 40", label.Value);
			}
		}

		// Oracle's date forms: TO_DATE in an INSERT, and an expression over a DATE read as a DateTime.
		[Fact]
		public void ToDateInsertsDatesThatMaxReadsAsDateTime()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE EVENTS (ID NUMBER(10), WHEN_AT DATE)";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO EVENTS VALUES (1, TO_DATE('2024-03-01 08:30:00', 'YYYY-MM-DD HH24:MI:SS'))";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO EVENTS VALUES (2, TO_DATE('15.06.2023', 'DD.MM.YYYY'))";
				command.ExecuteNonQuery();
				command.CommandText = "SELECT MAX(WHEN_AT) FROM EVENTS";
				Assert.Equal(new DateTime(2024, 3, 1, 8, 30, 0), command.ExecuteScalar());
			}
		}
	}
}
