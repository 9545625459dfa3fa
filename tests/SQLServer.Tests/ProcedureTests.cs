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
	}
}
