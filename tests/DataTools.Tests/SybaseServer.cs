using System;
using System.IO;
using JalroNia.VisualStudio.DataTools.Sybase;
using Microsoft.VisualStudio.Data;
using Stubs.Sybase;
using Sybase.Client;

namespace DataTools.Tests
{
	/// <summary>
	/// The Sybase stand-in on 127.0.0.1 over a temporary folder, with one login. The package's
	/// connections open behind the provider's licence check (SkipLicenseCheck on the provider
	/// connection the connection support made).
	/// </summary>
	public sealed class SybaseServer : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "datatools-sybase-" + Guid.NewGuid().ToString("N"));
		readonly SybaseStandIn server;
		internal readonly int Port;

		public SybaseServer()
		{
			// Mono's registry is emulated: a folder of the tests' own, with no licence location.
			string registry = Path.Combine(folder, "registry");
			Directory.CreateDirectory(registry);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			server = new SybaseStandIn(folder);
			server.AddLogin("tester", "secret");
			Port = server.Start();
		}

		internal string ConnectionString(string database)
		{
			return "Host=127.0.0.1;Port=" + Port + ";Database Name=" + database + ";User ID=tester;Password=secret";
		}

		internal DataConnection Open(string database)
		{
			DataConnection connection = new DataConnection(new SybaseDataProviderObjectFactory(), ConnectionString(database));
			((SybaseConnection)connection.ConnectionSupport.ProviderObject).SkipLicenseCheck = true;
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			SybaseConnection.ClearAllPools();
			server.Dispose();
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
