using System;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class TransactionTests
	{
		private readonly ServerFixture server;

		public TransactionTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void CommitKeepsRowsAndRollbackUndoesThem()
		{
			using (SQLServerConnection connection = server.Open("transactions"))
			{
				SQLServerCommand command = new SQLServerCommand("CREATE TABLE t (id int)", connection);
				command.ExecuteNonQuery();

				SQLServerTransaction transaction = connection.BeginTransaction();
				command.Transaction = transaction;
				command.CommandText = "INSERT INTO t VALUES (1)";
				command.ExecuteNonQuery();
				transaction.Commit();

				transaction = connection.BeginTransaction();
				command.Transaction = transaction;
				command.CommandText = "INSERT INTO t VALUES (2)";
				command.ExecuteNonQuery();
				transaction.Rollback();

				command.Transaction = null;
				command.CommandText = "SELECT SUM(id) FROM t";
				Assert.Equal(1, Convert.ToInt32(command.ExecuteScalar()));
			}
		}
	}
}
