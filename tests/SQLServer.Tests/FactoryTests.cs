using System.Data.Common;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	public class FactoryTests
	{
		[Fact]
		public void FactoryAndBuilderMakeTheProvidersClasses()
		{
			DbProviderFactory factory = SQLServerFactory.Instance;
			Assert.IsType<SQLServerConnection>(factory.CreateConnection());
			Assert.IsType<SQLServerCommand>(factory.CreateCommand());
			Assert.IsType<SQLServerParameter>(factory.CreateParameter());
			Assert.IsType<SQLServerDataAdapter>(factory.CreateDataAdapter());
			Assert.IsType<SQLServerCommandBuilder>(factory.CreateCommandBuilder());

			SQLServerConnectionStringBuilder builder = (SQLServerConnectionStringBuilder)factory.CreateConnectionStringBuilder();
			builder.Host = "127.0.0.1";
			builder.Port = 1500;
			builder.DatabaseName = "db";
			builder.UserID = "u";
			SQLServerConnection connection = new SQLServerConnection(builder.ConnectionString);
			Assert.Equal("db", connection.Database);
			Assert.Equal("127.0.0.1", connection.DataSource);
			Assert.Equal(1500, new SQLServerConnectionStringBuilder(connection.ConnectionString).Port);
		}
	}
}
