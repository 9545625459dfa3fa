using System;
using System.IO;
using JalroNia.DB2;
using JalroNia.VisualStudio.DataTools.DB2;
using Microsoft.VisualStudio.Data;
using Stubs.DB2;

namespace DataTools.Tests
{
	/// <summary>
	/// The DB2 stand-in on 127.0.0.1 over a temporary folder, with one user. The package's
	/// connections open behind the provider's licence check (SkipLicCheck on the provider
	/// connection the connection support made).
	/// </summary>
	public sealed class DB2Server : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "datatools-db2-" + Guid.NewGuid().ToString("N"));
		readonly DrdaStandIn server;
		readonly int port;

		public DB2Server()
		{
			server = new DrdaStandIn(folder);
			server.AddUser("tester", "secret");
			port = server.Start();
		}

		internal string ConnectionString
		{
			get { return "Host=127.0.0.1;Port=" + port + ";Database Name=TOOLS;User ID=tester;Password=secret"; }
		}

		internal DataConnection Open()
		{
			DataConnection connection = new DataConnection(new DB2DataProviderObjectFactory(), ConnectionString);
			((DB2Connection)connection.ConnectionSupport.ProviderObject).SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			server.Dispose();
			using (DB2Connection pooled = new DB2Connection(ConnectionString))
			{
				DB2Connection.ClearPool(pooled);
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
