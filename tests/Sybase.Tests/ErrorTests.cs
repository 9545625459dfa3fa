using System;
using System.Collections.Generic;
using System.Threading;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class ErrorTests
	{
		private readonly ServerFixture server;

		public ErrorTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void ServerErrorsAndMessagesReachTheCaller()
		{
			using (SybaseConnection connection = server.Open("errors"))
			{
				SybaseException e = Assert.Throws<SybaseException>(() => ServerFixture.Execute(connection, "select * from missing_table"));
				Assert.Equal(208, e.Number);
				Assert.Equal("42S02", e.SQLState);
				Assert.Contains("missing_table", e.Message);
				List<string> messages = new List<string>();
				connection.InfoMessage += (sender, args) => messages.Add(args.Message);
				ServerFixture.Execute(connection, "print 'half way'");
				Assert.Equal(new[] { "half way" }, messages);
				// The session still serves the next command.
				Assert.Equal(1L, Convert.ToInt64(new SybaseCommand("select 1", connection).ExecuteScalar()));
			}
		}

		[Fact]
		public void CancelStopsARunningCommand()
		{
			using (SybaseConnection connection = server.Open("cancel"))
			{
				SybaseCommand command = new SybaseCommand("waitfor delay '00:00:20'", connection);
				Timer timer = new Timer(state => command.Cancel(), null, 300, Timeout.Infinite);
				DateTime start = DateTime.UtcNow;
				Assert.Throws<SybaseException>(() => command.ExecuteNonQuery());
				Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(10));
				timer.Dispose();
				Assert.Equal(2L, Convert.ToInt64(new SybaseCommand("select 2", connection).ExecuteScalar()));
			}
		}
	}
}
