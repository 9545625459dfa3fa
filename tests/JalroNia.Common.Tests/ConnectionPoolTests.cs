using System;
using System.Diagnostics;
using System.Transactions;
using MiviTra.Common;
using Xunit;

namespace JalroNia.Common.Tests
{
	public class ConnectionPoolTests
	{
		[Fact]
		public void ReusesReturnedConnectionsAndTimesOutAtMaxPoolSize()
		{
			TestPoolManager manager = new TestPoolManager();
			ConnectionStringOptions options = manager.GetPoolOptions("Max Pool Size=1;Connection Timeout=1");
			Assert.Same(options, manager.GetPoolOptions("Max Pool Size=1;Connection Timeout=1"));
			object owner = new object();

			PooledConnection first = manager.GetConnection(owner, options, true);
			manager.ReturnConnection(first);
			PooledConnection second = manager.GetConnection(owner, options, true);
			Assert.Same(first, second);

			Stopwatch watch = Stopwatch.StartNew();
			Assert.Throws<InvalidOperationException>(() => manager.GetConnection(new object(), options, true));
			Assert.InRange(watch.ElapsedMilliseconds, 900, 10000);

			manager.ReturnConnection(second);
			Assert.Same(first, manager.GetConnection(owner, options, true));
			GC.KeepAlive(owner);
		}

		[Fact]
		public void ATransactionReplacedOnTheConnectionLeavesTheNewOneWhenItCompletes()
		{
			TestPoolManager manager = new TestPoolManager();
			object owner = new object();
			PooledConnection connection = manager.GetConnection(owner, manager.GetPoolOptions(""), true);

			using (CommittableTransaction first = new CommittableTransaction())
			using (CommittableTransaction second = new CommittableTransaction())
			{
				connection.SetTransaction(first);
				connection.SetTransaction(second);
				first.Commit();

				Assert.True(second.Equals(connection.GetTransaction()));
			}
			GC.KeepAlive(owner);
		}

		[Fact]
		public void ClearPoolDestroysAndUncountsEveryIdleConnectionWhenADestroyThrows()
		{
			TestPoolManager manager = new TestPoolManager();
			ConnectionStringOptions options = manager.GetPoolOptions("Max Pool Size=2;Connection Timeout=1");
			object owner = new object();
			TestPooledConnection first = (TestPooledConnection)manager.GetConnection(owner, options, true);
			TestPooledConnection second = (TestPooledConnection)manager.GetConnection(owner, options, true);
			manager.ReturnConnection(first);
			manager.ReturnConnection(second);
			first.failClose = true;
			second.failClose = true;

			manager.ClearPool(options);

			manager.GetConnection(owner, options, true);
			manager.GetConnection(owner, options, true);
			GC.KeepAlive(owner);
		}

		[Fact]
		public void AMarkedConnectionWhoseDestroyThrowsIsCountedOffWhenReturned()
		{
			TestPoolManager manager = new TestPoolManager();
			ConnectionStringOptions options = manager.GetPoolOptions("Max Pool Size=1;Connection Timeout=1");
			object owner = new object();
			TestPooledConnection broken = (TestPooledConnection)manager.GetConnection(owner, options, true);
			broken.SetPendingRemoval(true);
			broken.failClose = true;

			Assert.Throws<InvalidOperationException>(() => manager.ReturnConnection(broken));

			manager.GetConnection(owner, options, true);
			GC.KeepAlive(owner);
		}
	}
}
