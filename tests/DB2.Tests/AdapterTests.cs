using System.Data;
using System.Linq;
using JalroNia.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>The data adapter fills a table from a query, and its command builder's INSERT, UPDATE and DELETE write the changes back.</summary>
	public class AdapterTests
	{
		[Fact]
		public void FillsAndUpdatesThroughTheCommandBuilder()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				StandIn.Run(connection, "CREATE TABLE fruit (id INTEGER PRIMARY KEY, name VARCHAR(20), picked DATE)");
				// A date given as a literal: the UPDATE's WHERE finds it by the date sent as a parameter.
				StandIn.Run(connection, "INSERT INTO fruit VALUES (1, 'apple', '2024-01-05'), (2, 'pear', NULL)");
				var adapter = new DB2DataAdapter(new DB2Command("SELECT id, name, picked FROM fruit ORDER BY id", connection));
				var builder = new DB2CommandBuilder(adapter);
				var table = new DataTable();
				Assert.Equal(2, adapter.Fill(table));
				Assert.Equal("pear", table.Rows[1]["name"]);
				table.Rows[0]["name"] = "quince";
				table.Rows[1].Delete();
				table.Rows.Add(3, "plum", null);
				Assert.Equal(3, adapter.Update(table));
				var check = new DataTable();
				adapter.Fill(check);
				Assert.Equal(2, check.Rows.Count);
				Assert.Equal(new object[] { 1, "quince", new System.DateTime(2024, 1, 5) }, check.Rows[0].ItemArray);
				Assert.Equal(new object[] { 3, "plum", System.DBNull.Value }, check.Rows[1].ItemArray);
			}
		}

		[Fact]
		public void FillSchemaFindsTheKeyAndTheNotNullColumns()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				StandIn.Run(connection, "CREATE TABLE fruit (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20) NOT NULL, note VARCHAR(20))");
				var table = new DataTable();
				new DB2DataAdapter(new DB2Command("SELECT id, name, note FROM fruit", connection)).FillSchema(table, SchemaType.Source);
				Assert.Equal("id", Assert.Single(table.PrimaryKey).ColumnName);
				Assert.Equal(new[] { false, false, true }, new[] { "id", "name", "note" }.Select(c => table.Columns[c].AllowDBNull));
			}
		}
	}
}
