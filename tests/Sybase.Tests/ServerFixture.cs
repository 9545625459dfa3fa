using System;
using System.IO;
using Stubs.Sybase;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	/// <summary>
	/// The Sybase stand-in on 127.0.0.1 over a temporary folder, with one login; tests open their
	/// connections behind the licence check (SkipLicenseCheck).
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		internal const string User = "tester";
		internal const string Password = "secret";
		private readonly string folder = Path.Combine(Path.GetTempPath(), "jalronia-sybase-" + Guid.NewGuid().ToString("N"));
		internal readonly SybaseStandIn Server;
		internal readonly int Port;

		public ServerFixture()
		{
			// Mono's registry is emulated: a folder of the tests' own, with no licence location.
			string registry = Path.Combine(folder, "registry");
			Directory.CreateDirectory(registry);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			Server = new SybaseStandIn(folder);
			Server.AddLogin(User, Password);
			Port = Server.Start();
		}

		internal string ConnectionString(string database)
		{
			return "Host=127.0.0.1;Port=" + Port + ";Database=" + database + ";User ID=" + User + ";Password=" + Password;
		}

		internal SybaseConnection Open(string database)
		{
			SybaseConnection connection = new SybaseConnection(ConnectionString(database));
			connection.SkipLicenseCheck = true;
			connection.Open();
			return connection;
		}

		internal static int Execute(SybaseConnection connection, string sql)
		{
			using (SybaseCommand command = new SybaseCommand(sql, connection))
				return command.ExecuteNonQuery();
		}

		public void Dispose()
		{
			SybaseConnection.ClearAllPools();
			Server.Dispose();
			try
			{
				Directory.Delete(folder, true);
			}
			catch (IOException)
			{
			}
		}
	}

	[CollectionDefinition("server")]
	public sealed class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
