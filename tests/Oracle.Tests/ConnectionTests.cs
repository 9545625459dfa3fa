using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class ConnectionTests
	{
		[Fact]
		public void OpenWithoutALicenceFileIsRefused()
		{
			// Mono's registry is emulated: a folder of the test's own, with no licence location.
			string registry = Path.Combine(Path.GetTempPath(), "oracle-tests-registry");
			Directory.CreateDirectory(registry);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);

			// The licence is checked before any address is tried: port 1 is never reached.
			using (OracleConnection connection = new OracleConnection("Host=127.0.0.1;Port=1;SID=ORCL;User ID=scott;Password=tiger;Pooling=false"))
			{
				Assert.Throws<InvalidOperationException>(() => connection.Open());
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}

		[Fact]
		public void OpensClosesAndReusesAPooledSession()
		{
			using (StandIn server = new StandIn())
			{
				int session;
				using (OracleConnection connection = server.Open())
				{
					Assert.Equal(ConnectionState.Open, connection.State);
					Assert.Contains("8.1.7", connection.ServerVersion);
					session = connection.SessionId;
				}
				using (OracleConnection connection = server.Open())
					Assert.Equal(session, connection.SessionId);
				using (OracleConnection connection = server.Open(";Pooling=false"))
					Assert.NotEqual(session, connection.SessionId);
			}
		}

		[Fact]
		public void BadLogonsFailWithTheProvidersException()
		{
			using (StandIn server = new StandIn())
			{
				string wrongPassword = server.ConnectionString.Replace("Password=tiger", "Password=lion");
				Assert.Equal(1017, Assert.Throws<OracleException>(() => Open(wrongPassword)).Number);
				Assert.Equal(12505, Assert.Throws<OracleException>(() => Open(server.ConnectionString.Replace("SID=ORCL", "SID=NONE"))).Number);
				Assert.Equal(12203, Assert.Throws<OracleException>(() => Open("Host=no-such-host.invalid;Port=1521;SID=ORCL;User ID=scott;Password=tiger")).Number);
			}
		}

		[Fact]
		public void OpenWithNewPasswordChangesThePasswordAtLogon()
		{
			using (StandIn server = new StandIn())
			{
				using (OracleConnection connection = new OracleConnection(server.ConnectionString))
				{
					connection.SkipLicCheck = true;
					connection.OpenWithNewPassword("lion");
					Assert.Equal(ConnectionState.Open, connection.State);
				}
				Open(server.ConnectionString.Replace("Password=tiger", "Password=lion"));
				Assert.Equal(1017, Assert.Throws<OracleException>(() => Open(server.ConnectionString)).Number);
			}
		}

		// An IPv6 address as Host: a relay on ::1 carries the session to the stand-in on 127.0.0.1.
		[Fact]
		public void OpensAtAnIPv6Address()
		{
			using (StandIn server = new StandIn())
			{
				TcpListener relay = new TcpListener(IPAddress.IPv6Loopback, 0);
				try
				{
					relay.Start();
				}
				catch (SocketException)
				{
					return; // no IPv6 loopback on this machine
				}
				Task.Run(() =>
				{
					using (TcpClient inner = relay.AcceptTcpClient())
					using (TcpClient outer = new TcpClient("127.0.0.1", server.Port))
						Task.WaitAny(inner.GetStream().CopyToAsync(outer.GetStream()), outer.GetStream().CopyToAsync(inner.GetStream()));
				});
				int port = ((IPEndPoint)relay.LocalEndpoint).Port;
				Open(server.ConnectionString.Replace("Host=127.0.0.1", "Host=::1").Replace("Port=" + server.Port, "Port=" + port));
				relay.Stop();
			}
		}

		[Fact]
		public void StatisticsCountTheTrafficWhileEnabled()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				connection.StatisticsEnabled = true;
				new OracleCommand("SELECT COUNT(*) FROM DUAL", connection).ExecuteScalar();
				long sent = (long)connection.RetrieveStatistics()["BytesSent"];
				Assert.True(sent > 0);
				Assert.True((long)connection.RetrieveStatistics()["BuffersReceived"] > 0);
				connection.StatisticsEnabled = false;
				new OracleCommand("SELECT COUNT(*) FROM DUAL", connection).ExecuteScalar();
				Assert.Equal(sent, (long)connection.RetrieveStatistics()["BytesSent"]);
			}
		}

		// The wire counters: each reply read is counted, with its size and packets.
		[Fact]
		public void StatisticsCountTheReplies()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				connection.StatisticsEnabled = true;
				OracleCommand command = new OracleCommand("SELECT COUNT(*) FROM DUAL", connection);
				command.ExecuteScalar();
				long replies = (long)connection.RetrieveStatistics()["ReplyCount"];
				command.ExecuteScalar();
				command.ExecuteScalar();
				IDictionary statistics = connection.RetrieveStatistics();
				Assert.True(replies > 0 && (long)statistics["ReplyCount"] >= replies + 2);
				Assert.True((long)statistics["MaxReplyBytes"] > 0 && (long)statistics["MaxReplyPacketChainCount"] > 0);
			}
		}

		[Fact]
		public void TraceWritesTheCallsWhileEnabled()
		{
			string file = Path.Combine(Path.GetTempPath(), "oracle-trace-" + Guid.NewGuid().ToString("N") + ".txt");
			using (StandIn server = new StandIn())
			{
				OracleTrace.TraceFile = file;
				OracleTrace.EnableTrace = 1;
				try
				{
					using (OracleConnection connection = server.Open())
						new OracleCommand("SELECT 1 FROM DUAL", connection).ExecuteScalar();
				}
				finally
				{
					OracleTrace.EnableTrace = 0;
				}
			}
			Assert.Contains("Command::ExecuteScalar", File.ReadAllText(file));
		}

		static void Open(string connectionString)
		{
			using (OracleConnection connection = new OracleConnection(connectionString + ";Pooling=false"))
			{
				connection.SkipLicCheck = true;
				connection.Open();
			}
		}
	}
}
