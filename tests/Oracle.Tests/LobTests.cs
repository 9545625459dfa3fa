using System;
using System.Data;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class LobTests
	{
		// A CLOB longer than a short bind (sent after the others) and a BLOB, bound by name in
		// another order than the markers; read back through the LOB operations.
		[Fact]
		public void WritesLobsBoundByNameAndReadsThem()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE DOCS (ID NUMBER(10), BODY CLOB, DATA BLOB)";
				command.ExecuteNonQuery();
				string body = new string('x', 4500) + "end";
				command.CommandText = "INSERT INTO DOCS (ID, BODY, DATA) VALUES (:id, :body, :data)";
				command.BindByName = true;
				command.Parameters.Add("data", OracleDbType.Blob).Value = new byte[] { 1, 2, 3, 200 };
				command.Parameters.Add("body", OracleDbType.Clob).Value = body;
				command.Parameters.Add("id", OracleDbType.Int32).Value = 7;
				Assert.Equal(1, command.ExecuteNonQuery());
				command.Parameters.Clear();

				command.CommandText = "SELECT ID, BODY, DATA FROM DOCS";
				using (OracleDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(7m, reader.GetValue(0));
					Assert.Equal(body, reader.GetValue(1));
					Assert.Equal(new byte[] { 1, 2, 3, 200 }, reader.GetValue(2));
					byte[] part = new byte[4];
					Assert.Equal(2, reader.GetBytes(2, 2, part, 0, 4));
					Assert.Equal(200, part[1]);
				}
			}
		}
	}
}
