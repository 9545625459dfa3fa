/*
 * Assembles outgoing messages as packets in buffer, each opened by an 8-byte header that EndPacket
 * fills in once the contents are known. Callers start with BeginMessage, then use the write
 * methods, which append big-endian numbers and encoded text and close a packet whenever it fills,
 * then call EndMessage, which marks the last packet, sends what is buffered and flushes the
 * connection. position, packetStart and packetEnd track the next free byte and the bounds of the
 * packet being filled.
 */
using System;
using System.Text;

namespace JalroNia.Sybase.TdsSecurity
{
	internal class TdsWriter
	{
		internal const string Revision = "$Revision:   1.10.4.0  $";
		private TdsConnection connection;
		private byte packetType;
		private int packetSize;
		private byte packetNumber;
		private byte[] buffer;
		private int position;
		private byte[] scratch;
		private byte[] numberBytes;
		private Encoding encoding;
		private int packetStart;
		private int packetEnd;
		private bool batchPackets;

		internal TdsWriter(TdsConnection connection, int packetSize)
		{
			this.connection = connection;
			scratch = new byte[256];
			numberBytes = new byte[8];
			// Code page 28591 is ISO-8859-1, the text encoding until Encoding is set.
			encoding = Encoding.GetEncoding(28591);
			PacketSize = packetSize;
			// The first 8 bytes are kept for the packet header.
			position = 8;
			packetNumber = 1;
		}

		/// <summary>
		/// Starts a message of the given packet type (2 login, 15 normal, 6 attention, 7 bulk).
		/// </summary>
		internal void BeginMessage(int type)
		{
			packetType = (byte)type;
			packetStart = 0;
			packetEnd = packetSize;
			position = 8;
			packetNumber = 1;
		}

		internal Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				encoding = value;
			}
		}

		internal int PacketSize
		{
			get
			{
				return packetSize;
			}
			set
			{
				packetSize = value;
				// Sizes under 512 are raised to 512, so a request for 256 gives 512-byte packets;
				// with batchPackets the buffer holds eight packets, and it is reallocated only
				// when its size changes.
				if (packetSize < 512)
				{
					packetSize = 512;
				}
				int bufferSize = batchPackets ? packetSize * 8 : packetSize;
				if (buffer == null || bufferSize != buffer.Length)
				{
					buffer = new byte[bufferSize];
				}
				packetStart = 0;
				packetEnd = packetSize;
			}
		}

		internal void WriteByte(byte value)
		{
			// The full packet is closed before writing, so no packet grows past packetSize.
			if (position == packetEnd)
			{
				EndPacket(0);
			}
			buffer[position++] = value;
		}

		internal void WriteByte(int value)
		{
			WriteByte((byte)value);
		}

		internal void WriteInt16(int value)
		{
			WriteByte((byte)(value >> 8));
			WriteByte((byte)value);
		}

		internal void WriteInt32(int value)
		{
			WriteByte((byte)(value >> 24));
			WriteByte((byte)(value >> 16));
			WriteByte((byte)(value >> 8));
			WriteByte((byte)value);
		}

		internal void WriteInt64(long value)
		{
			// BitConverter returns host byte order; reversing gives big-endian on a little-endian
			// host, matching the shifts in WriteInt32.
			numberBytes = BitConverter.GetBytes(value);
			Array.Reverse(numberBytes, 0, 8);
			WriteBytes(numberBytes, 0, 8);
		}

		internal void WriteByte(uint value)
		{
			WriteByte((byte)value);
		}

		internal void WriteUInt16(uint value)
		{
			WriteByte((byte)(value >> 8));
			WriteByte((byte)value);
		}

		internal void WriteUInt32(uint value)
		{
			WriteByte((byte)(value >> 24));
			WriteByte((byte)(value >> 16));
			WriteByte((byte)(value >> 8));
			WriteByte((byte)value);
		}

		internal void WriteUInt64(ulong value)
		{
			numberBytes = BitConverter.GetBytes(value);
			Array.Reverse(numberBytes, 0, 8);
			WriteBytes(numberBytes, 0, 8);
		}

		internal void WriteSingle(float value)
		{
			numberBytes = BitConverter.GetBytes(value);
			Array.Reverse(numberBytes, 0, 4);
			WriteBytes(numberBytes, 0, 4);
		}

		internal void WriteDouble(double value)
		{
			numberBytes = BitConverter.GetBytes(value);
			Array.Reverse(numberBytes, 0, 8);
			WriteBytes(numberBytes, 0, 8);
		}

		internal void WriteChars(int lengthSize, char[] chars, int count, Encoding textEncoding)
		{
			int byteCount = textEncoding.GetByteCount(chars, 0, count);
			// The prefix counts encoded bytes, not characters, and is 1, 2 or 4 bytes wide; 0 or
			// any other width writes none. In ISO-8859-1, "abc" with width 1 becomes 03 61 62 63.
			switch (lengthSize)
			{
				case 1:
					WriteByte(byteCount);
					break;
				case 2:
					WriteInt16(byteCount);
					break;
				case 4:
					WriteInt32(byteCount);
					break;
				case 0:
					break;
			}
			if (byteCount == 0)
			{
				return;
			}
			// Text that fits in the open packet is encoded in place; longer text goes through
			// scratch so WriteBytes can split it over packets.
			if (byteCount <= packetEnd - position)
			{
				textEncoding.GetBytes(chars, 0, count, buffer, position);
				position += byteCount;
				return;
			}
			if (byteCount > scratch.Length)
			{
				scratch = new byte[byteCount];
			}
			textEncoding.GetBytes(chars, 0, count, scratch, 0);
			WriteBytes(scratch, 0, byteCount);
		}

		internal void WriteString(string value, int lengthSize, Encoding textEncoding)
		{
			int byteCount = textEncoding.GetByteCount(value);
			switch (lengthSize)
			{
				case 1:
					WriteByte(byteCount);
					break;
				case 2:
					WriteInt16(byteCount);
					break;
				case 4:
					WriteInt32(byteCount);
					break;
				case 0:
					break;
			}
			if (byteCount == 0)
			{
				return;
			}
			if (byteCount <= packetEnd - position)
			{
				textEncoding.GetBytes(value, 0, value.Length, buffer, position);
				position += byteCount;
				return;
			}
			if (byteCount > scratch.Length)
			{
				scratch = new byte[byteCount];
			}
			textEncoding.GetBytes(value, 0, value.Length, scratch, 0);
			WriteBytes(scratch, 0, byteCount);
		}

		internal void WriteString(string value, int lengthSize)
		{
			WriteString(value, lengthSize, encoding);
		}

		internal void WriteString(string value)
		{
			WriteString(value, 0, encoding);
		}

		internal void WriteString(string value, Encoding textEncoding)
		{
			WriteString(value, 0, textEncoding);
		}

		/// <summary>
		/// With packetSize 512, position 500 and count 30, 12 bytes finish this packet, EndPacket
		/// closes it, and the other 18 start right after the next header.
		/// </summary>
		internal void WriteBytes(byte[] data, int offset, int count)
		{
			if (count <= 0)
			{
				return;
			}
			while (true)
			{
				int available = packetEnd - position;
				if (count <= available)
				{
					Array.Copy(data, offset, buffer, position, count);
					position += count;
					return;
				}
				Array.Copy(data, offset, buffer, position, available);
				position = packetEnd;
				EndPacket(0);
				count -= available;
				offset += available;
			}
		}

		internal void WriteBytes(byte[] data)
		{
			WriteBytes(data, 0, data.Length);
		}

		/// <summary>
		/// Fills the header at packetStart: type, status, a two-byte big-endian size that includes
		/// the header, two zero bytes, the sequence number and a zero byte. Status 1 sends buffer
		/// up to position and resets for a new message; otherwise the buffer is sent only when
		/// full, which without batching happens on every packet. packetNumber is a byte, so it
		/// wraps after 255.
		/// </summary>
		private void EndPacket(byte status)
		{
			int size = position - packetStart;
			if (connection.FlowMonitor != null)
			{
				connection.FlowMonitor.PacketsSent++;
			}
			buffer[packetStart] = packetType;
			buffer[packetStart + 1] = status;
			buffer[packetStart + 2] = (byte)(size >> 8);
			buffer[packetStart + 3] = (byte)size;
			buffer[packetStart + 4] = 0;
			buffer[packetStart + 5] = 0;
			buffer[packetStart + 6] = packetNumber;
			buffer[packetStart + 7] = 0;
			if (status == 1)
			{
				connection.WriteBytes(buffer, 0, position);
				position = 8;
				packetStart = 0;
				packetEnd = packetSize;
				packetNumber = 1;
				if (connection.FlowMonitor != null)
				{
					connection.FlowMonitor.ServerRoundTrips++;
				}
			}
			else
			{
				if (position == buffer.Length)
				{
					connection.WriteBytes(buffer, 0, buffer.Length);
					position = 8;
					packetStart = 0;
					packetEnd = packetSize;
				}
				else
				{
					packetStart = packetEnd;
					packetEnd += packetSize;
					position = packetStart + 8;
				}
				packetNumber++;
			}
		}

		internal void EndMessage()
		{
			EndPacket(1);
			connection.Flush();
		}
	}
}
