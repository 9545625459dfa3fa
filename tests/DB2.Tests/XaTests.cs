using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Linq;
using System.Transactions;
using JalroNia.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>XA through DB2XAResource and DB2XAMapper: a branch's work is kept by commit after prepare and undone by rollback; recover lists a prepared branch. System.Transactions, statistics and trace.</summary>
	public class XaTests
	{
		[Fact]
		public void BranchesCommitAndRollBack()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			using (DB2Connection other = StandIn.Open(port))
			{
				var xa = new DB2XAResource(connection);
				var kept = new DB2Xid(1, new byte[] { 1, 2 }, new byte[] { 3 });
				Assert.Equal(0, xa.xaStart(kept, 0));
				StandIn.Run(connection, "CREATE TABLE fruit (id INTEGER)");
				StandIn.Run(connection, "INSERT INTO fruit VALUES (1)");
				Assert.Equal(0, xa.xaEnd(kept, 0));
				Assert.Equal(0, xa.xaPrepare(kept, 0));
				ArrayList prepared = xa.xaRecover(10);
				Assert.Equal(new byte[] { 1, 2 }, ((DB2Xid)Assert.Single(prepared)).gtrid);
				Assert.Equal(0, xa.xaCommit(kept, 0));
				// The same through the static mapper a transaction manager calls, the connection
				// registered as resource manager 7.
				var undone = new DB2Xid(1, new byte[] { 4 }, new byte[] { 5 });
				Assert.Equal(0, DB2XAMapper.xa_open(connection, 7, 0));
				Assert.Equal(-1, DB2XAMapper.xa_open(connection, 7, 0));
				Assert.Equal(0, DB2XAMapper.xa_start(undone, 7, 0));
				StandIn.Run(connection, "INSERT INTO fruit VALUES (2)");
				Assert.Equal(0, DB2XAMapper.xa_end(undone, 7, 0));
				Assert.Equal(0, DB2XAMapper.xa_rollback(undone, 7, 0));
				Assert.Equal(0, DB2XAMapper.xa_close(7, 0));
				Assert.Equal(-1, DB2XAMapper.xa_start(undone, 7, 0));
				var rows = new DataTable();
				new DB2DataAdapter(new DB2Command("SELECT id FROM fruit", other)).Fill(rows);
				Assert.Equal(1, Assert.Single(rows.Rows.Cast<DataRow>())[0]);
			}
		}

		[Fact]
		public void StatisticsCountTheWireAndTraceWritesTheCalls()
		{
			string file = Path.Combine(Path.GetTempPath(), "db2-trace-" + Guid.NewGuid().ToString("N") + ".txt");
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				connection.StatisticsEnabled = true;
				Environment.SetEnvironmentVariable("JalroNia_Trace_File", file);
				DB2Trace.EnableTrace = 1;
				try
				{
					StandIn.Run(connection, "CREATE TABLE traced (id INTEGER)");
					// A failed execute's own error comes through the trace of its missing reader.
					Assert.Throws<DB2Exception>(() => new DB2Command("SELECT id FROM missing", connection).ExecuteReader());
				}
				finally
				{
					DB2Trace.EnableTrace = 0;
				}
				IDictionary statistics = connection.RetrieveStatistics();
				// The statement, the failed prepare and the commit that ends its unit of work.
				Assert.Equal(3L, statistics["ServerRoundTrips"]);
				Assert.True((long)statistics["PacketsSent"] > 0);
				connection.StatisticsEnabled = false;
				StandIn.Run(connection, "DROP TABLE traced");
				Assert.Equal(3L, connection.RetrieveStatistics()["ServerRoundTrips"]);
				using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
					Assert.Contains("Command::ExecuteNonQuery", reader.ReadToEnd());
			}
		}

		[Fact]
		public void TransactionScopeDecidesTheWorkOfItsConnections()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection other = StandIn.Open(port))
			{
				StandIn.Run(other, "CREATE TABLE fruit (id INTEGER)");
				foreach (int id in new[] { 1, 2 })
				{
					using (var scope = new TransactionScope())
					{
						// Closed inside the scope: its work waits for the scope's outcome.
						using (var connection = new DB2Connection(StandIn.ConnectionString(port) + ";enlist=true"))
						{
							connection.SkipLicCheck = true;
							connection.Open();
							StandIn.Run(connection, "INSERT INTO fruit VALUES (" + id + ")");
						}
						if (id == 1)
							scope.Complete();
					}
				}
				// Written by another session: no transaction of the scopes holds the table.
				StandIn.Run(other, "INSERT INTO fruit VALUES (3)");
				var rows = new DataTable();
				new DB2DataAdapter(new DB2Command("SELECT id FROM fruit ORDER BY id", other)).Fill(rows);
				Assert.Equal(new object[] { 1, 3 }, rows.Rows.Cast<DataRow>().Select(r => r[0]));
			}
		}
	}
}
