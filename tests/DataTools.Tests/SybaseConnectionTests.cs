using System;
using System.Data.Common;
using System.Linq;
using JalroNia.VisualStudio.DataTools.Sybase;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class SybaseConnectionTests
	{
		readonly SybaseServer server;

		public SybaseConnectionTests(SybaseServer server)
		{
			this.server = server;
		}

		/// <summary>
		/// The connection support opens the provider connection, and the object enumerator the
		/// data-designer XML names lists the database's tables and their columns through GetSchema.
		/// </summary>
		[Fact]
		public void EnumeratorListsTablesAndColumns()
		{
			DataConnection connection = server.Open("enumerate");
			DbCommand command = ((DbConnection)connection.ConnectionSupport.ProviderObject).CreateCommand();
			command.CommandText = "create table orders (id int not null, customer varchar(40) null)";
			command.ExecuteNonQuery();
			DataObjectSupport objects = (DataObjectSupport)connection.GetService(typeof(DataObjectSupport));
			Assert.Equal(new[] { "dbo.orders" }, Read(objects.EnumerateObjects(connection, "Table", null), "TABLE_SCHEMA", "TABLE_NAME"));
			Assert.Equal(new[] { "orders.id", "orders.customer" }, Read(objects.EnumerateObjects(connection, "Column", new object[] { null, null, "orders" }), "TABLE_NAME", "COLUMN_NAME"));
			connection.Close();
		}

		/// <summary>
		/// Opened as Server Explorer opens it, the provider's licence check stays in force.
		/// </summary>
		[Fact]
		public void OpenWithoutALicenceFileIsRefused()
		{
			DataConnection connection = new DataConnection(new SybaseDataProviderObjectFactory(), server.ConnectionString("licence"));
			Assert.StartsWith("The license file was not found.", Assert.Throws<InvalidOperationException>(() => connection.Open()).Message);
			Assert.Equal(DataConnectionState.Closed, connection.State);
		}

		internal static string[] Read(DataReader reader, string first, string second)
		{
			using (reader)
			{
				return Enumerable.Range(0, int.MaxValue).TakeWhile(i => reader.Read()).Select(i => reader.GetItem(first) + "." + reader.GetItem(second)).ToArray();
			}
		}

		/// <summary>
		/// Refused without a licence; behind the check the connection support opens the provider
		/// connection, and the object enumerator lists DEPT (made by the given SQL) in the schema and
		/// its columns through GetSchema.
		/// </summary>
		internal static void Enumerate(DataConnection refused, Func<DataConnection> open, string createDept, string schema)
		{
			Assert.Throws<InvalidOperationException>(() => refused.Open());
			DataConnection connection = open();
			SybaseCommandTests.Query(connection, createDept);
			DataObjectSupport objects = (DataObjectSupport)connection.GetService(typeof(DataObjectSupport));
			Assert.Contains(schema + ".DEPT", Read(objects.EnumerateObjects(connection, "Table", null), "TABLE_SCHEMA", "TABLE_NAME"));
			Assert.Equal(new[] { "DEPT.DEPTNO", "DEPT.DNAME" }, Read(objects.EnumerateObjects(connection, "Column", new object[] { null, "DEPT" }), "TABLE_NAME", "COLUMN_NAME"));
			connection.Close();
		}
	}
}
