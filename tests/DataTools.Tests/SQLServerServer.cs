using System;
using System.IO;
using JalroNia.SQLServer;
using JalroNia.VisualStudio.DataTools.SQLServer;
using Microsoft.VisualStudio.Data;
using Stubs.SqlServer;

namespace DataTools.Tests
{
	/// <summary>
	/// The SQL Server stand-in on 127.0.0.1 over a temporary folder, with one login. The package's
	/// connections open behind the provider's licence check (SkipLicCheck on the provider
	/// connection the connection support made).
	/// </summary>
	public sealed class SQLServerServer : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "datatools-sqlserver-" + Guid.NewGuid().ToString("N"));
		readonly SqlServerStandIn server;
		readonly int port;

		public SQLServerServer()
		{
			server = new SqlServerStandIn(folder);
			server.AddLogin("tester", "secret");
			port = server.Start();
		}

		internal string ConnectionString
		{
			get { return "Host=127.0.0.1;Port=" + port + ";Database Name=tools;User ID=tester;Password=secret"; }
		}

		internal DataConnection Open()
		{
			DataConnection connection = new DataConnection(new SQLServerDataProviderObjectFactory(), ConnectionString);
			((SQLServerConnection)connection.ConnectionSupport.ProviderObject).SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			server.Dispose();
			using (SQLServerConnection pooled = new SQLServerConnection(ConnectionString))
			{
				SQLServerConnection.ClearPool(pooled);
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
