// Example of the Sybase provider: starts the Sybase stand-in (stubs/Sybase) on 127.0.0.1 unless a
// connection string is given, connects, makes a table, runs a query and prints its rows.
// Without a licence file the provider refuses to open, and the example prints that refusal.
//   mono SybaseExample.exe ["Host=...;Port=...;Database=...;User ID=...;Password=..."]
using System;
using System.IO;
using Stubs.Sybase;
using Sybase.Client;

namespace Examples.Sybase
{
	static class Program
	{
		static int Main(string[] args)
		{
			SybaseStandIn server = null;
			string folder = null;
			string connectionString;
			if (args.Length > 0)
			{
				connectionString = args[0];
			}
			else
			{
				folder = Path.Combine(Path.GetTempPath(), "sybase-example-" + Guid.NewGuid().ToString("N"));
				server = new SybaseStandIn(folder);
				int port = server.Start();
				connectionString = "Host=127.0.0.1;Port=" + port + ";Database=example;User ID=demo;Password=demo";
			}
			try
			{
				using (SybaseConnection connection = new SybaseConnection(connectionString))
				{
					connection.Open();
					Run(connection, "create table fruit (id int, name varchar(20), price decimal(6,2))");
					Run(connection, "insert into fruit values (1, 'apple', 0.50); insert into fruit values (2, 'pear', 0.75)");
					using (SybaseCommand command = new SybaseCommand("select id, name, price from fruit order by id", connection))
					using (SybaseDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
							Console.WriteLine("{0}  {1,-8} {2}", reader.GetInt32(0), reader.GetString(1), reader.GetDecimal(2));
					}
				}
				return 0;
			}
			catch (Exception e)
			{
				Console.WriteLine("Refused: " + e.GetType().Name + ": " + e.Message);
				return 1;
			}
			finally
			{
				if (server != null)
					server.Dispose();
				if (folder != null && Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		static void Run(SybaseConnection connection, string sql)
		{
			using (SybaseCommand command = new SybaseCommand(sql, connection))
				command.ExecuteNonQuery();
		}
	}
}
