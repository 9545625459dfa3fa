using System.Data;
using System.Data.Common;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class FactoryTests
	{
		private readonly ServerFixture server;

		public FactoryTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void TheFactoryUnderItsInvariantNameAndTheBuilderMakeTheProvidersClasses()
		{
			DbProviderFactory factory = DbProviderFactories.GetFactory("JalroNia.Sybase");
			Assert.Same(SybaseFactory.Instance, factory);
			Assert.IsType<SybaseCommand>(factory.CreateCommand());
			Assert.IsType<SybaseParameter>(factory.CreateParameter());
			Assert.IsType<SybaseDataAdapter>(factory.CreateDataAdapter());
			Assert.IsType<SybaseCommandBuilder>(factory.CreateCommandBuilder());
			DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder();
			SybaseConnectionStringBuilder sybase = Assert.IsType<SybaseConnectionStringBuilder>(builder);
			sybase.Host = "127.0.0.1";
			sybase.Port = server.Port;
			sybase.DatabaseName = "factory";
			sybase.UserID = ServerFixture.User;
			sybase.Password = ServerFixture.Password;
			SybaseConnection connection = Assert.IsType<SybaseConnection>(factory.CreateConnection());
			connection.ConnectionString = sybase.ConnectionString;
			connection.SkipLicenseCheck = true;
			using (connection)
			{
				connection.Open();
				Assert.Equal("factory", connection.Database);
				Assert.IsType<SybaseCommand>(connection.CreateCommand());
			}
		}
	}
}
