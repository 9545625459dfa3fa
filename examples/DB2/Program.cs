// Example of the DB2 provider: starts the DB2 (DRDA) stand-in (stubs/DB2) on 127.0.0.1 unless a
// connection string is given, connects, makes a table, runs a query and prints its rows.
// Without a licence file the provider refuses to open, and the example prints that refusal.
//   mono DB2Example.exe ["Host=...;Port=...;Database Name=...;User ID=...;Password=..."]
using System;
using System.IO;
using JalroNia.DB2;
using Stubs.DB2;

namespace Examples.DB2
{
	static class Program
	{
		static int Main(string[] args)
		{
			DrdaStandIn server = null;
			string folder = null;
			string connectionString;
			if (args.Length > 0)
			{
				connectionString = args[0];
			}
			else
			{
				folder = Path.Combine(Path.GetTempPath(), "db2-example-" + Guid.NewGuid().ToString("N"));
				server = new DrdaStandIn(folder);
				int port = server.Start();
				connectionString = "Host=127.0.0.1;Port=" + port + ";Database Name=EXAMPLE;User ID=demo;Password=demo";
			}
			try
			{
				using (DB2Connection connection = new DB2Connection(connectionString))
				{
					connection.Open();
					Run(connection, "CREATE TABLE fruit (id INTEGER, name VARCHAR(20))");
					Run(connection, "INSERT INTO fruit VALUES (1, 'apple'), (2, 'pear')");
					using (DB2Command command = new DB2Command("SELECT id, name FROM fruit ORDER BY id", connection))
					using (DB2DataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
							Console.WriteLine("{0}  {1}", reader.GetInt32(0), reader.GetString(1));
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

		static void Run(DB2Connection connection, string sql)
		{
			using (DB2Command command = new DB2Command(sql, connection))
				command.ExecuteNonQuery();
		}
	}
}
