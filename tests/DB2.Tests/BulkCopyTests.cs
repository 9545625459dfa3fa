using System.Data;
using JalroNia.DB2;
using Xunit;

namespace DB2.Tests
{
	/// <summary>Bulk copy of a DataTable and of another connection's data reader into a table, nulls included; an aborted copy's batch is undone.</summary>
	public class BulkCopyTests
	{
		[Fact]
		public void CopiesATableAndAReader()
		{
			int port;
			using (StandIn.Start(out port))
			using (DB2Connection connection = StandIn.Open(port))
			using (DB2Connection source = StandIn.Open(port))
			{
				// Made and committed first: each session's work holds SQLite's write lock until it ends.
				DB2Transaction setup = source.BeginTransaction(IsolationLevel.ReadCommitted);
				foreach (string sql in new[] { "CREATE TABLE fruit (id INTEGER, name VARCHAR(20))", "CREATE TABLE basket (name VARCHAR(20), id INTEGER)", "INSERT INTO basket VALUES ('plum', 3), ('fig', 4)" })
					new DB2Command(sql, source, setup).ExecuteNonQuery();
				setup.Commit();
				var table = new DataTable();
				table.Columns.Add("id", typeof(int));
				table.Columns.Add("name", typeof(string));
				table.Rows.Add(1, "apple");
				table.Rows.Add(2, null);
				var bulkCopy = new DB2BulkCopy(connection);
				bulkCopy.DestinationTableName = "fruit";
				bulkCopy.WriteToServer(table);
				bulkCopy.ColumnMappings.Add("id", "id");
				bulkCopy.ColumnMappings.Add("name", "name");
				using (IDataReader reader = new DB2Command("SELECT name, id FROM basket ORDER BY id", source).ExecuteReader())
					bulkCopy.WriteToServer(reader);
				// Aborted from DB2RowsCopied: the batch's own transaction is rolled back.
				var aborted = new DB2BulkCopy(connection, DB2BulkCopyOptions.UseInternalTransaction, null);
				aborted.DestinationTableName = "fruit";
				aborted.NotifyAfter = 1;
				aborted.DB2RowsCopied += (sender, e) => e.Abort = true;
				Assert.Throws<System.OperationCanceledException>(() => aborted.WriteToServer(table));
				var copied = new DataTable();
				new DB2DataAdapter(new DB2Command("SELECT id, name FROM fruit ORDER BY id", connection)).Fill(copied);
				Assert.Equal(4, copied.Rows.Count);
				Assert.Equal(new object[] { 1, "apple" }, copied.Rows[0].ItemArray);
				Assert.Equal(new object[] { 2, System.DBNull.Value }, copied.Rows[1].ItemArray);
				Assert.Equal(new object[] { 4, "fig" }, copied.Rows[3].ItemArray);
				// A row the server refuses: the batch's own transaction is rolled back, not left open.
				StandIn.Run(connection, "CREATE TABLE kept (id INTEGER NOT NULL)");
				var refused = new DB2BulkCopy(connection, DB2BulkCopyOptions.UseInternalTransaction, null);
				refused.DestinationTableName = "kept";
				var ids = new DataTable();
				ids.Columns.Add("id", typeof(int));
				ids.Rows.Add(5);
				ids.Rows.Add(System.DBNull.Value);
				Assert.ThrowsAny<System.Exception>(() => refused.WriteToServer(ids));
				Assert.Null(connection.Transaction);
				Assert.Equal(0, new DB2Command("SELECT COUNT(*) FROM kept", connection).ExecuteScalar());
			}
		}
	}
}
