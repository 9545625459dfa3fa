// Stand-in for a Sybase server, serving TDS 5.0 to the Sybase provider over SQLite.
// Listens on 127.0.0.1; each connection is a TdsSession. Database NAME is the SQLite file
// <dataFolder>/<NAME>.db, created on first use ("master" until the client says "use").
//   mono SybaseStandIn.exe <dataFolder> [port]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.Sybase
{
	public sealed class SybaseStandIn : StandInListener
	{
		readonly string dataFolder;

		public SybaseStandIn(string dataFolder)
		{
			this.dataFolder = dataFolder;
		}

		// The number of logins accepted so far (a pooled connection logs in once).
		public int LoginCount { get; private set; }

		// With no login added any login is accepted; with some, only those.
		internal bool CheckLogin(string user, string password)
		{
			string expected = PasswordOf(user);
			bool ok = AcceptsAnyLogin || (expected != null && expected == password);
			if (ok)
				LoginCount++;
			return ok;
		}

		internal override IStandInSession Open(TcpClient client)
		{
			return new TdsSession(this, client, dataFolder);
		}

		static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono SybaseStandIn.exe <dataFolder> [port]");
				Environment.Exit(2);
			}
			var server = new SybaseStandIn(args[0]);
			int port = server.Start(args.Length > 1 ? int.Parse(args[1]) : 5000);
			Console.WriteLine("Sybase stand-in on 127.0.0.1:" + port + ", data in " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
