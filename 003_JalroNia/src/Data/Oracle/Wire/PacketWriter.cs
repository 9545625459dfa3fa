/*
 * Buffers outgoing protocol data into packets of at most capacity bytes, each opening with a
 * header whose first two bytes hold the big-endian packet length. Every writer funnels into
 * WriteByte, WriteBytes or WriteFromByteSource. When the buffer fills, these finish the current
 * header as a non-final packet, send it and lay out a continuation header, so one logical message
 * can span several packets. EndPacket closes a message by marking its packet as the last one,
 * sending it and preparing a fresh header. WriteRaw and SendMarkerPacket write straight to the
 * stream and skip the buffer.
 */
using System;
using System.IO;
using System.Text;

namespace JalroNia.Oracle.Wire
{
	internal class PacketWriter
	{
		private Stream stream;
		private byte[] buffer;
		private Encoding encoding;
		private byte[] stringBuffer;
		private static readonly byte[] Zeros = new byte[32];
		private ConnectionContext context;
		private PacketStatistics statistics;
		/// <summary>
		/// Upper bound on bytes per packet, header included; WriteByte, WriteZeros, WriteBytes and
		/// WriteFromByteSource check against it rather than against buffer.Length.
		/// </summary>
		private int capacity = 2048;
		/// <summary>
		/// Next free index in buffer. After a header it is 8, or 10 for continuation packets of
		/// type 6, and at send time it equals the whole packet length.
		/// </summary>
		private int position;
		/// <summary>
		/// Exposed through GetSequence and SetSequence and copied into header byte 4.
		/// </summary>
		private int packetType;

		internal PacketWriter(ConnectionContext connectionContext, Stream output)
		{
			this.stream = output;
			// The buffer has to exist before WritePacketHeader runs. packetType is still 0 here,
			// so the first header carries 0 at byte 4 until SetSequence patches it.
			this.buffer = new byte[this.capacity];
			this.position = 0;
			this.WritePacketHeader(true);
			this.context = connectionContext;
			this.encoding = Encoding.ASCII;
			this.stringBuffer = new byte[256];
		}

		internal void SetCapacity(int size)
		{
			// The buffer only ever grows, and its existing bytes are copied so a partly filled
			// packet survives. A smaller size keeps the larger array but lowers the limit that the
			// writers check.
			if (size > this.buffer.Length)
			{
				byte[] array = this.buffer;
				this.buffer = new byte[size];
				Array.Copy(array, this.buffer, array.Length);
			}
			this.capacity = size;
		}

		internal void Close()
		{
			// A second Close skips closing the stream.
			if (this.stream != null)
			{
				this.stream.Close();
				this.stream = null;
			}
			this.context = null;
			this.encoding = null;
			this.buffer = null;
		}

		internal void SetContext(ConnectionContext connectionContext)
		{
			this.context = connectionContext;
		}

		internal Encoding GetEncoding()
		{
			return this.encoding;
		}

		internal void SetEncoding(Encoding value)
		{
			this.encoding = value;
		}

		internal void SetStatistics(PacketStatistics value)
		{
			this.statistics = value;
		}

		internal void WritePacketHeader(bool isNewMessage)
		{
			// Bytes 0 and 1 are skipped here because the length is unknown until
			// FinishPacketHeader runs.
			this.position = 0;
			this.position++;
			this.position++;
			byte[] array = this.buffer;
			int num = this.position;
			this.position = num + 1;
			array[num] = 0;
			byte[] array2 = this.buffer;
			num = this.position;
			this.position = num + 1;
			array2[num] = 0;
			byte[] array3 = this.buffer;
			num = this.position;
			this.position = num + 1;
			array3[num] = (byte)this.packetType;
			byte[] array4 = this.buffer;
			num = this.position;
			this.position = num + 1;
			array4[num] = 0;
			byte[] array5 = this.buffer;
			num = this.position;
			this.position = num + 1;
			array5[num] = 0;
			byte[] array6 = this.buffer;
			num = this.position;
			this.position = num + 1;
			array6[num] = 0;
			// Continuation packets of type 6 reserve two more zero bytes, so their payload starts
			// at index 10 instead of 8.
			if (this.packetType == 6 && !isNewMessage)
			{
				byte[] array7 = this.buffer;
				num = this.position;
				this.position = num + 1;
				array7[num] = 0;
				byte[] array8 = this.buffer;
				num = this.position;
				this.position = num + 1;
				array8[num] = 0;
			}
		}

		private void FinishPacketHeader(bool isLastPacket)
		{
			// The length counts header plus payload; for example, position 2048 gives bytes 0x08
			// and 0x00.
			this.buffer[0] = (byte)(this.position >> 8 & 255);
			this.buffer[1] = (byte)(this.position & 255);
			// Only non-final packets get bytes 8 and 9 set to 0 and 32. The last packet of a
			// message keeps whatever those bytes hold.
			if (!isLastPacket)
			{
				this.buffer[8] = 0;
				this.buffer[9] = 32;
			}
		}

		internal int GetSequence()
		{
			return this.packetType;
		}

		internal void SetSequence(int value)
		{
			this.packetType = value;
			// Patches the header already laid out in the buffer, so the current packet picks up
			// the new value as well as later ones.
			this.buffer[4] = (byte)this.packetType;
		}

		internal void WriteByte(byte value)
		{
			if (this.position < this.capacity)
			{
				byte[] array = this.buffer;
				int num = this.position;
				this.position = num + 1;
				array[num] = value;
				return;
			}
			// On a full buffer, the current packet is sent as non-final and a continuation header
			// is started. The recursive call then succeeds because the new header leaves room.
			this.FinishPacketHeader(false);
			this.SendPacket();
			this.WritePacketHeader(false);
			this.WriteByte(value);
		}

		internal void WriteZeros(int count)
		{
			// count may not exceed 32, the length of Zeros, or Array.Copy throws. The slow path
			// lets a run of zeros cross a packet boundary.
			if (this.position + count <= this.capacity)
			{
				Array.Copy(PacketWriter.Zeros, 0, this.buffer, this.position, count);
				this.position += count;
				return;
			}
			this.WriteBytes(PacketWriter.Zeros, 0, count);
		}

		internal void WriteRaw(byte[] data, int offset, int count)
		{
			// Goes around the buffer and header entirely, takes no lock and does not flush bytes
			// already buffered.
			this.stream.Write(data, offset, count);
		}

		internal void WriteFromByteSource(ByteSource source, int offset, int count)
		{
			// Example: with capacity 2048, position 2000 and count 100, 48 bytes fill the packet,
			// which is sent with length 2048, and the other 52 follow the new continuation header.
			while (this.position + count > this.capacity)
			{
				int num = this.capacity - this.position;
				source.CopyTo(offset, this.buffer, this.position, num);
				this.position += num;
				this.FinishPacketHeader(false);
				this.SendPacket();
				this.WritePacketHeader(false);
				offset += num;
				count -= num;
			}
			if (count != 0)
			{
				source.CopyTo(offset, this.buffer, this.position, count);
				this.position += count;
			}
		}

		internal void WriteBytes(byte[] data, int offset, int count)
		{
			while (this.position + count > this.capacity)
			{
				int num = this.capacity - this.position;
				Array.Copy(data, offset, this.buffer, this.position, num);
				this.position += num;
				this.FinishPacketHeader(false);
				this.SendPacket();
				this.WritePacketHeader(false);
				offset += num;
				count -= num;
			}
			if (count != 0)
			{
				Array.Copy(data, offset, this.buffer, this.position, count);
				this.position += count;
			}
		}

		internal void WriteAllBytes(byte[] data)
		{
			this.WriteBytes(data, 0, data.Length);
		}

		internal void SendMarkerPacket()
		{
			// Fixed byte sequence written as a complete unit, independent of the current buffer
			// contents.
			byte[] array = new byte[]
			{
				0,
				11,
				0,
				0,
				12,
				0,
				0,
				0,
				1,
				0,
				1
			};
			object obj = this;
			// Takes the same lock as SendPacket, so a marker cannot interleave with a buffered
			// packet write.
			lock (obj)
			{
				this.stream.Write(array, 0, array.Length);
			}
		}

		private void SendPacket()
		{
			object obj = this;
			lock (obj)
			{
				try
				{
					// Timing brackets only the stream write, and the byte count reported is
					// position, the full packet length.
					if (this.statistics != null)
					{
						this.statistics.StartSocketWrite();
						this.stream.Write(this.buffer, 0, this.position);
						this.statistics.EndSocketWrite(this.position);
						this.statistics.PacketsSent += 1L;
						return;
					}
					this.stream.Write(this.buffer, 0, this.position);
				}
				catch (IOException ex)
				{
					// Only IOException is wrapped into a communication failure; other exceptions
					// propagate unchanged.
					throw OracleExceptionFactory.CommunicationLinkFailureWithInner(ex);
				}
			}
		}

		internal void EndPacket()
		{
			this.FinishPacketHeader(true);
			this.SendPacket();
			// The next message's header is laid out at once, so writes can resume without any
			// extra call.
			this.WritePacketHeader(true);
		}

		internal void WriteInt16BigEndian(int value)
		{
			// Goes byte by byte through WriteByte, so a multi-byte value may be split across two
			// packets.
			this.WriteByte((byte)(value >> 8));
			this.WriteByte((byte)value);
		}

		internal void WriteInt16LittleEndian(int value)
		{
			this.WriteByte((byte)(value & 255));
			this.WriteByte((byte)(value >> 8 & 255));
		}

		internal void WriteInt32BigEndian(int value)
		{
			this.WriteByte((byte)(value >> 24 & 255));
			this.WriteByte((byte)(value >> 16 & 255));
			this.WriteByte((byte)(value >> 8 & 255));
			this.WriteByte((byte)(value & 255));
		}

		internal void WriteInt32LittleEndian(int value)
		{
			this.WriteByte((byte)(value & 255));
			this.WriteByte((byte)(value >> 8 & 255));
			this.WriteByte((byte)(value >> 16 & 255));
			this.WriteByte((byte)(value >> 24 & 255));
		}

		internal void WriteString(string value)
		{
			if (value != null)
			{
				// stringBuffer is reused and only grows. A null string writes nothing, and no
				// length is written for any string.
				int byteCount = this.encoding.GetByteCount(value);
				if (byteCount > this.stringBuffer.Length)
				{
					this.stringBuffer = new byte[byteCount];
				}
				byteCount = this.encoding.GetBytes(value, 0, value.Length, this.stringBuffer, 0);
				this.WriteBytes(this.stringBuffer, 0, byteCount);
			}
		}

		internal void WriteBoolean(bool value)
		{
			if (value)
			{
				this.WriteByte(1);
				return;
			}
			this.WriteByte(0);
		}

		internal void WriteCompactInt16(short value)
		{
			// Writes a count byte, then the minimal big-endian bytes; zero becomes a single 0.
			// Negative values always take two bytes, for example -1 gives 2, 0xFF, 0xFF.
			if (value != 0)
			{
				if ((value & 65280) != 0)
				{
					this.WriteByte(2);
					this.WriteByte((byte)(value >> 8));
				}
				else
				{
					this.WriteByte(1);
				}
				this.WriteByte((byte)value);
				return;
			}
			this.WriteByte(0);
		}

		internal void WriteCompactUInt16(ushort value)
		{
			if (value != 0)
			{
				if ((value & 65280) != 0)
				{
					this.WriteByte(2);
					this.WriteByte((byte)(value >> 8));
				}
				else
				{
					this.WriteByte(1);
				}
				this.WriteByte((byte)value);
				return;
			}
			this.WriteByte(0);
		}

		internal void WriteCompactInt32(int value)
		{
			if (value != 0)
			{
				// Each mask tests for bits above the bytes counted so far. For example, 70000
				// (0x11170) passes the 0xFFFF0000 test but not the 0xFF000000 test, so it writes
				// 3, 0x01, 0x11, 0x70; negative values always take four bytes.
				if ((value & -256) != 0)
				{
					if ((value & -65536) != 0)
					{
						if ((value & -16777216) != 0)
						{
							this.WriteByte(4);
							this.WriteByte((byte)(value >> 24));
						}
						else
						{
							this.WriteByte(3);
						}
						this.WriteByte((byte)(value >> 16));
					}
					else
					{
						this.WriteByte(2);
					}
					this.WriteByte((byte)(value >> 8));
				}
				else
				{
					this.WriteByte(1);
				}
				this.WriteByte((byte)value);
				return;
			}
			this.WriteByte(0);
		}

		internal void WriteCompactUInt32(uint value)
		{
			// Same scheme as WriteCompactInt32, with unsigned masks, so values at or above
			// 0x01000000 take four bytes.
			if (value != 0u)
			{
				if ((value & 4294967040u) != 0u)
				{
					if ((value & 4294901760u) != 0u)
					{
						if ((value & 4278190080u) != 0u)
						{
							this.WriteByte(4);
							this.WriteByte((byte)(value >> 24));
						}
						else
						{
							this.WriteByte(3);
						}
						this.WriteByte((byte)(value >> 16));
					}
					else
					{
						this.WriteByte(2);
					}
					this.WriteByte((byte)(value >> 8));
				}
				else
				{
					this.WriteByte(1);
				}
				this.WriteByte((byte)value);
				return;
			}
			this.WriteByte(0);
		}

		internal void WriteLengthPrefixedBytes(byte[] data)
		{
			this.WriteChunkedBytes(data, 0, data.Length);
		}

		internal void WriteChunkedBytes(byte[] data, int offset, int count)
		{
			int i = count;
			// Counts from 253 up switch to the chunked form. It writes 254, then chunks of at most
			// 255 bytes each preceded by its length, then a 0 terminator. For example, 600 bytes
			// become 254, 255 and 255 bytes, 255 and 255 bytes, 90 and 90 bytes, then 0.
			if (i >= 253)
			{
				int num = 0;
				this.WriteByte(254);
				do
				{
					int num2 = i - num;
					int num3 = (num2 <= 255) ? num2 : 255;
					this.WriteByte((byte)num3);
					this.WriteBytes(data, num + offset, num3);
					num += num3;
				}
				while (num < i);
				this.WriteByte(0);
				return;
			}
			// Short form is one length byte and the data; a count of 0 writes just the 0 byte.
			this.WriteByte((byte)i);
			this.WriteBytes(data, offset, count);
		}
	}
}
