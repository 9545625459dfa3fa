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

		// UpdateBatchSize other than 1: the rows go as a batch, each row's count and error back to the adapter.
		[Fact]
		public void BatchedUpdateWritesEveryRow()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			{
				StandIn.Run(connection, "CREATE TABLE fruit (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20))");
				var adapter = new DB2DataAdapter(new DB2Command("SELECT id, name FROM fruit ORDER BY id", connection)) { UpdateBatchSize = 10 };
				new DB2CommandBuilder(adapter);
				var table = new DataTable();
				adapter.Fill(table);
				for (int id = 1; id <= 20; id++)
					table.Rows.Add(id, "fruit " + id);
				Assert.Equal(20, adapter.Update(table));
				table.Rows[0]["name"] = "apple";
				table.Rows[1].Delete();
				table.Rows.Add(21, "plum");
				Assert.Equal(3, adapter.Update(table));
				// Committed: another connection reads the batch's work.
				var check = new DataTable();
				using (DB2Connection other = StandIn.Open(port))
					new DB2DataAdapter(new DB2Command("SELECT id, name FROM fruit ORDER BY id", other)).Fill(check);
				Assert.Equal(20, check.Rows.Count);
				Assert.Equal(new object[] { 1, "apple" }, check.Rows[0].ItemArray);
				Assert.Equal(new object[] { 3, "fruit 3" }, check.Rows[1].ItemArray);
				Assert.Equal(new object[] { 21, "plum" }, check.Rows[19].ItemArray);
				// A row the server refuses (its key is there already): the error is that row's, the others are written.
				table.Rows.Add(22, "fig");
				table.Rows.Add(1, "again");
				Assert.Equal(-803, Assert.Throws<DB2Exception>(() => adapter.Update(table)).Number);
				Assert.Equal(DataRowState.Unchanged, table.Rows[20].RowState);
				Assert.True(table.Rows[21].HasErrors);
				table.Rows[21].Delete();
				// A row changed meanwhile: the batched UPDATE finds nothing to change.
				StandIn.Run(connection, "UPDATE fruit SET name = 'pear' WHERE id = 4");
				table.Rows[2]["name"] = "quince";
				Assert.Throws<DBConcurrencyException>(() => adapter.Update(table));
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
