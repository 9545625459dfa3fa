// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// Listens on 127.0.0.1; each connection is a TdsSession. Database NAME is the SQLite file
// <dataFolder>/<NAME>.db, created on first use. Given an instance, it answers the SQL Server Browser for it.
//   mono SqlServerStandIn.exe <dataFolder> [port [instance]]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.SqlServer
{
	public sealed partial class SqlServerStandIn : StandInListener
	{
		readonly string dataFolder;

		public SqlServerStandIn(string dataFolder)
		{
			this.dataFolder = dataFolder;
		}

		// With no login added any SQL login is accepted; with some, only those.
		internal bool CheckLogin(string user, string password)
		{
			string expected = PasswordOf(user);
			return AcceptsAnyLogin || (expected != null && expected == password);
		}

		internal override IStandInSession Open(TcpClient client)
		{
			return new TdsSession(this, client, dataFolder);
		}

		public override void Dispose()
		{
			base.Dispose();
			StopBrowser();
		}

		static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono SqlServerStandIn.exe <dataFolder> [port [instance]]");
				Environment.Exit(2);
			}
			var server = new SqlServerStandIn(args[0]);
			int port = server.Start(args.Length > 1 ? int.Parse(args[1]) : 1433);
			if (args.Length > 2)
				server.AnswerInstance(args[2]);
			Console.WriteLine("SQL Server stand-in on 127.0.0.1," + port + ", data in " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
