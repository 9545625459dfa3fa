// Stand-in for an Oracle server, serving TNS/TTC to the Oracle provider over SQLite.
// Listens on 127.0.0.1; each connection is a TnsSession. Database (SID or service name) NAME is
// the SQLite file <dataFolder>/<NAME>.db; only the names added with AddDatabase (or given on the
// command line) are served, any other is refused (TNS-12505).
//   mono OracleStandIn.exe <dataFolder> <database> <user>/<password> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.Oracle
{
	public sealed class OracleStandIn : StandInListener
	{
		readonly string dataFolder;
		readonly HashSet<string> databases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public OracleStandIn(string dataFolder)
		{
			this.dataFolder = dataFolder;
			Directory.CreateDirectory(dataFolder);
		}

		public void AddDatabase(string name)
		{
			lock (databases)
				databases.Add(name);
		}

		// The SQLite file of a served database, or null.
		internal string DatabaseFile(string name)
		{
			lock (databases)
			{
				if (name == null || !databases.Contains(name))
					return null;
			}
			return Path.Combine(dataFolder, name.ToUpperInvariant() + ".db");
		}

		internal override IStandInSession Open(TcpClient client)
		{
			return new TnsSession(this, client);
		}

		static void Main(string[] args)
		{
			if (args.Length < 3 || args[2].IndexOf('/') < 0)
			{
				Console.Error.WriteLine("usage: OracleStandIn.exe <dataFolder> <database> <user>/<password> [port]");
				Environment.Exit(2);
			}
			var standIn = new OracleStandIn(args[0]);
			standIn.AddDatabase(args[1]);
			int slash = args[2].IndexOf('/');
			standIn.AddLogin(args[2].Substring(0, slash), args[2].Substring(slash + 1));
			int port = standIn.Start(args.Length > 3 ? int.Parse(args[3]) : 0);
			Console.WriteLine("listening on 127.0.0.1:" + port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
