using System;
using System.Data;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class BulkCopyTests
	{
		private readonly ServerFixture server;

		public BulkCopyTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void CopiesADataTableAndADataReaderIntoATable()
		{
			using (SybaseConnection connection = server.Open("bulk"))
			{
				ServerFixture.Execute(connection, "create table target (id int, name varchar(20), amount decimal(8,2), seen datetime)");
				DataTable table = new DataTable();
				table.Columns.Add("id", typeof(int));
				table.Columns.Add("name", typeof(string));
				table.Columns.Add("amount", typeof(decimal));
				table.Columns.Add("seen", typeof(DateTime));
				table.Rows.Add(1, "one", 1.25m, new DateTime(2021, 5, 6, 7, 8, 9));
				table.Rows.Add(2, null, -3.5m, new DateTime(1999, 12, 31));
				SybaseBulkCopy copy = new SybaseBulkCopy(connection);
				copy.DestinationTableName = "target";
				copy.WriteToServer(table);
				using (SybaseDataReader source = new SybaseCommand("select id + 10, name, amount, seen from target", connection).ExecuteReader())
				{
					using (SybaseConnection other = server.Open("bulk"))
					{
						SybaseBulkCopy fromReader = new SybaseBulkCopy(other);
						fromReader.DestinationTableName = "target";
						fromReader.WriteToServer(source);
					}
				}
				using (SybaseDataReader reader = new SybaseCommand("select id, name, amount, seen from target order by id", connection).ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(1, reader.GetInt32(0));
					Assert.Equal("one", reader.GetString(1));
					Assert.Equal(1.25m, reader.GetDecimal(2));
					Assert.Equal(new DateTime(2021, 5, 6, 7, 8, 9), reader.GetDateTime(3));
					Assert.True(reader.Read());
					Assert.True(reader.IsDBNull(1));
					Assert.Equal(-3.5m, reader.GetDecimal(2));
					Assert.True(reader.Read());
					Assert.Equal(11, reader.GetInt32(0));
					Assert.True(reader.Read());
					Assert.Equal(12, reader.GetInt32(0));
					Assert.False(reader.Read());
				}
			}
		}
	}
}
