// Stand-in for an Oracle server: one client connection. TNS: CONNECT is answered with ACCEPT,
// or REFUSE (ERR=12505) for a database the stand-in does not serve; then each request (DATA
// packets, two bytes of flags each, 0x20 while more follow) gets one reply. TTC: protocol and
// data type negotiation, then function calls (version, two-step logon, which may change the
// password, open/parse/execute/fetch/describe/cancel/close of cursors, commit modes, commit,
// rollback, logoff), each answered with its return parameters and a status message (TTIOER). Of PL/SQL it runs blocks of statements
// and assignments to bind variables, which return those binds as output values. The stand-in reports server version
// 8.1.7, whose message forms are the shortest the provider reads. A break (MARKER packet) that
// comes while a statement runs interrupts it: the statement ends with ORA-01013.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs.Oracle
{
	sealed class TnsSession : IStandInSession
	{
		const int CONNECT = 1, ACCEPT = 2, REFUSE = 4, DATA = 6, MARKER = 12;
		const int PRO = 1, DTY = 2, FUN = 3, OER = 4, RXH = 6, RXD = 7, RPA = 8, IOV = 11, LOBD = 14, DCB = 16;
		const int LocatorLength = 86;
		const int MaxPacket = 2048;
		const int Charset = 871;	// UTF8
		const string Version = "Oracle8i Enterprise Edition Release 8.1.7.0.0 - Production";

		sealed class ServerCursor
		{
			public string Sql;
			public StatementResult Result;
			public int Position;
			public int[] DefineTypes;
			// Executed by OALL8: its rows, fetched later too, carry each value's length.
			public bool Oall8;
		}

		readonly OracleStandIn server;
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly Dictionary<int, ServerCursor> cursors = new Dictionary<int, ServerCursor>();
		int nextCursor = 1;
		// The values behind the LOB locators this session handed out (the locator holds the index).
		readonly List<object> lobs = new List<object>();
		string database;
		string user;
		byte[] sessionKey;
		bool loggedOn;
		SqlRunner runner;

		public TnsSession(OracleStandIn server, TcpClient client)
		{
			this.server = server;
			this.client = client;
			stream = client.GetStream();
		}

		public void Run()
		{
			try
			{
				if (!Connect())
					return;
				while (true)
				{
					byte[] request = ReadRequest();
					if (request == null)
						return;
					TtcWriter reply = new TtcWriter();
					bool logoff = Dispatch(new TtcReader(request), reply);
					WriteData(reply.ToArray());
					if (logoff)
						return;
				}
			}
			catch (EndOfStreamException e)
			{
				Console.Error.WriteLine("OracleStandIn: " + e);
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception e)
			{
				// A request the stand-in cannot read ends the connection, as a server's would.
				Console.Error.WriteLine("OracleStandIn: " + e);
			}
			finally
			{
				Dispose();
			}
		}

		// ---- TNS ----------------------------------------------------------------------------

		// A packet: its type and the bytes after the 8-byte header.
		bool ReadPacket(out int type, out byte[] body)
		{
			type = 0;
			body = null;
			byte[] header = StandInListener.ReadExactly(stream, 8);
			if (header == null)
				return false;
			int length = (header[0] << 8) | header[1];
			type = header[4];
			body = length > 8 ? StandInListener.ReadExactly(stream, length - 8) : new byte[0];
			return body != null;
		}

		void WritePacket(int type, byte[] body)
		{
			byte[] packet = new byte[8 + body.Length];
			packet[0] = (byte)(packet.Length >> 8);
			packet[1] = (byte)packet.Length;
			packet[4] = (byte)type;
			Array.Copy(body, 0, packet, 8, body.Length);
			lock (stream)
				stream.Write(packet, 0, packet.Length);
		}

		// A reply in DATA packets of at most 2048 bytes.
		void WriteData(byte[] payload)
		{
			int offset = 0;
			do
			{
				int count = Math.Min(MaxPacket - 10, payload.Length - offset);
				byte[] body = new byte[2 + count];
				Array.Copy(payload, offset, body, 2, count);
				WritePacket(DATA, body);
				offset += count;
			}
			while (offset < payload.Length);
		}

		// The messages of one request; null when the client has gone.
		byte[] ReadRequest()
		{
			var request = new MemoryStream();
			while (true)
			{
				int type;
				byte[] body;
				if (!ReadPacket(out type, out body))
					return null;
				if (type == MARKER)
				{
					// A break that came after its call had been answered: nothing is running.
					continue;
				}
				if (type != DATA || body.Length < 2)
					return null;
				request.Write(body, 2, body.Length - 2);
				if ((body[1] & 0x20) == 0)
					return request.ToArray();
			}
		}

		bool Connect()
		{
			int type;
			byte[] body;
			if (!ReadPacket(out type, out body) || type != CONNECT || body.Length < 26)
				return false;
			int dataLength = (body[16] << 8) | body[17];
			int dataOffset = ((body[18] << 8) | body[19]) - 8;
			string data = Encoding.ASCII.GetString(body, Math.Min(dataOffset, body.Length), Math.Max(0, Math.Min(dataLength, body.Length - dataOffset)));
			Match name = Regex.Match(data, @"\((?:SERVICE_NAME|SID)\s*=\s*([^)\s]+)\s*\)", RegexOptions.IgnoreCase);
			database = name.Success ? server.DatabaseFile(name.Groups[1].Value) : null;
			if (database == null)
			{
				byte[] text = Encoding.ASCII.GetBytes("(DESCRIPTION=(TMP=)(VSNNUM=135294976)(ERR=12505)(ERROR_STACK=(ERROR=(CODE=12505)(EMFI=4))))");
				var refuse = new TtcWriter();
				refuse.Byte(4);
				refuse.Byte(4);
				refuse.BigInt16(text.Length);
				refuse.Bytes(text);
				WritePacket(REFUSE, refuse.ToArray());
				return false;
			}
			var accept = new TtcWriter();
			accept.BigInt16(314);		// version
			accept.BigInt16(0);			// options
			accept.BigInt16(MaxPacket);	// SDU
			accept.BigInt16(32767);		// TDU
			accept.BigInt16(0x0100);	// byte order
			accept.BigInt16(0);			// no accept data
			accept.BigInt16(0);
			accept.Byte(0);
			accept.Byte(0);
			WritePacket(ACCEPT, accept.ToArray());
			return true;
		}

		// ---- TTC ----------------------------------------------------------------------------

		// Answers the messages of a request; true after a logoff.
		bool Dispatch(TtcReader r, TtcWriter w)
		{
			while (!r.AtEnd)
			{
				int code = r.Byte();
				switch (code)
				{
					case PRO:
						r.NullTerminated();		// the client's versions
						r.NullTerminated();		// and its name
						w.Byte(PRO);
						w.Byte(5);
						w.Byte(0);
						w.Bytes(Encoding.ASCII.GetBytes("OracleStandIn\0"));
						w.LittleInt16(Charset);
						w.Byte(0);
						w.LittleInt16(0);
						// National character set at offset 9 of the 11-byte block.
						w.BigInt16(11);
						w.Bytes(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, Charset >> 8, Charset & 0xFF });
						break;
					case DTY:
						r.LittleInt16();
						r.LittleInt16();
						r.Byte();
						while (!r.AtEnd)
							r.Byte();
						w.Byte(DTY);
						w.Byte(0);
						w.Byte(0);
						break;
					case FUN:
						int function = r.Byte();
						r.Byte();	// sequence
						try
						{
							if (Call(function, r, w))
								return true;
						}
						catch (ServerError e)
						{
							Status(w, e.Number, e.Message, 0, 0);
						}
						break;
					default:
						throw new IOException("unexpected message " + code);
				}
			}
			return false;
		}

		// The status that ends every call's reply.
		static void Status(TtcWriter w, int returnCode, string message, int rowCount, int cursor)
		{
			Status(w, returnCode, message, rowCount, cursor, 0);
		}

		// sqlType: the command code of a statement that succeeded with compilation errors (the
		// warning flag 33 goes with it).
		static void Status(TtcWriter w, int returnCode, string message, int rowCount, int cursor, int sqlType)
		{
			w.Byte(OER);
			w.Int(rowCount);		// current row number
			w.Int(returnCode);
			w.Int(0);				// array element with error
			w.Int(0);				// its error number
			w.Int(cursor);
			w.Int(0);				// error position
			w.Byte(sqlType);
			w.Byte(0);				// fatal
			w.Int(0);				// flags
			w.Int(0);				// user cursor options
			w.Byte(0);				// UPI parameter
			w.Byte(sqlType != 0 ? 33 : 0);	// warning flag
			w.Int(0);				// rowid: rba
			w.Int(0);				// partition
			w.Byte(0);				// table
			w.Int(0);				// block
			w.Int(0);				// slot
			w.Int(0);				// OS error
			w.Byte(0);				// statement number
			w.Byte(0);				// call number
			w.Int(0);				// padding
			w.Int(0);				// successful iterations
			if (returnCode == 1403)
				w.Clr(null);
			else if (returnCode != 0)
				w.Clr(Encoding.UTF8.GetBytes(message));
		}

		SqlRunner Runner
		{
			get
			{
				if (!loggedOn)
					throw new ServerError(1012, "not logged on");
				return runner;
			}
		}

		bool Call(int function, TtcReader r, TtcWriter w)
		{
			switch (function)
			{
				case 59:	// version
					r.Byte();
					r.Int();
					r.Byte();
					r.Byte();
					byte[] version = Encoding.ASCII.GetBytes(Version);
					w.Byte(RPA);
					w.Int(version.Length);
					w.Bytes(version);
					w.Int(0x08107000);
					Status(w, 0, null, 0, 0);
					return false;
				case 118:	// logon, first step: the session key
				case 115:	// logon, second step: the password
					Authenticate(function, r, w);
					return false;
				case 9:		// logoff
					Status(w, 0, null, 0, 0);
					return true;
				case 12:	// commit mode on
					Runner.SetAutoCommit(true);
					Status(w, 0, null, 0, 0);
					return false;
				case 13:	// commit mode off
					Runner.SetAutoCommit(false);
					Status(w, 0, null, 0, 0);
					return false;
				case 14:
					Runner.Commit();
					Status(w, 0, null, 0, 0);
					return false;
				case 15:
					Runner.Rollback();
					Status(w, 0, null, 0, 0);
					return false;
				case 2:		// open a cursor
					r.Byte();
					r.Byte();
					int opened = nextCursor++;
					cursors[opened] = new ServerCursor();
					w.Byte(RPA);
					w.Int(opened);
					Status(w, 0, null, 0, opened);
					return false;
				case 8:		// close
					cursors.Remove(r.Int());
					Status(w, 0, null, 0, 0);
					return false;
				case 20:	// cancel the rest of a result
					ServerCursor cancelled;
					if (cursors.TryGetValue(r.Int(), out cancelled) && cancelled.Result != null && cancelled.Result.Rows != null)
						cancelled.Position = cancelled.Result.Rows.Count;
					Status(w, 0, null, 0, 0);
					return false;
				case 5:		// fetch
					int fetched = r.Int();
					int arraySize = r.Int();
					ServerCursor cursor;
					if (!cursors.TryGetValue(fetched, out cursor) || cursor.Result == null || cursor.Result.Rows == null)
						throw new ServerError(1002, "fetch out of sequence");
					Rows(w, cursor, arraySize, cursor.Oall8);
					return false;
				case 96:	// LOB operation
					LobOperation(r, w);
					return false;
				case 98:	// describe
					Describe(r, w);
					return false;
				case 94:
					Execute(r, w, true);
					return false;
				case 71:
					Execute(r, w, false);
					return false;
				default:
					throw new ServerError(3115, "unsupported network datatype or representation (function " + function + ")");
			}
		}

		void Authenticate(int function, TtcReader r, TtcWriter w)
		{
			r.Boolean();
			int userLength = r.Int();
			r.Int();			// mode
			r.Boolean();
			int pairCount = r.Int();
			r.Boolean();
			r.Boolean();
			string name = Encoding.UTF8.GetString(r.Bytes(userLength));
			var pairs = new Dictionary<string, string>();
			for (int i = 0; i < pairCount; i++)
			{
				r.Int();
				string key = Encoding.UTF8.GetString(r.Clr() ?? new byte[0]);
				int valueLength = r.Int();
				string value = valueLength > 0 ? Encoding.UTF8.GetString(r.Clr() ?? new byte[0]) : "";
				r.Int();
				pairs[key] = value;
			}
			string password = server.PasswordOf(name);
			if (function == 118)
			{
				user = name;
				sessionKey = LogonCipher.NewSessionKey();
				// An unknown user still gets a key: the logon fails at the second step.
				byte[] userKey = LogonCipher.UserKey(name, password ?? Guid.NewGuid().ToString());
				w.Byte(RPA);
				w.Int(1);
				w.Text("AUTH_SESSKEY");
				w.Text(LogonCipher.Hex(LogonCipher.Encrypt(userKey, sessionKey)));
				w.Int(0);
				Status(w, 0, null, 0, 0);
				return;
			}
			string sent;
			pairs.TryGetValue("AUTH_PASSWORD", out sent);
			if (password == null || sessionKey == null || name != user || LogonCipher.DecryptPassword(sessionKey, sent) != password)
				throw new ServerError(1017, "invalid username/password; logon denied");
			// The password change mode: the new password, sent as the password is, replaces it.
			if (pairs.TryGetValue("AUTH_NEWPASSWORD", out sent))
				server.AddLogin(name, LogonCipher.DecryptPassword(sessionKey, sent));
			runner = new SqlRunner(database, name);
			loggedOn = true;
			w.Byte(RPA);
			w.Int(0);
			Status(w, 0, null, 0, 0);
		}

		// Parse, bind, execute and (for a query) describe or fetch, on a new or open cursor.
		// OALL8 (oall8) describes a query and fetches on request; OALL7 carries the defines.
		void Execute(TtcReader r, TtcWriter w, bool oall8)
		{
			int options = r.Int();
			int cursorId = r.Int();
			bool hasText = r.Boolean();
			int textLength = r.Int();
			int bindCount;
			int defineCount = 0;
			int arraySize;
			int[] defineTypes = null;
			if (oall8)
			{
				r.Skip((options & 32768) != 0 ? 12 : 10);
				r.Boolean();
				bindCount = r.Int();
				r.Skip(5);
			}
			else
			{
				r.Boolean();
				r.Int();
				r.Boolean();
				r.Int();
				r.Boolean();
				r.Int();
				r.Boolean();
				r.Boolean();
				defineCount = r.Int();
				r.Boolean();
				bindCount = r.Int();
			}
			string sql = hasText && textLength > 0 ? Encoding.UTF8.GetString(r.Bytes(textLength)) : null;
			if (oall8)
			{
				r.Int();					// parse
				arraySize = r.Int();
				r.Skip(5);
				r.Int();					// a query
				r.Skip(5);
			}
			else
			{
				int[] executeValues = new int[7];
				for (int i = 0; i < 7; i++)
					executeValues[i] = r.Int();
				arraySize = executeValues[1];
				defineTypes = new int[defineCount];
				for (int i = 0; i < defineCount; i++)
				{
					defineTypes[i] = r.Byte();
					r.Skip(3);
					r.Int();
					r.Int();
					r.Int();
					r.Byte();
					r.Int();
					r.Int();
					r.Byte();
				}
			}
			int[] bindTypes = new int[bindCount];
			int[] bindLengths = new int[bindCount];
			for (int i = 0; i < bindCount; i++)
			{
				bindTypes[i] = r.Byte();
				if (oall8)
				{
					r.Skip(3);
					bindLengths[i] = r.Int();
					r.Int();
					r.Skip(3);
					r.Int();
					r.Byte();
				}
				else
				{
					r.Skip(3);
					bindLengths[i] = r.Int();
					r.Int();
					r.Int();
					r.Byte();
					r.Int();
					r.Int();
					r.Byte();
				}
			}
			// The bind values: one row message per execution of an array bind. Binds longer than
			// 4000 bytes come after all the others, in their order.
			var rows = new List<List<object>>();
			while (bindCount > 0 && !r.AtEnd)
			{
				if (r.Byte() != RXD)
					throw new IOException("bind values expected");
				var row = new List<object>(new object[bindCount]);
				for (int i = 0; i < bindCount; i++)
				{
					if (bindLengths[i] > 4000)
						continue;
					if (bindTypes[i] == 112 || bindTypes[i] == 113)
						r.Int();
					// A bind of length 0 (a null without a size) sends no value.
					row[i] = bindLengths[i] == 0 ? null : OracleValues.FromBind(bindTypes[i], r.Clr());
				}
				for (int i = 0; i < bindCount; i++)
					if (bindLengths[i] > 4000)
						row[i] = OracleValues.FromBind(bindTypes[i], r.Clr());
				rows.Add(row);
			}

			ServerCursor cursor;
			if (cursorId == 0 || !cursors.TryGetValue(cursorId, out cursor))
			{
				cursorId = nextCursor++;
				cursor = new ServerCursor();
				cursors[cursorId] = cursor;
			}
			if (sql != null)
				cursor.Sql = sql;
			if (cursor.Sql == null)
				throw new ServerError(1003, "no statement parsed");
			cursor.DefineTypes = defineTypes;
			cursor.Oall8 = oall8;
			cursor.Position = 0;

			if (bindCount > 0 && rows.Count == 1 && Block(w, cursor, cursorId, rows[0], bindTypes, oall8))
				return;
			int affected = 0;
			int failedRow = -1;
			SqlRunner running = Runner;
			Thread watcher = WatchForBreak(running);
			try
			{
				if (rows.Count == 0)
					rows.Add(null);
				for (int i = 0; i < rows.Count; i++)
				{
					failedRow = i;
					// A block runs once per row of values, and counts as one row.
					if (running.RunBlock(cursor.Sql, rows[i]) != null)
						cursor.Result = new StatementResult { RowsAffected = 1 };
					else
						cursor.Result = running.Execute(cursor.Sql, rows[i]);
					affected += cursor.Result.RowsAffected;
				}
			}
			catch (ServerError e)
			{
				cursor.Result = null;
				Status(w, e.Number, e.Message, failedRow, cursorId);
				return;
			}
			finally
			{
				executing = false;
				watcher.Join();
			}

			bool query = cursor.Result.Rows != null;
			if (oall8 && query && (options & 1) != 0)
				Columns(w, cursor.Result.Columns, true);
			WriteCursor(w, cursorId, oall8);
			if (query && (options & 64) != 0)
				Rows(w, cursor, arraySize, oall8);
			else
				Status(w, 0, null, query ? 0 : affected, cursorId, cursor.Result.CompiledWithErrors);
		}

		// A block that assigns bind variables: the directions of the binds (0x10 for those it
		// assigned), their values, the cursor and the status.
		bool Block(TtcWriter w, ServerCursor cursor, int cursorId, List<object> binds, int[] bindTypes, bool oall8)
		{
			bool[] assigned;
			try
			{
				assigned = Runner.RunBlock(cursor.Sql, binds);
			}
			catch (ServerError e)
			{
				Status(w, e.Number, e.Message, 0, cursorId);
				return true;
			}
			if (assigned == null)
				return false;
			cursor.Result = new StatementResult();
			w.Byte(IOV);
			w.Byte(0);
			w.Int(binds.Count);
			w.Int(1);
			w.Int(0);
			w.Int(0);
			w.Int(0);
			w.Int(0);
			foreach (bool isOut in assigned)
				w.Byte(isOut ? 0x10 : 0x20);
			w.Byte(RXD);
			for (int i = 0; i < binds.Count; i++)
			{
				if (!assigned[i])
					continue;
				// An array (a PL/SQL table) goes as its count and its elements.
				object[] elements = binds[i] as object[];
				if (elements != null)
					w.Int(elements.Length);
				foreach (object element in elements ?? new object[] { binds[i] })
				{
					byte[] value = OracleValues.ToWire(bindTypes[i], element);
					w.Clr(value);
					w.Int(value == null ? -1 : 0);
				}
			}
			WriteCursor(w, cursorId, oall8);
			Status(w, 0, null, 1, cursorId);
			return true;
		}

		static void WriteCursor(TtcWriter w, int cursorId, bool oall8)
		{
			w.Byte(RPA);
			if (oall8)
			{
				w.Int(3);
				w.Int(0);
				w.Int(0);
				w.Int(cursorId);
				w.Int(0);
				w.Int(0);
			}
			else
			{
				w.Int(2);
				w.Int(0);
				w.Int(0);
			}
		}

		volatile bool executing;

		// While a statement runs, a break (MARKER packet) from the client interrupts it; the
		// statement then ends with the cancel error (ORA-01013).
		Thread WatchForBreak(SqlRunner running)
		{
			executing = true;
			Thread watcher = new Thread(delegate()
			{
				try
				{
					while (executing)
					{
						if (client.Available >= 8)
						{
							int type;
							byte[] body;
							if (ReadPacket(out type, out body) && type == MARKER)
								running.Interrupt();
						}
						else
							Thread.Sleep(10);
					}
				}
				catch (Exception)
				{
				}
			});
			watcher.IsBackground = true;
			watcher.Start();
			return watcher;
		}

		// The describe of a result's columns, as a TTIDCB message or as the columns of a describe call.
		static void Columns(TtcWriter w, List<ResultColumn> columns, bool message)
		{
			if (message)
			{
				w.Byte(DCB);
				w.Clr(null);
				w.Int(0);
			}
			w.Int(columns.Count);
			if (message && columns.Count > 0)
				w.Byte(0);
			foreach (ResultColumn column in columns)
			{
				bool text = column.Type == SqlRunner.VARCHAR2 || column.Type == SqlRunner.CHAR || column.Type == SqlRunner.CLOB;
				w.Byte(column.Type);
				w.Byte(0);
				w.Byte(column.Precision);
				if (column.Type == SqlRunner.NUMBER)
					w.Int(column.Scale);
				else
					w.Byte(column.Scale);
				w.Int(column.MaxLength);
				w.Int(0);
				w.Int(0);
				w.Int(0);
				w.Int(0);
				w.Int(text ? Charset : 0);
				w.Byte(text ? 1 : 0);
				w.Byte(column.Nullable ? 1 : 0);
				w.Byte(0);
				w.Text(column.Name);
				w.Int(0);
				w.Int(0);
			}
			if (message)
				w.Int(0);
		}

		void Describe(TtcReader r, TtcWriter w)
		{
			r.Byte();
			int cursorId = r.Int();
			r.Boolean();
			int length = r.Int();
			r.Int();
			r.Boolean();
			r.Boolean();
			ServerCursor cursor;
			List<ResultColumn> columns = null;
			if (length > 0)
				columns = Runner.Execute(Encoding.UTF8.GetString(r.Bytes(length)), null).Columns;
			else if (cursors.TryGetValue(cursorId, out cursor) && cursor.Result != null)
				columns = cursor.Result.Columns;
			if (columns == null)
				throw new ServerError(1003, "no statement parsed");
			w.Byte(RPA);
			Columns(w, columns, false);
			Status(w, 0, null, 0, cursorId);
		}

		// Up to count rows of a result: a header, one message per row, then the status (1403
		// once the result is exhausted). OALL8 row values carry an indicator and a length,
		// OALL7 ones an indicator.
		void Rows(TtcWriter w, ServerCursor cursor, int count, bool oall8)
		{
			List<object[]> rows = cursor.Result.Rows;
			List<ResultColumn> columns = cursor.Result.Columns;
			int n = Math.Max(1, Math.Min(count, rows.Count - cursor.Position));
			n = Math.Min(n, rows.Count - cursor.Position);
			w.Byte(RXH);
			w.Byte(0);
			w.Int(columns.Count);
			w.Int(n);
			w.Int(0);
			w.Int(0);
			w.Int(0);
			w.Int(0);
			for (int i = 0; i < n; i++)
			{
				object[] row = rows[cursor.Position++];
				w.Byte(RXD);
				for (int c = 0; c < columns.Count; c++)
				{
					int type = cursor.DefineTypes != null && c < cursor.DefineTypes.Length ? cursor.DefineTypes[c] : columns[c].Type;
					if (type == SqlRunner.CLOB || type == SqlRunner.BLOB)
					{
						// A LOB column carries a locator: its length, the locator, the indicator.
						byte[] locator = row[c] == null || row[c] == DBNull.Value ? null : Locator(row[c]);
						w.Int(locator == null ? 0 : locator.Length);
						if (locator != null)
							w.Clr(locator);
						w.Int(locator == null ? -1 : 0);
						if (oall8)
							w.Int(locator == null ? 0 : locator.Length);
						continue;
					}
					byte[] value = OracleValues.ToWire(type, row[c]);
					w.Clr(value);
					w.Int(value == null ? -1 : 0);
					if (oall8)
						w.Int(value == null ? 0 : value.Length);
				}
			}
			bool done = cursor.Position >= rows.Count;
			Status(w, done ? 1403 : 0, "no data found", cursor.Position, 0);
		}

		// A locator for a value fetched from a LOB column: the value's index in this session.
		byte[] Locator(object value)
		{
			byte[] locator = new byte[LocatorLength];
			int index = lobs.Count;
			lobs.Add(value);
			for (int i = 0; i < 4; i++)
				locator[2 + i] = (byte)(index >> (24 - 8 * i));
			return locator;
		}

		// A LOB operation: the length (in characters for a CLOB) or a read of an amount from a
		// 1-based offset, the data sent ahead of the reply; then the locator and the amount.
		void LobOperation(TtcReader r, TtcWriter w)
		{
			r.Boolean();
			int sourceLength = r.Int();
			bool hasDestination = r.Boolean();
			int destinationLength = r.Int();
			int offset = r.Int();
			r.Int();						// destination offset
			bool hasCharset = r.Boolean();
			bool wantsAmount = r.Boolean();
			bool wantsNull = r.Boolean();
			int operation = r.Int();
			r.Boolean();
			r.Int();						// scn
			byte[] locator = r.Bytes(sourceLength);
			if (hasDestination)
				r.Bytes(destinationLength);
			int charset = hasCharset ? r.Int() : 0;
			int amount = wantsAmount ? r.Int() : 0;

			int index = sourceLength == LocatorLength ? (locator[2] << 24) | (locator[3] << 16) | (locator[4] << 8) | locator[5] : -1;
			if (index < 0 || index >= lobs.Count)
				throw new ServerError(22275, "invalid LOB locator specified");
			object value = lobs[index];
			string text = value as string;
			byte[] bytes = text == null ? value as byte[] ?? OracleValues.ToWire(SqlRunner.RAW, value) : null;
			int length = text != null ? text.Length : bytes.Length;
			switch (operation)
			{
				case 1:		// length
					amount = length;
					break;
				case 2:		// read
					int start = Math.Min(Math.Max(offset - 1, 0), length);
					amount = Math.Min(amount, length - start);
					if (amount > 0)
					{
						byte[] data;
						if (text != null)
							data = Encoding.UTF8.GetBytes(text.Substring(start, amount));
						else
						{
							data = new byte[amount];
							Array.Copy(bytes, start, data, 0, amount);
						}
						w.Byte(LOBD);
						w.Clr(data);
					}
					break;
				default:
					throw new ServerError(3115, "unsupported LOB operation " + operation);
			}
			w.Byte(RPA);
			w.Bytes(locator);
			if (hasCharset)
				w.Int(charset);
			if (wantsAmount)
				w.Int(amount);
			if (wantsNull)
				w.Int(0);
			Status(w, 0, null, 0, 0);
		}

		public void Dispose()
		{
			server.Remove(this);
			if (runner != null)
			{
				runner.Dispose();
				runner = null;
			}
			try
			{
				client.Close();
			}
			catch (Exception)
			{
			}
		}
	}
}
