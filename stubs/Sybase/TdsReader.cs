// Stand-in for a Sybase server: reads the body of one client message (big-endian).
using System;
using System.Text;

namespace Stubs.Sybase
{
	sealed class TdsReader
	{
		readonly byte[] data;
		public int Position;
		public Encoding Text;

		public TdsReader(byte[] data, Encoding text)
		{
			this.data = data;
			Text = text;
		}

		public bool AtEnd
		{
			get { return Position >= data.Length; }
		}

		public int Byte()
		{
			return data[Position++];
		}

		public int Int16()
		{
			return (ushort)((Byte() << 8) | Byte());
		}

		public int Int32()
		{
			return (Int16() << 16) | Int16();
		}

		public long Int64()
		{
			return ((long)Int32() << 32) | (uint)Int32();
		}

		public byte[] Bytes(int count)
		{
			var result = new byte[count];
			Buffer.BlockCopy(data, Position, result, 0, count);
			Position += count;
			return result;
		}

		public string String(int count)
		{
			string result = Text.GetString(data, Position, count);
			Position += count;
			return result;
		}

		// A fixed-width field of the login record followed by its used length.
		public string Field(int width)
		{
			byte[] field = Bytes(width);
			int used = Math.Min(Byte(), width);
			return Text.GetString(field, 0, used);
		}
	}
}
