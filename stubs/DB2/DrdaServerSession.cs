// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): one client connection. Reads a chain of
// request DSSes, answers each command in order and sends the replies as one chain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.DB2
{
	sealed partial class DrdaServerSession : IStandInSession
	{
		// A DDM command of the chain, with its parameters and the objects sent after it.
		sealed class Command
		{
			internal int CodePoint;
			internal int Correlation;
			internal Dictionary<int, byte[]> Parameters = new Dictionary<int, byte[]>();
			internal List<KeyValuePair<int, byte[]>> Objects = new List<KeyValuePair<int, byte[]>>();
		}

		readonly DrdaStandIn server;
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly string dataFolder;
		readonly DdmWriter reply = new DdmWriter();
		SqliteConnection db;
		SqliteTransaction transaction;
		string user;
		bool authenticated;
		// The statement PRPSQLSTT prepared, which OPNQRY opens; and the queries opened so far
		// (each one's instance id).
		string preparedSql;
		List<ColumnType> preparedColumns = new List<ColumnType>();
		// The sessions a cancel can name, by the interrupt token each was given (RDBINTTKN).
		static readonly Dictionary<long, DrdaServerSession> interruptible = new Dictionary<long, DrdaServerSession>();
		static long sessionCount;
		readonly long interruptToken = System.Threading.Interlocked.Increment(ref sessionCount);
		// The rows of the open query not sent yet: each a row of QRYDTA, then its LOBs' EXTDTA.
		readonly Queue<byte[][]> pendingRows = new Queue<byte[][]>();
		long queryCount;

		internal DrdaServerSession(DrdaStandIn server, TcpClient client, string dataFolder)
		{
			this.server = server;
			this.client = client;
			this.stream = client.GetStream();
			this.dataFolder = dataFolder;
		}

		public void Run()
		{
			try
			{
				List<Command> chain;
				while ((chain = ReadChain()) != null)
				{
					foreach (Command command in chain)
					{
						if (!Answer(command))
							break;
					}
					reply.Flush(stream);
				}
			}
			catch (Exception)
			{
				// The client gone, or what it sent unreadable: this session ends, the server goes on.
			}
			finally
			{
				Dispose();
				server.Remove(this);
			}
		}

		// Answers one command; false stops the rest of the chain (a failed security check).
		bool Answer(Command command)
		{
			switch (command.CodePoint)
			{
			case 0x1041:
				ExchangeAttributes(command);
				return true;
			case 0x106D:
				AccessSecurity(command);
				return true;
			case 0x106E:
				return SecurityCheck(command);
			case 0x2001:
				AccessDatabase(command);
				return true;
			case 0x200E:
			case 0x200F:
				EndUnitOfWork(command, command.CodePoint == 0x200E);
				return true;
			case 0x200A:
				if (!DefineProcedure(command))
					Execute(command, () => new SqliteCommand(Statement(command), db, Work(Statement(command))));
				return true;
			case 0x200D:
				Prepare(command);
				return true;
			case 0x200C:
				OpenQuery(command);
				return true;
			case 0x200B:
				if (Procedures.IsCall(preparedSql))
					CallProcedure(command);
				else
					Execute(command, () => Bound(preparedSql, command));
				return true;
			case 0x2003:
				// INTRRDBRQS (on a connection of its own): the session the token names stops the
				// statement it runs; no reply.
				Interrupt(command.Parameters.ContainsKey(0x2103) ? command.Parameters[0x2103] : null);
				return true;
			case 0x2006:
				// CNTQRY: the next block of the open query's rows.
				SendBlock(command);
				return true;
			case 0x1055:
				SyncControl(command);
				return true;
			case 0x2005:
				// CLSQRY: the rows not sent are dropped; a null SQLCARD.
				pendingRows.Clear();
				NullSqlCard(command);
				return true;
			default:
				// CMDNSPRM: the command isn't supported.
				reply.BeginDss(2, command.Correlation);
				reply.Begin(0x1250);
				reply.ShortParameter(0x1149, 8);
				reply.ShortParameter(0x000C, command.CodePoint);
				reply.End();
				reply.EndDss();
				return false;
			}
		}

		// EXCSATRD: the server's names and, for each manager asked for, the level it serves.
		void ExchangeAttributes(Command command)
		{
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x1443);
			reply.StringParameter(0x115E, "DRDASTANDIN");
			byte[] levels;
			if (command.Parameters.TryGetValue(0x1404, out levels))
			{
				reply.Begin(0x1404);
				for (int i = 0; i + 4 <= levels.Length; i += 4)
				{
					reply.Short(levels[i] << 8 | levels[i + 1]);
					reply.Short(Math.Min(levels[i + 2] << 8 | levels[i + 3], 7));
				}
				reply.End();
			}
			reply.StringParameter(0x1147, "QDB2/LINUX");
			reply.StringParameter(0x116D, "STANDIN");
			reply.StringParameter(0x115A, "SQL09070");
			reply.End();
			reply.EndDss();
		}

		// ACCSECRD: the mechanism asked for when it is user id and password (3) or user id only
		// (4); otherwise the two it serves.
		void AccessSecurity(Command command)
		{
			int mechanism = Short(command.Parameters, 0x11A2);
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x14AC);
			if (mechanism == 3 || mechanism == 4)
			{
				reply.ShortParameter(0x11A2, mechanism);
			}
			else
			{
				reply.Short(8);
				reply.Short(0x11A2);
				reply.Short(3);
				reply.Short(4);
			}
			reply.End();
			reply.EndDss();
		}

		// SECCHKRM: the user and password checked against the stand-in's users.
		bool SecurityCheck(Command command)
		{
			user = Text(command.Parameters, 0x11A0);
			string password = Text(command.Parameters, 0x11A1);
			int code = server.CheckUser(user, password);
			authenticated = code == 0;
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x1219);
			reply.ShortParameter(0x1149, authenticated ? 0 : 8);
			reply.ByteParameter(0x11A4, code);
			reply.End();
			reply.EndDss();
			return authenticated;
		}

		// ACCRDBRM: opens the database (a SQLite file named after RDBNAM) and names the server's
		// product, type definition and code pages.
		void AccessDatabase(Command command)
		{
			string name = Text(command.Parameters, 0x2110).Trim();
			if (!authenticated)
			{
				// RDBAFLRM: access to the database failed.
				reply.BeginDss(2, command.Correlation);
				reply.Begin(0x221A);
				reply.ShortParameter(0x1149, 8);
				reply.End();
				reply.EndDss();
				return;
			}
			Directory.CreateDirectory(dataFolder);
			db = new SqliteConnection("Data Source=" + Path.Combine(dataFolder, name + ".db") + ";Version=3;Default Timeout=30");
			db.Open();
			CatalogViews.Create(db, user);

			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x2201);
			reply.ShortParameter(0x1149, 0);
			reply.StringParameter(0x112E, "SQL09070");
			reply.StringParameter(0x002F, "QTDSQLX86");
			reply.Begin(0x0035);
			reply.ShortParameter(0x119C, 1208);
			reply.ShortParameter(0x119D, 1200);
			reply.ShortParameter(0x119E, 1208);
			reply.End();
			// RDBINTTKN: the token a cancel (INTRRDBRQS) names this session by.
			reply.Begin(0x2103);
			reply.Bytes(BitConverter.GetBytes(interruptToken));
			lock (interruptible)
				interruptible[interruptToken] = this;
			reply.End();
			reply.End();
			reply.EndDss();
		}

		// ENDUOWRM with the disposition (1 committed, 2 rolled back) and a null SQLCA.
		void EndUnitOfWork(Command command, bool commit)
		{
			if (transaction != null)
			{
				if (commit)
					transaction.Commit();
				else
					transaction.Rollback();
				transaction = null;
			}
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x220C);
			reply.ShortParameter(0x1149, 4);
			reply.ByteParameter(0x2115, commit ? 1 : 2);
			reply.End();
			reply.EndDss();
			NullSqlCard(command);
		}

		// A null SQLCARD in a DSS of its own: the request ended without error.
		void NullSqlCard(Command command)
		{
			reply.BeginDss(3, command.Correlation);
			reply.Begin(0x2408);
			reply.Byte(0xFF);
			reply.End();
			reply.EndDss();
		}

		// EXCSQLIMM (the statement, SQLSTT) or EXCSQLSTT (the prepared statement with its input
		// values) runs in SQLite; the SQLCARD tells the rows it changed (SQLERRD3), or the error
		// SQLite (or reading the values) gave.
		void Execute(Command command, Func<SqliteCommand> statement)
		{
			int rows = 0;
			Exception failure = null;
			string sql = null;
			try
			{
				using (SqliteCommand made = statement())
				{
					sql = made.CommandText;
					rows = made.ExecuteNonQuery();
				}
			}
			catch (Exception e)
			{
				failure = e;
			}
			reply.BeginDss(3, command.Correlation);
			if (failure == null && WholeTable(sql))
			{
				// DB2's warning SQL0513W (SQLSTATE 01504): the statement changed a whole table.
				reply.Begin(0x2408);
				SqlCa(513, "01504", "", rows);
				reply.End();
			}
			else
			{
				SqlCard(failure, rows);
			}
			reply.EndDss();
		}

		// An UPDATE or DELETE without a WHERE clause.
		static bool WholeTable(string sql)
		{
			string text = sql.TrimStart().ToUpperInvariant();
			return (text.StartsWith("UPDATE ") || text.StartsWith("DELETE ")) && !text.Contains(" WHERE ");
		}

		// PRPSQLSTT: the statement (SQLSTT) is kept for OPNQRY, and SQLite's statement describes
		// its columns in an SQLDARD (or its error comes in an SQLCARD).
		void Prepare(Command command)
		{
			preparedSql = Statement(command);
			reply.BeginDss(3, command.Correlation);
			try
			{
				preparedColumns = Describe(preparedSql);
				CatalogViews.ApplyCasts(preparedSql, preparedColumns);
				string[][] bases = preparedColumns.Count == 0 ? new string[0][] : CatalogViews.BaseColumns(Unbound(preparedSql), preparedColumns.Count);
				{
					reply.Begin(0x2411);
					reply.Byte(0xFF);
					reply.Byte(0xFF);
					reply.Bytes(BitConverter.GetBytes((short)preparedColumns.Count));
					for (int i = 0; i < preparedColumns.Count; i++)
					{
						ColumnType type = preparedColumns[i];
						// A column of a table that takes no null (SQLite's table info) has an even type.
						if (bases[i] != null && bases[i][3] == "0")
							type.SqlType &= ~1;
						// SQLDAGRP: precision, scale, length, SQL type (odd when nullable)
						// in the x86 order, the CCSID big-endian.
						reply.Bytes(BitConverter.GetBytes((short)type.Precision));
						reply.Bytes(BitConverter.GetBytes((short)type.Scale));
						reply.Bytes(BitConverter.GetBytes(type.Length));
						reply.Bytes(BitConverter.GetBytes((short)type.SqlType));
						reply.Short(type.Ccsid);
						// SQLDOPTGRP: unnamed 0, the name and label in the mixed code page, no
						// comments; no SQLUDTGRP; the SQLDXGRP (CatalogViews).
						reply.Byte(0);
						reply.Short(0);
						MixedString(type.Name);
						MixedString(type.Name);
						reply.Short(0);
						reply.Short(0);
						reply.Byte(0xFF);
						CatalogViews.ExtendedDescription(reply, bases[i]);
					}
					reply.End();
				}
			}
			catch (Exception e)
			{
				SqlCard(e, 0);
			}
			reply.EndDss();
		}

		// OPNQRY: the prepared query runs with its input values; OPNQRYRM, the QRYDSC, then its
		// rows in one QRYDTA (each a null SQLCA and a row of nullable values as ColumnType writes
		// them), ended by an SQLCA of SQLCODE 100, then ENDQRYRM and a null SQLCARD.
		void OpenQuery(Command command)
		{
			pendingRows.Clear();
			Exception failure = null;
			try
			{
				using (SqliteCommand statement = Bound(preparedSql, command))
				using (SqliteDataReader reader = statement.ExecuteReader())
				{
					while (reader.Read())
					{
						var rows = new MemoryStream();
						var row = new List<byte[]> { null };
						rows.WriteByte(0xFF);
						rows.WriteByte(0);
						for (int i = 0; i < reader.FieldCount; i++)
						{
							// A nullable column's null indicator (a NOT NULL one has none).
							if (reader.IsDBNull(i))
							{
								rows.WriteByte(0xFF);
								continue;
							}
							if ((preparedColumns[i].SqlType & 1) != 0)
								rows.WriteByte(0);
							object value = preparedColumns[i].Value(reader, i);
							preparedColumns[i].WriteValue(rows, value);
							byte[] external = preparedColumns[i].External(value);
							if (external != null && external.Length > (preparedColumns[i].SqlType & 1))
								row.Add(external);
						}
						row[0] = rows.ToArray();
						pendingRows.Enqueue(row.ToArray());
					}
				}
			}
			catch (Exception e)
			{
				failure = e;
			}
			if (failure != null)
			{
				// OPNQFLRM and the error's SQLCARD.
				reply.BeginDss(2, command.Correlation);
				reply.Begin(0x2212);
				reply.ShortParameter(0x1149, 8);
				reply.End();
				reply.EndDss();
				reply.BeginDss(3, command.Correlation);
				SqlCard(failure, 0);
				reply.EndDss();
				return;
			}
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x2205);
			reply.ShortParameter(0x1149, 0);
			reply.ShortParameter(0x2102, 0x2417);
			reply.Begin(0x215B);
			reply.Bytes(BitConverter.GetBytes(++queryCount));
			reply.End();
			reply.End();
			reply.EndDss();
			// QRYDSC: the columns' FD:OCA triplets (SQLDTAGRP) and the row layout.
			reply.BeginDss(3, command.Correlation);
			Descriptor(0x241A, preparedColumns);
			reply.EndDss();
			SendBlock(command);
		}

		// A QRYDTA of the rows left, as many as fit the block size the command asked for
		// (QRYBLKSZ, with room for the end); when none are left, the end of the rows (an SQLCA of
		// SQLCODE 100), then ENDQRYRM and a null SQLCARD. Otherwise the query stays open for
		// CNTQRY. A row with LOB data ends its QRYDTA: the data follows in EXTDTA objects, one a
		// value, and the rest wait for CNTQRY.
		void SendBlock(Command command)
		{
			byte[] size;
			int blockSize = command.Parameters.TryGetValue(0x2114, out size) && size.Length == 4
				? size[0] << 24 | size[1] << 16 | size[2] << 8 | size[3] : 32767;
			int room = Math.Min(blockSize, 32767) - 256;
			reply.BeginDss(3, command.Correlation);
			reply.Begin(0x241B);
			byte[][] row = null;
			for (bool first = true; pendingRows.Count > 0 && (first || room >= pendingRows.Peek()[0].Length) && (row == null || row.Length == 1); first = false)
			{
				row = pendingRows.Dequeue();
				room -= row[0].Length;
				reply.Bytes(row[0]);
			}
			if (pendingRows.Count > 0 || (row != null && row.Length > 1))
			{
				reply.End();
				reply.EndDss();
				for (int i = 1; row != null && i < row.Length; i++)
				{
					reply.BeginDss(3, command.Correlation);
					reply.LargeObject(0x146C, row[i]);
					reply.EndDss();
				}
				return;
			}
			SqlCa(100, "02000", "", 0);
			reply.Byte(0xFF);
			reply.End();
			reply.EndDss();
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x220B);
			reply.ShortParameter(0x1149, 4);
			reply.End();
			reply.EndDss();
			NullSqlCard(command);
		}

		// A descriptor object (QRYDSC, FDODSC): a group of the values' FD:OCA triplets
		// (SQLDTAGRP) and the row layout.
		void Descriptor(int codePoint, List<ColumnType> types)
		{
			reply.Begin(codePoint);
			reply.Byte(3 + 3 * types.Count);
			reply.Byte(0x76);
			reply.Byte(0xD0);
			foreach (ColumnType type in types)
				type.WriteTriplet(reply);
			reply.Bytes(new byte[] { 6, 0x71, 0xE4, 0xD0, 0, 1 });
			reply.End();
		}

		// The columns of a statement as ColumnType describes them; an undeclared one (an
		// expression) by the type of its first value. A statement that isn't a query has none and
		// is not run; a query is run to describe it, in a savepoint that is rolled back.
		List<ColumnType> Describe(string sql)
		{
			var columns = new List<ColumnType>();
			if (Procedures.IsCall(sql) || !IsQuery(sql))
				return columns;
			Work(sql);
			Run("SAVEPOINT describe");
			try
			{
				using (SqliteCommand statement = Unbound(sql))
				using (SqliteDataReader reader = statement.ExecuteReader())
				{
					bool row = reader.FieldCount > 0 && reader.Read();
					for (int i = 0; i < reader.FieldCount; i++)
						columns.Add(ColumnType.Of(reader, i, row ? reader.GetFieldType(i) : null));
				}
			}
			finally
			{
				Run("ROLLBACK TO describe");
				Run("RELEASE describe");
			}
			return columns;
		}

		// The unit of work's SQLite transaction, begun by its first statement that isn't a
		// query: a query outside it takes no lasting lock (as a read under DB2's cursor
		// stability holds none once its cursor closes).
		SqliteTransaction Work(string sql)
		{
			if (transaction == null && !IsQuery(sql))
				transaction = db.BeginTransaction(true);
			return transaction;
		}

		static readonly Regex Query = new Regex(@"^[\s(]*(SELECT|WITH|VALUES)\b", RegexOptions.IgnoreCase);

		static bool IsQuery(string sql)
		{
			return Query.IsMatch(sql);
		}

		void Run(string sql)
		{
			using (SqliteCommand statement = new SqliteCommand(sql, db, transaction))
				statement.ExecuteNonQuery();
		}

		// The statement with a null for each "?" marker outside a quoted literal, as PRPSQLSTT
		// has it before its values come.
		SqliteCommand Unbound(string sql)
		{
			var statement = new SqliteCommand(sql, db, Work(sql));
			bool quoted = false;
			foreach (char c in sql)
			{
				if (c == '\'')
					quoted = !quoted;
				else if (c == '?' && !quoted)
					statement.Parameters.Add(new SqliteParameter { Value = DBNull.Value });
			}
			return statement;
		}

		// The prepared statement with the input values that came with the command (SQLDTA).
		SqliteCommand Bound(string sql, Command command)
		{
			var statement = new SqliteCommand(sql, db, Work(sql));
			foreach (object value in Inputs(command))
				statement.Parameters.Add(new SqliteParameter { Value = value });
			return statement;
		}

		// The input values that came with the command (SQLDTA, and the LOBs' EXTDTA after it).
		static List<object> Inputs(Command command)
		{
			var extdta = new Queue<byte[]>();
			foreach (KeyValuePair<int, byte[]> item in command.Objects)
			{
				if (item.Key == 0x146C)
					extdta.Enqueue(item.Value);
			}
			foreach (KeyValuePair<int, byte[]> item in command.Objects)
			{
				if (item.Key == 0x2412)
					return InputData.Read(item.Value, extdta);
			}
			return new List<object>();
		}

		// EXCSQLIMM of a CREATE PROCEDURE: the procedure is kept (see Procedures); of an ALTER
		// TABLE SQLite lacks: the table changed (see TableChanges); a null SQLCARD or SQLite's
		// error answers. False for any other statement.
		bool DefineProcedure(Command command)
		{
			Exception failure = null;
			try
			{
				if (!Procedures.Define(db, Work(Statement(command)), Statement(command))
					&& !TableChanges.Apply(db, Work(Statement(command)), Statement(command)))
					return false;
			}
			catch (Exception e)
			{
				failure = e;
			}
			reply.BeginDss(3, command.Correlation);
			SqlCard(failure, 0);
			reply.EndDss();
			return true;
		}

		// EXCSQLSTT of a CALL: the procedure runs with the input values; SQLDTARD gives back its
		// parameters: their FD:OCA triplets (FDODSC) and the data (FDODTA: a null SQLCA, the
		// row, for each parameter 128 when it is IN only (no output), else its null indicator and
		// value as ColumnType writes it).
		void CallProcedure(Command command)
		{
			List<Procedures.Parameter> parameters;
			reply.BeginDss(3, command.Correlation);
			try
			{
				parameters = Procedures.Invoke(db, Work(preparedSql), preparedSql, Inputs(command));
			}
			catch (Exception e)
			{
				SqlCard(e, 0);
				reply.EndDss();
				return;
			}
			var types = new List<ColumnType>();
			foreach (Procedures.Parameter parameter in parameters)
				types.Add(ColumnType.Of(parameter.Type, parameter.Name, null));
			reply.Begin(0x2413);
			Descriptor(0x0010, types);
			reply.Begin(0x147A);
			reply.Byte(0xFF);
			reply.Byte(0);
			for (int i = 0; i < parameters.Count; i++)
			{
				if (parameters[i].Mode == "IN")
				{
					reply.Byte(128);
				}
				else if (parameters[i].Value is DBNull)
				{
					reply.Byte(0xFF);
				}
				else
				{
					reply.Byte(0);
					var value = new MemoryStream();
					types[i].WriteValue(value, parameters[i].Value);
					reply.Bytes(value.ToArray());
				}
			}
			reply.End();
			reply.End();
			reply.EndDss();
		}

		// A name as the descriptor groups carry it: in the mixed code page with its length, then
		// an empty single-byte form.
		void MixedString(string text)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			reply.Short(bytes.Length);
			reply.Bytes(bytes);
			reply.Short(0);
		}

		// SQLCARD: SQLCODE, SQLSTATE and, in SQLCAXGRP, SQLERRD (ints in the x86 byte order that
		// ACCRDBRM named) and the message; no SQLDIAGGRP. SQLite's error gives the code: a
		// missing table -204 (42704), a syntax error -104 (42601), a marker without a value -313
		// (07001), a NULL in a NOT NULL column -407 (23502), another constraint -803 (23505), anything else (a value that can't be read or sent too) -901 (58004).
		void SqlCard(Exception failure, int rows)
		{
			int code = 0;
			string state = "00000";
			string message = "";
			if (failure != null)
			{
				message = failure.Message;
				if (message.IndexOf("no such procedure", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					code = -440;
					state = "42884";
				}
				else if (message.IndexOf("interrupt", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// Cancelled (INTRRDBRQS).
					code = -952;
					state = "57014";
				}
				else if (message.IndexOf("no such table", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					code = -204;
					state = "42704";
				}
				else if (message.IndexOf("syntax error", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					code = -104;
					state = "42601";
				}
				else if (message.IndexOf("insufficient parameters", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// A "?" marker without a value.
					code = -313;
					state = "07001";
				}
				else if (message.IndexOf("NOT NULL constraint", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					code = -407;
					state = "23502";
				}
				else if (message.IndexOf("constraint", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					code = -803;
					state = "23505";
				}
				else
				{
					code = -901;
					state = "58004";
				}
			}
			reply.Begin(0x2408);
			SqlCa(code, state, message, rows);
			reply.End();
		}

		// The SQLCA's groups (SQLCAGRP, SQLCAXGRP, a null SQLDIAGGRP), as an SQLCARD or a row of
		// QRYDTA carries them.
		void SqlCa(int code, string state, string message, int rows)
		{
			reply.Byte(0);
			reply.Bytes(BitConverter.GetBytes(code));
			reply.Bytes(System.Text.Encoding.UTF8.GetBytes(state));
			reply.Bytes(System.Text.Encoding.UTF8.GetBytes("STANDIN "));
			reply.Byte(0);
			for (int i = 0; i < 6; i++)
				reply.Bytes(BitConverter.GetBytes(i == 2 ? rows : 0));
			reply.Bytes(System.Text.Encoding.UTF8.GetBytes("           "));
			VariableString("");
			VariableString(message);
			VariableString("");
			reply.Byte(0xFF);
		}

		void VariableString(string text)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			reply.Short(bytes.Length);
			reply.Bytes(bytes);
		}

		// The SQL text of the SQLSTT object sent after the command: from SQLAM 7 a null byte, a
		// 4-byte length and the text (UTF-8, the code page ACCRDBRM named) and a null indicator
		// for the single-byte form. The DB2 catalog forms become SQLite's (CatalogViews).
		string Statement(Command command)
		{
			foreach (KeyValuePair<int, byte[]> item in command.Objects)
			{
				if (item.Key != 0x2414)
					continue;
				byte[] value = item.Value;
				int length = value[1] << 24 | value[2] << 16 | value[3] << 8 | value[4];
				return CatalogViews.Rewrite(System.Text.Encoding.UTF8.GetString(value, 5, length), user);
			}
			return "";
		}

		static int Short(Dictionary<int, byte[]> parameters, int codePoint)
		{
			byte[] value;
			if (!parameters.TryGetValue(codePoint, out value) || value.Length < 2)
				return 0;
			return value[0] << 8 | value[1];
		}

		static string Text(Dictionary<int, byte[]> parameters, int codePoint)
		{
			byte[] value;
			if (!parameters.TryGetValue(codePoint, out value))
				return null;
			return DdmWriter.Ebcdic.GetString(value);
		}

		// Reads request DSSes up to the one without the chain bit; null when the client has gone.
		List<Command> ReadChain()
		{
			var chain = new List<Command>();
			while (true)
			{
				byte[] header = StandInListener.ReadExactly(stream, 6);
				if (header == null)
					return null;
				int length = header[0] << 8 | header[1];
				bool continued = (length & 0x8000) != 0;
				length &= 0x7FFF;
				var body = new MemoryStream();
				byte[] piece = StandInListener.ReadExactly(stream, length - 6);
				while (piece != null)
				{
					body.Write(piece, 0, piece.Length);
					if (!continued)
						break;
					byte[] next = StandInListener.ReadExactly(stream, 2);
					if (next == null)
						return null;
					int part = next[0] << 8 | next[1];
					continued = (part & 0x8000) != 0;
					piece = StandInListener.ReadExactly(stream, (part & 0x7FFF) - 2);
				}
				if (piece == null)
					return null;
				int format = header[3];
				int correlation = header[4] << 8 | header[5];
				byte[] data = body.ToArray();
				int position = 0;
				while (position + 4 <= data.Length)
				{
					int codePoint;
					byte[] value = ReadObject(data, ref position, out codePoint);
					if ((format & 0x0F) == 3 && chain.Count > 0)
					{
						chain[chain.Count - 1].Objects.Add(new KeyValuePair<int, byte[]>(codePoint, value));
						continue;
					}
					var command = new Command { CodePoint = codePoint, Correlation = correlation };
					int inner = 0;
					while (inner + 4 <= value.Length)
					{
						int parameter;
						byte[] parameterValue = ReadObject(value, ref inner, out parameter);
						if (!command.Parameters.ContainsKey(parameter))
							command.Parameters.Add(parameter, parameterValue);
					}
					chain.Add(command);
				}
				if ((format & 0x40) == 0)
					return chain;
			}
		}

		// One DDM object: its length (extended when the high bit is set), code point and data.
		internal static byte[] ReadObject(byte[] data, ref int position, out int codePoint)
		{
			int length = data[position] << 8 | data[position + 1];
			codePoint = data[position + 2] << 8 | data[position + 3];
			int start = position + 4;
			int size;
			if ((length & 0x8000) != 0)
			{
				int lengthBytes = (length & 0x7FFF) - 4;
				size = 0;
				for (int i = 0; i < lengthBytes; i++)
					size = size << 8 | data[start + i];
				start += lengthBytes;
			}
			else
			{
				size = length - 4;
			}
			byte[] value = new byte[size];
			Array.Copy(data, start, value, 0, size);
			position = start + size;
			return value;
		}

		// A cancel: the session the interrupt token names stops its statement.
		static void Interrupt(byte[] token)
		{
			DrdaServerSession session = null;
			if (token != null && token.Length == 8)
			{
				lock (interruptible)
					interruptible.TryGetValue(BitConverter.ToInt64(token, 0), out session);
			}
			if (session != null)
				session.Interrupt();
		}

		// Stops the statement that runs: sqlite3_interrupt, which Mono.Data.Sqlite keeps to its
		// connection's SQLite3.Cancel (SqliteCommand.Cancel only marks its reader); the statement
		// fails with SQLITE_INTERRUPT.
		internal void Interrupt()
		{
			SqliteConnection connection = db;
			if (connection == null)
				return;
			const System.Reflection.BindingFlags inside = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			object sqlite = typeof(SqliteConnection).GetField("_sql", inside).GetValue(connection);
			sqlite.GetType().GetMethod("Cancel", inside).Invoke(sqlite, null);
		}

		public void Dispose()
		{
			lock (interruptible)
				interruptible.Remove(interruptToken);
			try
			{
				if (transaction != null)
					transaction.Dispose();
				if (db != null)
					db.Dispose();
			}
			catch (Exception)
			{
			}
			transaction = null;
			db = null;
			client.Close();
		}
	}
}
