/*
 * Reads a framed byte stream from a network stream and presents it as one continuous sequence of
 * values. Each packet starts with an 8-byte header. The header's first two bytes give the
 * big-endian total length, and its fifth byte is the packet type. LoadPacket and FillPacket pull
 * bytes from the stream into one shared buffer and keep any bytes of later packets that arrived
 * early. Reset starts a reply. ReadByte, Skip and ReadBytes move on through NextDataPacket
 * whenever the current payload runs out, so a value can span packets. On top of this sit readers
 * for length-prefixed integers, chunked byte runs and fixed-width integers.
 */
using System;
using MiviTra.Common;
namespace JalroNia.Oracle.Wire
{
	internal sealed class PacketReader
	{
		internal const string RevisionString = "$Revision:   1.43.1.0  $";
		/// <summary>
		/// Every packet begins with this many header bytes: the first two hold the packet's total
		/// length and the type byte sits at offset 4.
		/// </summary>
		private const int HeaderLength = 8;
		/// <summary>
		/// Index in buffer of the next unread byte.
		/// </summary>
		private int position;
		/// <summary>
		/// Number of valid bytes received into buffer. Bytes between the end of the current packet
		/// and bufferEnd belong to packets not yet loaded.
		/// </summary>
		private int bufferEnd;
		/// <summary>
		/// Unread bytes left in the current packet's payload. While LoadPacket runs it briefly
		/// holds the full packet length, header included.
		/// </summary>
		private int remaining;
		private byte[] buffer;
		/// <summary>
		/// Tracks the length of buffer so EnsureCapacity can tell when it must grow.
		/// </summary>
		private int bufferSize;
		private int packetType;
		/// <summary>
		/// Byte count requested from the stream on each read.
		/// </summary>
		private int readSize;
		private System.IO.Stream stream;
		private ConnectionContext context;
		private PacketStatistics monitor;
		private System.Text.Encoding encoding;
		private System.Net.Sockets.TcpClient tcpClient;
		/// <summary>
		/// replyBytes and packetChainCount are per-reply statistics. They are updated only while a
		/// monitor is set and are reported and reset in Reset.
		/// </summary>
		private int replyBytes;
		private int packetChainCount;
		/// <summary>
		/// Fixed at construction from context.method_92(). It changes how a 254 length byte inside
		/// chunked data is read.
		/// </summary>
		private readonly bool continuationChunks;
		/// <summary>
		/// Cleared when LoadPacket starts and set again only after a header has been parsed, so it
		/// stays false if loading a packet throws.
		/// </summary>
		private bool isReady = true;
		internal PacketReader(ConnectionContext connectionContext, System.Net.Sockets.TcpClient client, System.IO.Stream networkStream, int size)
		{
			this.context = connectionContext;
			this.continuationChunks = this.context.method_92();
			this.stream = networkStream;
			this.tcpClient = client;
			this.encoding = System.Text.Encoding.ASCII;
			this.readSize = size;
			// The extra 8192 bytes leave room to append a full read after partial-packet bytes
			// that were kept at the front of the buffer.
			this.bufferSize = size + 8192;
			this.buffer = new byte[this.bufferSize];
		}
		/// <summary>
		/// Grows the buffer so it holds size bytes plus one full read. The new array replaces the
		/// old one without copying, so any bytes still buffered are dropped. Requests that already
		/// fit leave the buffer unchanged.
		/// </summary>
		internal void EnsureCapacity(int size)
		{
			int num = size + this.readSize;
			if (num > this.bufferSize)
			{
				this.bufferSize = num;
				this.buffer = new byte[this.bufferSize];
			}
		}
		/// <summary>
		/// Closes the stream once and drops the references to the context, client, encoding and
		/// buffer. A second call only reassigns nulls.
		/// </summary>
		internal void Close()
		{
			if (this.stream != null)
			{
				this.stream.Close();
				this.stream = null;
			}
			this.context = null;
			this.tcpClient = null;
			this.encoding = null;
			this.buffer = null;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal System.Text.Encoding get_Encoding()
		{
			return this.encoding;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal void set_Encoding(System.Text.Encoding value)
		{
			this.encoding = value;
		}
		/// <summary>
		/// Statistics are gathered only while a monitor is set. Null turns them off.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal void set_Monitor(PacketStatistics value)
		{
			this.monitor = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal int get_PacketType()
		{
			return this.packetType;
		}
		/// <summary>
		/// When the current payload is used up, NextDataPacket first loads the next packet that has
		/// a non-empty payload, so reading past the end of a packet continues in the next one.
		/// </summary>
		internal byte ReadByte()
		{
			if (this.remaining == 0)
			{
				this.NextDataPacket();
			}
			byte result = this.buffer[this.position];
			this.position++;
			this.remaining--;
			return result;
		}
		/// <summary>
		/// Crosses packets by recursion. For example, with 3 bytes remaining and count 10, it steps
		/// over the 3 bytes, loads the next data packet, then skips the other 7 there.
		/// </summary>
		internal void Skip(int count)
		{
			if (count <= this.remaining)
			{
				this.position += count;
				this.remaining -= count;
				return;
			}
			this.position += this.remaining;
			int rest = count - this.remaining;
			this.remaining = 0;
			this.NextDataPacket();
			this.Skip(rest);
		}
		/// <summary>
		/// Copies what is left of the current packet, loads the next data packet and recurses for
		/// the rest. For example, with 4 remaining and count 10, 4 bytes land at offset and 6 bytes
		/// from the next packet land at offset + 4.
		/// </summary>
		internal void ReadBytes(byte[] target, int offset, int count)
		{
			if (count <= this.remaining)
			{
				System.Array.Copy(this.buffer, this.position, target, offset, count);
				this.position += count;
				this.remaining -= count;
				return;
			}
			System.Array.Copy(this.buffer, this.position, target, offset, this.remaining);
			this.position += this.remaining;
			offset += this.remaining;
			int rest = count - this.remaining;
			this.remaining = 0;
			this.NextDataPacket();
			this.ReadBytes(target, offset, rest);
		}
		/// <summary>
		/// Covers only the rest of the current packet and never fetches another. With nothing
		/// remaining it returns an empty array.
		/// </summary>
		internal byte[] ReadRemaining()
		{
			byte[] array = new byte[this.remaining];
			this.ReadBytes(array, 0, array.Length);
			return array;
		}
		internal string ReadRemainingString()
		{
			byte[] array = this.ReadRemaining();
			// Decoding is left to context.method_90 with this reader's current encoding.
			return this.context.method_90(this.encoding, array, 0, array.Length);
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal int get_Remaining()
		{
			return this.remaining;
		}
		/// <summary>
		/// Begins a new reply by discarding every buffered byte and loading a fresh packet from the
		/// stream.
		/// </summary>
		internal void Reset()
		{
			this.bufferEnd = 0;
			this.position = 0;
			this.remaining = 0;
			if (this.monitor != null)
			{
				this.monitor.ServerRoundTrips += 1L;
				this.monitor.TrackMaxReplyBytes(this.replyBytes);
				this.monitor.TrackMaxReplyPacketChainCount(this.packetChainCount);
				this.replyBytes = 0;
				this.packetChainCount = 1;
			}
			// Because bufferEnd and position were just cleared, LoadPacket reads fresh from the
			// stream here. Unlike NextDataPacket, the two bytes after the header are left for the
			// caller.
			this.LoadPacket();
		}
		/// <summary>
		/// Loads the next packet header without stepping over the two bytes after it and without
		/// touching statistics.
		/// </summary>
		internal void ReadNextPacket()
		{
			this.LoadPacket();
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal bool get_IsReady()
		{
			return this.isReady;
		}
		/// <summary>
		/// Loads packets until one has payload left after its first two bytes, which are consumed.
		/// A packet of exactly 10 bytes (header plus those two) leaves remaining at 0, so the loop
		/// loads another. Type 12, or a value of 64 in the second payload byte, raises an exception
		/// instead.
		/// </summary>
		private void NextDataPacket()
		{
			do
			{
				if (this.monitor != null)
				{
					this.monitor.PacketsReceived += 1L;
					this.packetChainCount++;
				}
				this.LoadPacket();
				if (this.packetType == 12)
				{
					throw new UnsupportedPacketException();
				}
				if (this.buffer[this.position + 1] == 64)
				{
					throw new InvalidPacketException();
				}
				this.position += 2;
				this.remaining -= 2;
			}
			while (this.remaining == 0);
		}
		private void LoadPacket()
		{
			this.isReady = false;
			// Counts bytes already buffered past position, that is, data of later packets that
			// came in with an earlier read.
			int num = this.bufferEnd - this.position;
			if (num == 0)
			{
				this.bufferEnd = 0;
				this.FillPacket();
			}
			else
			{
				// A single leftover byte is only half of the length field, so it is moved to the
				// front and FillPacket reads the rest.
				if (num == 1)
				{
					this.buffer[0] = this.buffer[this.position];
					this.bufferEnd = 1;
					this.FillPacket();
				}
				else
				{
					// Big-endian packet length from the two bytes at position. For example, 0x01
					// 0x2C gives 300.
					int num2 = (int)this.buffer[this.position] << 8 & 65280 | (int)this.buffer[this.position + 1] & 255;
					// The packet is not fully buffered: its bytes are shifted to the front and
					// FillPacket appends the rest from the stream.
					if (num2 + this.position > this.bufferEnd)
					{
						if (this.monitor != null)
						{
							this.monitor.RecordPartialPacketShift();
							this.monitor.AddPartialPacketBytes(num);
						}
						System.Array.Copy(this.buffer, this.position, this.buffer, 0, num);
						this.bufferEnd = num;
						this.FillPacket();
					}
					else
					{
						// The packet is already fully buffered, so no stream read happens. When
						// remaining is 0, as after NextDataPacket or Reset, position does not
						// move, and remaining becomes the packet's full length.
						this.position += this.remaining;
						this.remaining = num2;
					}
				}
			}
			// In every branch, position now points at the first header byte and remaining equals
			// the full packet length. Reading the type and stepping over the 8 header bytes leaves
			// the payload length, for example 300 − 8 = 292.
			this.packetType = (int)(this.buffer[this.position + 4] & 255);
			this.position += 8;
			this.remaining -= 8;
			this.isReady = true;
		}
		/// <summary>
		/// Appends stream reads after bufferEnd until the whole packet, whose length is in the
		/// first two buffer bytes, is present. Bytes beyond that length from the last read stay
		/// buffered for LoadPacket.
		/// </summary>
		private void FillPacket()
		{
			this.position = 0;
			this.bufferEnd += this.ReadFromStream(this.buffer, this.bufferEnd, this.readSize);
			// One byte cannot give the length, so a second read is made into offset 1.
			if (this.bufferEnd == 1)
			{
				this.bufferEnd += this.ReadFromStream(this.buffer, 1, this.readSize);
			}
			int num = ((int)this.buffer[0] & 255) << 8 | ((int)this.buffer[1] & 255);
			// For example, with length 300 and a first read returning 120, reads repeat until
			// bufferEnd reaches at least 300.
			while (this.bufferEnd < num)
			{
				this.bufferEnd += this.ReadFromStream(this.buffer, this.bufferEnd, this.readSize);
			}
			// Holds the full packet length including the header. LoadPacket subtracts the header
			// afterwards.
			this.remaining = num;
		}
		private int ReadFromStream(byte[] target, int offset, int count)
		{
			int num = 0;
			int num2;
			while (true)
			{
				try
				{
					// Timing and byte counting happen only with a monitor. replyBytes then counts
					// every byte received, including bytes of packets not yet loaded.
					if (this.monitor != null)
					{
						this.monitor.StartSocketRead();
						num2 = this.stream.Read(target, offset, count);
						this.monitor.EndSocketRead(num2);
						this.replyBytes += num2;
					}
					else
					{
						num2 = this.stream.Read(target, offset, count);
					}
					break;
				}
				catch (System.IO.IOException ex)
				{
					// An IOException without an inner SocketException is rethrown unchanged.
					System.Net.Sockets.SocketException ex2 = ex.InnerException as System.Net.Sockets.SocketException;
					if (ex2 == null)
					{
						throw;
					}
					// On error code 10035, the socket is switched to blocking and the read is
					// retried. num allows three retries, so a fourth such error falls through to
					// be traced and rethrown.
					if (ex2.ErrorCode == 10035 && num < 3)
					{
						this.tcpClient.Client.Blocking = true;
						Tracer.smethod_35(ex);
						num++;
						continue;
					}
					// On error code 10060, the socket is set to blocking, the error is traced and
					// it is rethrown.
					if (ex2.ErrorCode == 10060)
					{
						this.tcpClient.Client.Blocking = true;
						Tracer.smethod_36(ex);
						throw;
					}
					Tracer.smethod_36(ex);
					throw;
				}
			}
			// A read of zero bytes means the stream has ended. It is raised as a communication
			// link failure, because returning 0 would leave FillPacket's loop with no progress.
			if (num2 == 0)
			{
				throw OracleExceptionFactory.CommunicationLinkFailureError();
			}
			// context.method_61(true) is called after each successful read.
			this.context.method_61(true);
			return num2;
		}
		/// <summary>
		/// Reads a length-prefixed signed integer. A prefix of 0 means zero. A prefix of 1 or 2
		/// means that many big-endian magnitude bytes follow, and 129 or 130 means the same with
		/// the value negated. Any other prefix raises a numeric overflow error. For example, 02 01
		/// 2C gives 300 and 81 05 gives −5. A magnitude of 0x8000 or more wraps through the cast to
		/// short.
		/// </summary>
		internal short ReadInt16()
		{
			// With at least 3 bytes (the longest encoding) left in the packet, the value is read
			// straight from the buffer with no boundary checks. Otherwise each byte goes through
			// ReadByte, which can continue into the next packet.
			if (this.remaining >= 3)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return 0;
				case 1:
					this.remaining -= 2;
					return this.buffer[this.position++];
				case 2:
					this.remaining -= 3;
					return (short)((int)this.buffer[this.position++] << 8 & 65280 | (int)this.buffer[this.position++] & 255);
				case 129:
					this.remaining -= 2;
					return (short)(-(short)this.buffer[this.position++]);
				case 130:
					this.remaining -= 3;
					return (short)(-(short)((int)this.buffer[this.position++] << 8 & 65280 | (int)this.buffer[this.position++] & 255));
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
			}
			switch (this.ReadByte())
			{
			case 0:
				return 0;
			case 1:
				return (short)this.ReadByte();
			case 2:
				return (short)((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255);
			case 129:
				return (short)(-(short)this.ReadByte());
			case 130:
				return (short)(-(short)((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255));
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			}
		}
		/// <summary>
		/// Same prefix format as ReadInt16 but without the negative prefixes, so 129 or 130 raise a
		/// numeric overflow error.
		/// </summary>
		internal ushort ReadUInt16()
		{
			if (this.remaining >= 3)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return 0;
				case 1:
					this.remaining -= 2;
					return (ushort)this.buffer[this.position++];
				case 2:
					this.remaining -= 3;
					return (ushort)((int)this.buffer[this.position++] << 8 & 65280 | (int)this.buffer[this.position++] & 255);
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
			}
			switch (this.ReadByte())
			{
			case 0:
				return 0;
			case 1:
				return (ushort)this.ReadByte();
			case 2:
				return (ushort)((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255);
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			}
		}
		/// <summary>
		/// Steps over a value in ReadInt16's format without decoding it, accepting the same
		/// prefixes and rejecting the rest.
		/// </summary>
		internal void SkipSignedInt16()
		{
			if (this.remaining >= 3)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return;
				case 1:
				case 129:
					this.remaining -= 2;
					this.position++;
					break;
				case 2:
				case 130:
					this.remaining -= 3;
					this.position += 2;
					break;
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
				return;
			}
			switch (this.ReadByte())
			{
			case 1:
			case 129:
				this.ReadByte();
				return;
			case 2:
			case 130:
				this.ReadByte();
				this.ReadByte();
				return;
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			case 0:
				return;
			}
		}
		/// <summary>
		/// Steps over a value in ReadUInt16's format, so the negative prefixes are rejected here
		/// too.
		/// </summary>
		internal void SkipUnsignedInt16()
		{
			if (this.remaining >= 3)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return;
				case 1:
					this.remaining -= 2;
					this.position++;
					break;
				case 2:
					this.remaining -= 3;
					this.position += 2;
					break;
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
				return;
			}
			switch (this.ReadByte())
			{
			case 1:
				this.ReadByte();
				return;
			case 2:
				this.ReadByte();
				this.ReadByte();
				return;
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			case 0:
				return;
			}
		}
		/// <summary>
		/// Extends the ReadInt16 format to four magnitude bytes, with prefixes 1–4 and 129–132. The
		/// fast path needs 5 bytes left. A four-byte magnitude with its top bit set, such as 04 80
		/// 00 00 00, comes out negative because the shift lands in the int sign bit.
		/// </summary>
		internal int ReadInt32()
		{
			if (this.remaining >= 5)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return 0;
				case 1:
					this.remaining -= 2;
					return (int)this.buffer[this.position++];
				case 2:
					this.remaining -= 3;
					return (int)this.buffer[this.position++] << 8 & 65280 | (int)this.buffer[this.position++] & 255;
				case 3:
					this.remaining -= 4;
					return (int)this.buffer[this.position++] << 16 & 16711680 | ((int)this.buffer[this.position++] & 255) << 8 & 65280 | ((int)this.buffer[this.position++] & 255);
				case 4:
					this.remaining -= 5;
					return (int)this.buffer[this.position++] << 24 | ((int)this.buffer[this.position++] & 255) << 16 & 16711680 | ((int)this.buffer[this.position++] & 255) << 8 & 65280 | ((int)this.buffer[this.position++] & 255);
				case 129:
					this.remaining -= 2;
					return (int)(-(int)this.buffer[this.position++]);
				case 130:
					this.remaining -= 3;
					return -((int)this.buffer[this.position++] << 8 & 65280 | (int)this.buffer[this.position++] & 255);
				case 131:
					this.remaining -= 4;
					return -((int)this.buffer[this.position++] << 16 & 16711680 | ((int)this.buffer[this.position++] & 255) << 8 & 65280 | ((int)this.buffer[this.position++] & 255));
				case 132:
					this.remaining -= 5;
					return -((int)this.buffer[this.position++] << 24 | ((int)this.buffer[this.position++] & 255) << 16 & 16711680 | ((int)this.buffer[this.position++] & 255) << 8 & 65280 | ((int)this.buffer[this.position++] & 255));
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
			}
			else
			{
				switch (this.ReadByte())
				{
				case 0:
					return 0;
				case 1:
					return (int)this.ReadByte();
				case 2:
					return (int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255;
				case 3:
					return (int)this.ReadByte() << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255);
				case 4:
					return (int)this.ReadByte() << 24 | ((int)this.ReadByte() & 255) << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255);
				case 129:
					return -((int)this.ReadByte());
				case 130:
					return -((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255);
				case 131:
					return -((int)this.ReadByte() << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255));
				case 132:
					return -((int)this.ReadByte() << 24 | ((int)this.ReadByte() & 255) << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255));
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
			}
		}
		/// <summary>
		/// Uses ReadInt32's prefixes and at most four magnitude bytes, returned as a long. It
		/// always reads through ReadByte and has no fast path.
		/// </summary>
		internal long ReadInt64()
		{
			switch (this.ReadByte())
			{
			case 0:
				return 0L;
			case 1:
				return (long)((int)this.ReadByte());
			case 2:
				return (long)((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255);
			case 3:
				return (long)((int)this.ReadByte() << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255));
			case 4:
				return unchecked((long)((int)this.ReadByte() << 24)) + (long)(((int)this.ReadByte() & 255) << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255));
			case 129:
				return -((long)((int)this.ReadByte()));
			case 130:
				return (long)(-(long)((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255));
			case 131:
				return (long)(-(long)((int)this.ReadByte() << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255)));
			case 132:
				return unchecked(-((long)((int)this.ReadByte() << 24)) + (long)(-(long)(((int)this.ReadByte() & 255) << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255))));
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			}
		}
		/// <summary>
		/// Unsigned form with prefixes 0–4 only. With prefix 4 the four bytes fill all 32 bits, so
		/// 04 FF FF FF FF gives 4294967295.
		/// </summary>
		internal uint ReadUInt32()
		{
			if (this.remaining >= 5)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return 0u;
				case 1:
					this.remaining -= 2;
					return (uint)this.buffer[this.position++];
				case 2:
					this.remaining -= 3;
					return (uint)((int)this.buffer[this.position++] << 8 & 65280 | (int)this.buffer[this.position++] & 255);
				case 3:
					this.remaining -= 4;
					return (uint)((int)this.buffer[this.position++] << 16 & 16711680 | ((int)this.buffer[this.position++] & 255) << 8 & 65280 | ((int)this.buffer[this.position++] & 255));
				case 4:
					this.remaining -= 5;
					return (uint)((int)this.buffer[this.position++] << 24 | ((int)this.buffer[this.position++] & 255) << 16 & 16711680 | ((int)this.buffer[this.position++] & 255) << 8 & 65280 | ((int)this.buffer[this.position++] & 255));
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
			}
			else
			{
				switch (this.ReadByte())
				{
				case 0:
					return 0u;
				case 1:
					return (uint)this.ReadByte();
				case 2:
					return (uint)((int)this.ReadByte() << 8 & 65280 | (int)this.ReadByte() & 255);
				case 3:
					return (uint)((int)this.ReadByte() << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255));
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				case 4:
					return (uint)((int)this.ReadByte() << 24 | ((int)this.ReadByte() & 255) << 16 & 16711680 | ((int)this.ReadByte() & 255) << 8 & 65280 | ((int)this.ReadByte() & 255));
				}
			}
		}
		/// <summary>
		/// Steps over a value in ReadInt32's format, positive or negative prefix alike, without
		/// decoding it.
		/// </summary>
		internal void SkipSignedInt32()
		{
			if (this.remaining >= 5)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return;
				case 1:
				case 129:
					this.remaining -= 2;
					this.position++;
					break;
				case 2:
				case 130:
					this.remaining -= 3;
					this.position += 2;
					break;
				case 3:
				case 131:
					this.remaining -= 4;
					this.position += 3;
					break;
				case 4:
				case 132:
					this.remaining -= 5;
					this.position += 4;
					break;
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
				return;
			}
			switch (this.ReadByte())
			{
			case 1:
			case 129:
				this.ReadByte();
				return;
			case 2:
			case 130:
				this.ReadByte();
				this.ReadByte();
				return;
			case 3:
			case 131:
				this.ReadByte();
				this.ReadByte();
				this.ReadByte();
				return;
			case 4:
			case 132:
				this.ReadByte();
				this.ReadByte();
				this.ReadByte();
				this.ReadByte();
				return;
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			case 0:
				return;
			}
		}
		/// <summary>
		/// Steps over a value in ReadUInt32's format. Negative prefixes raise a numeric overflow
		/// error.
		/// </summary>
		internal void SkipUnsignedInt32()
		{
			if (this.remaining >= 5)
			{
				switch (this.buffer[this.position++])
				{
				case 0:
					this.remaining--;
					return;
				case 1:
					this.remaining -= 2;
					this.position++;
					break;
				case 2:
					this.remaining -= 3;
					this.position += 2;
					break;
				case 3:
					this.remaining -= 4;
					this.position += 3;
					break;
				case 4:
					this.remaining -= 5;
					this.position += 4;
					break;
				default:
					throw OracleExceptionFactory.NumericOverflowError();
				}
				return;
			}
			switch (this.ReadByte())
			{
			case 1:
				this.ReadByte();
				return;
			case 2:
				this.ReadByte();
				this.ReadByte();
				return;
			case 3:
				this.ReadByte();
				this.ReadByte();
				this.ReadByte();
				return;
			case 4:
				this.ReadByte();
				this.ReadByte();
				this.ReadByte();
				this.ReadByte();
				return;
			default:
				throw OracleExceptionFactory.NumericOverflowError();
			case 0:
				return;
			}
		}
		/// <summary>
		/// Copies a length-prefixed byte run into target at offset and returns the count written. A
		/// first byte of 0, 253 or 255 writes nothing and returns 0, and 254 starts chunked data.
		/// Any other value is the length of a single run. target must be large enough for the whole
		/// result.
		/// </summary>
		internal int ReadChunkedInto(byte[] target, int offset)
		{
			int num;
			// The prefix is taken from the buffer directly while the packet still has bytes.
			// Otherwise ReadByte loads the next packet.
			if (this.remaining > 0)
			{
				this.remaining--;
				num = this.buffer[this.position++];
			}
			else
			{
				num = (int)this.ReadByte();
			}
			switch (num)
			{
			case 0:
			case 253:
			case 255:
				return 0;
			case 254:
			{
				// Chunked data is a series of length bytes, each followed by that many bytes,
				// ended by a zero length byte. flag stays true until a chunk shorter than 254 has
				// been seen.
				bool flag = true;
				int num2 = 0;
				if (this.remaining > 0)
				{
					this.remaining--;
					num = this.buffer[this.position++];
				}
				else
				{
					num = (int)this.ReadByte();
				}
				while (num > 0)
				{
					// With continuationChunks set, once a chunk shorter than 254 has been read, a
					// 254 length byte is skipped and the next byte is the real length. For
					// example, 254, 10, ten bytes, 254, 5, five bytes, 0 yields 15. Without the
					// setting, the second 254 would be read as a 254-byte chunk.
					if (this.continuationChunks)
					{
						if (num == 254 && !flag)
						{
							num = (int)this.ReadByte();
						}
						if (num < 254)
						{
							flag = false;
						}
					}
					// A chunk lying wholly in the current packet is copied directly. One that
					// crosses a packet end goes through ReadBytes.
					if (num <= this.remaining)
					{
						System.Array.Copy(this.buffer, this.position, target, offset + num2, num);
						this.position += num;
						this.remaining -= num;
					}
					else
					{
						this.ReadBytes(target, offset + num2, num);
					}
					num2 += num;
					if (this.remaining > 0)
					{
						this.remaining--;
						num = this.buffer[this.position++];
					}
					else
					{
						num = (int)this.ReadByte();
					}
				}
				return num2;
			}
			}
			// For a single run, bytes in the current packet are copied directly: runs under 12
			// bytes by a loop, longer ones by Array.Copy, with the same result. A run crossing
			// into the next packet goes through ReadBytes.
			if (num <= this.remaining)
			{
				if (num < 12)
				{
					for (int num4 = num; num4-- > 0; )
					{
						target[offset++] = this.buffer[this.position++];
					}
				}
				else
				{
					System.Array.Copy(this.buffer, this.position, target, offset, num);
					this.position += num;
				}
				this.remaining -= num;
			}
			else
			{
				this.ReadBytes(target, offset, num);
			}
			return num;
		}
		/// <summary>
		/// Same format as ReadChunkedInto, but returns a new array sized to the data. length is
		/// only a capacity hint for chunked data. Prefixes 0, 253 and 255 give an empty array, and
		/// a plain length gives an array of exactly that size.
		/// </summary>
		internal byte[] ReadChunkedBytes(int length)
		{
			int num = (int)this.ReadByte();
			int num2 = 0;
			byte[] array = null;
			switch (num)
			{
			case 0:
			case 253:
			case 255:
				return new byte[0];
			case 254:
			{
				// Initial capacity is the hint clamped to 0..bufferSize, so a negative hint starts
				// from an empty array.
				array = new byte[System.Math.Max(0, System.Math.Min(length, this.bufferSize))];
				bool flag = true;
				num = (int)this.ReadByte();
				while (num > 0)
				{
					if (this.continuationChunks)
					{
						if (num == 254 && !flag)
						{
							num = (int)this.ReadByte();
						}
						if (num < 254)
						{
							flag = false;
						}
					}
					// Grows to eight times the current size, capped at int.MaxValue, or to the
					// exact need if that is larger. An empty start therefore grows to exactly the
					// first chunk's size. Example: with hint 100 and chunks of 80 and 40, the 80
					// fits, then 120 exceeds 100 and the array grows to 800.
					if (num2 + num > array.Length)
					{
						int newLength = (array.Length > int.MaxValue / 8) ? int.MaxValue : array.Length * 8;
						if (newLength < num2 + num)
						{
							newLength = num2 + num;
						}
						byte[] array2 = new byte[newLength];
						System.Array.Copy(array, 0, array2, 0, num2);
						array = array2;
					}
					this.ReadBytes(array, num2, num);
					num2 += num;
					num = (int)this.ReadByte();
				}
				// Trims to the bytes actually read, for example 800 down to 120.
				byte[] array3 = new byte[num2];
				System.Array.Copy(array, 0, array3, 0, num2);
				array = array3;
				return array;
			}
			}
			array = new byte[num];
			this.ReadBytes(array, 0, num);
			return array;
		}
		/// <summary>
		/// Steps over data in ReadChunkedInto's format using Skip, with the same continuationChunks
		/// handling, without copying.
		/// </summary>
		internal void SkipChunked()
		{
			short x = this.ReadByte();
			switch (x)
			{
			case 0:
			case 253:
			case 255:
				return;
			case 254:
			{
				bool flag = true;
				x = this.ReadByte();
				while (x > 0)
				{
					if (this.continuationChunks)
					{
						if (x == 254 && !flag)
						{
							x = this.ReadByte();
						}
						if (x < 254)
						{
							flag = false;
						}
					}
					this.Skip((int)x);
					x = this.ReadByte();
				}
				return;
			}
			}
			this.Skip((int)x);
		}
		/// <summary>
		/// A field is a length-prefixed int followed by chunked data only when that int is nonzero.
		/// Beyond the zero test, its value is not used here.
		/// </summary>
		internal void SkipBytesField()
		{
			int num = this.ReadInt32();
			if (num != 0)
			{
				this.SkipChunked();
			}
		}
		/// <summary>
		/// Returns an empty array for a zero header. Otherwise the header becomes
		/// ReadChunkedBytes's capacity hint.
		/// </summary>
		internal byte[] ReadBytesField()
		{
			int num = this.ReadInt32();
			if (num == 0)
			{
				return new byte[0];
			}
			return this.ReadChunkedBytes(num);
		}
		/// <summary>
		/// The fixed-width readers take bytes straight from the buffer with no check of remaining
		/// and no move to the next packet, so the bytes must lie in the current packet. Bytes 01 02
		/// give 258 here and 513 from ReadLittleEndianInt16.
		/// </summary>
		internal short ReadBigEndianInt16()
		{
			this.remaining -= 2;
			int num2 = ((int)this.buffer[this.position++] & 255) << 8;
			return (short)(num2 + ((int)this.buffer[this.position++] & 255));
		}
		/// <summary>
		/// Four bytes, most significant first. A first byte of 0x80 or more gives a negative int.
		/// </summary>
		internal int ReadBigEndianInt32()
		{
			this.remaining -= 4;
			int num2 = ((int)this.buffer[this.position++] & 255) << 24;
			int num3 = num2 + (((int)this.buffer[this.position++] & 255) << 16);
			int num4 = num3 + (((int)this.buffer[this.position++] & 255) << 8);
			return num4 + ((int)this.buffer[this.position++] & 255);
		}
		internal short ReadLittleEndianInt16()
		{
			this.remaining -= 2;
			int num2 = (int)this.buffer[this.position++] & 255;
			return (short)(num2 + (((int)this.buffer[this.position++] & 255) << 8));
		}
		/// <summary>
		/// Four bytes, least significant first. The last byte lands in the sign bit.
		/// </summary>
		internal int ReadLittleEndianInt32()
		{
			this.remaining -= 4;
			int num2 = (int)this.buffer[this.position++] & 255;
			int num3 = num2 + (((int)this.buffer[this.position++] & 255) << 8);
			int num4 = num3 + (((int)this.buffer[this.position++] & 255) << 16);
			return num4 + (((int)this.buffer[this.position++] & 255) << 24);
		}
		/// <summary>
		/// Decodes with this reader's encoding, which is ASCII unless set_Encoding changed it.
		/// Unlike ReadRemainingString, it does not go through the context, and through ReadBytes it
		/// may span packets.
		/// </summary>
		internal string ReadString(int length)
		{
			byte[] array = new byte[length];
			this.ReadBytes(array, 0, length);
			return this.encoding.GetString(array, 0, length);
		}
	}
}
