using System;
using System.Data;
using System.Linq;
using JalroNia.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>DeriveParameters reads a procedure's parameters from the server's catalog, and the derived command runs.</summary>
	public class ProcedureTests
	{
		[Fact]
		public void DerivedParametersCallTheProcedure()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				StandIn.Run(connection, "CREATE PROCEDURE ADD_ONE (IN a INTEGER, OUT b INTEGER, INOUT note VARCHAR(20)) "
					+ "LANGUAGE SQL BEGIN SET b = a + 1; SET note = note || '!'; END");
				var call = new DB2Command("ADD_ONE", connection);
				call.CommandType = CommandType.StoredProcedure;
				DB2CommandBuilder.DeriveParameters(call);
				Assert.Equal(4, call.Parameters.Count);
				Assert.Equal(ParameterDirection.ReturnValue, call.Parameters[0].Direction);
				Assert.Equal("B", call.Parameters[2].ParameterName.ToUpperInvariant());
				Assert.Equal(ParameterDirection.Output, call.Parameters[2].Direction);
				Assert.Equal(DB2DbType.VarChar, call.Parameters[3].DB2DbType);
				Assert.Equal(ParameterDirection.InputOutput, call.Parameters[3].Direction);
				call.Parameters.RemoveAt(0);
				call.Parameters[0].Value = 41;
				call.Parameters[2].Value = "hi";
				call.ExecuteNonQuery();
				Assert.Equal(42, call.Parameters[1].Value);
				Assert.Equal("hi!", call.Parameters[2].Value);
				// A procedure without parameters: its derived command holds the return value alone.
				StandIn.Run(connection, "CREATE TABLE calls (id INTEGER)");
				StandIn.Run(connection, "CREATE PROCEDURE NOTE_CALL () LANGUAGE SQL BEGIN INSERT INTO calls VALUES (1); END");
				var bare = new DB2Command("NOTE_CALL", connection);
				bare.CommandType = CommandType.StoredProcedure;
				DB2CommandBuilder.DeriveParameters(bare);
				Assert.Equal(ParameterDirection.ReturnValue, Assert.Single(bare.Parameters.Cast<DB2Parameter>()).Direction);
				bare.ExecuteNonQuery();
				Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM calls", connection).ExecuteScalar()));
				// A wide decimal output (ten packed bytes and more).
				StandIn.Run(connection, "CREATE PROCEDURE WIDE (OUT d DECIMAL(20,2)) LANGUAGE SQL BEGIN SET d = 12345.67; END");
				var wide = new DB2Command("WIDE", connection);
				wide.CommandType = CommandType.StoredProcedure;
				DB2CommandBuilder.DeriveParameters(wide);
				wide.Parameters.RemoveAt(0);
				wide.ExecuteNonQuery();
				Assert.Equal(12345.67m, wide.Parameters[0].Value);
			}
		}

		[Fact]
		public void FailedCallEndsItsUnitOfWork()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				StandIn.Run(connection, "CREATE TABLE t (id INTEGER)");
				StandIn.Run(connection, "CREATE PROCEDURE ADD_ROW (IN a INTEGER) "
					+ "LANGUAGE SQL BEGIN INSERT INTO t VALUES (a); INSERT INTO missing VALUES (a); END");
				var call = new DB2Command("ADD_ROW", connection);
				call.CommandType = CommandType.StoredProcedure;
				call.Parameters.Add(new DB2Parameter("a", DB2DbType.Integer)).Value = 1;
				Assert.Equal(-204, Assert.Throws<DB2Exception>(() => call.ExecuteNonQuery()).Number);
				// Outside a transaction the call's work has ended: another connection sees it.
				using (DB2Connection other = StandIn.Open(port))
					Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM t", other).ExecuteScalar()));
			}
		}
	}
}
