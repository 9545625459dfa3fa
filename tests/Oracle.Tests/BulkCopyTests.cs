using System;
using System.Data;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class BulkCopyTests
	{
		[Fact]
		public void CopiesDataTableAndDataReaderIntoTable()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE SOURCE_ROWS (ID NUMBER(10), NAME VARCHAR2(20))";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE TABLE COPIED (ID NUMBER(10), NAME VARCHAR2(20))";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO COPIED VALUES (99, 'old')";
				command.ExecuteNonQuery();

				DataTable table = new DataTable();
				table.Columns.Add("ID", typeof(int));
				table.Columns.Add("NAME", typeof(string));
				for (int i = 1; i <= 5; i++)
					table.Rows.Add(i, i == 3 ? null : "row" + i);

				OracleBulkCopy copy = new OracleBulkCopy(connection);
				copy.DestinationTableName = "SOURCE_ROWS";
				copy.BatchSize = 2;
				copy.WriteToServer(table);

				// From a reader over the copied rows, names first: mapped by name; the table emptied
				// first, each batch in its own transaction, progress reported.
				command.CommandText = "SELECT NAME, ID FROM SOURCE_ROWS WHERE ID > 1";
				long notified = 0;
				using (OracleDataReader reader = command.ExecuteReader())
				{
					copy = new OracleBulkCopy(connection, OracleBulkCopyOptions.Truncate | OracleBulkCopyOptions.UseInternalTransaction, null);
					copy.DestinationTableName = "COPIED";
					copy.BatchSize = 3;
					copy.NotifyAfter = 2;
					copy.OracleRowsCopied += delegate(object sender, OracleRowsCopiedEventArgs e) { notified = e.RowsCopied; };
					copy.ColumnMappings.Add("ID", "ID");
					copy.ColumnMappings.Add("NAME", "NAME");
					copy.WriteToServer(reader);
				}
				Assert.Equal(4, notified);

				command.CommandText = "SELECT COUNT(*), SUM(ID), COUNT(NAME) FROM SOURCE_ROWS";
				using (OracleDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(new object[] { 5m, 15m, 4m }, new object[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
				}
				command.CommandText = "SELECT COUNT(*) FROM COPIED";
				Assert.Equal(4m, command.ExecuteScalar());
				command.CommandText = "SELECT ID, NAME FROM COPIED ORDER BY ID";
				using (OracleDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(2m, reader.GetValue(0));
					Assert.Equal("row2", reader.GetValue(1));
					Assert.True(reader.Read());
					Assert.True(reader.IsDBNull(1));
				}
			}
		}
	}
}
