// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// Collects the tokens of one reply (LOGINACK, ENVCHANGE, COLMETADATA, ROW, DONE, ERROR ...) in the
// layout of the TDS version the client logged in with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Stubs.SqlServer
{
	sealed class TdsResponse
	{
		public const ushort DoneMore = 0x01, DoneError = 0x02, DoneInTransaction = 0x04, DoneCount = 0x10, DoneAttention = 0x20;
		public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5, CmdOther = 0xC6;
		const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;

		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter w;
		// TDS 7.2 and later: 4-byte user types, 8-byte row counts, transaction ENVCHANGEs.
		public readonly bool Tds72;
		// Inside a procedure, statements end with DONEINPROC.
		public int ProcedureDepth;
		long lastDone = -1;

		public TdsResponse(bool tds72)
		{
			Tds72 = tds72;
			w = new BinaryWriter(stream, Encoding.Unicode);
		}

		public byte[] ToArray()
		{
			return stream.ToArray();
		}

		public void LoginAck(uint version)
		{
			byte[] name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
			w.Write((byte)0xAD);
			w.Write((ushort)(1 + 4 + 1 + name.Length + 4));
			w.Write((byte)1);
			w.Write((byte)(version >> 24));
			w.Write((byte)(version >> 16));
			w.Write((byte)(version >> 8));
			w.Write((byte)version);
			w.Write((byte)(name.Length / 2));
			w.Write(name);
			w.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
		}

		// ENVCHANGE with text values (1 database, 2 language, 4 packet size).
		public void EnvChange(byte kind, string newValue, string oldValue)
		{
			EnvChange(kind, Encoding.Unicode.GetBytes(newValue), Encoding.Unicode.GetBytes(oldValue), 2);
		}

		// ENVCHANGE with binary values (7 collation, 8 begin, 9 commit, 10 rollback transaction).
		public void EnvChange(byte kind, byte[] newValue, byte[] oldValue)
		{
			EnvChange(kind, newValue, oldValue, 1);
		}

		// The values' lengths count units of unit bytes.
		void EnvChange(byte kind, byte[] newValue, byte[] oldValue, int unit)
		{
			w.Write((byte)0xE3);
			w.Write((ushort)(1 + 1 + newValue.Length + 1 + oldValue.Length));
			w.Write(kind);
			w.Write((byte)(newValue.Length / unit));
			w.Write(newValue);
			w.Write((byte)(oldValue.Length / unit));
			w.Write(oldValue);
		}

		public void Error(int number, byte severity, string message)
		{
			Message(0xAA, number, severity, message);
		}

		public void Info(string message)
		{
			Message(0xAB, 0, 0, message);
		}

		void Message(byte token, int number, byte severity, string message)
		{
			if (message.Length > 4000)
				message = message.Substring(0, 4000);
			byte[] text = Encoding.Unicode.GetBytes(message);
			byte[] server = Encoding.Unicode.GetBytes("standin");
			w.Write(token);
			w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + (Tds72 ? 4 : 2)));
			w.Write(number);
			w.Write((byte)1);
			w.Write(severity);
			w.Write((ushort)message.Length);
			w.Write(text);
			w.Write((byte)(server.Length / 2));
			w.Write(server);
			w.Write((byte)0);
			if (Tds72)
				w.Write(1);
			else
				w.Write((ushort)1);
		}

		// The base table of a browse-mode result and the COLINFO status of each column (0x04
		// expression, 0x08 key).
		public sealed class BrowseInfo
		{
			public string Table;
			public byte[] Columns;
		}

		public void ResultSet(List<TdsColumn> columns, List<object[]> rows)
		{
			ResultSet(columns, rows, null);
		}

		// With browse information (SET NO_BROWSETABLE ON), TABNAME and COLINFO follow COLMETADATA.
		public void ResultSet(List<TdsColumn> columns, List<object[]> rows, BrowseInfo browse)
		{
			w.Write((byte)0x81);
			w.Write((ushort)columns.Count);
			foreach (TdsColumn c in columns)
			{
				if (Tds72)
					w.Write(0);
				else
					w.Write((ushort)0);
				w.Write((ushort)0x0009);
				c.WriteTypeInfo(w, Tds72);
				string name = c.Name.Length > 127 ? c.Name.Substring(0, 127) : c.Name;
				w.Write((byte)name.Length);
				w.Write(Encoding.Unicode.GetBytes(name));
			}
			if (browse != null)
			{
				w.Write((byte)0xA4);
				w.Write((ushort)(2 + browse.Table.Length * 2));
				w.Write((ushort)browse.Table.Length);
				w.Write(Encoding.Unicode.GetBytes(browse.Table));
				w.Write((byte)0xA5);
				w.Write((ushort)(browse.Columns.Length * 3));
				for (int i = 0; i < browse.Columns.Length; i++)
				{
					w.Write((byte)(i + 1));
					w.Write((byte)((browse.Columns[i] & 0x04) != 0 ? 0 : 1));
					w.Write(browse.Columns[i]);
				}
			}
			Rows(columns, rows);
		}

		// ROW tokens of a result whose COLMETADATA went before.
		public void Rows(List<TdsColumn> columns, List<object[]> rows)
		{
			foreach (object[] row in rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < columns.Count; i++)
					columns[i].WriteValue(w, row[i]);
			}
		}

		public void ReturnStatus(int value)
		{
			w.Write((byte)0x79);
			w.Write(value);
		}

		public void ReturnValue(int ordinal, string name, TdsColumn type, object value)
		{
			w.Write((byte)0xAC);
			w.Write((ushort)ordinal);
			w.Write((byte)name.Length);
			w.Write(Encoding.Unicode.GetBytes(name));
			w.Write((byte)1);
			if (Tds72)
				w.Write(0);
			else
				w.Write((ushort)0);
			w.Write((ushort)0x0001);
			type.WriteTypeInfo(w, Tds72);
			type.WriteValue(w, value);
		}

		// Ends a statement: DONE, or DONEINPROC inside a procedure; count < 0 sends no row count.
		public void StatementDone(ushort command, long count, bool inTransaction)
		{
			DoneToken(ProcedureDepth > 0 ? DoneInProc : Done, command, count, inTransaction, 0);
		}

		public void ProcedureDone(long count, bool inTransaction)
		{
			DoneToken(DoneProc, CmdOther, count, inTransaction, 0);
		}

		public void ErrorDone(bool procedure)
		{
			DoneToken(procedure ? DoneProc : Done, CmdOther, -1, false, DoneError);
		}

		public void AttentionDone()
		{
			DoneToken(Done, CmdOther, -1, false, DoneAttention);
		}

		// Set while the RPCs of a batch run: their DONEPROC carries DONE_RPCINBATCH.
		public bool RpcInBatch;

		void DoneToken(byte token, ushort command, long count, bool inTransaction, ushort status)
		{
			if (RpcInBatch && token == DoneProc && ProcedureDepth == 0)
				status |= 0x80;
			status |= DoneMore;
			if (count >= 0)
				status |= DoneCount;
			if (inTransaction)
				status |= DoneInTransaction;
			w.Flush();
			lastDone = stream.Position;
			w.Write(token);
			w.Write(status);
			w.Write(command);
			if (Tds72)
				w.Write(Math.Max(count, 0));
			else
				w.Write((int)Math.Max(count, 0));
		}

		// Ends the reply: the last DONE loses its "more" bit (a reply with none gets an empty DONE).
		public void Finish()
		{
			if (lastDone < 0)
				DoneToken(Done, 0, -1, false, 0);
			w.Flush();
			byte[] buffer = stream.GetBuffer();
			buffer[lastDone + 1] &= unchecked((byte)~DoneMore);
		}
	}
}
