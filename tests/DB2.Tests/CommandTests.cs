using System;
using System.Data;
using JalroNia.DB2;
using Stubs.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>Commands, parameters, transactions and server messages against the DRDA stand-in.</summary>
	public class CommandTests
	{
		// Table t: id 1 to 1024 and the column given, its value in every row.
		static void Create1024Rows(DB2Connection connection, string column, string value)
		{
			StandIn.Run(connection, "CREATE TABLE t (id INTEGER, " + column + ")");
			StandIn.Run(connection, "INSERT INTO t VALUES (1, " + value + ")");
			for (int i = 0; i < 10; i++)
				StandIn.Run(connection, "INSERT INTO t SELECT id + (SELECT MAX(id) FROM t), " + column.Split(' ')[0] + " FROM t");
		}

		// A count over t (1024 rows of one character) joined thrice: 1024 cubed rows, far longer
		// than a test waits.
		static DB2Command LongCount(DB2Connection connection)
		{
			Create1024Rows(connection, "name VARCHAR(1)", "'x'");
			return new DB2Command("SELECT COUNT(*) FROM t a, t b, t c", connection);
		}

		[Fact]
		public void ParametersGoInAndRowsComeBackTyped()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER, price DECIMAL(10,2), name VARCHAR(20), day DATE, at TIMESTAMP, data BLOB)");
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
				// Committed at once (no transaction): another connection sees the rows.
				using (DB2Connection other = StandIn.Open(server.Port))
					Assert.Equal(2, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", other).ExecuteScalar()));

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
		public void PreparedInsertIntoNotNullColumnsRuns()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER NOT NULL, name VARCHAR(20) NOT NULL)");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (:id, :name)", connection);
				insert.Parameters.Add(new DB2Parameter("id", DB2DbType.Integer)).Value = 1;
				insert.Parameters.Add(new DB2Parameter("name", DB2DbType.VarChar)).Value = "one";
				Assert.Equal(1, insert.ExecuteNonQuery());
			}
		}

		[Fact]
		public void NullKeyOfTheAddTableWizardIsRefused()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				// The data tools' Add Table statements: the columns, then the key.
				StandIn.Run(connection, "CREATE TABLE \"TESTER\".\"INVOICES\" (\"INV_NO\" Integer NOT NULL, \"CUSTOMER\" VarChar(20), \"AMOUNT\" Integer)");
				StandIn.Run(connection, "ALTER TABLE \"TESTER\".\"INVOICES\" ADD CONSTRAINT \"INVOICES_PK\" PRIMARY KEY (\"INV_NO\")");
				DB2Command insert = new DB2Command("INSERT INTO INVOICES (INV_NO, CUSTOMER, AMOUNT) VALUES (NULL, 'x', 4)", connection);
				Assert.Equal(-407, Assert.Throws<DB2Exception>(() => insert.ExecuteNonQuery()).Number);
			}
		}

		[Fact]
		public void TimeLiteralReadsBack()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (t TIME)");
				StandIn.Run(connection, "INSERT INTO t VALUES ('13.45.59')");
				Assert.Equal(new TimeSpan(13, 45, 59), new DB2Command("SELECT t FROM t", connection).ExecuteScalar());
			}
		}

		[Fact]
		public void MarkerWithoutValueIsRefused()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER, name VARCHAR(20))");
				// Named binding (the default) leaves a "?" to the server, sent without a value.
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (1, ?)", connection);
				Assert.Equal(-313, Assert.Throws<DB2Exception>(() => insert.ExecuteNonQuery()).Number);
			}
		}

		[Fact]
		public void FloatingParametersGoInAsTheirValues()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (d DOUBLE, r DOUBLE)");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (:d, :r)", connection);
				insert.Parameters.Add(new DB2Parameter("d", DB2DbType.Double)).Value = -1.25E20;
				insert.Parameters.Add(new DB2Parameter("r", DB2DbType.Real)).Value = 1.5f;
				Assert.Equal(1, insert.ExecuteNonQuery());
				using (DB2DataReader reader = new DB2Command("SELECT d, r FROM t", connection).ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(-1.25E20, reader.GetDouble(0));
					Assert.Equal(1.5, reader.GetDouble(1));
				}
			}
		}

		[Fact]
		public void LargeValuesGoInAndComeBack()
		{
			// Over 32672: the string goes as a CLOB and the bytes as a BLOB, both sent after the
			// row (EXTDTA) and read back after it.
			string text = new string('x', 99999) + "\u00e9";
			byte[] data = new byte[100000];
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)i;
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER, text CLOB, data BLOB)");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (1, :text, :data)", connection);
				insert.Parameters.Add(new DB2Parameter("text", text));
				insert.Parameters.Add(new DB2Parameter("data", data));
				Assert.Equal(1, insert.ExecuteNonQuery());
				StandIn.Run(connection, "INSERT INTO t VALUES (2, NULL, NULL)");
				using (DB2DataReader reader = new DB2Command("SELECT text, data FROM t ORDER BY id", connection).ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(text, reader.GetString(0));
					Assert.Equal(data, (byte[])reader.GetValue(1));
					Assert.True(reader.Read());
					Assert.True(reader.IsDBNull(0) && reader.IsDBNull(1));
					Assert.False(reader.Read());
				}
			}
		}

		[Fact]
		public void BigIntAndLobLengthUnitsAreServed()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (big BIGINT, text CLOB(1M), data BLOB(2K))");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (:big, 'x', NULL)", connection);
				insert.Parameters.Add(new DB2Parameter("big", DB2DbType.BigInt)).Value = 5000000000L;
				Assert.Equal(1, insert.ExecuteNonQuery());
				Assert.Equal(5000000000L, new DB2Command("SELECT big FROM t", connection).ExecuteScalar());
			}
		}

		[Fact]
		public void ClobParameterTakesAString()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (text CLOB)");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (:text)", connection);
				insert.Parameters.Add(new DB2Parameter("text", DB2DbType.Clob)).Value = "caf\u00e9";
				Assert.Equal(1, insert.ExecuteNonQuery());
				Assert.Equal("caf\u00e9", new DB2Command("SELECT text FROM t", connection).ExecuteScalar());
			}
		}

		[Fact]
		public void RowsOverSeveralBlocksAreAllRead()
		{
			// Blocks of 32 KB read through a socket buffer of 4 KB.
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port, ";socket buffer size=4"))
			{
				// 1024 rows of about 50 bytes: more than one query block (32 KB).
				Create1024Rows(connection, "name VARCHAR(40)", "'a row of some forty bytes of text.....'");
				using (DB2DataReader reader = new DB2Command("SELECT id, name FROM t ORDER BY id", connection).ExecuteReader())
				{
					int count = 0;
					while (reader.Read())
						Assert.Equal(++count, reader.GetInt32(0));
					Assert.Equal(1024, count);
				}
			}
		}

		[Fact]
		public void SecondCommandBesideAnOpenReader()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				Create1024Rows(connection, "name VARCHAR(40)", "'a row of some forty bytes of text.....'");
				using (DB2DataReader reader = new DB2Command("SELECT id, name FROM t ORDER BY id", connection).ExecuteReader())
				{
					Assert.True(reader.Read());
					// The reader's query still has blocks on the server: a second command is refused.
					Assert.Throws<InvalidOperationException>(() => new DB2Command("SELECT COUNT(*) FROM t", connection).ExecuteScalar());
					int count = 1;
					while (reader.Read())
						Assert.Equal(++count, reader.GetInt32(0));
					Assert.Equal(1024, count);
				}
				Assert.Equal(1024, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", connection).ExecuteScalar()));
			}
		}

		[Fact]
		public void ServerWarningsReachInfoMessage()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				DB2InfoMessageEventArgs message = null;
				connection.InfoMessage += (sender, e) => message = e;
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER)");
				StandIn.Run(connection, "INSERT INTO t VALUES (1)");
				Assert.Null(message);
				Assert.Equal(1, StandIn.Run(connection, "DELETE FROM t"));
				Assert.Equal(513, message.Errors[0].Number);
				Assert.Equal("01504", message.Errors[0].SQLState);
			}
		}

		[Fact]
		public void FailingStatementGetsAnErrorAndTheServerGoesOn()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				// DB2's timestamp literal, and a TIME parameter (sent as hh:mm:ss).
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER, at TIMESTAMP, during TIME)");
				DB2Command insert = new DB2Command("INSERT INTO t VALUES (5000000000, '2024-02-29-13.45.59.123000', :during)", connection);
				insert.Parameters.Add(new DB2Parameter("during", DB2DbType.Time)).Value = new TimeSpan(13, 45, 59);
				Assert.Equal(1, insert.ExecuteNonQuery());
				// An INTEGER beyond its range can't be sent: the server's error, and it goes on.
				Assert.Throws<DB2Exception>(() => new DB2Command("SELECT id FROM t", connection).ExecuteScalar());
				using (DB2DataReader reader = new DB2Command("SELECT at, during FROM t", connection).ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(new DateTime(2024, 2, 29, 13, 45, 59, 123), reader.GetDateTime(0));
					Assert.Equal(new TimeSpan(13, 45, 59), reader.GetValue(1));
				}
			}
		}

		[Fact]
		public void CancelStopsTheRunningStatement()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				DB2Command command = LongCount(connection);
				var running = System.Threading.Tasks.Task.Run(() => command.ExecuteScalar());
				// A cancel stops the statement the server is running (one sent before it runs
				// stops nothing).
				for (int i = 0; i < 30 && !running.IsCompleted; i++)
				{
					System.Threading.Thread.Sleep(300);
					command.Cancel();
				}
				var e = Assert.Throws<AggregateException>(() => running.Wait());
				Assert.Equal(-952, ((DB2Exception)e.InnerException).Number);
			}
		}

		[Fact]
		public void CommandTimeoutStopsALongStatement()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				DB2Command command = LongCount(connection);
				command.CommandTimeout = 1;
				var watch = System.Diagnostics.Stopwatch.StartNew();
				var e = Assert.Throws<DB2Exception>(() => command.ExecuteScalar());
				Assert.Equal("HYT00", e.SQLState);
				Assert.True(watch.Elapsed.TotalSeconds < 10);
				// The session goes on.
				Assert.Equal(1024, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", connection).ExecuteScalar()));
			}
		}

		[Fact]
		public void CommitKeepsRowsAndRollbackUndoesThem()
		{
			using (DrdaStandIn server = StandIn.Start(out _))
			using (DB2Connection connection = StandIn.Open(server.Port))
			{
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER)");
				// Outside a transaction a statement's work is committed at once.
				StandIn.Run(connection, "INSERT INTO t VALUES (0)");
				using (DB2Connection other = StandIn.Open(server.Port))
					Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", other).ExecuteScalar()));
				StandIn.Run(connection, "DELETE FROM t WHERE id = 0");
				DB2Transaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
				// While it is open, a command must take part in it.
				Assert.Throws<InvalidOperationException>(() => StandIn.Run(connection, "INSERT INTO t VALUES (9)"));
				StandIn.Run(connection, "INSERT INTO t VALUES (1)", transaction);
				transaction.Commit();
				transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
				StandIn.Run(connection, "INSERT INTO t VALUES (2)", transaction);
				transaction.Rollback();
				Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", connection).ExecuteScalar()));
				// Another connection sees what was committed.
				using (DB2Connection other = StandIn.Open(server.Port))
					Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", other).ExecuteScalar()));
			}
		}
	}
}
