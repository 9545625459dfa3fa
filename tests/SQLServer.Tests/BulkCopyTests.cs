using System;
using System.Data;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class BulkCopyTests
	{
		private readonly ServerFixture server;

		public BulkCopyTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void CopiesADataTableAndADataReaderIntoATable()
		{
			using (SQLServerConnection connection = server.Open("bulk"))
			{
				SQLServerCommand command = new SQLServerCommand("CREATE TABLE source (id int, name varchar(20), amount money, stamp datetime, data varbinary(10))", connection);
				command.ExecuteNonQuery();
				command.CommandText = "CREATE TABLE target (id int, name varchar(20), amount money, stamp datetime, data varbinary(10))";
				command.ExecuteNonQuery();

				DataTable table = new DataTable();
				table.Columns.Add("id", typeof(int));
				table.Columns.Add("name", typeof(string));
				table.Columns.Add("amount", typeof(decimal));
				table.Columns.Add("stamp", typeof(DateTime));
				table.Columns.Add("data", typeof(byte[]));
				table.Rows.Add(1, "one", 1.5m, new DateTime(2024, 1, 2), new byte[] { 1, 2 });
				table.Rows.Add(2, null, 2.25m, new DateTime(2024, 3, 4, 5, 6, 7), null);

				using (SQLServerBulkCopy copy = new SQLServerBulkCopy(connection))
				{
					copy.DestinationTableName = "source";
					copy.WriteToServer(table);
				}
				command.CommandText = "SELECT id, name, amount, stamp, data FROM source";
				using (IDataReader reader = command.ExecuteReader())
				using (SQLServerConnection second = server.Open("bulk"))
				using (SQLServerBulkCopy copy = new SQLServerBulkCopy(second))
				{
					copy.DestinationTableName = "target";
					copy.WriteToServer(reader);
				}

				command.CommandText = "SELECT id, name, amount, stamp, data FROM target ORDER BY id";
				using (SQLServerDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal("one", reader.GetString(1));
					Assert.Equal(1.5m, reader.GetDecimal(2));
					Assert.Equal(new DateTime(2024, 1, 2), reader.GetDateTime(3));
					Assert.Equal(new byte[] { 1, 2 }, (byte[])reader.GetValue(4));
					Assert.True(reader.Read());
					Assert.True(reader.IsDBNull(1));
					Assert.Equal(new DateTime(2024, 3, 4, 5, 6, 7), reader.GetDateTime(3));
					Assert.True(reader.IsDBNull(4));
					Assert.False(reader.Read());
				}
			}
		}

		[Fact]
		public void CopiesIntoAUniqueIdentifierColumn()
		{
			using (SQLServerConnection connection = server.Open("bulkguid"))
			{
				new SQLServerCommand("CREATE TABLE g (id int, code uniqueidentifier)", connection).ExecuteNonQuery();
				Guid code = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
				DataTable table = new DataTable();
				table.Columns.Add("id", typeof(int));
				table.Columns.Add("code", typeof(Guid));
				table.Rows.Add(1, code);
				using (SQLServerBulkCopy copy = new SQLServerBulkCopy(connection))
				{
					copy.DestinationTableName = "g";
					copy.WriteToServer(table);
				}
				Assert.Equal(code, new SQLServerCommand("SELECT code FROM g WHERE id = 1", connection).ExecuteScalar());
			}
		}
	}
}
