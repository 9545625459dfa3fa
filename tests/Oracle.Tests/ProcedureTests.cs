using System;
using System.Data;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class ProcedureTests
	{
		[Fact]
		public void CallsStoredProceduresAndFunctions()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE LOG (MSG VARCHAR2(40))";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE PROCEDURE ADD_LOG (M IN VARCHAR2, N OUT NUMBER) AS BEGIN INSERT INTO LOG VALUES (M); N := (SELECT COUNT(*) FROM LOG); END;";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE FUNCTION TWICE (X IN NUMBER) RETURN NUMBER AS BEGIN RETURN X * 2; END;";
				command.ExecuteNonQuery();

				OracleCommand call = new OracleCommand("ADD_LOG", connection);
				call.CommandType = CommandType.StoredProcedure;
				call.Parameters.Add("M", OracleDbType.VarChar, 40).Value = "hello";
				OracleParameter count = call.Parameters.Add("N", OracleDbType.Int32);
				count.Direction = ParameterDirection.Output;
				call.ExecuteNonQuery();
				// The arguments take the types the server describes: NUMBER comes back as decimal.
				Assert.Equal(1m, count.Value);

				// DeriveParameters fills the parameters from the server's description of the procedure.
				OracleCommand derived = new OracleCommand("ADD_LOG", connection);
				derived.CommandType = CommandType.StoredProcedure;
				OracleCommandBuilder.DeriveParameters(derived);
				Assert.Equal(2, derived.Parameters.Count);
				Assert.Equal("N", derived.Parameters[1].ParameterName);
				Assert.Equal(ParameterDirection.Output, derived.Parameters[1].Direction);
				Assert.Equal(OracleDbType.Number, derived.Parameters[1].OracleDbType);

				OracleCommand function = new OracleCommand("TWICE", connection);
				function.CommandType = CommandType.StoredProcedure;
				OracleParameter result = function.Parameters.Add("RESULT", OracleDbType.Int32);
				result.Direction = ParameterDirection.ReturnValue;
				function.Parameters.Add("X", OracleDbType.Int32).Value = 21;
				function.ExecuteNonQuery();
				Assert.Equal(42m, result.Value);
			}
		}
	}
}
