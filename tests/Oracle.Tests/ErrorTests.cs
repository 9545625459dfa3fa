using System;
using System.Collections.Generic;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class ErrorTests
	{
		[Fact]
		public void ServerErrorsMessagesAndCancel()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "SELECT * FROM NO_SUCH_TABLE";
				OracleException e = Assert.Throws<OracleException>(() => command.ExecuteReader());
				Assert.Equal(942, e.Number);
				Assert.Contains("ORA-00942", e.Message);
				// The client's own error text comes from the provider's string table.
				command.CommandText = "SELECT :a FROM DUAL";
				Assert.Contains("ORACLE_PARAMETER_COUNT_MISMATCH", Assert.Throws<InvalidOperationException>(() => command.ExecuteScalar()).Message);

				// The server reports a procedure it keeps but cannot compile as a warning.
				List<OracleInfoMessageEventArgs> messages = new List<OracleInfoMessageEventArgs>();
				connection.InfoMessage += delegate(object sender, OracleInfoMessageEventArgs args) { messages.Add(args); };
				command.CommandText = "CREATE PROCEDURE P AS BEGIN FOR R IN (SELECT 1 FROM DUAL) LOOP NULL; END LOOP; END;";
				command.ExecuteNonQuery();
				Assert.Equal(24344, Assert.Single(messages).Errors[0].Number);

				// Cancel, from another thread, stops a statement the server is still running.
				command.CommandText = "WITH RECURSIVE C(X) AS (SELECT 1 UNION ALL SELECT X + 1 FROM C WHERE X < 30000000) SELECT COUNT(*) FROM C";
				System.Threading.Timer cancel = new System.Threading.Timer(delegate { command.Cancel(); }, null, 500, System.Threading.Timeout.Infinite);
				Assert.Equal(1013, Assert.Throws<OracleException>(() => command.ExecuteScalar()).Number);
				cancel.Dispose();
				command.CommandText = "SELECT COUNT(*) FROM DUAL";
				Assert.Equal(1m, command.ExecuteScalar());
			}
		}
	}
}
