using System;
using System.Collections.Generic;
using System.Threading;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class ErrorTests
	{
		private readonly ServerFixture server;

		public ErrorTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void ServerErrorsAndMessagesReachTheCaller()
		{
			using (SQLServerConnection connection = server.Open("errors"))
			{
				SQLServerCommand command = new SQLServerCommand("SELECT * FROM missing_table", connection);
				SQLServerException e = Assert.Throws<SQLServerException>(() => command.ExecuteNonQuery());
				Assert.Contains("missing_table", e.Message);
				Assert.True(e.Errors.Count > 0);

				List<string> messages = new List<string>();
				connection.InfoMessage += (sender, args) => messages.Add(args.Message);
				command.CommandText = "PRINT 'hello'";
				command.ExecuteNonQuery();
				Assert.Contains("hello", messages);

				// the connection stays usable after both
				command.CommandText = "SELECT 1";
				Assert.Equal(1, Convert.ToInt32(command.ExecuteScalar()));
			}
		}

		[Fact]
		public void EachMessageIsRaisedOnce()
		{
			using (SQLServerConnection connection = server.Open("messages"))
			{
				List<string> messages = new List<string>();
				connection.InfoMessage += (sender, args) => messages.Add(args.Message);
				using (SQLServerDataReader reader = new SQLServerCommand("PRINT 'one'; SELECT 1; PRINT 'two'; SELECT 2", connection).ExecuteReader())
				{
					while (reader.Read()) { }
					Assert.True(reader.NextResult());
					while (reader.Read()) { }
				}
				new SQLServerCommand("SELECT 3", connection).ExecuteScalar();
				Assert.Equal(new[] { "one", "two" }, messages);
			}
		}

		[Fact]
		public void CancelStopsARunningCommand()
		{
			using (SQLServerConnection connection = server.Open("cancel"))
			{
				SQLServerCommand command = new SQLServerCommand("WAITFOR DELAY '00:00:20'", connection);
				Timer timer = new Timer(state => command.Cancel(), null, 500, Timeout.Infinite);
				DateTime start = DateTime.UtcNow;
				Assert.Throws<SQLServerException>(() => command.ExecuteNonQuery());
				Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(10));
				timer.Dispose();

				// the connection goes on after the cancel
				command.CommandText = "SELECT 5";
				Assert.Equal(5, Convert.ToInt32(command.ExecuteScalar()));
			}
		}
	}
}
