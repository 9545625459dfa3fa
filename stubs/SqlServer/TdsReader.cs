// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// Reads the little-endian fields of one TDS message that the client sent.
using System;
using System.Text;

namespace Stubs.SqlServer
{
	sealed class TdsReader
	{
		readonly byte[] data;
		public int Position;

		public TdsReader(byte[] data)
		{
			this.data = data;
		}

		public bool AtEnd
		{
			get { return Position >= data.Length; }
		}

		public byte ReadByte()
		{
			return data[Position++];
		}

		public ushort ReadUInt16()
		{
			Position += 2;
			return BitConverter.ToUInt16(data, Position - 2);
		}

		public int ReadInt32()
		{
			Position += 4;
			return BitConverter.ToInt32(data, Position - 4);
		}

		public long ReadInt64()
		{
			Position += 8;
			return BitConverter.ToInt64(data, Position - 8);
		}

		public byte[] ReadBytes(int count)
		{
			var bytes = new byte[count];
			Buffer.BlockCopy(data, Position, bytes, 0, count);
			Position += count;
			return bytes;
		}

		// UCS-2 text of count characters.
		public string ReadUnicode(int count)
		{
			Position += count * 2;
			return Encoding.Unicode.GetString(data, Position - count * 2, count * 2);
		}

		// UCS-2 text at a (offset, character count) pair read from the current position, as LOGIN7 gives them.
		public string ReadUnicodeAt(int offsetOfPair)
		{
			int offset = BitConverter.ToUInt16(data, offsetOfPair);
			int count = BitConverter.ToUInt16(data, offsetOfPair + 2);
			return Encoding.Unicode.GetString(data, offset, count * 2);
		}

		// B_VARCHAR: a byte count of characters, then UCS-2.
		public string ReadBVarChar()
		{
			return ReadUnicode(ReadByte());
		}
	}
}
