// Stand-in for an Oracle server: builds the TTC reply to a client's request, in the field
// forms the provider reads.
using System;
using System.IO;
using System.Text;

namespace Stubs.Oracle
{
	sealed class TtcWriter
	{
		readonly MemoryStream buffer = new MemoryStream();

		public byte[] ToArray()
		{
			return buffer.ToArray();
		}

		public void Byte(int value)
		{
			buffer.WriteByte((byte)value);
		}

		public void Bytes(byte[] value)
		{
			buffer.Write(value, 0, value.Length);
		}

		public void Zeros(int count)
		{
			for (int i = 0; i < count; i++)
				buffer.WriteByte(0);
		}

		public void LittleInt16(int value)
		{
			Byte(value & 0xFF);
			Byte((value >> 8) & 0xFF);
		}

		public void BigInt16(int value)
		{
			Byte((value >> 8) & 0xFF);
			Byte(value & 0xFF);
		}

		// A compact integer: length byte with bit 0x80 for a negative value, then the magnitude.
		public void Int(long value)
		{
			if (value == 0)
			{
				Byte(0);
				return;
			}
			bool negative = value < 0;
			ulong magnitude = (ulong)(negative ? -value : value);
			int length = 0;
			for (ulong m = magnitude; m != 0; m >>= 8)
				length++;
			Byte(length | (negative ? 0x80 : 0));
			for (int i = length - 1; i >= 0; i--)
				Byte((int)((magnitude >> (8 * i)) & 0xFF));
		}

		// A length-prefixed byte string (chunks of 64 after a 0xFE for longer values); null and
		// empty are a single 0.
		public void Clr(byte[] value)
		{
			if (value == null || value.Length == 0)
			{
				Byte(0);
				return;
			}
			if (value.Length <= 64)
			{
				Byte(value.Length);
				Bytes(value);
				return;
			}
			Byte(0xFE);
			for (int offset = 0; offset < value.Length; offset += 64)
			{
				int count = Math.Min(64, value.Length - offset);
				Byte(count);
				buffer.Write(value, offset, count);
			}
			Byte(0);
		}

		// A length (compact integer) then the bytes as a length-prefixed string.
		public void Text(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			Int(bytes.Length);
			if (bytes.Length > 0)
				Clr(bytes);
		}
	}
}
