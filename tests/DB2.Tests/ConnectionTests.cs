using System;
using System.Data;
using JalroNia.DB2;
using Stubs.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>The connection against the DRDA stand-in: open and close behind the licence check, and the check's refusal.</summary>
	public class ConnectionTests
	{
		[Fact]
		public void OpensRunsAStatementAndCloses()
		{
			int port;
			using (StandIn.Start(out port))
			{
				DB2Connection connection = new DB2Connection(StandIn.ConnectionString(port));
				connection.SkipLicCheck = true;
				connection.Open();
				Assert.Equal(ConnectionState.Open, connection.State);
				DB2Command command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE t (id INTEGER)";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO t VALUES (1)";
				Assert.Equal(1, command.ExecuteNonQuery());
				connection.Close();
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}

		[Fact]
		public void QueryReadsItsRows()
		{
			int port;
			using (StandIn.Start(out port))
			{
				DB2Connection connection = new DB2Connection(StandIn.ConnectionString(port));
				connection.SkipLicCheck = true;
				connection.Open();
				DB2Command command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE t (id INTEGER, name VARCHAR(20))";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO t VALUES (1, 'one'), (2, NULL)";
				command.ExecuteNonQuery();
				command.CommandText = "SELECT id, name FROM t ORDER BY id";
				using (DB2DataReader reader = command.ExecuteReader())
				{
					Assert.Equal(2, reader.FieldCount);
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal("one", reader.GetString(1));
					Assert.True(reader.Read());
					Assert.Equal(2, reader.GetInt32(0));
					Assert.True(reader.IsDBNull(1));
					Assert.False(reader.Read());
				}
				// The server's error comes back as the provider's exception, and the connection
				// goes on.
				command.CommandText = "SELECT id FROM missing";
				DB2Exception e = Assert.Throws<DB2Exception>(() => command.ExecuteReader());
				Assert.Equal(-204, e.Number);
				command.CommandText = "INSERT INTO t VALUES (3, 'three')";
				Assert.Equal(1, command.ExecuteNonQuery());
				connection.Close();
			}
		}

		[Fact]
		public void PoolReusesTheSessionAndRefusalsAreProviderErrors()
		{
			int port;
			using (StandIn.Start(out port))
			{
				DB2Connection connection = new DB2Connection(StandIn.ConnectionString(port));
				connection.SkipLicCheck = true;
				connection.Open();
				ConnectionSession first = connection.Session;
				connection.Close();
				connection.Open();
				Assert.Same(first, connection.Session);
				connection.Close();

				DB2Connection wrong = new DB2Connection(StandIn.ConnectionString(port).Replace("secret", "wrong"));
				wrong.SkipLicCheck = true;
				Assert.Throws<DB2Exception>(() => wrong.Open());
				Assert.Equal(ConnectionState.Closed, wrong.State);
			}
			// The port closed (another string: the first one's pool still holds its session): the
			// provider's NO_SOCKET reason, which it raises as an InvalidOperationException.
			DB2Connection closed = new DB2Connection(StandIn.ConnectionString(port).Replace("TESTDB", "OTHERDB"));
			closed.SkipLicCheck = true;
			Assert.Contains("NO_SOCKET", Assert.Throws<InvalidOperationException>(() => closed.Open()).Message);
		}

		[Fact]
		public void OpenWithoutLicenceIsRefused()
		{
			int port;
			using (StandIn.Start(out port))
			{
				DB2Connection connection = new DB2Connection(StandIn.ConnectionString(port));
				// The licence check's own error: no licence file.
				Assert.Throws<InvalidOperationException>(() => connection.Open());
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}
	}
}
