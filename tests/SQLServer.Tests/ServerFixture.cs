using System;
using System.IO;
using JalroNia.SQLServer;
using Stubs.SqlServer;
using Xunit;

namespace SQLServer.Tests
{
	/// <summary>
	/// The SQL Server stand-in on 127.0.0.1 over a temporary folder, with one login; tests open
	/// their connections behind the licence check (SkipLicCheck).
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		internal const string User = "tester";
		internal const string Password = "secret";
		private readonly string folder = Path.Combine(Path.GetTempPath(), "jalronia-sqlserver-" + Guid.NewGuid().ToString("N"));
		private readonly SqlServerStandIn server;
		internal readonly int Port;

		public ServerFixture()
		{
			// Mono's registry is emulated: a folder of the tests' own, with no licence location.
			string registry = Path.Combine(folder, "registry");
			Directory.CreateDirectory(registry);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			server = new SqlServerStandIn(folder);
			server.AddLogin(User, Password);
			Port = server.Start();
		}

		internal string ConnectionString(string database)
		{
			return "Host=127.0.0.1;Port=" + Port + ";Database=" + database + ";User ID=" + User + ";Password=" + Password;
		}

		internal SQLServerConnection Open(string database, string options = "")
		{
			SQLServerConnection connection = new SQLServerConnection(ConnectionString(database) + options);
			connection.SkipLicCheck = true;
			connection.Open();
			return connection;
		}

		public void Dispose()
		{
			server.Dispose();
			Directory.Delete(folder, true);
		}
	}

	[CollectionDefinition("server")]
	public sealed class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
