using System;
using System.IO;
using JalroNia.DB2;
using Stubs.DB2;

namespace DB2.Tests
{
	/// <summary>Starts the DRDA stand-in on 127.0.0.1 (a free port, a data folder of its own) and opens connections to it behind the licence check.</summary>
	static class StandIn
	{
		internal static DrdaStandIn Start(out int port)
		{
			string folder = Path.Combine(Path.GetTempPath(), "db2tests-" + Guid.NewGuid().ToString("N"));
			DrdaStandIn server = new DrdaStandIn(folder);
			server.AddLogin("tester", "secret");
			port = server.Start();
			return server;
		}

		internal static string ConnectionString(int port)
		{
			return "host=127.0.0.1;port=" + port + ";database name=TESTDB;user id=tester;password=secret";
		}

		internal static DB2Connection Open(int port, string options = "")
		{
			DB2Connection connection = new DB2Connection(ConnectionString(port) + options);
			connection.SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		internal static int Run(DB2Connection connection, string sql, DB2Transaction transaction = null)
		{
			using (DB2Command command = new DB2Command(sql, connection, transaction))
				return command.ExecuteNonQuery();
		}
	}
}
