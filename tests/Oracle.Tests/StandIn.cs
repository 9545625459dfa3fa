using System;
using System.IO;
using JalroNia.Oracle;
using Stubs.Oracle;

namespace Oracle.Tests
{
	// The Oracle stand-in on a free port of 127.0.0.1 with database ORCL and user scott/tiger,
	// over SQLite files in a folder of its own; stopped (and the folder removed) on Dispose.
	public sealed class StandIn : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "oracle-standin-" + Guid.NewGuid().ToString("N"));
		readonly OracleStandIn server;

		public StandIn()
		{
			server = new OracleStandIn(folder);
			server.AddDatabase("ORCL");
			server.AddLogin("scott", "tiger");
			server.Start();
		}

		public int Port
		{
			get { return server.Port; }
		}

		public string ConnectionString
		{
			get { return "Host=127.0.0.1;Port=" + server.Port + ";SID=ORCL;User ID=scott;Password=tiger"; }
		}

		// A connection behind the licence check (the provider's internal skip), opened.
		public OracleConnection Open(string extra = "")
		{
			OracleConnection connection = new OracleConnection(ConnectionString + extra);
			connection.SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			server.Dispose();
			using (OracleConnection pooled = new OracleConnection(ConnectionString))
				OracleConnection.ClearPool(pooled);
			try
			{
				Directory.Delete(folder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
