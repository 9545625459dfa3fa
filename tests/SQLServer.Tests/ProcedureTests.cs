using System;
using System.Data;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class ProcedureTests
	{
		private readonly ServerFixture server;

		public ProcedureTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void CallsAStoredProcedureWithOutputAndReturnValue()
		{
			using (SQLServerConnection connection = server.Open("procedures"))
			{
				new SQLServerCommand("CREATE PROCEDURE twice @x int, @y int OUTPUT AS BEGIN SET @y = @x * 2; SELECT @x AS x; RETURN 7 END", connection).ExecuteNonQuery();

				SQLServerCommand command = new SQLServerCommand("twice", connection);
				command.CommandType = CommandType.StoredProcedure;
				SQLServerParameter result = command.Parameters.Add("@RETURN_VALUE", SQLServerDbType.Int);
				result.Direction = ParameterDirection.ReturnValue;
				command.Parameters.Add(new SQLServerParameter("@x", 21));
				SQLServerParameter y = command.Parameters.Add("@y", SQLServerDbType.Int);
				y.Direction = ParameterDirection.Output;
				using (SQLServerDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(21, reader.GetInt32(0));
				}
				Assert.Equal(42, y.Value);
				Assert.Equal(7, result.Value);
			}
		}

		[Fact]
		public void DerivesTheParametersOfAProcedure()
		{
			using (SQLServerConnection connection = server.Open("derive"))
			{
				new SQLServerCommand("CREATE PROCEDURE half @x int, @name varchar(20), @y int OUTPUT AS SET @y = @x / 2", connection).ExecuteNonQuery();
				SQLServerCommand command = new SQLServerCommand("half", connection);
				command.CommandType = CommandType.StoredProcedure;
				SQLServerCommandBuilder.DeriveParameters(command);
				Assert.Equal(4, command.Parameters.Count);
				Assert.Equal(ParameterDirection.ReturnValue, command.Parameters[0].Direction);
				Assert.Equal(SQLServerDbType.VarChar, command.Parameters["@name"].SQLServerDbType);
				Assert.Equal(20, command.Parameters["@name"].Size);
				Assert.Equal(ParameterDirection.InputOutput, command.Parameters["@y"].Direction);
				command.Parameters["@x"].Value = 42;
				command.Parameters["@name"].Value = "n";
				command.Parameters["@y"].Value = DBNull.Value;
				command.ExecuteNonQuery();
				Assert.Equal(21, command.Parameters["@y"].Value);
			}
		}
	}
}
