// Stand-in for a DB2 server (DRDA over TCP), for JalroNia.DB2's tests: Apache Derby's network
// server, the DRDA server Debian offers, accepts only its own client's product id (ACCRDB PRDID
// "DNC...") and refuses the statement delimiters DB2 clients send, so the provider's own login
// can't reach it. This one answers the provider's requests: the login (EXCSAT, ACCSEC, SECCHK,
// ACCRDB), a statement run at once (EXCSQLIMM, answered with its SQLCARD; an UPDATE or DELETE
// without WHERE with DB2's warning SQLCODE +513, SQLSTATE 01504), a statement prepared
// (PRPSQLSTT, its columns in an SQLDARD) and run with its input values (EXCSQLSTT and SQLDTA,
// see InputData; a CALL of a procedure kept by CREATE PROCEDURE, its parameters given back in
// SQLDTARD, see Procedures), a query opened (OPNQRY, its QRYDSC and its rows in QRYDTA blocks
// of the size asked for, the next one on CNTQRY; the types in ColumnType; a BLOB's or CLOB's
// data in an EXTDTA after its row, as an input one's comes after the SQLDTA), its close (CLSQRY),
// the end of a unit of work (RDBCMM, RDBRLLBCK: a session's work is a SQLite transaction begun
// by its first statement that isn't a query, committed or rolled back there; a query outside
// it holds no lock, as under DB2's cursor stability) and a cancel (INTRRDBRQS on a connection
// of its own, naming the session by the RDBINTTKN its ACCRDBRM gave: SQLite interrupts the
// session's statement, which fails with SQLCODE -952), XA (SYNCCTL, see XaSyncControl: the
// session's SQLite transaction is the branch) and the SYSCAT/SYSIBM catalog views GetSchema
// reads (CatalogViews, over SQLite's own catalog). Database NAME is the SQLite file
// <dataFolder>/<NAME>.db, opened on ACCRDB.
//   mono DrdaStandIn.exe <dataFolder> [port]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.DB2
{
	public sealed class DrdaStandIn : StandInListener
	{
		readonly string dataFolder;

		public DrdaStandIn(string dataFolder)
		{
			this.dataFolder = dataFolder;
		}

		// The security check code of DRDA's SECCHKCD: 0 accepted, 0x0F password invalid, 0x13 user
		// id invalid. With no login added any user id and password are accepted; with some, only
		// those.
		internal int CheckUser(string user, string password)
		{
			if (AcceptsAnyLogin)
				return 0;
			string expected = PasswordOf(user);
			if (expected == null)
				return 0x13;
			return expected == password ? 0 : 0x0F;
		}

		internal override IStandInSession Open(TcpClient client)
		{
			return new DrdaServerSession(this, client, dataFolder);
		}

		static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono DrdaStandIn.exe <dataFolder> [port]");
				Environment.Exit(2);
			}
			var server = new DrdaStandIn(args[0]);
			int port = server.Start(args.Length > 1 ? int.Parse(args[1]) : 50000);
			Console.WriteLine("DB2 (DRDA) stand-in on 127.0.0.1:" + port + ", data in " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
