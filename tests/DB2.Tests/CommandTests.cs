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
