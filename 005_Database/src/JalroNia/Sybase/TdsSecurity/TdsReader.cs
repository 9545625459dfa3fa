/*
 * Decodes an incoming message one packet at a time into bytes, big-endian numbers, scaled decimals
 * and strings. Every read draws from buffer between position and length and calls ReadNextPacket
 * once that range is used up, while lastPacket marks the message's final packet. Multi-byte reads
 * go through Fetch, which sets current and currentOffset to a contiguous run of bytes; the
 * explicit-layout structs at the end then assemble the value from those bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace JalroNia.Sybase.TdsSecurity
{
	internal partial class TdsReader
	{
		internal const string Revision = "$Revision:   1.19.3.0  $";
		private TdsConnection connection;
		private byte[] buffer;
		private int position;
		private int length;
		private byte[] scratch;
		private char[] chars;
		private int auxCount;
		private byte[] auxBuffer;
		private byte[] current;
		private int currentOffset;
		private Encoding encoding;
		private bool lastPacket;
		/// <summary>
		/// Bytes that one space takes in the current encoding, kept in step by the Encoding setter:
		/// 1 for a single-byte encoding, 2 for UTF-16.
		/// </summary>
		internal int spaceByteCount;

		internal Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				encoding = value;
				spaceByteCount = encoding.GetByteCount(" ");
			}
		}

		internal bool IsAtEnd
		{
			get
			{
				return lastPacket && position == length;
			}
		}

		internal byte ReadByte()
		{
			if (position == length)
			{
				ReadNextPacket();
			}
			return buffer[position++];
		}

		internal byte ReadByteOrEnd(out bool atEnd)
		{
			// Reports the end instead of calling ReadNextPacket past the final packet, so a
			// returned 0 is data only when atEnd is false.
			atEnd = lastPacket && position == length;
			if (atEnd)
			{
				return 0;
			}
			if (position == length)
			{
				ReadNextPacket();
			}
			return buffer[position++];
		}

		internal void Unread()
		{
			// Gives back the last byte read so the next read returns it again; this holds only
			// while that byte is still in the current buffer.
			position--;
		}

		internal sbyte ReadSByte()
		{
			return (sbyte)ReadByte();
		}

		internal byte ReadByteDirect()
		{
			if (position == length)
			{
				ReadNextPacket();
			}
			return buffer[position++];
		}

		internal short ReadInt16()
		{
			// C# evaluates operands left to right, so the first byte becomes the high byte: 0x01
			// then 0x2C gives 300.
			return (short)(ReadByte() << 8 | ReadByte());
		}

		internal ushort ReadUInt16()
		{
			return (ushort)(ReadByte() << 8 | ReadByte());
		}

		internal int ReadInt32()
		{
			Fetch(4);
			Int32Bytes value;
			value.Value = 0;
			// The first wire byte goes into Byte3, the top byte of the int on a little-endian
			// host, so 00 00 01 2C reads as 300.
			value.Byte3 = current[currentOffset];
			value.Byte2 = current[currentOffset + 1];
			value.Byte1 = current[currentOffset + 2];
			value.Byte0 = current[currentOffset + 3];
			return value.Value;
		}

		internal uint ReadUInt32()
		{
			Fetch(4);
			UInt32Bytes value;
			value.Value = 0u;
			value.Byte3 = current[currentOffset];
			value.Byte2 = current[currentOffset + 1];
			value.Byte1 = current[currentOffset + 2];
			value.Byte0 = current[currentOffset + 3];
			return value.Value;
		}

		internal long ReadInt64()
		{
			Fetch(8);
			Int64Bytes value;
			value.Value = 0L;
			value.Byte7 = current[currentOffset];
			value.Byte6 = current[currentOffset + 1];
			value.Byte5 = current[currentOffset + 2];
			value.Byte4 = current[currentOffset + 3];
			value.Byte3 = current[currentOffset + 4];
			value.Byte2 = current[currentOffset + 5];
			value.Byte1 = current[currentOffset + 6];
			value.Byte0 = current[currentOffset + 7];
			return value.Value;
		}

		internal ulong ReadUInt64()
		{
			Fetch(8);
			UInt64Bytes value;
			value.Value = 0ul;
			value.Byte7 = current[currentOffset];
			value.Byte6 = current[currentOffset + 1];
			value.Byte5 = current[currentOffset + 2];
			value.Byte4 = current[currentOffset + 3];
			value.Byte3 = current[currentOffset + 4];
			value.Byte2 = current[currentOffset + 5];
			value.Byte1 = current[currentOffset + 6];
			value.Byte0 = current[currentOffset + 7];
			return value.Value;
		}

		internal float ReadSingle()
		{
			Fetch(4);
			SingleBytes value;
			value.Value = 0f;
			// The bytes are taken as raw IEEE 754 bits, not converted from an integer, so 3F 80 00
			// 00 yields 1.0f.
			value.Byte3 = current[currentOffset];
			value.Byte2 = current[currentOffset + 1];
			value.Byte1 = current[currentOffset + 2];
			value.Byte0 = current[currentOffset + 3];
			return value.Value;
		}

		internal double ReadDouble()
		{
			Fetch(8);
			DoubleBytes value;
			value.Value = 0d;
			value.Byte7 = current[currentOffset];
			value.Byte6 = current[currentOffset + 1];
			value.Byte5 = current[currentOffset + 2];
			value.Byte4 = current[currentOffset + 3];
			value.Byte3 = current[currentOffset + 4];
			value.Byte2 = current[currentOffset + 5];
			value.Byte1 = current[currentOffset + 6];
			value.Byte0 = current[currentOffset + 7];
			return value.Value;
		}

		/// <summary>
		/// Builds a decimal from a sign byte and a big-endian magnitude by writing straight into
		/// System.Decimal's memory: flags in bytes 0 to 3 (scale in byte 2, sign in the top bit of
		/// byte 3), high 32 bits in bytes 4 to 7, low 64 bits in bytes 8 to 15. size includes the
		/// sign byte. Example: size 5, bytes 00 00 00 01 2C, scale 2 gives 3.00.
		/// </summary>
		internal decimal ReadDecimal(int size, int precision, byte scale, ref bool compact)
		{
			DecimalBytes value = default(DecimalBytes);
			Fetch(size);
			value.DecimalValue = new decimal(0, 0, 0, false, 1);
			byte[] bytes = current;
			int offset = currentOffset;
			// Only a leading byte of 1 makes the value negative.
			if (bytes[offset] == 1)
			{
				value.Byte3 = 128;
			}
			value.Byte2 = scale;
			size--;
			offset++;

			int end;
			int count;
			// A 32-byte magnitude yields at most the 12 bytes a decimal holds, read from the end
			// of a 16- or 32-byte window chosen below.
			if (size == 32)
			{
				count = 12;
				if (compact)
				{
					// The compact form uses only the first 16 magnitude bytes, and the flag is
					// cleared through ref so the caller sees it was used.
					end = offset + 16;
					compact = false;
				}
				else if (precision < 38)
				{
					bool highBytesUsed = false;
					// If any of the first 16 bytes is nonzero, only the first 16 are treated as
					// the value; otherwise the full 32 bytes are.
					for (int index = 15; index >= 0; index--)
					{
						if (bytes[offset + index] != 0)
						{
							highBytesUsed = true;
							break;
						}
					}
					end = highBytesUsed ? offset + 16 : offset + 32;
				}
				else
				{
					end = offset + 32;
				}
			}
			else
			{
				// Only the last 12 magnitude bytes are read, so a 16-byte magnitude contributes
				// just its final 12.
				count = Math.Min(size, 12);
				end = offset + size;
			}

			// Bytes are taken from the end backwards: the last byte is least significant and fills
			// Byte8 up to Byte15, then Byte4 to Byte7.
			if (count >= 1)
			{
				value.Byte8 = bytes[--end];
			}
			if (count >= 2)
			{
				value.Byte9 = bytes[--end];
			}
			if (count >= 3)
			{
				value.Byte10 = bytes[--end];
			}
			if (count >= 4)
			{
				value.Byte11 = bytes[--end];
			}
			if (count >= 5)
			{
				value.Byte12 = bytes[--end];
			}
			if (count >= 6)
			{
				value.Byte13 = bytes[--end];
			}
			if (count >= 7)
			{
				value.Byte14 = bytes[--end];
			}
			if (count >= 8)
			{
				value.Byte15 = bytes[--end];
			}
			if (count >= 9)
			{
				value.Byte4 = bytes[--end];
			}
			if (count >= 10)
			{
				value.Byte5 = bytes[--end];
			}
			if (count >= 11)
			{
				value.Byte6 = bytes[--end];
			}
			if (count >= 12)
			{
				value.Byte7 = bytes[--end];
			}
			return value.DecimalValue;
		}

		internal string ReadString(int count)
		{
			if (count <= 0)
			{
				return string.Empty;
			}
			Fetch(count);
			if (count > chars.Length)
			{
				chars = new char[count];
			}
			int charCount = encoding.GetChars(current, currentOffset, count, chars, 0);
			return new string(chars, 0, charCount);
		}

		internal string ReadBigEndianString(int count)
		{
			if (count <= 0)
			{
				return string.Empty;
			}
			Fetch(count);
			if (count > chars.Length)
			{
				chars = new char[count];
			}
			// count is in bytes, so 6 bytes of big-endian UTF-16 decode to 3 characters.
			int charCount = Encoding.BigEndianUnicode.GetChars(current, currentOffset, count, chars, 0);
			return new string(chars, 0, charCount);
		}

		/// <summary>
		/// Copies count bytes across as many packets as needed, calling ReadNextPacket whenever the
		/// current one runs dry; a null destination only advances past the bytes, as SkipBytes uses
		/// it.
		/// </summary>
		internal void ReadBytes(byte[] destination, int offset, int count)
		{
			while (count > 0)
			{
				int available = Math.Min(count, length - position);
				if (available > 0)
				{
					if (destination != null)
					{
						Buffer.BlockCopy(buffer, position, destination, offset, available);
					}
					offset += available;
					count -= available;
					position += available;
				}
				else
				{
					ReadNextPacket();
				}
			}
		}

		internal void SkipBytes(int count)
		{
			ReadBytes(null, 0, count);
		}

		internal bool HasMorePackets
		{
			get
			{
				return !lastPacket;
			}
		}

		/// <summary>
		/// When the bytes fit in the current packet, current points into buffer without copying;
		/// otherwise ReadBytes gathers them into scratch, growing it as needed. With 3 bytes left,
		/// Fetch(4) takes three from this packet and one from the next.
		/// </summary>
		private void Fetch(int count)
		{
			if (count <= length - position)
			{
				current = buffer;
				currentOffset = position;
				position += count;
				return;
			}
			if (count > scratch.Length)
			{
				scratch = new byte[count];
			}
			ReadBytes(scratch, 0, count);
			current = scratch;
			currentOffset = 0;
		}

		/// <summary>
		/// Reads and discards every remaining packet of the message, then empties the read range.
		/// </summary>
		internal void ResetBuffer()
		{
			while (!lastPacket)
			{
				ReadNextPacket();
			}
			position = length = 0;
		}

		internal void SkipToPacketEnd()
		{
			// Reads packets until the final one has more than 8 bytes, 253 at length - 9 and bit
			// 0x20 set at length - 7; the length test keeps both indexes non-negative. With length
			// 20 it inspects buffer[11] and buffer[13].
			while (!lastPacket || !(length > 8 && buffer[length - 9] == 253 && (buffer[length - 7] & 32) != 0))
			{
				ReadNextPacket();
			}
			position = length = 0;
			connection.PendingAttention = null;
		}

		/// <summary>
		/// Each ByteN names the byte at memory offset N of Value, so on a little-endian host Byte0
		/// is least significant and the read methods fill these in reverse wire order.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct DoubleBytes
		{
			[FieldOffset(0)] internal double Value;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
			[FieldOffset(4)] internal byte Byte4;
			[FieldOffset(5)] internal byte Byte5;
			[FieldOffset(6)] internal byte Byte6;
			[FieldOffset(7)] internal byte Byte7;
		}

		[StructLayout(LayoutKind.Explicit)]
		internal struct Int32Bytes
		{
			[FieldOffset(0)] internal int Value;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
		}

		[StructLayout(LayoutKind.Explicit)]
		internal struct SingleBytes
		{
			[FieldOffset(0)] internal float Value;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
		}

		[StructLayout(LayoutKind.Explicit)]
		internal struct UInt64Bytes
		{
			[FieldOffset(0)] internal ulong Value;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
			[FieldOffset(4)] internal byte Byte4;
			[FieldOffset(5)] internal byte Byte5;
			[FieldOffset(6)] internal byte Byte6;
			[FieldOffset(7)] internal byte Byte7;
		}

		[StructLayout(LayoutKind.Explicit)]
		internal struct Int64Bytes
		{
			[FieldOffset(0)] internal long Value;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
			[FieldOffset(4)] internal byte Byte4;
			[FieldOffset(5)] internal byte Byte5;
			[FieldOffset(6)] internal byte Byte6;
			[FieldOffset(7)] internal byte Byte7;
		}

		[StructLayout(LayoutKind.Explicit)]
		internal struct DecimalBytes
		{
			[FieldOffset(0)] internal decimal DecimalValue;
			[FieldOffset(0)] internal int IntValue;
			[FieldOffset(4)] internal uint Part1;
			[FieldOffset(8)] internal uint Part2;
			[FieldOffset(12)] internal uint Part3;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
			[FieldOffset(4)] internal byte Byte4;
			[FieldOffset(5)] internal byte Byte5;
			[FieldOffset(6)] internal byte Byte6;
			[FieldOffset(7)] internal byte Byte7;
			[FieldOffset(8)] internal byte Byte8;
			[FieldOffset(9)] internal byte Byte9;
			[FieldOffset(10)] internal byte Byte10;
			[FieldOffset(11)] internal byte Byte11;
			[FieldOffset(12)] internal byte Byte12;
			[FieldOffset(13)] internal byte Byte13;
			[FieldOffset(14)] internal byte Byte14;
			[FieldOffset(15)] internal byte Byte15;
		}

		[StructLayout(LayoutKind.Explicit)]
		internal struct UInt32Bytes
		{
			[FieldOffset(0)] internal uint Value;
			[FieldOffset(0)] internal byte Byte0;
			[FieldOffset(1)] internal byte Byte1;
			[FieldOffset(2)] internal byte Byte2;
			[FieldOffset(3)] internal byte Byte3;
		}
	}
}
