using System;
using System.Data;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class TransactionTests
	{
		private readonly ServerFixture server;

		public TransactionTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void CommitKeepsTheRowsAndRollbackUndoesThem()
		{
			using (SybaseConnection connection = server.Open("transactions"))
			{
				ServerFixture.Execute(connection, "create table ledger (id int)");
				SybaseTransaction kept = connection.BeginTransaction();
				new SybaseCommand("insert into ledger values (1)", connection, kept).ExecuteNonQuery();
				kept.Commit();
				SybaseTransaction undone = connection.BeginTransaction(IsolationLevel.Serializable);
				new SybaseCommand("insert into ledger values (2)", connection, undone).ExecuteNonQuery();
				Assert.Throws<InvalidOperationException>(() => new SybaseCommand("select 1", connection).ExecuteScalar());
				undone.Rollback();
				Assert.Equal(1L, Convert.ToInt64(new SybaseCommand("select count(*) from ledger", connection).ExecuteScalar()));
			}
		}
	}
}
