using System;
using System.Data;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class ProcedureTests
	{
		private readonly ServerFixture server;

		public ProcedureTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void RunsAProcedureWithDerivedParameters()
		{
			using (SybaseConnection connection = server.Open("procedures"))
			{
				ServerFixture.Execute(connection, "create procedure p_double @a int, @b int output as select @b = @a * 2; return 7");
				SybaseCommand command = new SybaseCommand("p_double", connection);
				command.CommandType = CommandType.StoredProcedure;
				SybaseCommandBuilder.DeriveParameters(command);
				Assert.Equal(3, command.Parameters.Count);
				Assert.Equal(ParameterDirection.ReturnValue, command.Parameters[0].Direction);
				Assert.Equal(ParameterDirection.Input, command.Parameters["@a"].Direction);
				Assert.Equal(ParameterDirection.InputOutput, command.Parameters["@b"].Direction);
				Assert.Equal(SybaseDbType.Int, command.Parameters["@a"].SybaseDbType);
				command.Parameters["@a"].Value = 21;
				command.ExecuteNonQuery();
				Assert.Equal(42, Convert.ToInt32(command.Parameters["@b"].Value));
				Assert.Equal(7, Convert.ToInt32(command.Parameters[0].Value));
			}
		}
	}
}
