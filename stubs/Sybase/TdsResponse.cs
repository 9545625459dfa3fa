// Stand-in for a Sybase server: the token stream of one response (TDS 5.0, big-endian), sent as
// packets of type 4.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Stubs.Sybase
{
	sealed class TdsResponse
	{
		public const int DoneMore = 0x01, DoneError = 0x02, DoneInTransaction = 0x04, DoneCount = 0x10, DoneAttention = 0x20;

		readonly MemoryStream body = new MemoryStream();
		public readonly Encoding Text;
		public int TransactionState;

		public TdsResponse(Encoding text)
		{
			Text = text;
		}

		public bool IsEmpty
		{
			get { return body.Length == 0; }
		}

		public void Byte(int value)
		{
			body.WriteByte((byte)value);
		}

		public void Int16(int value)
		{
			Byte(value >> 8);
			Byte(value);
		}

		public void Int32(int value)
		{
			Int16(value >> 16);
			Int16(value);
		}

		public void Int64(long value)
		{
			Int32((int)(value >> 32));
			Int32((int)value);
		}

		public void Bytes(byte[] bytes)
		{
			body.Write(bytes, 0, bytes.Length);
		}

		// A string with its length in lengthSize bytes (1, 2 or 4).
		public void String(string value, int lengthSize)
		{
			byte[] bytes = Text.GetBytes(value ?? "");
			if (lengthSize == 1)
				Byte(bytes.Length);
			else if (lengthSize == 2)
				Int16(bytes.Length);
			else
				Int32(bytes.Length);
			Bytes(bytes);
		}

		// A token whose two-byte length is worked out from what body writes.
		public void Token(int token, Action<TdsResponse> write)
		{
			var part = new TdsResponse(Text);
			write(part);
			Byte(token);
			Int16((int)part.body.Length);
			Bytes(part.body.ToArray());
		}

		public void EnvChange(int type, string newValue, string oldValue)
		{
			Token(0xE3, t => { t.Byte(type); t.String(newValue, 1); t.String(oldValue, 1); });
		}

		public void LoginAck(bool accepted)
		{
			Token(0xAD, t =>
			{
				t.Byte(accepted ? 5 : 6);
				t.Bytes(new byte[] { 5, 0, 0, 0 });
				t.String("SQL Server", 1);
				t.Bytes(new byte[] { 15, 0, 0, 0 });
			});
		}

		// The capability bitmaps: requests first, then responses; of the requests only wide
		// tables (bit 59), when the client asked for it.
		public void Capability(bool wide)
		{
			var requests = new byte[14];
			if (wide)
				requests[13 - 59 / 8] = 1 << (59 % 8);
			Token(0xE2, t => { t.Byte(1); t.Byte(14); t.Bytes(requests); t.Byte(2); t.Byte(14); t.Bytes(new byte[14]); });
		}

		// A message (EED): severity 10 or less is information, more is an error.
		public void Message(int number, int severity, string message, string procedure, int line)
		{
			Token(0xE5, t =>
			{
				t.Int32(number);
				t.Byte(1);
				t.Byte(severity);
				t.String(severity > 10 ? "ZZZZZ" : "00000", 1);
				t.Byte(0);
				t.Int16(TransactionState);
				t.String(message, 2);
				t.String("standin", 1);
				t.String(procedure ?? "", 1);
				t.Int16(line);
			});
		}

		// ROWFMT2: the label, catalog, owner, table and column name, a four-byte status (key
		// 0x02, nullable 0x20), then the type.
		public void RowFormat2(List<TdsColumn> columns)
		{
			Byte(0x61);
			var part = new TdsResponse(Text);
			part.Int16(columns.Count);
			foreach (TdsColumn c in columns)
			{
				part.String(c.Name, 1);
				part.String("", 1);
				part.String("dbo", 1);
				part.String(c.BaseTable, 1);
				part.String(c.BaseColumn, 1);
				part.Int32((c.Key ? 0x02 : 0) | (c.Nullable ? 0x20 : 0));
				part.Int32(c.UserType);
				c.WriteFormat(part);
				part.Byte(0);
			}
			Int32((int)part.body.Length);
			Bytes(part.body.ToArray());
		}

		public void RowFormat(List<TdsColumn> columns)
		{
			Token(0xEE, t =>
			{
				t.Int16(columns.Count);
				foreach (TdsColumn c in columns)
				{
					t.String(c.Name, 1);
					t.Byte(c.Nullable ? 0x20 : 0);
					t.Int32(c.UserType);
					c.WriteFormat(t);
					t.Byte(0);
				}
			});
		}

		public void Row(List<TdsColumn> columns, object[] values)
		{
			Byte(0xD1);
			for (int i = 0; i < columns.Count; i++)
				columns[i].WriteValue(this, values[i]);
		}

		// Output parameter values, as PARAMFMT and PARAMS.
		public void Parameters(List<TdsColumn> columns, object[] values)
		{
			Token(0xEC, t =>
			{
				t.Int16(columns.Count);
				foreach (TdsColumn c in columns)
				{
					t.String(c.Name, 1);
					t.Byte(0x01);
					t.Int32(c.UserType);
					c.WriteFormat(t);
					t.Byte(0);
				}
			});
			Byte(0xD7);
			for (int i = 0; i < columns.Count; i++)
				columns[i].WriteValue(this, values[i]);
		}

		public void ReturnStatus(int value)
		{
			Byte(0x79);
			Int32(value);
		}

		public void DynamicAck(string id)
		{
			Token(0xE7, t => { t.Byte(0x20); t.Byte(0); t.String(id, 1); });
		}

		public void Done(int token, int status, int count)
		{
			Byte(token);
			Int16(status | (TransactionState != 0 ? DoneInTransaction : 0));
			Int16(TransactionState);
			Int32(count);
		}

		// Sends the response as packets of at most packetSize bytes; the last has status 1.
		public void Send(Stream stream, int packetSize)
		{
			byte[] data = body.ToArray();
			int room = packetSize - 8;
			int offset = 0;
			byte number = 1;
			do
			{
				int count = Math.Min(room, data.Length - offset);
				bool last = offset + count >= data.Length;
				var packet = new byte[count + 8];
				packet[0] = 4;
				packet[1] = (byte)(last ? 1 : 0);
				packet[2] = (byte)((count + 8) >> 8);
				packet[3] = (byte)(count + 8);
				packet[6] = number++;
				Buffer.BlockCopy(data, offset, packet, 8, count);
				stream.Write(packet, 0, packet.Length);
				offset += count;
			} while (offset < data.Length);
			stream.Flush();
		}
	}
}
