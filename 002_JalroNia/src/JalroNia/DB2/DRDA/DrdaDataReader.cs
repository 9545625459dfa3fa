/*
 * Decodes DRDA server replies from a TCP socket, which arrive as segments with 6-byte headers, or
 * 2-byte headers for continuation pieces, and offers typed reads of integers, floats, strings,
 * packed decimals, dates and times. The reads never mistake header bytes for data. Bytes come from
 * one of three places, chosen by currentMode: the stream buffer, filled from the socket or from a
 * read-ahead queue; the plaintext of a decrypted segment; or a block buffer holding a segment's
 * remaining data. StartChain rents the stream buffer and takes a reply's first bytes, so it comes
 * before that reply's reads. After that, SegmentLength, BytesConsumed, IsMoreSegments, IsChained
 * and HasPendingEnd steer every read: BytesConsumed 0 triggers ReadHeader, and reaching
 * SegmentLength triggers ResetSegment.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
	internal partial class DrdaDataReader
	{
		/// <summary>
		/// Makes a reader of the replies that arrive on the session's socket, reading in
		/// pieces of the given size and decoding text with the given encoding.
		/// </summary>
		internal DrdaDataReader(DrdaSession connection, TcpClient client, Encoding encoding, int bufferSize)
		{
			Connection = connection;
			tcpClient = client;
			TextEncoding = encoding;
			readBufferSize = bufferSize;
			// Each reader starts in stream mode with BytesConsumed 0, so the first read after
			// StartChain parses a header. The 6-byte header buffer fits the longest header, and
			// the 256-byte scratch buffer grows when a longer value is read. IsBigEndian true
			// makes the reads that follow it use network order until a caller changes it.
			currentMode = ModeStream;
			headerBuffer = new byte[6];
			ScratchBuffer = new byte[256];
			IsBigEndian = true;
		}

		/// <summary>
		/// Reads what the socket holds, at most count bytes, waiting for at least one; -1 when
		/// the server has closed the connection.
		/// </summary>
		private int ReadFromNetwork(byte[] buffer, int offset, int count)
		{
			// NetworkStream.Read waits until at least one byte arrives and returns 0 only when the
			// peer has shut down its side; mapping 0 to -1 gives callers a single end marker to
			// test.
			int read = tcpClient.GetStream().Read(buffer, offset, count);
			if (read == 0)
			{
				return -1;
			}
			return read;
		}

		/// <summary>
		/// Queues what the socket already holds beyond the stream buffer (without waiting), so that
		/// the buffer's refills take it from the queue before the network.
		/// </summary>
		private void ReadAhead()
		{
			// Available is the count the socket holds right now, so the Read below returns at
			// once. A new queue replaces any earlier one, and nothing is queued when the socket is
			// empty or the read reports end of stream.
			int available = tcpClient.Available;
			if (available <= 0)
			{
				return;
			}
			byte[] bytes = new byte[available];
			int read = ReadFromNetwork(bytes, 0, available);
			if (read > 0)
			{
				readAheadBuffer = new MiviTra.Utility.UtilBufferedDataQueue();
				readAheadBuffer.write(bytes, 0, read);
			}
		}

		/// <summary> Drops what is left unread of the current reply. </summary>
		private void FlushPending(bool fromNetwork)
		{
			// Positions, lengths and flags all go back to zero, so the next read finds
			// BytesConsumed 0 and parses a fresh header. The read-ahead queue and the block
			// buffer's contents are left as they are.
			streamBufferPosition = 0;
			streamBufferLength = 0;
			bufferedLength = 0;
			bufferedPosition = 0;
			currentMode = ModeStream;
			IsChained = false;
			IsMoreSegments = false;
			HasPendingEnd = false;
			BytesConsumed = 0;
			SegmentLength = 0;
		}

		/// <summary>
		/// The property works in seconds, while TcpClient.ReceiveTimeout is in milliseconds:
		/// setting 30 stores 30000, and a stored 1500 reads back as 1 through integer division.
		/// Zero or a negative stored value reads as 0. Once the client is gone after Close, the
		/// last stored value is used.
		/// </summary>
		internal int ReceiveTimeout
		{
			get
			{
				if (tcpClient != null)
				{
					receiveTimeoutMs = tcpClient.ReceiveTimeout;
				}
				if (receiveTimeoutMs > 0)
				{
					return receiveTimeoutMs / 1000;
				}
				return 0;
			}
			set
			{
				receiveTimeoutMs = value * 1000;
				if (tcpClient != null)
				{
					tcpClient.ReceiveTimeout = receiveTimeoutMs;
				}
			}
		}

		/// <summary>
		/// Without a handler of its own, the reader hands out the connection's Statistics object,
		/// so setting a handler overrides it and setting null goes back to the connection's.
		/// </summary>
		internal DefaultSessionHandler SessionHandler
		{
			get
			{
				if (sessionHandler == null)
				{
					return Connection.Statistics;
				}
				return sessionHandler;
			}
			set
			{
				sessionHandler = value;
			}
		}

		internal int AvailableBytes()
		{
			// Tells how many bytes a caller can take straight from GetActiveBuffer at
			// GetActivePosition. Example: 500 bytes left in the stream buffer, SegmentLength 120
			// and BytesConsumed 100 give 20.
			int available;
			switch (currentMode)
			{
			case 3:
				available = blockLength - blockPosition;
				break;
			case 2:
				available = bufferedLength - bufferedPosition;
				break;
			default:
				available = streamBufferLength - streamBufferPosition;
				break;
			}
			// The result is capped at what is left in the current segment, so callers never read
			// into the next header; a block holds no headers (its segment is already reset).
			if (currentMode != 3 && SegmentLength - BytesConsumed < available)
			{
				return SegmentLength - BytesConsumed;
			}
			return available;
		}

		internal byte[] GetActiveBuffer()
		{
			// Together with GetActivePosition and AvailableBytes, this lets a caller read bytes in
			// place from whichever buffer the mode selects; Advance then moves past them, updating
			// the position and BytesConsumed together.
			switch (currentMode)
			{
			case 2:
				return bufferedData;
			case 3:
				return blockBuffer;
			default:
				return streamBuffer;
			}
		}

		internal int GetActivePosition()
		{
			switch (currentMode)
			{
			case 2:
				return bufferedPosition;
			case 3:
				return blockPosition;
			default:
				return streamBufferPosition;
			}
		}

		internal bool IsAtEnd
		{
			get
			{
				// After ResetSegment both counters are 0, so an unchained reply also counts as at
				// its end between segments.
				return !IsChained && BytesConsumed == SegmentLength;
			}
		}

		internal void BeginBlockMode()
		{
			// The current mode is saved so block reads can return to it: ReadRawByte,
			// ReadBytesInto and Skip restore PreviousMode once blockPosition reaches blockLength.
			// blockLength is kept, so the block holds what FillBlock or ExtendBlock last put
			// there.
			PreviousMode = currentMode;
			currentMode = 3;
			blockPosition = 0;
		}

		internal int FillBlock()
		{
			// Reads the unread rest of the current segment into the block through ReadBytes, which
			// follows the current mode, so it draws on the stream only while the mode is not 3.
			// Example: SegmentLength 200 with BytesConsumed 10 loads 190 bytes and sets
			// blockLength to 190.
			if (blockBuffer == null)
			{
				blockBuffer = Connection.RentBuffer();
			}
			// A segment longer than the socket buffer (a smaller socket buffer size) needs a
			// block buffer of its own length.
			if (blockBuffer.Length < SegmentLength - BytesConsumed)
			{
				blockBuffer = new byte[SegmentLength - BytesConsumed];
			}
			blockLength = ReadBytes(blockBuffer, 0, SegmentLength - BytesConsumed);
			// The segment counters go to zero because its bytes now live in the block, which
			// carries no headers and adds nothing to BytesConsumed.
			ResetSegment();
			blockPosition = 0;
			return blockLength;
		}

		internal void ExtendBlock(int count)
		{
			// Appends count further bytes after blockLength, read in the current mode. A missing
			// block buffer gets a 32767-byte array, and blockLength grows by count, so the new
			// bytes are read after the ones already there.
			if (blockBuffer == null)
			{
				blockBuffer = new byte[32767];
			}
			ReadBytes(blockBuffer, blockLength, count);
			blockLength += count;
		}

		internal string ReadStringBigEndian(string value)
		{
			// ReadStringCore reads its two length prefixes with ReadInt16, which follows
			// IsBigEndian; forcing it on and putting it back when ReadStringCore returns leaves
			// the caller's byte order unchanged.
			bool wasBigEndian = IsBigEndian;
			IsBigEndian = true;
			string text = ReadStringCore(value);
			IsBigEndian = wasBigEndian;
			return text;
		}

		/// <summary>
		/// A name as the descriptor groups carry it (as the older reader's
		/// readEncodedMutExStringWithLen16 reads it): a mixed-byte string in the server's mixed
		/// code page and a single-byte string in its single-byte code page, each with a 2-byte
		/// length, of which one is empty; an empty pair gives the value passed in.
		/// </summary>
		private string ReadStringCore(string value)
		{
			// Each length is a signed 2-byte value. A mixed-byte length above zero means the
			// single-byte half after it is empty, so only that half's 2-byte length is skipped.
			// With no mixed code page (ServerMBCS 0 or less), the bytes are skipped and the result
			// is null.
			int length = ReadInt16();
			if (length > 0)
			{
				string text = null;
				if (Connection.ServerMBCS > 0)
				{
					text = ReadStringWithEncoding(length, Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(Connection.ServerMBCS)));
				}
				else
				{
					Skip(length);
				}
				Skip(2);
				return text;
			}
			// The mixed-byte half was empty (zero or negative counts the same), so the single-byte
			// length decides: zero or less returns the caller's value, otherwise the text decodes
			// with the server's single-byte encoding.
			length = ReadInt16();
			if (length <= 0)
			{
				return value;
			}
			return ReadStringWithEncoding(length, Connection.ServerEncoding);
		}

		internal int ReadBytes(byte[] buffer, int offset, int count)
		{
			// handleHeaders true makes the read parse each header it meets and reset the counters
			// at each segment end, so the caller gets only data bytes across segment boundaries.
			return ReadBytesInto(buffer, offset, count, true);
		}

		internal byte ReadByte()
		{
			// The fast path needs four things: the byte is already in the stream buffer; taking it
			// leaves at least one byte in the segment, so no end-of-segment reset is due; the
			// header has been read (BytesConsumed not 0); and the reader is in stream mode.
			// Otherwise ReadRawByte deals with headers, refills, decrypted data and blocks. The
			// fixed-size reads below use the same test with their own width.
			if (streamBufferLength - streamBufferPosition >= 1 && SegmentLength - BytesConsumed > 1 && BytesConsumed != 0 && currentMode == 1)
			{
				BytesConsumed++;
				return streamBuffer[streamBufferPosition++];
			}
			return ReadRawByte();
		}

		internal byte ReadUnsignedByte()
		{
			if (streamBufferLength - streamBufferPosition >= 1 && SegmentLength - BytesConsumed > 1 && BytesConsumed != 0 && currentMode == 1)
			{
				BytesConsumed++;
				return (byte)(streamBuffer[streamBufferPosition++] & 255);
			}
			return (byte)(ReadRawByte() & 255);
		}

		internal int ReadByteAsInt()
		{
			// The byte widens to an int from 0 to 255, so 0xFF gives 255 rather than -1.
			if (streamBufferLength - streamBufferPosition >= 1 && SegmentLength - BytesConsumed > 1 && BytesConsumed != 0 && currentMode == 1)
			{
				BytesConsumed++;
				return streamBuffer[streamBufferPosition++] & 255;
			}
			return ReadRawByte() & 255;
		}

		internal short ReadInt16BigEndian()
		{
			// Always network order, whatever IsBigEndian says. Bytes 0xFF 0xFE make 0xFFFE as an
			// int, and the cast to short turns that into -2.
			if (currentMode == 1 && BytesConsumed != 0 && SegmentLength - BytesConsumed > 2 && streamBufferLength - streamBufferPosition >= 2)
			{
				int position = streamBufferPosition;
				BytesConsumed += 2;
				streamBufferPosition += 2;
				return (short)(streamBuffer[position] << 8 | streamBuffer[position + 1]);
			}
			// C# evaluates the two ReadRawByte calls left to right, so the first byte read becomes
			// the high one.
			return (short)(ReadRawByte() << 8 | ReadRawByte());
		}

		internal short ReadInt16()
		{
			// Follows IsBigEndian: bytes 0x01 0x02 give 258 in big-endian order and 513 in
			// little-endian. Values above 32767 wrap through the cast, so big-endian 0x80 0x00
			// gives -32768.
			if (IsBigEndian)
			{
				if (currentMode == 1 && streamBufferLength - streamBufferPosition >= 2 && SegmentLength - BytesConsumed > 2 && BytesConsumed != 0)
				{
					int position = streamBufferPosition;
					BytesConsumed += 2;
					streamBufferPosition += 2;
					return (short)(streamBuffer[position] << 8 | (streamBuffer[position + 1] & 255));
				}
				return (short)(ReadRawByte() << 8 | (ReadRawByte() & 255));
			}
			else
			{
				if (currentMode == 1 && streamBufferLength - streamBufferPosition >= 2 && SegmentLength - BytesConsumed > 2 && BytesConsumed != 0)
				{
					int position2 = streamBufferPosition;
					BytesConsumed += 2;
					streamBufferPosition += 2;
					return (short)(streamBuffer[position2] & 255 | streamBuffer[position2 + 1] << 8);
				}
				return (short)(ReadRawByte() & 255 | ReadRawByte() << 8);
			}
		}

		internal ushort ReadUInt16()
		{
			// Same byte orders as ReadInt16, but the result stays unsigned: big-endian 0xFF 0xFE
			// gives 65534 instead of -2.
			if (IsBigEndian)
			{
				if (streamBufferLength - streamBufferPosition >= 2 && SegmentLength - BytesConsumed > 2 && BytesConsumed != 0 && currentMode == 1)
				{
					BytesConsumed += 2;
					int high = (streamBuffer[streamBufferPosition++] & 255) << 8;
					return (ushort)(high | (streamBuffer[streamBufferPosition++] & 255));
				}
				return (ushort)((ReadRawByte() & 255) << 8 | (ReadRawByte() & 255));
			}
			else
			{
				if (streamBufferLength - streamBufferPosition >= 2 && SegmentLength - BytesConsumed > 2 && BytesConsumed != 0 && currentMode == 1)
				{
					BytesConsumed += 2;
					int low = streamBuffer[streamBufferPosition++] & 255;
					return (ushort)(low | (streamBuffer[streamBufferPosition++] & 255) << 8);
				}
				return (ushort)(ReadRawByte() & 255 | (ReadRawByte() & 255) << 8);
			}
		}

		internal int ReadInt32()
		{
			int position;
			// The top byte is shifted without a mask, so it lands in the sign bit: big-endian 0x80
			// 0x00 0x00 0x01 gives -2147483647. The additions act like ORs because each byte fills
			// its own 8 bits.
			if (streamBufferLength - streamBufferPosition >= 4 && SegmentLength - BytesConsumed > 4 && BytesConsumed != 0 && currentMode == 1)
			{
				position = streamBufferPosition;
				BytesConsumed += 4;
				streamBufferPosition += 4;
				if (IsBigEndian)
				{
					return (streamBuffer[position] << 24) + ((streamBuffer[position + 1] & 255) << 16) + ((streamBuffer[position + 2] & 255) << 8) + (streamBuffer[position + 3] & 255);
				}
				return (streamBuffer[position] & 255) + ((streamBuffer[position + 1] & 255) << 8) + ((streamBuffer[position + 2] & 255) << 16) + (streamBuffer[position + 3] << 24);
			}
			else
			{
				// The slow path gathers the four bytes in ScratchBuffer through ReadBytesInto,
				// which crosses buffer refills and segment headers, then assembles them the same
				// way.
				ReadBytesInto(ScratchBuffer, 0, 4, true);
				int value;
				if (IsBigEndian)
				{
					value = (ScratchBuffer[0] << 24) + ((ScratchBuffer[1] & 255) << 16) + ((ScratchBuffer[2] & 255) << 8) + (ScratchBuffer[3] & 255);
				}
				else
				{
					value = (ScratchBuffer[0] & 255) + ((ScratchBuffer[1] & 255) << 8) + ((ScratchBuffer[2] & 255) << 16) + (ScratchBuffer[3] << 24);
				}
				return value;
			}
		}

		internal int ReadInt32BigEndian()
		{
			// Always network order regardless of IsBigEndian; 0x00 0x00 0x01 0x00 gives 256.
			if (streamBufferLength - streamBufferPosition >= 4 && SegmentLength - BytesConsumed > 4 && BytesConsumed != 0 && currentMode == 1)
			{
				int position = streamBufferPosition;
				BytesConsumed += 4;
				streamBufferPosition += 4;
				return (streamBuffer[position] << 24) + (streamBuffer[position + 1] << 16) + (streamBuffer[position + 2] << 8) + streamBuffer[position + 3];
			}
			ReadBytesInto(ScratchBuffer, 0, 4, true);
			return (ScratchBuffer[0] << 24) + (ScratchBuffer[1] << 16) + (ScratchBuffer[2] << 8) + ScratchBuffer[3];
		}

		/// <summary>
		/// Returned as a long so all four bytes stay unsigned: 0xFF 0xFF 0xFF 0xFF gives 4294967295
		/// rather than -1. Each byte is masked with a long constant, so the shifts run in 64 bits.
		/// </summary>
		internal long ReadUInt32()
		{
			long value;
			if (streamBufferLength - streamBufferPosition >= 4 && SegmentLength - BytesConsumed > 4 && BytesConsumed != 0 && currentMode == 1)
			{
				BytesConsumed += 4;
				int position = streamBufferPosition;
				streamBufferPosition += 4;
				if (IsBigEndian)
				{
					return ((streamBuffer[position] & 255L) << 24) + ((streamBuffer[position + 1] & 255L) << 16) + ((streamBuffer[position + 2] & 255L) << 8) + (streamBuffer[position + 3] & 255L);
				}
				return (streamBuffer[position] & 255L) + ((streamBuffer[position + 1] & 255L) << 8) + ((streamBuffer[position + 2] & 255L) << 16) + ((streamBuffer[position + 3] & 255L) << 24);
			}
			ReadBytesInto(ScratchBuffer, 0, 4, true);
			if (IsBigEndian)
			{
				value = ((ScratchBuffer[0] & 255L) << 24) + ((ScratchBuffer[1] & 255L) << 16) + ((ScratchBuffer[2] & 255L) << 8) + (ScratchBuffer[3] & 255L);
			}
			else
			{
				value = (ScratchBuffer[0] & 255L) + ((ScratchBuffer[1] & 255L) << 8) + ((ScratchBuffer[2] & 255L) << 16) + ((ScratchBuffer[3] & 255L) << 24);
			}
			return value;
		}

		internal float ReadSingle()
		{
			// There is no in-buffer fast path; the four bytes always pass through ScratchBuffer.
			// They are reversed when the wire order differs from the machine's: big-endian data on
			// a little-endian machine gives false != true, so BitConverter then sees them low byte
			// first.
			ReadBytesInto(ScratchBuffer, 0, 4, true);
			if (!IsBigEndian != BitConverter.IsLittleEndian)
			{
				Array.Reverse(ScratchBuffer, 0, 4);
			}
			return BitConverter.ToSingle(ScratchBuffer, 0);
		}

		internal long ReadInt64()
		{
			int high;
			int low;
			// The value is built as two signed 32-bit halves, in the order IsBigEndian names.
			if (streamBufferLength - streamBufferPosition >= 8 && SegmentLength - BytesConsumed > 8 && BytesConsumed != 0 && currentMode == 1)
			{
				int position = streamBufferPosition;
				BytesConsumed += 8;
				streamBufferPosition += 8;
				if (IsBigEndian)
				{
					high = (streamBuffer[position] << 24) + ((streamBuffer[position + 1] & 255) << 16) + ((streamBuffer[position + 2] & 255) << 8) + (streamBuffer[position + 3] & 255);
					low = (streamBuffer[position + 4] << 24) + ((streamBuffer[position + 5] & 255) << 16) + ((streamBuffer[position + 6] & 255) << 8) + (streamBuffer[position + 7] & 255);
				}
				else
				{
					low = (streamBuffer[position] & 255) + ((streamBuffer[position + 1] & 255) << 8) + ((streamBuffer[position + 2] & 255) << 16) + (streamBuffer[position + 3] << 24);
					high = (streamBuffer[position + 4] & 255) + ((streamBuffer[position + 5] & 255) << 8) + ((streamBuffer[position + 6] & 255) << 16) + (streamBuffer[position + 7] << 24);
				}
			}
			else
			{
				ReadBytesInto(ScratchBuffer, 0, 8, true);
				if (IsBigEndian)
				{
					high = (ScratchBuffer[0] << 24) + ((ScratchBuffer[1] & 255) << 16) + ((ScratchBuffer[2] & 255) << 8) + (ScratchBuffer[3] & 255);
					low = (ScratchBuffer[4] << 24) + ((ScratchBuffer[5] & 255) << 16) + ((ScratchBuffer[6] & 255) << 8) + (ScratchBuffer[7] & 255);
				}
				else
				{
					low = (ScratchBuffer[0] & 255) + ((ScratchBuffer[1] & 255) << 8) + ((ScratchBuffer[2] & 255) << 16) + (ScratchBuffer[3] << 24);
					high = (ScratchBuffer[4] & 255) + ((ScratchBuffer[5] & 255) << 8) + ((ScratchBuffer[6] & 255) << 16) + (ScratchBuffer[7] << 24);
				}
			}
			// The low half is masked to 32 unsigned bits before adding, or its sign would borrow
			// from the high half: high 0 and low 0xFFFFFFFF give 4294967295, not -1.
			return ((long)high << 32) + (low & 4294967295L);
		}

		internal long ReadInt64BigEndian()
		{
			int high;
			int low;
			// Same assembly as ReadInt64, but fixed to network order regardless of IsBigEndian.
			if (streamBufferLength - streamBufferPosition >= 8 && SegmentLength - BytesConsumed > 8 && BytesConsumed != 0 && currentMode == 1)
			{
				int position = streamBufferPosition;
				BytesConsumed += 8;
				streamBufferPosition += 8;
				high = (streamBuffer[position] << 24) + ((streamBuffer[position + 1] & 255) << 16) + ((streamBuffer[position + 2] & 255) << 8) + (streamBuffer[position + 3] & 255);
				low = (streamBuffer[position + 4] << 24) + ((streamBuffer[position + 5] & 255) << 16) + ((streamBuffer[position + 6] & 255) << 8) + (streamBuffer[position + 7] & 255);
			}
			else
			{
				ReadBytesInto(ScratchBuffer, 0, 8, true);
				high = (ScratchBuffer[0] << 24) + ((ScratchBuffer[1] & 255) << 16) + ((ScratchBuffer[2] & 255) << 8) + (ScratchBuffer[3] & 255);
				low = (ScratchBuffer[4] << 24) + ((ScratchBuffer[5] & 255) << 16) + ((ScratchBuffer[6] & 255) << 8) + (ScratchBuffer[7] & 255);
			}
			return ((long)high << 32) + (low & 4294967295L);
		}

		internal double ReadDouble()
		{
			// As in ReadSingle, the eight bytes are reversed when the wire order and the machine's
			// differ.
			ReadBytesInto(ScratchBuffer, 0, 8, true);
			if (!IsBigEndian != BitConverter.IsLittleEndian)
			{
				Array.Reverse(ScratchBuffer, 0, 8);
			}
			return BitConverter.ToDouble(ScratchBuffer, 0);
		}

		internal string ReadString(int length)
		{
			// Trailing zero bytes are dropped before decoding with TextEncoding, so "AB" padded
			// with two zeros to 4 bytes decodes from 2 bytes, and an all-zero field gives an empty
			// string. ScratchBuffer grows to the longest length seen and keeps that size.
			if (length == 0)
			{
				return string.Empty;
			}
			if (length > ScratchBuffer.Length)
			{
				ScratchBuffer = new byte[length];
			}
			int count;
			if (streamBufferLength - streamBufferPosition >= length && SegmentLength - BytesConsumed > length && BytesConsumed != 0 && currentMode == 1)
			{
				Array.Copy(streamBuffer, streamBufferPosition, ScratchBuffer, 0, length);
				BytesConsumed += length;
				streamBufferPosition += length;
				count = length;
			}
			else
			{
				count = ReadBytesInto(ScratchBuffer, 0, length, true);
			}
			while (count > 0 && ScratchBuffer[count - 1] == 0)
			{
				count--;
			}
			return TextEncoding.GetString(ScratchBuffer, 0, count);
		}

		internal string ReadStringWithEncoding(int length, Encoding encoding)
		{
			// When the bytes sit inside the stream buffer and the segment, they decode in place
			// with no copy and no trimming; only the copied path drops trailing zero bytes.
			if (length == 0)
			{
				return string.Empty;
			}
			int count;
			if (streamBufferLength - streamBufferPosition >= length && SegmentLength - BytesConsumed > length && BytesConsumed != 0 && currentMode == 1)
			{
				count = length;
				string text = encoding.GetString(streamBuffer, streamBufferPosition, count);
				BytesConsumed += length;
				streamBufferPosition += length;
				return text;
			}
			if (length > ScratchBuffer.Length)
			{
				ScratchBuffer = new byte[length];
			}
			int read = ReadBytesInto(ScratchBuffer, 0, length, true);
			while (read > 0 && ScratchBuffer[read - 1] == 0)
			{
				read--;
			}
			return encoding.GetString(ScratchBuffer, 0, read);
		}

		internal void DrainChain()
		{
			// Flush resets the counters and StartChain reads the next bytes from the socket. The
			// loop then reads each header and skips its segment for as long as the last header
			// carried chain bits. A 2-byte continuation header keeps its segment's first chain
			// bits, since it overwrites only two bytes of headerBuffer. The closing Flush drops
			// whatever of the final piece is still in the stream buffer.
			Flush();
			StartChain();
			while (IsChained)
			{
				ReadHeader(false);
				Skip(SegmentLength - BytesConsumed);
				ResetSegment();
			}
			Flush();
		}

		internal void Flush()
		{
			FlushPending(false);
		}

		internal void Close()
		{
			// Flush comes first so no counters point into the stream buffer once ReturnBuffer
			// hands it back to the connection; the queue and the socket are closed after that.
			Flush();
			if (readAheadBuffer != null)
			{
				readAheadBuffer.close();
				readAheadBuffer = null;
			}
			if (streamBuffer != null)
			{
				Connection.ReturnBuffer(streamBuffer);
				streamBuffer = null;
			}
			tcpClient.Close();
			tcpClient = null;
			isClosed = true;
		}

		internal void StartChain()
		{
			// Each call counts one server round trip in the connection's statistics, when they
			// exist.
			if (Connection.Statistics != null)
			{
				Connection.Statistics.ServerRoundTrips++;
			}
			if (streamBuffer == null)
			{
				streamBuffer = Connection.RentBuffer();
			}
			// BytesConsumed 0 makes the first read parse a header, and IsChained true keeps
			// FillStreamBuffer from reporting no more data before that header has been seen.
			BytesConsumed = 0;
			IsChained = true;
			SegmentLength = 0;
			HasPendingEnd = false;
			streamBufferPosition = 0;
			// This read ignores the read-ahead queue and waits for the reply's first bytes, at
			// most readBufferSize of them.
			streamBufferLength = ReadFromNetwork(streamBuffer, 0, readBufferSize);
			if (streamBufferLength == -1)
			{
				IsChained = false;
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.END_OF_STREAM).Message);
			}
		}

		private void RefillStreamBuffer()
		{
			// Bytes queued by ReadAhead left the socket earlier, so they are served before
			// anything newer from the network to keep the stream in order. Either way the buffer
			// restarts at index 0, so this runs only once its old contents are used up.
			if (readAheadBuffer != null && readAheadBuffer.numBufferedBytes() > 0)
			{
				streamBufferLength = readAheadBuffer.read(streamBuffer, 0, readBufferSize);
				streamBufferPosition = 0;
				return;
			}
			int read = ReadFromNetwork(streamBuffer, 0, readBufferSize);
			streamBufferLength = read;
			streamBufferPosition = 0;
			if (read == -1)
			{
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ).Message);
			}
		}

		private void FillStreamBuffer(int minimum, bool fromNetwork)
		{
			// fromNetwork true skips the read-ahead queue. Otherwise queued bytes come first, and
			// this branch returns whatever the queue gives without checking minimum.
			if (!fromNetwork && readAheadBuffer != null && readAheadBuffer.numBufferedBytes() > 0)
			{
				streamBufferLength = readAheadBuffer.read(streamBuffer, 0, readBufferSize);
				streamBufferPosition = 0;
				return;
			}
			// No continuation, no chain bits and a used-up segment mean nothing more belongs to
			// the reply, so this is reported as no more data instead of waiting on the socket.
			if (!IsMoreSegments && !IsChained && BytesConsumed == SegmentLength)
			{
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ).Message);
			}
			int read = ReadFromNetwork(streamBuffer, 0, readBufferSize);
			streamBufferLength = read;
			// The loop keeps reading until at least `minimum` bytes are buffered, so the caller's
			// second Array.Copy has enough data, or until a read returns -1.
			while (read != -1 && streamBufferLength < minimum)
			{
				read = ReadFromNetwork(streamBuffer, streamBufferLength, readBufferSize - streamBufferLength);
				streamBufferLength += read;
			}
			streamBufferPosition = 0;
			if (read == -1)
			{
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.END_OF_STREAM).Message);
			}
		}

		internal byte ReadRawByte()
		{
			switch (currentMode)
			{
			case 1:
				// BytesConsumed 0 means the next stream byte starts a header. If that header is
				// encrypted, DecryptSegment has switched to mode 2, and the byte then comes from
				// the plaintext.
				if (BytesConsumed == 0)
				{
					ReadHeader(false);
					if (currentMode != 1)
					{
						return ReadRawByte();
					}
				}
				if (streamBufferPosition == streamBufferLength)
				{
					RefillStreamBuffer();
				}
				// Counting before the reset lets the byte that ends a segment clear the counters
				// at once, so the next read starts with a header; ResetSegment leaves the position
				// that is incremented afterward untouched.
				BytesConsumed++;
				if (BytesConsumed == SegmentLength)
				{
					ResetSegment();
				}
				return streamBuffer[streamBufferPosition++];
			case 2:
				// The decrypted data is used up, so the reader goes back to stream mode with the
				// segment cleared, and the next byte comes after the next header.
				if (bufferedPosition == bufferedLength)
				{
					currentMode = 1;
					ResetSegment();
					return ReadRawByte();
				}
				BytesConsumed++;
				return bufferedData[bufferedPosition++];
			case 3:
				// Block bytes are not counted in BytesConsumed. The mode returns to PreviousMode
				// as the last byte is taken, so the following read already uses that mode.
				if (blockPosition == blockLength)
				{
					throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ).Message);
				}
				if (blockPosition + 1 == blockLength)
				{
					currentMode = PreviousMode;
				}
				return blockBuffer[blockPosition++];
			default:
				// An unknown mode yields 0.
				return 0;
			}
		}

		internal int ReadBytesInto(byte[] buffer, int offset, int count, bool handleHeaders)
		{
			// Returns count, or 0 for a count of zero or less; a shortfall ends in an exception
			// from the block check or a buffer fill, not in a smaller result.
			if (count <= 0)
			{
				return 0;
			}
			int chunk = 0;
			int remaining = 0;
			int mode = currentMode;
			if (mode != 1)
			{
				if (mode != 2)
				{
					if (mode == 3)
					{
						// A block read must fit in what the block holds, because a block is never
						// refilled.
						if (blockPosition + count > blockLength)
						{
							throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ).Message);
						}
						chunk = Math.Min(count, blockLength - blockPosition);
						Array.Copy(blockBuffer, blockPosition, buffer, offset, chunk);
						blockPosition += chunk;
						if (blockPosition == blockLength)
						{
							currentMode = PreviousMode;
						}
					}
				}
				else
				{
					if (bufferedPosition == bufferedLength)
					{
						// The plaintext is used up, so the reader goes back to stream mode; with
						// handleHeaders false the segment counters stay as they are.
						currentMode = 1;
						if (handleHeaders)
						{
							ResetSegment();
						}
						return ReadBytesInto(buffer, offset, count, handleHeaders);
					}
					// Whatever the plaintext lacks is read from the following segments by the
					// recursive call.
					chunk = Math.Min(count, bufferedLength - bufferedPosition);
					Array.Copy(bufferedData, bufferedPosition, buffer, offset, chunk);
					bufferedPosition += chunk;
					BytesConsumed += chunk;
					if (chunk < count)
					{
						chunk += ReadBytesInto(buffer, offset + chunk, count - chunk, handleHeaders);
					}
					return chunk;
				}
			}
			else
			{
				remaining = count;
				while (remaining > 0)
				{
					// Each pass handles at most the rest of one segment. Example: SegmentLength
					// 100, BytesConsumed 90 and count 25 copy 10 bytes and reset the segment; the
					// next pass reads the next header and copies 15 from it.
					if (BytesConsumed == 0 && handleHeaders)
					{
						ReadHeader(false);
						if (currentMode != 1)
						{
							// A header that switched to decrypted data leaves the rest to the new
							// mode; the result adds the bytes already copied.
							return count - remaining + ReadBytesInto(buffer, offset, remaining, handleHeaders);
						}
					}
					if (remaining <= SegmentLength - BytesConsumed)
					{
						chunk = remaining;
					}
					else
					{
						chunk = SegmentLength - BytesConsumed;
					}
					if (streamBufferLength - streamBufferPosition >= chunk)
					{
						Array.Copy(streamBuffer, streamBufferPosition, buffer, offset, chunk);
						streamBufferPosition += chunk;
						BytesConsumed += chunk;
						remaining -= chunk;
						offset += chunk;
					}
					else
					{
						// Data is split across the buffer end. The buffered tail is copied first,
						// because refilling overwrites streamBuffer from index 0; more than the
						// buffer holds comes a buffer at a time.
						int inBuffer = streamBufferLength - streamBufferPosition;
						Array.Copy(streamBuffer, streamBufferPosition, buffer, offset, inBuffer);
						// Example: with readBufferSize 1000, 100 bytes left in the buffer and a
						// chunk of 3000, this pass copies 100 + 1000 = 1100 bytes, and the loop
						// takes the remaining 1900 afterward.
						chunk = inBuffer + Math.Min(chunk - inBuffer, readBufferSize);
						FillStreamBuffer(chunk - inBuffer, false);
						Array.Copy(streamBuffer, streamBufferPosition, buffer, offset + inBuffer, chunk - inBuffer);
						streamBufferPosition += chunk - inBuffer;
						BytesConsumed += chunk;
						remaining -= chunk;
						offset += chunk;
					}
					if (BytesConsumed == SegmentLength && handleHeaders)
					{
						ResetSegment();
					}
				}
			}
			return count;
		}

		internal int SkipAll()
		{
			// Returns the data bytes skipped, headers excluded: the rest of the current segment
			// plus every continuation after it. Example: 40 bytes left, then one 2-byte header
			// with SegmentLength 102, skip 40 + 100 = 140. It returns 0 at once when the current
			// segment is already used up.
			if (SegmentLength - BytesConsumed == 0)
			{
				return 0;
			}
			int skipped = SegmentLength - BytesConsumed;
			Skip(SegmentLength - BytesConsumed);
			ResetSegment();
			while (IsMoreSegments || HasPendingEnd)
			{
				ReadHeader(false);
				skipped += SegmentLength - BytesConsumed;
				Skip(SegmentLength - BytesConsumed);
				ResetSegment();
			}
			return skipped;
		}

		internal void Skip(int count)
		{
			// Moves past count data bytes without copying, going through the same modes, headers
			// and segment ends as ReadBytesInto with handleHeaders on.
			if (count <= 0)
			{
				return;
			}
			int mode = currentMode;
			if (mode != 1)
			{
				if (mode != 2)
				{
					if (mode != 3)
					{
						return;
					}
					if (blockPosition + count > blockLength)
					{
						throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ).Message);
					}
					blockPosition += count;
					if (blockPosition == blockLength)
					{
						currentMode = PreviousMode;
						return;
					}
				}
				else
				{
					if (bufferedPosition == bufferedLength)
					{
						currentMode = 1;
						ResetSegment();
						Skip(count);
						return;
					}
					int chunk = Math.Min(count, bufferedLength - bufferedPosition);
					bufferedPosition += chunk;
					BytesConsumed += chunk;
					if (chunk < count)
					{
						Skip(count - chunk);
					}
				}
			}
			else if (BytesConsumed + count <= SegmentLength && streamBufferPosition + count <= streamBufferLength)
			{
				streamBufferPosition += count;
				BytesConsumed += count;
				if (BytesConsumed == SegmentLength)
				{
					ResetSegment();
					return;
				}
			}
			else
			{
				int remaining = count;
				int chunk = 0;
				while (remaining > 0)
				{
					if (BytesConsumed == 0)
					{
						ReadHeader(false);
						if (currentMode != 1)
						{
							// The mode changed after the header was read. The remaining count is
							// skipped in the new mode.
							Skip(remaining);
							return;
						}
					}
					if (remaining <= SegmentLength - BytesConsumed)
					{
						chunk = remaining;
					}
					else
					{
						chunk = SegmentLength - BytesConsumed;
					}
					if (streamBufferLength - streamBufferPosition >= chunk)
					{
						streamBufferPosition += chunk;
						BytesConsumed += chunk;
						remaining -= chunk;
					}
					else
					{
						int inBuffer = streamBufferLength - streamBufferPosition;
						// Unlike a read, skipping needs no copy of the buffered tail before the
						// fill; the fill only has to supply the chunk's missing bytes.
						FillStreamBuffer(chunk - inBuffer, false);
						streamBufferPosition += chunk - inBuffer;
						BytesConsumed += chunk;
						remaining -= chunk;
					}
					if (BytesConsumed == SegmentLength)
					{
						ResetSegment();
					}
				}
			}
		}

		internal byte PeekByte(int offset)
		{
			switch (currentMode)
			{
			case 1:
				// Looks ahead without consuming. An empty stream buffer is refilled first, which
				// loses nothing since its bytes are all used. The byte must then lie within what
				// the buffer holds, so a peek cannot reach bytes still on the socket.
				if (streamBufferPosition == streamBufferLength)
				{
					RefillStreamBuffer();
				}
				if (streamBufferPosition + offset > streamBufferLength)
				{
					throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.PEEK_EXCEEDS_INTERNAL_BUFFLEN).Message);
				}
				return streamBuffer[streamBufferPosition + offset];
			case 2:
				if (bufferedPosition + offset > bufferedLength)
				{
					throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.PEEK_EXCEEDS_INTERNAL_BUFFLEN).Message);
				}
				return bufferedData[bufferedPosition + offset];
			case 3:
				if (blockPosition + offset > blockLength)
				{
					throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.PEEK_EXCEEDS_INTERNAL_BUFFLEN).Message);
				}
				return blockBuffer[blockPosition + offset];
			default:
				return 0;
			}
		}

		internal int PeekLength()
		{
			// The next segment's header starts after what is left of the current one; its first
			// two bytes give a 15-bit length, with the continuation bit masked off. In mode 2 the
			// decrypted segment has already left the stream buffer, so that header sits at the
			// current position.
			int position = streamBufferPosition + (SegmentLength - BytesConsumed);
			if (currentMode == 2)
			{
				position = streamBufferPosition;
			}
			if (position + 2 <= streamBufferLength)
			{
				return (streamBuffer[position] & 127) << 8 | streamBuffer[position + 1] & 255;
			}
			// When the header is not in the buffer, the result is instead the count of bytes
			// queued from the socket, or 0 if none.
			if (readAheadBuffer == null)
			{
				ReadAhead();
				if (readAheadBuffer != null)
				{
					return readAheadBuffer.numBufferedBytes();
				}
				return 0;
			}
			else
			{
				return readAheadBuffer.numBufferedBytes();
			}
		}

		internal byte[] GetHeader()
		{
			// The live buffer is returned, so its bytes change with the next ReadHeader; a 2-byte
			// header changes only the first two.
			return headerBuffer;
		}

		internal void ReadHeader(bool fromNetwork)
		{
			// Whether the previous header flagged continuation decides the size: a continuation
			// carries only the 2-byte length, anything else the full 6 bytes.
			if (!IsMoreSegments)
			{
				headerLength = 6;
			}
			else
			{
				headerLength = 2;
			}
			if (streamBufferLength - streamBufferPosition >= headerLength)
			{
				if (headerLength == 6)
				{
					headerBuffer[0] = streamBuffer[streamBufferPosition];
					headerBuffer[1] = streamBuffer[streamBufferPosition + 1];
					headerBuffer[2] = streamBuffer[streamBufferPosition + 2];
					headerBuffer[3] = streamBuffer[streamBufferPosition + 3];
					headerBuffer[4] = streamBuffer[streamBufferPosition + 4];
					headerBuffer[5] = streamBuffer[streamBufferPosition + 5];
				}
				else
				{
					headerBuffer[0] = streamBuffer[streamBufferPosition];
					headerBuffer[1] = streamBuffer[streamBufferPosition + 1];
				}
				streamBufferPosition += headerLength;
			}
			else
			{
				// The header bytes already buffered are saved first, because the fill rewrites the
				// stream buffer from index 0.
				partialHeaderLength = streamBufferLength - streamBufferPosition;
				Array.Copy(streamBuffer, streamBufferPosition, headerBuffer, 0, partialHeaderLength);
				FillStreamBuffer(headerLength - partialHeaderLength, fromNetwork);
				Array.Copy(streamBuffer, streamBufferPosition, headerBuffer, partialHeaderLength, headerLength - partialHeaderLength);
				streamBufferPosition += headerLength - partialHeaderLength;
			}
			if (Connection.Statistics != null)
			{
				Connection.Statistics.PacketsReceived++;
			}
			// Example: bytes 0x80 0x10 give SegmentLength 16, header included, with continuation
			// flagged. After a 2-byte header, bytes 2 to 5 of headerBuffer still hold the previous
			// full header, so isEncrypted, IsChained and CorrelationId repeat that header's
			// values.
			SegmentLength = (headerBuffer[0] & 127) << 8 | (headerBuffer[1] & 255);
			IsMoreSegments = ((headerBuffer[0] & 128) != 0);
			isEncrypted = ((headerBuffer[3] & 15) == 4);
			IsChained = ((headerBuffer[3] & 240) != 0);
			CorrelationId = (ushort)(headerBuffer[4] << 8 | headerBuffer[5]);
			// A 2-byte header without its own continuation bit is the last piece of a continued
			// segment.
			HasPendingEnd = (!IsMoreSegments && headerLength == 2);
			// BytesConsumed includes the header, so the data left is SegmentLength minus
			// BytesConsumed.
			BytesConsumed = headerLength;
			// With fromNetwork true an encrypted segment is not decrypted and stays in stream
			// mode.
			if (isEncrypted && !fromNetwork)
			{
				DecryptSegment();
			}
		}

		/// <summary>
		/// An encrypted segment (the header's type 4): the bytes after its header, encrypted with
		/// the session's DES cipher as the writer encrypts what follows the 6-byte header
		/// (PacketWriter.EndCompressedBlock), are read whole and decrypted, and the reader then
		/// serves the plaintext (mode 2) as this segment's data.
		/// </summary>
		private void DecryptSegment()
		{
			// The cipher text is copied out a buffer at a time with refills, so a segment longer
			// than the stream buffer still decrypts whole.
			int cipherLength = SegmentLength - headerLength;
			byte[] cipher = new byte[cipherLength];
			int copied = 0;
			while (copied < cipherLength)
			{
				if (streamBufferPosition == streamBufferLength)
				{
					RefillStreamBuffer();
				}
				int chunk = Math.Min(cipherLength - copied, streamBufferLength - streamBufferPosition);
				Array.Copy(streamBuffer, streamBufferPosition, cipher, copied, chunk);
				streamBufferPosition += chunk;
				copied += chunk;
			}
			bufferedData = Connection.Crypto.Decryptor.TransformFinalBlock(cipher, 0, cipherLength);
			bufferedPosition = 0;
			bufferedLength = bufferedData.Length;
			// SegmentLength is rebuilt from the plaintext length, which can differ from the cipher
			// text's. Example: 64 cipher bytes after a 6-byte header that decrypt to 60 give
			// SegmentLength 66. BytesConsumed stays at the header length, so mode 2 reads count
			// against the plaintext.
			SegmentLength = headerLength + bufferedLength;
			currentMode = 2;
		}

		protected void ResetSegment()
		{
			// CorrelationId MaxValue marks that no segment is open. IsMoreSegments and IsChained
			// are kept, so the next ReadHeader knows whether a 2-byte continuation follows and
			// chain loops still see the last header's bits. Mode 3 is kept because a block has no
			// segment; mode 2 ends with its segment.
			BytesConsumed = 0;
			SegmentLength = 0;
			CorrelationId = ushort.MaxValue;
			if (HasPendingEnd)
			{
				HasPendingEnd = false;
			}
			if (currentMode == 2)
			{
				currentMode = 1;
			}
		}

		internal void Unread(int count)
		{
			// Steps back count bytes in the active buffer and in BytesConsumed with no bound
			// check, so it can only return to bytes still held in that buffer, not ones before a
			// refill or a segment reset.
			int mode = currentMode;
			if (mode != 1)
			{
				if (mode != 2)
				{
					if (mode == 3)
					{
						blockPosition -= count;
					}
				}
				else
				{
					bufferedPosition -= count;
				}
			}
			else
			{
				streamBufferPosition -= count;
			}
			BytesConsumed -= count;
		}

		internal string ReadStringWithSeparators(int length, bool doubleNullTerminated)
		{
			if (length == 0)
			{
				return string.Empty;
			}
			if (length > ScratchBuffer.Length)
			{
				ScratchBuffer = new byte[length];
			}
			// Trailing zero bytes are dropped, but the loop stops before byte 0, so an all-zero
			// field keeps one byte.
			int read = ReadBytesInto(ScratchBuffer, 0, length, true);
			int end = read;
			for (int index = read - 1; index > 0; index--)
			{
				if (ScratchBuffer[index] != 0)
				{
					break;
				}
				end--;
			}
			// On AS400 the text ends at its first zero byte or, with doubleNullTerminated, before
			// the first of two adjacent zeros: bytes A B 0 C 0 0 keep A B 0 C.
			if (Connection.Platform == DRDAPlatform.AS400)
			{
				bool previousWasNull = false;
				for (int index = 0; index < read; index++)
				{
					if (ScratchBuffer[index] == 0)
					{
						if (doubleNullTerminated)
						{
							if (previousWasNull)
							{
								end = index - 1;
								break;
							}
							previousWasNull = true;
						}
						else
						{
							end = index;
							break;
						}
					}
					else
					{
						previousWasNull = false;
					}
				}
			}
			// charBuffer is reused and grows to at least end characters.
			if (charBuffer == null || end > charBuffer.Length)
			{
				charBuffer = new char[Math.Max(128, end)];
			}
			int charCount = 0;
			int start = 0;
			// Each 0xFF byte becomes the character U+00FF directly instead of going through
			// TextEncoding, and the text between markers decodes piece by piece: bytes X 0xFF Y
			// give X decoded, U+00FF, then Y decoded. The search covers the whole scratch buffer,
			// so a marker at or past end stops the loop.
			int marker = Array.IndexOf<byte>(ScratchBuffer, 255, start);
			if (marker >= end)
			{
				marker = -1;
			}
			while (marker != -1)
			{
				int chars = TextEncoding.GetChars(ScratchBuffer, start, marker - start, charBuffer, charCount);
				start = marker + 1;
				charCount += chars;
				charBuffer[charCount++] = 'ÿ';
				marker = Array.IndexOf<byte>(ScratchBuffer, 255, start);
				if (marker >= end)
				{
					break;
				}
			}
			int lastChars = TextEncoding.GetChars(ScratchBuffer, start, end - start, charBuffer, charCount);
			charCount += lastChars;
			return new string(charBuffer, 0, charCount);
		}

		internal decimal ReadPackedDecimalLeadSign(int length, int scale)
		{
			// One digit per byte, from its low nibble; the sign is the last byte's high nibble,
			// and 11 or 13 means negative. Example: 0xF1 0xF2 0xD3 with scale 2 give digits 123
			// and sign 13, so -1.23.
			bool negative = false;
			if (length > packedBuffer.Length)
			{
				packedBuffer = new byte[length];
			}
			ReadBytes(packedBuffer, 0, length);
			byte sign = (byte)(packedBuffer[length - 1] >> 4);
			if (sign == 11 || sign == 13)
			{
				negative = true;
			}
			decimal result;
			// Above 19 bytes the sum runs in decimal, below in a long. Each digit is multiplied by
			// 10 once per place counted from the end.
			if (length > 19)
			{
				decimal value = 0m;
				decimal digit = default(decimal);
				int power = 0;
				for (int i = length - 1; i >= 0; i--)
				{
					digit = (decimal)(packedBuffer[i] & 15);
					for (int j = 0; j < power; j++)
					{
						digit *= new decimal(10);
					}
					power++;
					value += digit;
				}
				// GetBits yields the three 32-bit words of the integer sum; rebuilding the decimal
				// with the sign and scale places the decimal point without any division.
				int[] bits = decimal.GetBits(value);
				result = new decimal(bits[0], bits[1], bits[2], negative, (byte)scale);
			}
			else
			{
				long digit = 0L;
				long value = 0L;
				int power = 0;
				for (int k = length - 1; k >= 0; k--)
				{
					digit = packedBuffer[k] & 15;
					for (int l = 0; l < power; l++)
					{
						digit *= 10L;
					}
					power++;
					value += digit;
				}
				// The sum is never negative, so it splits into the low and middle words, and the
				// high word is 0.
				decimalBits[0] = (int)(value & 4294967295L);
				decimalBits[1] = (int)(value >> 32);
				decimalBits[2] = 0;
				result = new decimal(decimalBits[0], decimalBits[1], decimalBits[2], negative, (byte)scale);
			}
			return result;
		}

		internal decimal ReadPackedDecimal(int length, int scale)
		{
			// Two digits per byte, high nibble first. The last byte holds one digit in its high
			// nibble and the sign in its low nibble. Example: 0x12 0x3D with scale 1: the last
			// byte gives 3 and sign 13, then 2 × 10 and 1 × 100 make 123, returned as -12.3.
			bool negative = false;
			if (length > packedBuffer.Length)
			{
				packedBuffer = new byte[length];
			}
			ReadBytes(packedBuffer, 0, length);
			byte sign = (byte)(packedBuffer[length - 1] & 15);
			if (sign == 11 || sign == 13)
			{
				negative = true;
			}
			decimal result;
			// Above 10 bytes the sum runs in decimal, otherwise in a long; each byte adds two
			// places of weight.
			if (length > 10)
			{
				decimal value = (decimal)(packedBuffer[length - 1] >> 4);
				decimal digit = default(decimal);
				int power = 1;
				for (int i = length - 2; i >= 0; i--)
				{
					digit = (decimal)(packedBuffer[i] & 15);
					for (int j = 0; j < power; j++)
					{
						digit *= new decimal(10);
					}
					power++;
					value += digit;
					digit = (decimal)(packedBuffer[i] >> 4);
					for (int k = 0; k < power; k++)
					{
						digit *= new decimal(10);
					}
					power++;
					value += digit;
				}
				int[] bits = decimal.GetBits(value);
				result = new decimal(bits[0], bits[1], bits[2], negative, (byte)scale);
			}
			else
			{
				long digit = 0L;
				long value = packedBuffer[length - 1] >> 4;
				int power = 1;
				for (int l = length - 2; l >= 0; l--)
				{
					digit = packedBuffer[l] & 15;
					for (int m = 0; m < power; m++)
					{
						digit *= 10L;
					}
					power++;
					value += digit;
					digit = packedBuffer[l] >> 4;
					for (int n = 0; n < power; n++)
					{
						digit *= 10L;
					}
					power++;
					value += digit;
				}
				decimalBits[0] = (int)(value & 4294967295L);
				decimalBits[1] = (int)(value >> 32);
				decimalBits[2] = 0;
				result = new decimal(decimalBits[0], decimalBits[1], decimalBits[2], negative, (byte)scale);
			}
			return result;
		}

		internal DateTime ReadDate(Encoding encoding)
		{
			// A 10-character date in one of three layouts, chosen by its third character: '/'
			// means MM/DD/YYYY, '.' means DD.MM.YYYY, and anything else is read as YYYY-MM-DD with
			// any separators. Non-digits throw from Convert, and impossible dates throw from the
			// DateTime constructor.
			string value = ReadStringWithEncoding(10, encoding);
			int year;
			int month;
			int day;
			if (value.Substring(2, 1).Equals("/"))
			{
				year = Convert.ToInt32(value.Substring(6, 4), CultureInfo.InvariantCulture);
				month = Convert.ToInt32(value.Substring(0, 2), CultureInfo.InvariantCulture);
				day = Convert.ToInt32(value.Substring(3, 2), CultureInfo.InvariantCulture);
			}
			else if (value.Substring(2, 1).Equals("."))
			{
				year = Convert.ToInt32(value.Substring(6, 4), CultureInfo.InvariantCulture);
				month = Convert.ToInt32(value.Substring(3, 2), CultureInfo.InvariantCulture);
				day = Convert.ToInt32(value.Substring(0, 2), CultureInfo.InvariantCulture);
			}
			else
			{
				year = Convert.ToInt32(value.Substring(0, 4), CultureInfo.InvariantCulture);
				month = Convert.ToInt32(value.Substring(5, 2), CultureInfo.InvariantCulture);
				day = Convert.ToInt32(value.Substring(8, 2), CultureInfo.InvariantCulture);
			}
			return new DateTime(year, month, day);
		}

		internal TimeSpan ReadTime(Encoding encoding)
		{
			// An 8-character time. The separator is ':' unless the text has none, in which case it
			// is '.'. When the sixth character is the separator the layout is HH:MM:SS; otherwise
			// it is HH:MM with AM or PM at positions 6 and 7, and the seconds are 0.
			string value = ReadStringWithEncoding(8, encoding);
			string text = ":";
			if (value.IndexOf(text) == -1)
			{
				text = ".";
			}
			if (value.Substring(5, 1).Equals(text))
			{
				int hours = Convert.ToInt32(value.Substring(0, 2), CultureInfo.InvariantCulture);
				int minutes = Convert.ToInt32(value.Substring(3, 2), CultureInfo.InvariantCulture);
				int seconds = Convert.ToInt32(value.Substring(6, 2), CultureInfo.InvariantCulture);
				return new TimeSpan(hours, minutes, seconds);
			}
			int hours2 = Convert.ToInt32(value.Substring(0, 2), CultureInfo.InvariantCulture);
			int minutes2 = Convert.ToInt32(value.Substring(3, 2), CultureInfo.InvariantCulture);
			int seconds2 = 0;
			// Hour 12 AM maps to hour 0, so 12:30 AM is 00:30. Hour 12 PM stays 12, so 12:30 PM
			// is 12:30.
			if (hours2 == 12)
			{
				if (value.Substring(6, 2).Equals("AM"))
				{
					hours2 = 0;
				}
			}
			else if (value.Substring(6, 2).Equals("PM"))
			{
				// Example: "01:30 PM" becomes 13:30, while an AM hour other than 12 is kept as it
				// is.
				hours2 += 12;
			}
			return new TimeSpan(hours2, minutes2, seconds2);
		}

		internal DateTime ReadTimestamp(Encoding encoding)
		{
			// Exactly 26 characters are needed, in the layout YYYY-MM-DD-HH.MM.SS plus six
			// fraction digits; the separators are not checked.
			if (ReadChars(timestampChars, 26, encoding) != 26)
			{
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR).Message);
			}
			// Each digit is its character's low 4 bits, which works because '0' to '9' are U+0030
			// to U+0039.
			int year = (timestampChars[0] & 15) * 1000 + (timestampChars[1] & 15) * 100 + (timestampChars[2] & 15) * 10 + (timestampChars[3] & 15);
			int month = (timestampChars[5] & 15) * 10 + (timestampChars[6] & 15);
			int day = (timestampChars[8] & 15) * 10 + (timestampChars[9] & 15);
			int hour = (timestampChars[11] & 15) * 10 + (timestampChars[12] & 15);
			int minute = (timestampChars[14] & 15) * 10 + (timestampChars[15] & 15);
			int second = (timestampChars[17] & 15) * 10 + (timestampChars[18] & 15);
			// The six fraction digits are microseconds of 10 ticks each, so the first weighs
			// 1000000 ticks: ".123456" adds 1234560 ticks.
			long ticks = (timestampChars[20] & 15L) * 1000000L + (timestampChars[21] & 15L) * 100000L + (timestampChars[22] & 15L) * 10000L + (timestampChars[23] & 15L) * 1000L + (timestampChars[24] & 15L) * 100L + (timestampChars[25] & 15L) * 10L;
			return new DateTime(year, month, day, hour, minute, second).AddTicks(ticks);
		}

		internal int ReadChars(char[] destination, int length, Encoding encoding)
		{
			// Decodes length bytes into destination from index 0 and returns the number of chars;
			// a null encoding means TextEncoding. Trailing zero bytes are dropped, byte 0
			// excepted. A destination shorter than length throws before any byte is read.
			Encoding actualEncoding = encoding;
			if (length == 0)
			{
				return 0;
			}
			if (destination == null || destination.Length < length)
			{
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR).Message);
			}
			if (actualEncoding == null)
			{
				actualEncoding = TextEncoding;
			}
			if (length > ScratchBuffer.Length)
			{
				ScratchBuffer = new byte[length];
			}
			int read = ReadBytesInto(ScratchBuffer, 0, length, true);
			int end = read;
			for (int i = read - 1; i > 0; i--)
			{
				if (ScratchBuffer[i] != 0)
				{
					break;
				}
				end--;
			}
			return actualEncoding.GetChars(ScratchBuffer, 0, end, destination, 0);
		}

		internal ErrorContext ReadServerInfo(int level, DrdaSession session)
		{
			byte[] token = new byte[8];
			string text;
			string text2;
			string text3;
			// Above level 64 the three strings arrive length-prefixed; otherwise each fills a
			// fixed 18-byte field, and TrimEnd with an empty array removes trailing white space.
			// An 8-byte token and a 2-byte code follow, the code read in the current IsBigEndian
			// order.
			if (level > 64)
			{
				text = ReadEncodedString(session.EbcdicEncoding);
				text2 = ReadEncodedString(session.EbcdicEncoding);
				text3 = ReadEncodedString(session.EbcdicEncoding);
			}
			else
			{
				text = ReadStringWithEncoding(18, session.EbcdicEncoding).TrimEnd(new char[0]);
				text2 = ReadStringWithEncoding(18, session.EbcdicEncoding).TrimEnd(new char[0]);
				text3 = ReadStringWithEncoding(18, session.EbcdicEncoding).TrimEnd(new char[0]);
			}
			ReadBytes(token, 0, 8);
			int code = ReadInt16();
			return new ErrorContext(text, text2, text3, code, token);
		}

		internal string ReadEncodedString(Encoding encoding)
		{
			// The length is always read in network order. A negative one, as from 0xFF 0xFF,
			// returns null, and zero returns an empty string. TextEncoding is swapped only for the
			// ReadString call and is restored even if that throws; IsBigEndian stays true
			// afterward.
			string result = null;
			Encoding previousEncoding = TextEncoding;
			try
			{
				IsBigEndian = true;
				TextEncoding = encoding;
				int length = ReadInt16BigEndian();
				if (length >= 0)
				{
					result = ReadString(length);
				}
			}
			finally
			{
				TextEncoding = previousEncoding;
			}
			return result;
		}

		internal bool PeekMatches(short codePoint)
		{
			// Checks the code point of the next object, which follows its 2-byte length. It looks
			// at offsets 2 and 3 while at least 4 bytes remain in the segment, or at 8 and 9 when
			// a chained reply's segment is used up and a 6-byte header comes first. Any peek
			// failure, such as bytes not yet buffered, gives false.
			byte high = (byte)(codePoint >> 8 & 255);
			byte low = (byte)(codePoint & 255);
			try
			{
				if (SegmentLength - BytesConsumed >= 4)
				{
					return PeekByte(2) == high && PeekByte(3) == low;
				}
				if (SegmentLength - BytesConsumed == 0 && IsChained)
				{
					return PeekByte(8) == high && PeekByte(9) == low;
				}
			}
			catch
			{
			}
			return false;
		}

		public int WriteChain(int offset, int objectLength, int codePoint, MiviTra.Utility.PagedTempBuffer target)
		{
			// Copies the current segment and its continuations, headers included, into target from
			// offset, and returns the offset after the last byte written. The first header is
			// followed by a 4-byte prefix of objectLength and codePoint, both big-endian. Nothing
			// is written, and 0 is returned, when no chain bits are set and no segment is open.
			if (!IsChained && SegmentLength == 0)
			{
				return 0;
			}
			bool first = true;
			byte[] header = new byte[6];
			header[0] = headerBuffer[0];
			header[1] = headerBuffer[1];
			header[2] = headerBuffer[2];
			header[3] = headerBuffer[3];
			header[4] = headerBuffer[4];
			header[5] = headerBuffer[5];
			do
			{
				if (!first)
				{
					ReadHeader(false);
					header[0] = headerBuffer[0];
					header[1] = headerBuffer[1];
					if (headerLength == 6)
					{
						header[2] = headerBuffer[2];
						header[3] = headerBuffer[3];
						header[4] = headerBuffer[4];
						header[5] = headerBuffer[5];
					}
				}
				// An encrypted segment is written as its plaintext, so its header is rebuilt: the
				// plaintext left plus the header, plus 4 for the prefix on the first, with the
				// type nibble set to 3 and the chain bits kept. Example: a first 6-byte header
				// with SegmentLength 66 and BytesConsumed 6 is written with length 70.
				if (isEncrypted)
				{
					int segmentSize = SegmentLength - BytesConsumed + headerLength;
					if (first)
					{
						segmentSize += 4;
					}
					if (IsMoreSegments)
					{
						// 32768 sets the continuation bit above the 15-bit length.
						segmentSize |= 32768;
					}
					header[0] = (byte)(segmentSize >> 8);
					header[1] = (byte)segmentSize;
					header[3] = (byte)(headerBuffer[3] & 240 | 3);
				}
				offset += target.WriteRange(offset, header, 0, headerLength);
				if (first)
				{
					target.WriteByte(offset++, (byte)(objectLength >> 8 & 255));
					target.WriteByte(offset++, (byte)(objectLength & 255));
					target.WriteByte(offset++, (byte)(codePoint >> 8 & 255));
					target.WriteByte(offset++, (byte)(codePoint & 255));
					first = false;
				}
				int remaining = SegmentLength - BytesConsumed;
				if (isEncrypted)
				{
					offset += target.WriteRange(offset, bufferedData, bufferedPosition, remaining);
					bufferedPosition += remaining;
					BytesConsumed += remaining;
				}
				else if (streamBufferLength - streamBufferPosition >= remaining)
				{
					offset += target.WriteRange(offset, streamBuffer, streamBufferPosition, remaining);
					streamBufferPosition += remaining;
					BytesConsumed += remaining;
				}
				else
				{
					int inBuffer = streamBufferLength - streamBufferPosition;
					offset += target.WriteRange(offset, streamBuffer, streamBufferPosition, inBuffer);
					// true makes the fill skip the read-ahead queue and take the missing bytes
					// from the socket.
					FillStreamBuffer(remaining - inBuffer, true);
					offset += target.WriteRange(offset, streamBuffer, streamBufferPosition, remaining - inBuffer);
					streamBufferPosition += remaining - inBuffer;
					BytesConsumed += remaining;
				}
				// IsMoreSegments survives the reset, so the loop reads the next 2-byte header
				// while continuation is flagged.
				ResetSegment();
			}
			while (IsMoreSegments);
			return offset;
		}

		internal void CopyChainTo(MiviTra.Utility.PagedTempBuffer target)
		{
			bool first = true;
			int offset = 0;
			// Only data bytes are copied, without headers, into target from offset 0, in pieces of
			// at most 16384 bytes. ReadBytes resets each finished segment, so the next pass reads
			// the following header.
			if (ScratchBuffer == null || ScratchBuffer.Length < 16384)
			{
				ScratchBuffer = new byte[16384];
			}
			do
			{
				if (!first)
				{
					ReadHeader(false);
				}
				first = false;
				int remaining = SegmentLength - BytesConsumed;
				while (remaining > 0)
				{
					int read = ReadBytes(ScratchBuffer, 0, Math.Min(16384, remaining));
					target.WriteRange(offset, ScratchBuffer, 0, read);
					offset += read;
					remaining -= read;
				}
			}
			while (IsMoreSegments || HasPendingEnd);
		}

		internal void Advance(int count)
		{
			// Moves past bytes a caller took in place through GetActiveBuffer, updating the
			// position and BytesConsumed and resetting the counters at a segment end. When the
			// active buffer is already used up, Skip does the work and fetches and parses headers
			// as needed. There is no bound check, so count must fit in what the buffer holds.
			switch (currentMode)
			{
			case 2:
				if (bufferedPosition == bufferedLength)
				{
					Skip(count);
					return;
				}
				bufferedPosition += count;
				break;
			case 3:
				if (blockPosition == blockLength)
				{
					Skip(count);
					return;
				}
				blockPosition += count;
				break;
			default:
				if (streamBufferPosition == streamBufferLength)
				{
					Skip(count);
					return;
				}
				streamBufferPosition += count;
				break;
			}
			BytesConsumed += count;
			if (BytesConsumed == SegmentLength)
			{
				ResetSegment();
			}
		}

		public void Reset()
		{
			// Only the block's length and position are cleared; the block buffer, the stream state
			// and the mode stay, so in mode 3 a following read finds the block empty.
			blockLength = 0;
			blockPosition = 0;
		}

		/// <summary>
		/// Values of currentMode: 1 reads the stream buffer, 2 the decrypted plaintext in
		/// bufferedData, and 3 the block buffer filled by FillBlock or ExtendBlock.
		/// </summary>
		internal const int ModeStream = 1;

		internal const int ModeBuffered = 2;

		internal const int ModeChained = 3;

		/// <summary>
		/// The most bytes one network or queue read puts into the stream buffer.
		/// </summary>
		private int readBufferSize;

		internal DrdaSession Connection;

		internal Encoding TextEncoding;

		private TcpClient tcpClient;

		internal int currentMode;

		/// <summary>
		/// The mode a read returns to once a block has been read out.
		/// </summary>
		internal int PreviousMode;

		private int streamBufferLength;

		private int streamBufferPosition;

		/// <summary>
		/// Plaintext of the current encrypted segment, as DecryptSegment produces it.
		/// </summary>
		private byte[] bufferedData;

		private int bufferedLength;

		private int bufferedPosition;

		private byte[] blockBuffer;

		private int blockPosition;

		private int blockLength;

		/// <summary>
		/// Bytes of the current segment taken so far, header included; 0 means the next stream byte
		/// starts a header.
		/// </summary>
		internal int BytesConsumed;

		/// <summary>
		/// Set from the high nibble of header byte 3 and kept across ResetSegment.
		/// </summary>
		internal bool IsChained;

		private byte[] headerBuffer;

		/// <summary>
		/// Length of the current segment including its header, from the 15 low bits of the first
		/// two header bytes.
		/// </summary>
		internal int SegmentLength;

		private int partialHeaderLength;

		private bool isEncrypted;

		/// <summary>
		/// ushort.MaxValue while no segment is open.
		/// </summary>
		internal ushort CorrelationId;

		/// <summary>
		/// The high bit of a header's first byte; when set, the next header is 2 bytes long.
		/// </summary>
		internal bool IsMoreSegments;

		/// <summary>
		/// Set by a 2-byte header whose continuation bit is clear; ResetSegment clears it.
		/// </summary>
		internal bool HasPendingEnd;

		private int headerLength;

		internal bool IsBigEndian;

		/// <summary>
		/// Shared by the string and number reads: each read overwrites it from index 0, and it only
		/// grows.
		/// </summary>
		protected byte[] ScratchBuffer;

		private char[] charBuffer;

		private byte[] streamBuffer;

		private MiviTra.Utility.UtilBufferedDataQueue readAheadBuffer;

		private int receiveTimeoutMs;

		/// <summary>
		/// Grows to the longest packed value read.
		/// </summary>
		private byte[] packedBuffer = new byte[9];

		private int[] decimalBits = new int[3];

		/// <summary>
		/// Holds the 26 characters of the last timestamp read.
		/// </summary>
		private char[] timestampChars = new char[26];

		private bool isClosed;

		private DefaultSessionHandler sessionHandler;
	}
}
