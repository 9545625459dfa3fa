using System;
using System.Data;
using System.IO;
using JalroNia.DB2;
using Stubs.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>Commands, parameters, transactions and server messages against the DRDA stand-in.</summary>
	public class CommandTests
	{
		static DB2Connection Open(DrdaStandIn server)
		{
			DB2Connection connection = new DB2Connection("host=127.0.0.1;port=" + server.Port + ";database name=TESTDB;user id=tester;password=secret");
			connection.SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		static DrdaStandIn StartServer()
		{
			string folder = Path.Combine(Path.GetTempPath(), "db2tests-" + Guid.NewGuid().ToString("N"));
			DrdaStandIn server = new DrdaStandIn(folder);
			server.Start();
			return server;
		}

		static int Run(DB2Connection connection, DB2Transaction transaction, string sql)
		{
			DB2Command command = new DB2Command(sql, connection, transaction);
			return command.ExecuteNonQuery();
		}

		[Fact]
		public void ParametersGoInAndRowsComeBackTyped()
		{
			using (DrdaStandIn server = StartServer())
			using (DB2Connection connection = Open(server))
			{
				Run(connection, null, "CREATE TABLE t (id INTEGER, price DECIMAL(10,2), name VARCHAR(20), day DATE, at TIMESTAMP, data BLOB)");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (:id, :price, :name, :day, :at, :data)", connection);
				insert.Parameters.Add(new DB2Parameter("id", DB2DbType.Integer)).Value = 1;
				insert.Parameters.Add(new DB2Parameter("price", DB2DbType.Decimal)).Value = -12.5m;
				insert.Parameters.Add(new DB2Parameter("name", DB2DbType.VarChar)).Value = "one";
				insert.Parameters.Add(new DB2Parameter("day", DB2DbType.Date)).Value = new DateTime(2024, 1, 5);
				insert.Parameters.Add(new DB2Parameter("at", DB2DbType.Timestamp)).Value = new DateTime(2024, 1, 5, 13, 45, 30, 123);
				insert.Parameters.Add(new DB2Parameter("data", DB2DbType.VarBinary)).Value = new byte[] { 1, 2, 3 };
				Assert.Equal(1, insert.ExecuteNonQuery());
				insert.Parameters[0].Value = 2;
				for (int i = 1; i < 6; i++)
					insert.Parameters[i].Value = DBNull.Value;
				Assert.Equal(1, insert.ExecuteNonQuery());

				DB2Command count = new DB2Command("SELECT COUNT(*) FROM t WHERE id > :id", connection);
				count.Parameters.Add(new DB2Parameter("id", DB2DbType.Integer)).Value = 0;
				Assert.Equal(2, count.ExecuteScalar());

				DB2Command query = new DB2Command("SELECT id, price, name, day, at, data FROM t ORDER BY id", connection);
				using (DB2DataReader reader = query.ExecuteReader())
				{
					DataTable schema = reader.GetSchemaTable();
					Assert.Equal("PRICE", ((string)schema.Rows[1]["ColumnName"]).ToUpperInvariant());
					Assert.Equal(typeof(decimal), schema.Rows[1]["DataType"]);
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal(-12.5m, reader.GetDecimal(1));
					Assert.Equal("one", reader.GetString(2));
					Assert.Equal(new DateTime(2024, 1, 5), reader.GetDateTime(3));
					Assert.Equal(new DateTime(2024, 1, 5, 13, 45, 30, 123), reader.GetDateTime(4));
					Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])reader.GetValue(5));
					Assert.True(reader.Read());
					for (int i = 1; i < 6; i++)
						Assert.True(reader.IsDBNull(i));
					Assert.False(reader.Read());
					Assert.False(reader.NextResult());
				}
			}
		}

		[Fact]
		public void CommitKeepsRowsAndRollbackUndoesThem()
		{
			using (DrdaStandIn server = StartServer())
			using (DB2Connection connection = Open(server))
			{
				Run(connection, null, "CREATE TABLE t (id INTEGER)");
				DB2Transaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
				Run(connection, transaction, "INSERT INTO t VALUES (1)");
				transaction.Commit();
				transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
				Run(connection, transaction, "INSERT INTO t VALUES (2)");
				transaction.Rollback();
				Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", connection).ExecuteScalar()));
				// Another connection sees what was committed.
				using (DB2Connection other = Open(server))
					Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", other).ExecuteScalar()));
			}
		}
	}
}
