using System;
using System.Data;
using System.Transactions;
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
				SybaseTransaction undone = connection.BeginTransaction(System.Data.IsolationLevel.Serializable);
				new SybaseCommand("insert into ledger values (2)", connection, undone).ExecuteNonQuery();
				Assert.Throws<InvalidOperationException>(() => new SybaseCommand("select 1", connection).ExecuteScalar());
				undone.Rollback();
				Assert.Equal(1L, Convert.ToInt64(new SybaseCommand("select count(*) from ledger", connection).ExecuteScalar()));
			}
		}

		[Fact]
		public void AnAmbientTransactionCommitsOrRollsBackTheEnlistedConnection()
		{
			using (SybaseConnection connection = server.Open("distributed"))
				ServerFixture.Execute(connection, "create table journal (id int)");
			// The provider enlists only when asked (Enlist=true).
			using (TransactionScope scope = new TransactionScope())
			{
				using (SybaseConnection connection = server.Open("distributed;Enlist=true"))
					ServerFixture.Execute(connection, "insert into journal values (1)");
				scope.Complete();
			}
			using (new TransactionScope())
			{
				using (SybaseConnection connection = server.Open("distributed;Enlist=true"))
					ServerFixture.Execute(connection, "insert into journal values (2)");
			}
			using (SybaseConnection connection = server.Open("distributed"))
				Assert.Equal(1L, Convert.ToInt64(new SybaseCommand("select count(*) from journal", connection).ExecuteScalar()));
		}
	}
}
