using System;
using System.Data;
using System.Threading.Tasks;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class ConnectionTests
	{
		private readonly ServerFixture server;

		public ConnectionTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void OpensAndClosesFromAConnectionString()
		{
			SQLServerConnection connection = server.Open("opening");
			Assert.Equal(ConnectionState.Open, connection.State);
			Assert.Equal("opening", connection.Database);
			object session = connection.Session;
			connection.Close();
			Assert.Equal(ConnectionState.Closed, connection.State);

			// the pooled session serves the next connection with the same string
			using (SQLServerConnection again = server.Open("opening"))
			{
				Assert.Same(session, again.Session);
			}
		}

		[Fact]
		public void AWrongPasswordOrAnAbsentServerFailsWithTheProvidersException()
		{
			SQLServerConnection connection = new SQLServerConnection(server.ConnectionString("opening").Replace(ServerFixture.Password, "wrong"));
			connection.SkipLicCheck = true;
			Assert.Throws<SQLServerException>(() => connection.Open());

			connection = new SQLServerConnection("Host=127.0.0.1;Port=1;Database=opening;User ID=tester;Password=secret");
			connection.SkipLicCheck = true;
			Assert.Throws<SQLServerException>(() => connection.Open());
		}

		[Fact]
		public void AnInstanceThatNoBrowserAnswersFailsWithinTheConnectionTimeout()
		{
			SQLServerConnection connection = new SQLServerConnection("Server=127.0.0.1\\NOSUCH;Database=opening;User ID=tester;Password=secret;Connection Timeout=2");
			connection.SkipLicCheck = true;
			Task open = Task.Run(() => connection.Open());
			Assert.True(open.ContinueWith(t => { }).Wait(TimeSpan.FromSeconds(30)));
			Assert.IsType<SQLServerException>(open.Exception.InnerException);
		}

		[Fact]
		public void RefusesToOpenWithoutALicenceFile()
		{
			SQLServerConnection connection = new SQLServerConnection(server.ConnectionString("refused"));
			InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => connection.Open());
			Assert.StartsWith("The license file was not found.", e.Message);
			Assert.Equal(ConnectionState.Closed, connection.State);
		}
	}
}
