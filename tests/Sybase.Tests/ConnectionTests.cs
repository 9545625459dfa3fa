using System;
using System.Data;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class ConnectionTests
	{
		private readonly ServerFixture server;

		public ConnectionTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void OpensAndClosesAndReusesThePooledSession()
		{
			int logins = server.Server.LoginCount;
			using (SybaseConnection connection = server.Open("pooltest"))
			{
				Assert.Equal(ConnectionState.Open, connection.State);
				Assert.Equal("pooltest", connection.Database);
				Assert.StartsWith("15.", connection.ServerVersion);
			}
			using (SybaseConnection connection = server.Open("pooltest"))
				Assert.Equal(ConnectionState.Open, connection.State);
			Assert.Equal(logins + 1, server.Server.LoginCount);
		}

		[Fact]
		public void RefusesToOpenWithoutALicenceFile()
		{
			using (SybaseConnection connection = new SybaseConnection(server.ConnectionString("lic")))
			{
				InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => connection.Open());
				Assert.StartsWith("The license file was not found.", e.Message);
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}

		[Fact]
		public void AWrongPasswordOrAnUnknownHostFailsWithTheProvidersException()
		{
			SybaseConnection wrong = new SybaseConnection("Host=127.0.0.1;Port=" + server.Port + ";User ID=tester;Password=nope;Pooling=false");
			wrong.SkipLicenseCheck = true;
			SybaseException e = Assert.Throws<SybaseException>(() => wrong.Open());
			Assert.Equal(4002, e.Number);
			SybaseConnection nowhere = new SybaseConnection("Host=nowhere.invalid;Port=5000;User ID=tester;Password=secret;Pooling=false");
			nowhere.SkipLicenseCheck = true;
			Assert.Throws<SybaseException>(() => nowhere.Open());
		}
	}
}
