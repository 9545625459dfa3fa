using System;
using System.IO;
using JalroNia.SQLServer;
using Stubs.SqlServer;

namespace SQLServerExample
{
	/// <summary>
	/// Connects with JalroNia.SQLServer, runs a query and prints its rows. Without an argument it
	/// starts the SQL Server stand-in on 127.0.0.1 over a temporary folder and connects to it;
	/// with one, the argument is the connection string. Open needs the provider's licence file
	/// (JALRONIA.LIC): without it the licence error is printed.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			string folder = Path.Combine(Path.GetTempPath(), "sqlserver-example-" + Guid.NewGuid().ToString("N"));
			SqlServerStandIn server = null;
			string connectionString;
			if (args.Length > 0)
			{
				connectionString = args[0];
			}
			else
			{
				Directory.CreateDirectory(folder);
				server = new SqlServerStandIn(folder);
				server.AddLogin("example", "example");
				int port = server.Start();
				connectionString = "Host=127.0.0.1;Port=" + port + ";Database=example;User ID=example;Password=example";
			}
			try
			{
				using (SQLServerConnection connection = new SQLServerConnection(connectionString))
				{
					connection.Open();
					SQLServerCommand command = connection.CreateCommand();
					command.CommandText = "SELECT 1 AS id, 'one' AS name UNION ALL SELECT 2, 'two'";
					using (SQLServerDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							Console.WriteLine("{0}\t{1}", reader.GetValue(0), reader.GetValue(1));
						}
					}
				}
				return 0;
			}
			catch (InvalidOperationException e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
			finally
			{
				if (server != null)
				{
					server.Dispose();
					Directory.Delete(folder, true);
				}
			}
		}
	}
}
