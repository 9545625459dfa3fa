using System;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class TransactionTests
	{
		[Fact]
		public void CommitKeepsRowsAndRollbackUndoesThem()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			using (OracleConnection other = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE T (ID NUMBER(10))";
				command.ExecuteNonQuery();
				OracleCommand count = new OracleCommand("SELECT COUNT(*) FROM T", other);

				using (OracleTransaction transaction = connection.BeginTransaction())
				{
					command.Transaction = transaction;
					command.CommandText = "INSERT INTO T VALUES (1)";
					command.ExecuteNonQuery();
					transaction.Rollback();
				}
				Assert.Equal(0m, count.ExecuteScalar());

				OracleTransaction kept = connection.BeginTransaction();
				command.Transaction = kept;
				command.ExecuteNonQuery();
				kept.Commit();
				Assert.Null(kept.Connection);
				Assert.Equal(1m, count.ExecuteScalar());

				// Back in autocommit: a statement after the transaction is seen at once.
				command.Transaction = null;
				command.ExecuteNonQuery();
				Assert.Equal(2m, count.ExecuteScalar());
			}
		}
	}
}
