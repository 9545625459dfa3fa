// Stand-in for an Oracle server: reads the fields of a client's TTC request (the payload of its
// DATA packets), as the provider writes them.
using System;
using System.IO;
using System.Text;

namespace Stubs.Oracle
{
	sealed class TtcReader
	{
		readonly byte[] data;
		int position;

		public TtcReader(byte[] data)
		{
			this.data = data;
		}

		public bool AtEnd
		{
			get { return position >= data.Length; }
		}

		public byte Byte()
		{
			if (position >= data.Length)
				throw new EndOfStreamException("request ends early");
			return data[position++];
		}

		public byte[] Bytes(int count)
		{
			if (position + count > data.Length)
				throw new EndOfStreamException("request ends early");
			byte[] result = new byte[count];
			Array.Copy(data, position, result, 0, count);
			position += count;
			return result;
		}

		public void Skip(int count)
		{
			Bytes(count);
		}

		public bool Boolean()
		{
			return Byte() != 0;
		}

		public int LittleInt16()
		{
			int low = Byte();
			return low | (Byte() << 8);
		}

		public int BigInt16()
		{
			int high = Byte();
			return (high << 8) | Byte();
		}

		public string NullTerminated()
		{
			var sb = new StringBuilder();
			byte b;
			while ((b = Byte()) != 0)
				sb.Append((char)b);
			return sb.ToString();
		}

		// A compact integer: a length byte (bit 0x80 for negative) and that many big-endian bytes.
		// The client writes negative values as their full two's complement bytes (four of them
		// for the fields read here).
		public int Int()
		{
			int length = Byte();
			bool negative = (length & 0x80) != 0;
			length &= 0x7F;
			long value = 0;
			for (int i = 0; i < length; i++)
				value = (value << 8) | Byte();
			if (length == 4 && !negative)
				value = unchecked((int)(uint)value);
			return (int)(negative ? -value : value);
		}

		// A length-prefixed byte string; a first byte 0xFE starts chunks ending with a 0 length.
		public byte[] Clr()
		{
			int length = Byte();
			if (length == 0 || length == 253 || length == 255)
				return null;
			if (length != 254)
				return Bytes(length);
			var buffer = new MemoryStream();
			while ((length = Byte()) != 0)
				buffer.Write(Bytes(length), 0, length);
			return buffer.ToArray();
		}
	}
}
