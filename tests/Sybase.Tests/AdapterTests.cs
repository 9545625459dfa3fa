using System;
using System.Data;
using System.Linq;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class AdapterTests
	{
		private readonly ServerFixture server;

		public AdapterTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void FillsAndUpdatesThroughTheCommandBuilder()
		{
			using (SybaseConnection connection = server.Open("adapter"))
			{
				ServerFixture.Execute(connection, "create table people (id int primary key, name varchar(20))");
				ServerFixture.Execute(connection, "insert into people values (1, 'ann'); insert into people values (2, 'bob'); insert into people values (3, 'cy')");
				SybaseDataAdapter adapter = new SybaseDataAdapter("select id, name from people", connection);
				SybaseCommandBuilder builder = new SybaseCommandBuilder(adapter);
				DataTable table = new DataTable();
				Assert.Equal(3, adapter.Fill(table));
				table.Rows[0]["name"] = "anna";
				table.Rows[1].Delete();
				table.Rows.Add(4, "dee");
				Assert.Equal(3, adapter.Update(table));
				DataTable after = new DataTable();
				new SybaseDataAdapter("select id, name from people order by id", connection).Fill(after);
				Assert.Equal(3, after.Rows.Count);
				Assert.Equal("anna", after.Rows[0]["name"]);
				Assert.Equal(3, Convert.ToInt32(after.Rows[1]["id"]));
				Assert.Equal("dee", after.Rows[2]["name"]);

				// Batched: all the changes go to the server in one request.
				adapter.UpdateBatchSize = 0;
				table.Rows[0]["name"] = "ann";
				table.Rows[1].Delete();
				table.Rows.Add(5, "eve");
				Assert.Equal(3, adapter.Update(table));
				after.Clear();
				new SybaseDataAdapter("select id, name from people order by id", connection).Fill(after);
				Assert.Equal(new object[] { "ann", "dee", "eve" }, after.Rows.Cast<DataRow>().Select(r => r["name"]).ToArray());
			}
		}
	}
}
