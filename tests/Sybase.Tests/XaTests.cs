using System;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class XaTests
	{
		private const int TMNOFLAGS = 0, TMSUCCESS = 0x04000000, TMFAIL = 0x20000000, TMONEPHASE = 0x40000000;
		private readonly ServerFixture server;

		public XaTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void ARegisteredConnectionRunsBranchesThroughTheXaEntryPoints()
		{
			using (SybaseConnection connection = server.Open("xa"))
			{
				ServerFixture.Execute(connection, "create table orders (id int)");
				Assert.Equal(0, SybaseXAMapper.xa_open(connection, 7, TMNOFLAGS));
				Assert.Equal(-1, SybaseXAMapper.xa_open(connection, 7, TMNOFLAGS));
				SybaseXid kept = new SybaseXid(1, new byte[] { 1 }, new byte[] { 1 });
				Assert.Equal(0, SybaseXAMapper.xa_start(kept, 7, TMNOFLAGS));
				ServerFixture.Execute(connection, "insert into orders values (1)");
				Assert.Equal(-1, SybaseXAMapper.xa_prepare(kept, 7, TMNOFLAGS));
				Assert.Equal(0, SybaseXAMapper.xa_end(kept, 7, TMSUCCESS));
				Assert.Equal(-1, SybaseXAMapper.xa_commit(kept, 7, TMNOFLAGS));
				Assert.Equal(0, SybaseXAMapper.xa_prepare(kept, 7, TMNOFLAGS));
				Assert.Same(kept, Assert.Single(SybaseXAMapper.xa_recover(10, 7, TMNOFLAGS)));
				Assert.Equal(0, SybaseXAMapper.xa_commit(kept, 7, TMNOFLAGS));
				Assert.Empty(SybaseXAMapper.xa_recover(10, 7, TMNOFLAGS));

				SybaseXid failed = new SybaseXid(1, new byte[] { 2 }, new byte[] { 1 });
				Assert.Equal(0, SybaseXAMapper.xa_start(failed, 7, TMNOFLAGS));
				ServerFixture.Execute(connection, "insert into orders values (2)");
				Assert.Equal(0, SybaseXAMapper.xa_end(failed, 7, TMFAIL));
				Assert.Equal(-1, SybaseXAMapper.xa_commit(failed, 7, TMONEPHASE));
				Assert.Equal(-1, SybaseXAMapper.xa_forget(failed, 7, TMNOFLAGS));
				Assert.Equal(1L, Convert.ToInt64(new SybaseCommand("select count(*) from orders", connection).ExecuteScalar()));

				Assert.Equal(0, SybaseXAMapper.xa_close(7, TMNOFLAGS));
				Assert.Equal(-1, SybaseXAMapper.xa_start(kept, 7, TMNOFLAGS));
				Assert.Null(SybaseXAMapper.xa_recover(10, 7, TMNOFLAGS));
			}
		}
	}
}
