using System;
using System.Data.Common;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class FactoryTests
	{
		[Fact]
		public void FactoryAndBuilderMakeTheProvidersClasses()
		{
			DbProviderFactory factory = OracleFactory.Instance;
			Assert.IsType<OracleCommand>(factory.CreateCommand());
			Assert.IsType<OracleParameter>(factory.CreateParameter());
			Assert.IsType<OracleDataAdapter>(factory.CreateDataAdapter());
			Assert.IsType<OracleCommandBuilder>(factory.CreateCommandBuilder());

			using (StandIn server = new StandIn())
			{
				OracleConnectionStringBuilder builder = (OracleConnectionStringBuilder)factory.CreateConnectionStringBuilder();
				builder.ConnectionString = server.ConnectionString;
				Assert.Equal("127.0.0.1", builder.Host);
				builder.Pooling = false;
				using (OracleConnection connection = (OracleConnection)factory.CreateConnection())
				{
					connection.ConnectionString = builder.ConnectionString;
					connection.SkipLicCheck = true;
					connection.Open();
					Assert.Equal("127.0.0.1", connection.Host);
					Assert.Equal("ORCL", connection.SID);
				}
			}
		}
	}
}
