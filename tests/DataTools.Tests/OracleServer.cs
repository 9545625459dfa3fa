using System;
using System.IO;
using JalroNia.Oracle;
using JalroNia.VisualStudio.DataTools.Oracle;
using Microsoft.VisualStudio.Data;
using Stubs.Oracle;

namespace DataTools.Tests
{
	/// <summary>
	/// The Oracle stand-in on 127.0.0.1 over a temporary folder, with database ORCL and one login.
	/// The package's connections open behind the provider's licence check (SkipLicCheck on the
	/// provider connection the connection support made).
	/// </summary>
	public sealed class OracleServer : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "datatools-oracle-" + Guid.NewGuid().ToString("N"));
		readonly OracleStandIn server;

		public OracleServer()
		{
			server = new OracleStandIn(folder);
			server.AddDatabase("ORCL");
			server.AddLogin("scott", "tiger");
			server.Start();
		}

		internal string ConnectionString
		{
			get { return "Host=127.0.0.1;Port=" + server.Port + ";SID=ORCL;User ID=scott;Password=tiger"; }
		}

		internal DataConnection Open()
		{
			DataConnection connection = new DataConnection(new OracleDataProviderObjectFactory(), ConnectionString);
			((OracleConnection)connection.ConnectionSupport.ProviderObject).SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			server.Dispose();
			using (OracleConnection pooled = new OracleConnection(ConnectionString))
			{
				OracleConnection.ClearPool(pooled);
			}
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
