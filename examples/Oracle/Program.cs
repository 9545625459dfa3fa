using System;
using System.IO;
using JalroNia.Oracle;
using Stubs.Oracle;

namespace OracleExample
{
	/// <summary>
	/// Connects with JalroNia.Oracle, runs a query and prints its rows. Without an argument it
	/// starts the Oracle stand-in on 127.0.0.1 over a temporary folder (database ORCL, user
	/// scott/tiger) and connects to it; with one, the argument is the connection string. Open
	/// needs the provider's licence file: without it the licence error is printed.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			string folder = Path.Combine(Path.GetTempPath(), "oracle-example-" + Guid.NewGuid().ToString("N"));
			OracleStandIn server = null;
			string connectionString;
			if (args.Length > 0)
			{
				connectionString = args[0];
			}
			else
			{
				server = new OracleStandIn(folder);
				server.AddDatabase("ORCL");
				server.AddLogin("scott", "tiger");
				int port = server.Start();
				connectionString = "Host=127.0.0.1;Port=" + port + ";SID=ORCL;User ID=scott;Password=tiger";
			}
			try
			{
				using (OracleConnection connection = new OracleConnection(connectionString))
				{
					connection.Open();
					OracleCommand command = connection.CreateCommand();
					command.CommandText = "SELECT 1 AS ID, 'one' AS NAME FROM DUAL UNION ALL SELECT 2, 'two' FROM DUAL";
					using (OracleDataReader reader = command.ExecuteReader())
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
