using System;
using System.Data;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class AdapterTests
	{
		[Fact]
		public void FillsAndUpdatesThroughTheCommandBuilder()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE PEOPLE (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(20))";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO PEOPLE VALUES (1, 'Ann')";
				command.ExecuteNonQuery();
				command.CommandText = "INSERT INTO PEOPLE VALUES (2, 'Bob')";
				command.ExecuteNonQuery();

				OracleDataAdapter adapter = new OracleDataAdapter("SELECT ID, NAME FROM PEOPLE", connection);
				OracleCommandBuilder builder = new OracleCommandBuilder(adapter);
				DataTable table = new DataTable();
				Assert.Equal(2, adapter.Fill(table));

				table.Rows[0]["NAME"] = "Anne";
				table.Rows[1].Delete();
				table.Rows.Add(3m, "Cid");
				Assert.Equal(3, adapter.Update(table));

				command.CommandText = "SELECT ID || ':' || NAME FROM PEOPLE ORDER BY ID";
				using (OracleDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal("1:Anne", reader.GetString(0));
					Assert.True(reader.Read());
					Assert.Equal("3:Cid", reader.GetString(0));
					Assert.False(reader.Read());
				}
			}
		}

		/// <summary>
		/// With UpdateBatchSize above 1 the adapter's rows go to the server together: new rows
		/// alone as one array-bound INSERT, mixed changes as one PL/SQL block.
		/// </summary>
		[Fact]
		public void UpdatesInBatches()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE ITEMS (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(20))";
				command.ExecuteNonQuery();

				OracleDataAdapter adapter = new OracleDataAdapter("SELECT ID, NAME FROM ITEMS", connection);
				OracleCommandBuilder builder = new OracleCommandBuilder(adapter);
				adapter.UpdateBatchSize = 10;
				DataTable table = new DataTable();
				adapter.Fill(table);
				table.Rows.Add(1m, "one");
				table.Rows.Add(2m, "two");
				table.Rows.Add(3m, "three");
				Assert.Equal(3, adapter.Update(table));

				table.Rows[0]["NAME"] = "uno";
				table.Rows[1].Delete();
				table.Rows.Add(4m, "four");
				Assert.Equal(3, adapter.Update(table));

				command.CommandText = "SELECT ID || ':' || NAME FROM ITEMS ORDER BY ID";
				using (OracleDataReader reader = command.ExecuteReader())
				{
					foreach (string row in new[] { "1:uno", "3:three", "4:four" })
					{
						Assert.True(reader.Read());
						Assert.Equal(row, reader.GetString(0));
					}
					Assert.False(reader.Read());
				}

				// The key of a table named in lower case, in a culture that upper-cases i to İ.
				System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
				try
				{
					command.CommandText = "SELECT ID, NAME FROM items";
					using (OracleDataReader reader = command.ExecuteReader(CommandBehavior.KeyInfo))
						Assert.Equal(true, reader.GetSchemaTable().Rows[0]["IsKey"]);
				}
				finally
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				}
			}
		}

		/// <summary>
		/// A procedure as the adapter's InsertCommand, batched: the rows' calls go as one
		/// array-bound call of the procedure; a function as its UpdateCommand, as one PL/SQL block.
		/// </summary>
		[Fact]
		public void BatchesProcedureCalls()
		{
			using (StandIn server = new StandIn())
			using (OracleConnection connection = server.Open())
			{
				OracleCommand command = connection.CreateCommand();
				command.CommandText = "CREATE TABLE ITEMS (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(20))";
				command.ExecuteNonQuery();
				command.CommandText = "CREATE PROCEDURE ADD_ITEM (I IN NUMBER, M IN VARCHAR2) AS BEGIN INSERT INTO ITEMS VALUES (I, M); END;";
				command.ExecuteNonQuery();

				OracleDataAdapter adapter = new OracleDataAdapter("SELECT ID, NAME FROM ITEMS", connection);
				adapter.InsertCommand = new OracleCommand("ADD_ITEM", connection);
				adapter.InsertCommand.CommandType = CommandType.StoredProcedure;
				adapter.InsertCommand.Parameters.Add("I", OracleDbType.Int32).SourceColumn = "ID";
				adapter.InsertCommand.Parameters.Add("M", OracleDbType.VarChar, 20).SourceColumn = "NAME";
				adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				adapter.UpdateBatchSize = 10;
				DataTable table = new DataTable();
				adapter.Fill(table);
				table.Rows.Add(1m, "one");
				table.Rows.Add(2m, "two");
				Assert.Equal(2, adapter.Update(table));

				command.CommandText = "SELECT COUNT(*) || ':' || MAX(NAME) FROM ITEMS";
				Assert.Equal("2:two", command.ExecuteScalar());

				// A function as the UpdateCommand, its return value last of its parameters
				command.CommandText = "CREATE FUNCTION SET_ITEM (I IN NUMBER, M IN VARCHAR2) RETURN NUMBER AS BEGIN UPDATE ITEMS SET NAME = M WHERE ID = I; RETURN I; END;";
				command.ExecuteNonQuery();
				adapter.UpdateCommand = new OracleCommand("SET_ITEM", connection);
				adapter.UpdateCommand.CommandType = CommandType.StoredProcedure;
				adapter.UpdateCommand.Parameters.Add("I", OracleDbType.Int32).SourceColumn = "ID";
				adapter.UpdateCommand.Parameters.Add("M", OracleDbType.VarChar, 20).SourceColumn = "NAME";
				adapter.UpdateCommand.Parameters.Add("R", OracleDbType.Int32).Direction = ParameterDirection.ReturnValue;
				adapter.UpdateCommand.UpdatedRowSource = UpdateRowSource.None;
				table.Rows[0]["NAME"] = "uno";
				table.Rows[1]["NAME"] = "dos";
				Assert.Equal(2, adapter.Update(table));
				command.CommandText = "SELECT MIN(NAME) || ':' || MAX(NAME) FROM ITEMS";
				Assert.Equal("dos:uno", command.ExecuteScalar());
			}
		}
	}
}
