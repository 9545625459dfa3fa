using System.Data;
using System.Data.Common;
using JalroNia.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>The provider factory and the connection-string builder make the provider's own classes, and what they make works together.</summary>
	public class FactoryTests
	{
		[Fact]
		public void FactoryAndBuilderMakeWorkingProviderObjects()
		{
			int port;
			using (StandIn.Start(out port))
			{
				DbProviderFactory factory = DB2Factory.Instance;
				Assert.IsType<DB2DataAdapter>(factory.CreateDataAdapter());
				Assert.IsType<DB2CommandBuilder>(factory.CreateCommandBuilder());
				Assert.IsType<DB2Parameter>(factory.CreateParameter());
				var builder = (DB2ConnectionStringBuilder)factory.CreateConnectionStringBuilder();
				builder.Host = "127.0.0.1";
				builder.Port = port;
				builder.DatabaseName = "TESTDB";
				builder.UserID = "tester";
				builder.Password = "secret";
				Assert.Equal(port, new DB2ConnectionStringBuilder(builder.ConnectionString).Port);
				var connection = (DB2Connection)factory.CreateConnection();
				connection.ConnectionString = builder.ConnectionString;
				connection.SkipLicCheck = true;
				connection.Open();
				DbCommand command = factory.CreateCommand();
				Assert.IsType<DB2Command>(command);
				command.Connection = connection;
				command.CommandText = "SELECT 42 FROM SYSIBM.SYSDUMMY1";
				using (DbDataReader reader = command.ExecuteReader())
				{
					Assert.IsType<DB2DataReader>(reader);
					Assert.True(reader.Read());
					Assert.Equal(42, reader.GetInt32(0));
					Assert.False(reader.Read());
				}
				connection.Close();
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}
	}
}
