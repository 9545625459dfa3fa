using System;
using System.Data;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class AdapterTests
	{
		private readonly ServerFixture server;

		public AdapterTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void FillsAndUpdatesThroughTheCommandBuilder()
		{
			using (SQLServerConnection connection = server.Open("adapter"))
			{
				new SQLServerCommand("CREATE TABLE people (id int PRIMARY KEY, name varchar(20))", connection).ExecuteNonQuery();
				new SQLServerCommand("INSERT INTO people VALUES (1, 'ann'); INSERT INTO people VALUES (2, 'bob')", connection).ExecuteNonQuery();

				SQLServerDataAdapter adapter = new SQLServerDataAdapter("SELECT id, name FROM people", connection);
				SQLServerCommandBuilder builder = new SQLServerCommandBuilder(adapter);
				DataTable table = new DataTable();
				Assert.Equal(2, adapter.Fill(table));

				table.Rows[0]["name"] = "anna";
				table.Rows[1].Delete();
				table.Rows.Add(3, "cid");
				Assert.Equal(3, adapter.Update(table));

				DataTable after = new DataTable();
				new SQLServerDataAdapter("SELECT id, name FROM people ORDER BY id", connection).Fill(after);
				Assert.Equal(2, after.Rows.Count);
				Assert.Equal("anna", after.Rows[0]["name"]);
				Assert.Equal("cid", after.Rows[1]["name"]);

				// with UpdateBatchSize 0 the rows go in one request (SQLServerBatchCommand)
				adapter.UpdateBatchSize = 0;
				table.Rows.Add(4, "dan");
				table.Rows.Add(5, "eve");
				table.Rows[0]["name"] = "ann";
				Assert.Equal(3, adapter.Update(table));
				Assert.Equal(4, Convert.ToInt32(new SQLServerCommand("SELECT COUNT(*) FROM people", connection).ExecuteScalar()));
			}
		}
	}
}
