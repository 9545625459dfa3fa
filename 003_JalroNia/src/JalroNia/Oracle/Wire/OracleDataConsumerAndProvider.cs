/*
 * Frames outgoing data into length-prefixed packets over a TcpClient stream, and parses incoming
 * packets back into bytes, integers and length-prefixed values. OracleDataConsumer gathers writes
 * in a 2048-byte buffer whose 8-byte header holds the total length in bytes 0–1 and the packet
 * type in byte 4. It sends each full buffer as a continuation packet, and send() closes the
 * request. OracleDataProvider reads through a cursor over the current packet; when a read passes
 * the packet's end it pulls the next packet, skips two bytes after its header and throws on a
 * type-12 packet or a 0x40 flag. The two reader subclasses differ only in how readPacket fills the
 * buffer from the socket, and session statistics are updated on both sides when present.
 */
namespace JalroNia.Oracle.Wire
{
    using System;
    using System.Data;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// Callers write values with the write methods and then call send() to finish the request;
    /// whenever the buffer fills, the packet goes out as it is and a new one is begun, so one
    /// request may leave as several packets.
    /// </summary>
    internal class OracleDataConsumer
    {
        /// <summary>
        /// Capacity of primaryPacketData and the largest packet sent, header included, so the
        /// length stored in bytes 0–1 never exceeds it.
        /// </summary>
        private const int MAXSENDPACKETSIZE = 2048;
        private const Boolean ISFIRSTPACKET = true;
        private const Boolean ISNOTFIRSTPACKET = false;
        /// <summary>
        /// LASTPACKETOFREQUEST and MOREPACKETSTOCOME are passed to signalEndOfPacket, where only
        /// the false value, more to come, writes bytes 8 and 9.
        /// </summary>
        private const Boolean LASTPACKETOFREQUEST = true;
        private const Boolean MOREPACKETSTOCOME = false;
        private NetworkStream socket;
        private byte[] primaryPacketData;
        private Encoding m_encoding;
        /// <summary>
        /// Scratch buffer reused by writeString; it starts at 256 bytes and is replaced by a larger
        /// one when a string encodes to more.
        /// </summary>
        private byte[] staticByteArray;
        private OracleSession m_session;
        /// <summary>
        /// Bytes in primaryPacketData, header included; it is also the next write position and
        /// becomes the packet length at the end.
        /// </summary>
        private int numBytesInPrimaryPacketBuffer;
        /// <summary>
        /// Type byte placed at offset 4 by every signalStartOfPacket call; it is 0 until
        /// NSPacketType is set.
        /// </summary>
        private int m_NSPacketType;

        internal OracleDataConsumer(OracleSession session, TcpClient tcpClient)
        {
            socket = tcpClient.GetStream();
            primaryPacketData = new byte[MAXSENDPACKETSIZE];
            numBytesInPrimaryPacketBuffer = 0;
            // The header is laid out before any packet type is set, so byte 4 is 0 here until the
            // NSPacketType setter patches it.
            signalStartOfPacket(ISFIRSTPACKET);
            m_session = session;
            m_encoding = Encoding.ASCII;
            staticByteArray = new byte[256];
        }

        internal OracleSession Session
        {
            set
            {
                m_session = value;
            }
        }

        /// <summary>
        /// Used only by writeString to turn strings into bytes; ASCII unless replaced.
        /// </summary>
        internal Encoding Encoding
        {
            get
            {
                return m_encoding;
            }
            set
            {
                m_encoding = value;
            }
        }

        // This function signals that we are beginning a new packet.
        //

        private void signalStartOfPacket(Boolean thisIsFirstPacket)
        {
            // Bytes 0 and 1 are skipped here and filled with the packet length by
            // signalEndOfPacket.
            numBytesInPrimaryPacketBuffer = 0;
            numBytesInPrimaryPacketBuffer++;
            numBytesInPrimaryPacketBuffer++;
            // Bytes 2, 3 and 5 to 7 are zero and byte 4 takes the packet type, giving the 8-byte
            // header that OracleDataProvider skips with NSPT_HEADER_SIZE.
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)m_NSPacketType;
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
            // A continuation packet of type 0x06 gets two more zero bytes at offsets 8 and 9, so
            // its data starts at offset 10; a first packet starts its data at offset 8.
            if (m_NSPacketType == 0x06)
            {
                if (!thisIsFirstPacket)
                {
                    primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
                    primaryPacketData[numBytesInPrimaryPacketBuffer++] = 0x00;
                }
            }
        }


        // This function signals that end of the primaryPacketData.
        // This fills in primaryPacketData with packet length information (somewhere in the 10 byte NS prefix).
        // A zero '(byte)0' dataFlag ends the packet.
        //

        private void signalEndOfPacket(Boolean signalIsDueToSend)
        {
            // Stores the byte count big-endian in bytes 0 and 1; for example 300 bytes gives 0x01
            // then 0x2C.
            primaryPacketData[0] = (byte)((numBytesInPrimaryPacketBuffer >> 8) & 0xFF);
            primaryPacketData[1] = (byte)(numBytesInPrimaryPacketBuffer & 0xFF);

            // A packet flushed because the buffer filled has bytes 8 and 9 overwritten with 0x00
            // and 0x20, whatever its type; the last packet of a request, ended by send(), keeps
            // what is there.
            if (!signalIsDueToSend)
            {
                primaryPacketData[8] = (byte)0x00;
                primaryPacketData[9] = (byte)0x20;
            }
        }

        internal int NSPacketType
        {
            get
            {
                return m_NSPacketType;
            }
            set
            {
                m_NSPacketType = value;
                // Patches byte 4 of the packet already in progress as well as setting the type
                // used for later packets.
                primaryPacketData[4] = (byte)m_NSPacketType;
            }
        }

        /// <summary>
        /// When the buffer already holds MAXSENDPACKETSIZE bytes, the full packet is sent as a
        /// continuation and a new one is started; the recursive call then finds room and stores the
        /// byte.
        /// </summary>
        internal void writeByte(byte b)
        {
            if (numBytesInPrimaryPacketBuffer < MAXSENDPACKETSIZE)
            {
                primaryPacketData[numBytesInPrimaryPacketBuffer++] = b;
            }
            else
            {
                signalEndOfPacket(MOREPACKETSTOCOME);
                mysend();
                signalStartOfPacket(ISNOTFIRSTPACKET);
                writeByte(b);
            }
        }

        /// <summary>
        /// Source for writeZeros; count must not exceed these 32 bytes, or Array.Copy throws.
        /// </summary>
        private static readonly byte [] s_zeros = new byte[32];

        /// <summary>
        /// Copies zeros straight into the buffer when they fit, otherwise goes through writeBytes
        /// so they are split across packets.
        /// </summary>
        internal void writeZeros(int count)
        {
            if (numBytesInPrimaryPacketBuffer + count <= MAXSENDPACKETSIZE)
            {
                Array.Copy(s_zeros, 0, primaryPacketData, numBytesInPrimaryPacketBuffer, count);
                numBytesInPrimaryPacketBuffer += count;
            }
            else
            {
                writeBytes(s_zeros, 0, count);
            }
        }

        /// <summary>
        /// Copies what fits, sends the full packet, starts a continuation and recurses on the rest;
        /// with 2040 bytes buffered and len 20, 8 bytes fill the packet, it is sent, and the
        /// remaining 12 follow the new header.
        /// </summary>
        internal void writeBytes(byte[] buf, int offset, int len)
        {
            if (numBytesInPrimaryPacketBuffer + len <= MAXSENDPACKETSIZE)
            {
                Array.Copy(buf, offset, primaryPacketData, numBytesInPrimaryPacketBuffer, len);
                numBytesInPrimaryPacketBuffer += len;
            }
            else
            {
                // numBytes is 0 when the buffer is already exactly full; the copy is then empty
                // and the packet is sent at once. A len of 0 never reaches here.
                int numBytes = MAXSENDPACKETSIZE - numBytesInPrimaryPacketBuffer;
                Array.Copy(buf, offset, primaryPacketData, numBytesInPrimaryPacketBuffer, numBytes);
                numBytesInPrimaryPacketBuffer += numBytes;
                signalEndOfPacket(MOREPACKETSTOCOME);
                mysend();
                signalStartOfPacket(ISNOTFIRSTPACKET);
                offset += numBytes;
                len -= numBytes;
                writeBytes(buf, offset, len);
            }
        }

        internal void writeBytes(byte[] buf)
        {
            writeBytes(buf, 0, buf.Length);
        }

        /// <summary>
        /// Writes a fixed packet straight to the stream, bypassing primaryPacketData, so any packet
        /// being built and its byte count are left untouched.
        /// </summary>
        internal void SendBreakMarkerPacket()
        {
            // This packet will always be the same once the first 10 bytes of the NS prefix have been established.
            byte [] breakMarkerPrimaryPacketData = new byte[] { (byte)0x00, (byte)0x0B, (byte)0x00,
                                                                (byte)0x00, (byte)0x0C, (byte)0x00,
                                                                (byte)0x00, (byte)0x00, (byte)0x01,
                                                                (byte)0x00, (byte)0x01, };
            // This is the same lock mysend takes, so this packet cannot be written while another
            // packet's bytes are being written.
            lock (this)
            {
                socket.Write(breakMarkerPrimaryPacketData, 0, breakMarkerPrimaryPacketData.Length);
            }
        }

        /// <summary>
        /// Writes the first numBytesInPrimaryPacketBuffer bytes of the buffer; statistics are
        /// recorded only when the session has a Statistics object.
        /// </summary>
        private void mysend()
        {
            lock (this)
            {
                try
                {
                    socket.Write(primaryPacketData, 0, numBytesInPrimaryPacketBuffer);
                    OracleStatistics statistics = m_session.Statistics;
                    if (statistics != null)
                    {
                        statistics.IncrementBuffersSent();
                        statistics.AddBytesSent(numBytesInPrimaryPacketBuffer);
                        statistics.UpdateMaxBytesPerBufferSent(numBytesInPrimaryPacketBuffer);
                    }
                }
                catch (IOException e)
                {
                    // An IOException from the stream is rethrown as the exception built by
                    // OEM.CommunicationLinkFailure, which receives the original.
                    throw OEM.CommunicationLinkFailure(e);
                }
            }
        }

        /// <summary>
        /// Ends a request: the current packet is sent as the last one, without the 0x00 0x20 bytes,
        /// and a fresh first packet is laid out with the current packet type.
        /// </summary>
        internal void send()
        {
            signalEndOfPacket(LASTPACKETOFREQUEST);
            mysend();
            signalStartOfPacket(ISFIRSTPACKET);
        }

        /// <summary>
        /// The fixed-width writers store straight into primaryPacketData with no full-buffer check
        /// and no flush, so they rely on the bytes fitting in the current packet; 0x1234 goes as
        /// 0x12, 0x34.
        /// </summary>
        internal void writeBigEndianInt16(int v)
        {
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 8) & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)(v & 0xFF);
        }

        internal void writeLittleEndianInt16(int v)
        {
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)(v & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 8) & 0xFF);
        }

        /// <summary>
        /// Most significant byte first; 0x01020304 becomes 01 02 03 04, while
        /// writeLittleEndianInt32 gives 04 03 02 01.
        /// </summary>
        internal void writeBigEndianInt32(int v)
        {
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 24) & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 16) & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 8) & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)(v & 0xFF);
        }

        internal void writeLittleEndianInt32(int v)
        {
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)(v & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 8) & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 16) & 0xFF);
            primaryPacketData[numBytesInPrimaryPacketBuffer++] = (byte)((v >> 24) & 0xFF);
        }

        internal void writeString(string stringValue)
        {
            // A null string writes nothing, and in neither case is a length or terminator added
            // here.
            if (stringValue != null)
            {
                // The byte count is measured first so staticByteArray can grow to fit; it never
                // shrinks and is reused by later calls.
                int len = m_encoding.GetByteCount(stringValue);
                if (len > staticByteArray.Length)
                {
                    staticByteArray = new byte[len];
                }
                // GetBytes returns the count actually written, and that many bytes go to
                // writeBytes, which splits them across packets when needed.
                len = m_encoding.GetBytes(stringValue, 0, stringValue.Length, staticByteArray, 0);
                writeBytes(staticByteArray, 0, len);
            }
        }

        // Write a boolean value across the socket.
        //

        internal void writeBoolean(Boolean boolvalue)
        {
            // One byte, 1 or 0, sent through writeByte so it can start a new packet.
            if (boolvalue)
            {
                writeByte(1);
            }
            else
            {
                writeByte(0);
            }
        }

        // Write a 16 bit signed integer.
        //

        internal void writeSB2(short s)
        {
            // Writes a count byte and then only the significant bytes, high first: 0 is the single
            // byte 0, 0x002A is 1, 0x2A, and 0x1234 is 2, 0x12, 0x34.
            if (s != 0)
            {
                // A negative value has high bits set, so it always takes the two-byte
                // two's-complement form; -2 goes as 2, 0xFF, 0xFE.
                if ((s & 0xFF00) != 0)
                {
                    writeByte(2);
                    writeByte((byte)(s >> 8));
                }
                else
                {
                    writeByte(1);
                }
                writeByte((byte)s);
            }
            else
            {
                writeByte(0);
            }
        }

        // Write a 16 bit unsigned integer.
        //

        internal void writeUB2(ushort s)
        {
            // Same count-then-bytes form as writeSB2; 300 goes as 2, 0x01, 0x2C and 0 as the
            // single byte 0.
            if (s != 0)
            {
                if ((s & 0xFF00) != 0)
                {
                    writeByte(2);
                    writeByte((byte)(s >> 8));
                }
                else
                {
                    writeByte(1);
                }
                writeByte((byte)s);
            }
            else
            {
                writeByte(0);
            }
        }

        // Write a 32 bit signed integer.
        //

        internal void writeSB4(int s)
        {
            // The nested masks pick the smallest count from 1 to 4 that holds the value; 70000
            // (0x11170) goes as 3, 0x01, 0x11, 0x70.
            if (s != 0)
            {
                // A negative value has its top byte set, so it always uses the 4-byte form.
                if ((s & 0xFFFFFF00) != 0)
                {
                    if ((s & 0xFFFF0000) != 0)
                    {
                        if ((s & 0xFF000000) != 0)
                        {
                            writeByte(4);
                            writeByte((byte)(s >> 24));
                        }
                        else
                        {
                            writeByte(3);
                        }
                        writeByte((byte)(s >> 16));
                    }
                    else
                    {
                        writeByte(2);
                    }
                    writeByte((byte)(s >> 8));
                }
                else
                {
                    writeByte(1);
                }
                writeByte((byte)s);
            }
            else
            {
                writeByte(0);
            }
        }

        // Write a 32 bit unsigned integer.
        //

        internal void writeUB4(uint s)
        {
            // Same layout as writeSB4; 255 takes one byte after the count, 0xFFFFFFFF all four.
            if (s != 0)
            {
                if ((s & 0xFFFFFF00) != 0)
                {
                    if ((s & 0xFFFF0000) != 0)
                    {
                        if ((s & 0xFF000000) != 0)
                        {
                            writeByte(4);
                            writeByte((byte)(s >> 24));
                        }
                        else
                        {
                            writeByte(3);
                        }
                        writeByte((byte)(s >> 16));
                    }
                    else
                    {
                        writeByte(2);
                    }
                    writeByte((byte)(s >> 8));
                }
                else
                {
                    writeByte(1);
                }
                writeByte((byte)s);
            }
            else
            {
                writeByte(0);
            }
        }

        // Write a counted length ("CLR") prefixed value.
        //

        internal int writeCLR(byte[] data)
        {
            // get data length
            int length = data.Length;

            // Up to 64 bytes go as one length byte and the data, so an empty array is the single
            // byte 0. Longer data goes as 0xfe, then chunks of at most 64 bytes each led by its
            // length, then a 0; 150 bytes become FE, 64, 64 bytes, 64, 64 bytes, 22, 22 bytes, 0.
            if (length > 64)
            {
                int pos = 0;
                writeByte((byte)0xfe);
                do
                {
                    int tempLength = length - pos;
                    int chunkLength = (tempLength <= 64) ? tempLength : 64;

                    writeByte((byte)chunkLength);
                    writeBytes(data, pos, chunkLength);
                    pos += chunkLength;
                } while (pos < length);
                // This 0 length is what the chunked readers in OracleDataProvider stop on.
                writeByte(0);
            }
            else
            {
                writeByte((byte)length);
                writeBytes(data);
            }
            // Returns the data length, not the number of bytes written with the prefixes.
            return length;
        }

        /// <summary>
        /// Same encoding as writeCLR(byte[]) for length bytes starting at offset; chunk positions
        /// are counted from offset.
        /// </summary>
        internal int writeCLR(byte[] data, int offset, int length)
        {
            if (length > 64)
            {
                int pos = 0;
                writeByte((byte)0xfe);
                do
                {
                    int tempLength = length - pos;
                    int chunkLength = (tempLength <= 64) ? tempLength : 64;

                    writeByte((byte)chunkLength);
                    writeBytes(data, offset + pos, chunkLength);
                    pos += chunkLength;
                } while (pos < length);
                writeByte(0);
            }
            else
            {
                writeByte((byte)length);
                writeBytes(data, offset, length);
            }
            return length;
        }

    }

    /// <summary>
    /// Every value reader goes through readByte, readBytes or skipBytes, except the fixed-width
    /// ones; those three fetch the next packet through receivePiggybackPacket when the cursor
    /// reaches the end of the current one, and subclasses supply readPacket to fill the buffer.
    /// </summary>
    internal abstract class OracleDataProvider
    {
        internal const string footprint = "$Revision:   1.31  $";
        /// <summary>
        /// Header length skipped after each packet is read; readPacket leaves the cursor just past
        /// it.
        /// </summary>
        protected const int NSPT_HEADER_SIZE = 8;
        /// <summary>
        /// Starting buffer size of the single-packet reader and the slack added to the multi-packet
        /// reader's buffer.
        /// </summary>
        internal const int MAX_PACKET_SIZE = 2048;
        /// <summary>
        /// Winsock error codes compared with SocketException.ErrorCode in
        /// getArrayOfBytesFromSocket.
        /// </summary>
        private const int WSAEWOULDBLOCK = 10035;
        private const int WSAETIMEDOUT = 10060;

        /// <summary>
        /// Cursor: index in m_packetBuffer of the next byte to read.
        /// </summary>
        protected int m_numBytesProcessed;
        /// <summary>
        /// Bytes received into m_packetBuffer so far; in the multi-packet reader it can run past
        /// m_endPacketOffset when later packets are already buffered.
        /// </summary>
        protected int m_numBytesInPacketBuffer;
        /// <summary>
        /// Index just past the current packet; a read that reaches it fetches the next packet.
        /// </summary>
        protected int m_endPacketOffset;
        protected byte[] m_packetBuffer;
        protected int m_packetBufferSize;
        /// <summary>
        /// Type of the current packet, copied from header offset 4 by readPacket.
        /// </summary>
        protected int m_NSPacketType;
        protected NetworkStream m_socketStream;
        protected OracleSession m_session;
        protected Encoding m_encoding;
        protected TcpClient m_tcpClient;
        /// <summary>
        /// Set to false while readPacket runs and back to true at its end, so it stays false if a
        /// read throws part way.
        /// </summary>
        protected Boolean m_idle = true;
        /// <summary>
        /// Bytes and packets of the current reply, folded into the statistics maxima by the next
        /// startReply.
        /// </summary>
        private int m_replyBytes;
        private int m_packetChainCount;

        internal abstract void receivePacket();
        protected abstract void readPacket();

        internal OracleDataProvider(OracleSession session, TcpClient tcpClient)
        {
            m_session = session;
            m_socketStream = tcpClient.GetStream();
            m_tcpClient = tcpClient;
            m_encoding = Encoding.ASCII;
        }

        internal OracleSession Session
        {
            set
            {
                m_session = value;
            }
        }

        internal Encoding Encoding
        {
            get
            {
                return m_encoding;
            }
            set
            {
                m_encoding = value;
            }
        }

        internal int NSPacketType
        {
            get
            {
                return m_NSPacketType;
            }
        }

        /// <summary>
        /// Once the current packet is used up, the next one is pulled in first, and the cursor then
        /// sits just past the two bytes receivePiggybackPacket skips.
        /// </summary>
        internal byte readByte()
        {
            if (m_numBytesProcessed >= m_endPacketOffset)
            {
                receivePiggybackPacket();
            }
            byte b = m_packetBuffer[m_numBytesProcessed];
            m_numBytesProcessed++;
            return b;
        }

        /// <summary>
        /// Skips the rest of the current packet, fetches the next, and lets the recursive call skip
        /// what remains; len 0 changes nothing.
        /// </summary>
        internal void skipBytes(int len)
        {
            int lenToEndOfPacket = m_endPacketOffset - m_numBytesProcessed;
            if (len <= lenToEndOfPacket)
            {
                m_numBytesProcessed += len;
            }
            else
            {
                m_numBytesProcessed += lenToEndOfPacket;
                int remainingBytes = len - lenToEndOfPacket;
                receivePiggybackPacket();
                skipBytes(remainingBytes);
            }
        }

        /// <summary>
        /// Copies across packet boundaries the same way; with 5 bytes left and len 12, 5 come from
        /// this packet and 7 from the next, landing at offset + 5.
        /// </summary>
        internal void readBytes(byte[] b, int offset, int len)
        {
            int lenToEndOfPacket = m_endPacketOffset - m_numBytesProcessed;
            if (len <= lenToEndOfPacket)
            {
                Array.Copy(m_packetBuffer, m_numBytesProcessed, b, offset, len);
                m_numBytesProcessed += len;
            }
            else
            {
                Array.Copy(m_packetBuffer, m_numBytesProcessed, b, offset, lenToEndOfPacket);
                m_numBytesProcessed += lenToEndOfPacket;
                offset += lenToEndOfPacket;
                int remainingBytes = len - lenToEndOfPacket;
                receivePiggybackPacket();
                readBytes(b, offset, remainingBytes);
            }
        }

        /// <summary>
        /// Reads only up to the end of the current packet; at the very end it returns an empty
        /// array without fetching another packet.
        /// </summary>
        internal byte[] readRestOfPacket()
        {
            int count = m_endPacketOffset - m_numBytesProcessed;
            byte [] b = new byte[count];
            readBytes(b, 0, b.Length);
            return b;
        }

        /// <summary>
        /// The bytes are decoded with m_encoding through the session's GetString.
        /// </summary>
        internal string readRestOfPacketAsString()
        {
            byte [] buf = readRestOfPacket();
            return m_session.GetString(m_encoding, buf, 0, buf.Length);
        }

        internal int BytesRemainingForCurrentPacket
        {
            get
            {
                return (m_endPacketOffset - m_numBytesProcessed);
            }
        }

        /// <summary>
        /// Zeroing both counts discards anything left over, so the multi-packet readPacket sees no
        /// leftover and reads from the socket at position 0.
        /// </summary>
        internal void receive()
        {
            // The following two instructions effect the return of an empty buffer.
            m_numBytesInPacketBuffer = 0;
            m_numBytesProcessed = 0;
            // startReply runs first so the bytes of this read count toward the new reply rather
            // than the last one.
            startReply();
            readPacket();
        }

        // A reply begins: it is counted, and the one before it gives its bytes and packets to
        // the maximums.
        protected void startReply()
        {
            // With no Statistics object nothing is counted, and m_replyBytes and
            // m_packetChainCount are left as they are.
            OracleStatistics statistics = m_session.Statistics;
            if (statistics != null)
            {
                statistics.IncrementReplyCount();
                statistics.UpdateMaxReplyBytes(m_replyBytes);
                statistics.UpdateMaxPacketChainCount(m_packetChainCount);
                m_replyBytes = 0;
                // The chain count starts at 1 for the packet about to be read;
                // receivePiggybackPacket adds one for each further packet.
                m_packetChainCount = 1;
            }
        }

        internal Boolean IsIdle
        {
            get
            {
                return m_idle;
            }
        }

        /// <summary>
        /// Loads the next packet of the same reply; the two bytes after its header are then
        /// skipped, the same offsets at which OracleDataConsumer places two bytes on its
        /// continuation packets.
        /// </summary>
        private void receivePiggybackPacket()
        {
            do
            {
                if (m_session.Statistics != null)
                {
                    m_packetChainCount++;
                }
                readPacket();
                // A type-12 packet ends the read with OracleMarkerException, and a second byte
                // after the header of 0x40 ends it with OracleEOFException.
                if (m_NSPacketType == 12)
                {
                    throw new OracleMarkerException();
                }
                if (m_packetBuffer[m_numBytesProcessed+1] == 0x40)
                {
                    throw new OracleEOFException();
                }
                // The loop repeats while a packet holds nothing past those two bytes, so a 10-byte
                // packet is passed over and readByte gets a data byte.
                m_numBytesProcessed += 2;
            } while (m_numBytesProcessed == m_endPacketOffset);
        }

        /// <summary>
        /// Returns what one Read gives, which may be fewer than len bytes; the readPacket loops
        /// keep calling until they have what they need.
        /// </summary>
        protected int getArrayOfBytesFromSocket(byte[] b, int offset, int len)
        {
            int bytesReceived;
            int retrycount = 0;
            while (true)
            {
                try
                {
                    bytesReceived = m_socketStream.Read(b, offset, len);
                    break;
                }
                catch (IOException ioException)
                {
                    if (ioException.InnerException is SocketException)
                    {
                        SocketException socketException = ioException.InnerException as SocketException;
                        // WSAEWOULDBLOCK switches the socket to blocking and retries, at most
                        // three times, four reads in all; a fourth such error falls through, is
                        // traced and rethrown.
                        if ((socketException.ErrorCode == WSAEWOULDBLOCK) && (retrycount < 3))
                        {
                            m_tcpClient.Client.Blocking = true;
                            MiviTra.Common.CommonTrace.TraceExceptionWithoutRethrow(ioException);
                            retrycount++;
                            continue;
                        }
                        // A timeout also switches the socket back to blocking but is rethrown, not
                        // retried.
                        if (socketException.ErrorCode == WSAETIMEDOUT)
                        {
                            m_tcpClient.Client.Blocking = true;
                            MiviTra.Common.CommonTrace.TraceExceptionWithRethrow(ioException);
                            throw;
                        }
                    }
                    // Any other IOException, including one with no SocketException inside, is
                    // traced and rethrown unchanged.
                    MiviTra.Common.CommonTrace.TraceExceptionWithRethrow(ioException);
                    throw;
                }
            }
            // A Read of 0 bytes means the stream has ended; it is reported as a communication link
            // failure rather than returned.
            if (bytesReceived == 0)
            {
                throw OEM.CommunicationLinkFailure();
            }
            OracleStatistics statistics = m_session.Statistics;
            if (statistics != null)
            {
                statistics.IncrementBuffersReceived();
                statistics.AddBytesReceived(bytesReceived);
                statistics.UpdateMaxBytesPerBufferRecieved(bytesReceived);
                // m_replyBytes grows only when statistics are on, matching startReply.
                m_replyBytes += bytesReceived;
            }
            m_session.SuccessfulSend = true;
            return bytesReceived;
        }

        // Read a boolean formatted value from the stream.
        //

        internal Boolean readBoolean()
        {
            // Any nonzero byte reads as true, not only the 1 that writeBoolean writes.
            if (readByte() != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // Read a 16 bit signed integer.
        //

        internal short readSB2()
        {
            short b;
            // The first byte gives how many big-endian bytes follow, with 129 and 130 meaning a
            // negated one- or two-byte magnitude; 130, 0x01, 0x2C gives -300. Any other count
            // throws WireNumericOverflow.
            switch (readByte())
            {
                case 0:
                    b = 0;
                    break;
                case 1:
                    b = readByte();
                    break;
                case 2:
                    // C# evaluates operands left to right, so the first readByte in the sum is the
                    // high byte.
                    b = (short)((readByte() << 8) +
                         (readByte()));
                    break;
                case 129:
                    b = (short)-readByte();
                    break;
                case 130:
                    b = (short)-(short)((readByte() << 8) +
                               (readByte()));
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
            return b;
        }

        // Read a 16 bit unsigned integer.
        //

        internal ushort readUB2()
        {
            ushort b;
            // The unsigned form has no negative counts, so 129 or 130 here throws.
            switch (readByte())
            {
                case 0:
                    b = 0;
                    break;
                case 1:
                    b = (ushort)readByte();
                    break;
                case 2:
                    b = (ushort)((readByte() << 8) +
                                  (readByte()));
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
            return (ushort)b;
        }

        internal void skipSB2()
        {
            // Consumes the same bytes readSB2 would, keeping the cursor in step without building
            // the value.
            switch (readByte())
            {
                case 0:
                    break;
                case 1:
                case 129:
                    readByte();
                    break;
                case 2:
                case 130:
                    readByte();
                    readByte();
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
        }

        internal void skipUB2()
        {
            switch (readByte())
            {
                case 0:
                    break;
                case 1:
                    readByte();
                    break;
                case 2:
                    readByte();
                    readByte();
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
        }

        // Read a 32 bit signed integer.
        //

        internal int readSB4()
        {
            int b;
            // Counts 1 to 4 build a big-endian magnitude and 129 to 132 the negated one; 3, 0x01,
            // 0x11, 0x70 gives 70000 and 129, 0x05 gives -5.
            switch (readByte())
            {
                case 0:
                    b = 0;
                    break;
                case 1:
                    b = readByte();
                    break;
                case 2:
                    b = (readByte() << 8) + readByte();
                    break;
                case 3:
                    b = (((readByte() << 8) + readByte()) << 8) + readByte();
                    break;
                case 4:
                    // Each step shifts the sum so far one byte left before adding the next byte,
                    // in read order.
                    b = (((((readByte() << 8) + readByte()) << 8) + readByte()) << 8) + readByte();
                    break;
                case 129:
                    b = -readByte();
                    break;
                case 130:
                    b = -((readByte() << 8) + readByte());
                    break;
                case 131:
                    b = -((((readByte() << 8) + readByte()) << 8) + readByte());
                    break;
                case 132:
                    b = -((((((readByte() << 8) + readByte()) << 8) + readByte()) << 8) + readByte());
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
            return b;
        }


        // Read a 32 bit unsigned integer.
        //

        internal uint readUB4()
        {
            uint b;
            // Counts 1 to 4 only; 2, 0x01, 0x2C gives 300.
            switch (readByte())
            {
                case 0:
                    b = 0;
                    break;
                case 1:
                    b = (uint)readByte();
                    break;
                case 2:
                    b = (uint)(readByte() << 8) + readByte();
                    break;
                case 3:
                    b = (uint)(((readByte() << 8) + readByte()) << 8) + readByte();
                    break;
                case 4:
                    b = (uint)(((((readByte() << 8) + readByte()) << 8) + readByte()) << 8) + readByte();
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
            return b;
        }

        internal void skipSB4()
        {
            // Skips as many bytes as the count says, treating 129 to 132 like 1 to 4.
            switch (readByte())
            {
                case 0:
                    break;
                case 1:
                    readByte();
                    break;
                case 2:
                    readByte();
                    readByte();
                    break;
                case 3:
                    readByte();
                    readByte();
                    readByte();
                    break;
                case 4:
                    readByte();
                    readByte();
                    readByte();
                    readByte();
                    break;
                case 129:
                    readByte();
                    break;
                case 130:
                    readByte();
                    readByte();
                    break;
                case 131:
                    readByte();
                    readByte();
                    readByte();
                    break;
                case 132:
                    readByte();
                    readByte();
                    readByte();
                    readByte();
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
        }

        internal void skipUB4()
        {
            switch (readByte())
            {
                case 0:
                    break;
                case 1:
                    readByte();
                    break;
                case 2:
                    readByte();
                    readByte();
                    break;
                case 3:
                    readByte();
                    readByte();
                    readByte();
                    break;
                case 4:
                    readByte();
                    readByte();
                    readByte();
                    readByte();
                    break;
                default:
                    throw OEM.WireNumericOverflow();
            }
        }

        // Read a counted length ("CLR") prefixed datum.
        //
        // Provide a way to preallocate a large buffer to pass in for the read.
        // Before, we just allocate a sufficiently large array to blindly hold
        // the data without checking the end of the packet.  After reading the
        // data, we copy it out to another array of exactly the right size, and
        // return that.  But on large-character fields, this method allocates
        // really large buffers and copies data a lot.
        //

        internal int readCLRInBuf(byte[] buf, int offset, int maxlength)
        {
            // Prefix byte: 0, 253 and 255 give no data and return 0, 254 starts the chunked form,
            // and any other value is the length of data that follows directly.
            short len = readByte();
            int clr = 0;
            switch (len)
            {
                case 0:
                case 253:       // null
                case 255:       // empty
                    return 0;
            }
            if (len == 254)
            {
                // Chunks are read until a 0 length; each is checked against the room left after
                // clr bytes, so data longer than maxlength throws WireNumericOverflow before buf
                // is written past it.
                Boolean isFirstChunk = true;
                Boolean job = m_session.JapaneseCharsetAsUTF8;
                len = readByte();
                while (len > 0)
                {
                    // With the session's JapaneseCharsetAsUTF8 flag on, a chunk length of 0xfe
                    // after the first chunk is not used as a length and the next byte is read in
                    // its place; isFirstChunk clears at the first length below 0xfe.
                    if (job)
                    {
                        if ((len == 0xfe) && (!isFirstChunk))
                            len = readByte();
                        if (len < 0xfe)
                            isFirstChunk = false;
                    }
                    if (len > maxlength - clr)
                    {
                        throw OEM.WireNumericOverflow();
                    }
                    readBytes(buf, offset + clr, len);
                    clr += len;
                    len = readByte();
                }

            }
            else
            {
                // The direct form likewise throws when its length exceeds maxlength.
                if (len > maxlength)
                {
                    throw OEM.WireNumericOverflow();
                }
                readBytes(buf, offset, len);
                clr = len;
            }
            // Returns the number of bytes placed in buf from offset on.
            return clr;
        }

        /// <summary>
        /// Same layout as readCLRInBuf but returns a new array of exactly the data length; 0, 253
        /// and 255 all give an empty array, and length is only the starting size for the chunked
        /// form.
        /// </summary>
        internal byte[] readCLR(int length)
        {
            short len = readByte();
            int clr = 0;
            byte[] b = null;
            switch (len)
            {
                case 0:
                case 253:       // null
                case 255:       // empty
                    return new byte[0];
            }
            if (len == 254)
            {
                // long (chunked) CLR
                b = new byte[length];
                Boolean isFirstChunk = true;
                Boolean job = m_session.JapaneseCharsetAsUTF8;
                len = readByte();
                while (len > 0)
                {
                    if (job)
                    {
                        //If the previous packet ended with a chunk length of 0xFE, (OCI buffer boundary)
                        //and if the next data is a Japanese UTF8 char, it should not read the next chunk 
                        //length. 
                        if ((len == 0xfe) && (!isFirstChunk))
                            len = readByte();
                        if (len < 0xfe)
                            isFirstChunk = false;
                    }
                    // When the next chunk would not fit, the buffer is replaced by one eight times
                    // as large; with length 100, 90 bytes held and a 64-byte chunk, it grows to
                    // 800 and the first 100 bytes are copied over.
                    if (clr + len > length)
                    {
                        byte[] tempB = new byte[length * 8];
                        System.Array.Copy(b, 0, tempB, 0, length);
                        length *= 8;
                        b = tempB;
                    }
                    readBytes(b, clr, len);
                    clr += len;

                    len = readByte();
                }
                // The result is trimmed to the clr bytes actually read.
                byte[] b2 = new byte[clr];
                System.Array.Copy(b, 0, b2, 0, clr);
                b = b2;
            }
            else
            {
                // len is 1 to 252 here, since every other prefix returned or took the chunked
                // path, so the array is sized from the prefix.
                b = new byte[len];
                readBytes(b, 0, len);
            }
            return b;

        }

        internal void skipCLR()
        {
            // Walks the same prefix and chunk layout, including the JapaneseCharsetAsUTF8 rule,
            // with skipBytes in place of copying.
            short len = readByte();
            int clr = 0;
            switch (len)
            {
                case 0:
                case 253:       // null
                case 255:       // empty
                    return;
            }
            if (len == 254)
            {
                Boolean isFirstChunk = true;
                Boolean job = m_session.JapaneseCharsetAsUTF8;
                len = readByte();
                while (len > 0)
                {
                    if (job)
                    {
                        //If the previous packet ended with a chunk length of 0xFE, (OCI buffer boundary)
                        //and if the next data is a Japanese UTF8 char, it should not read the next chunk 
                        //length. 
                        if ((len == 0xfe) && (!isFirstChunk))
                            len = readByte();
                        if (len < 0xfe)
                            isFirstChunk = false;
                    }
                    skipBytes(len);
                    clr += len;

                    len = readByte();
                }
            }
            else
            {
                skipBytes(len);
                return;
            }
        }

        internal void skipVCS()
        {
            // An SB4 length comes first, and the CLR datum after it is absent when that length is
            // 0.
            int len = readSB4();
            if (len != 0)
                skipCLR();
        }

        internal byte[] readVCSAsBytes()
        {
            // The SB4 length only sizes readCLR's starting buffer; the bytes returned are those
            // the CLR actually holds.
            int len = readSB4();
            if (len == 0)
                return new byte[0];
            return readCLR(len);
        }

        internal string readVCS()
        {
            int len = readSB4();
            if (len == 0)
                return String.Empty;
            // The buffer comes from the session, sized by m_encoding.GetMaxByteCount of the wire
            // length, and readCLRInBuf throws WireNumericOverflow if the CLR holds more than that.
            int retLength = m_encoding.GetMaxByteCount(len);
            byte [] retBytes = m_session.GetBytesBuffer(retLength);
            int clr = readCLRInBuf(retBytes, 0, retLength);
            // Only the first clr bytes are decoded, not the whole buffer.
            return m_session.GetString(m_encoding, retBytes, 0, clr);
        }

        // Read a big endian 16 bit integer without bias from the wire (for character sets).
        //

        internal short readInt16BIG()
        {
            // The fixed-width readers index m_packetBuffer directly with no end-of-packet check,
            // so they never fetch the next packet and rely on their bytes lying in the current
            // one.
            return (short)(((m_packetBuffer[m_numBytesProcessed++] & 0xFF) << 8) +
                           (m_packetBuffer[m_numBytesProcessed++] & 0xFF));
        }

        // Read a little endian 16 bit integer without bias from the wire (for character sets).
        //

        internal short readInt16Little()
        {
            // Low byte first: 0x34, 0x12 gives 0x1234.
            return (short)((m_packetBuffer[m_numBytesProcessed++] & 0xFF) +
                           ((m_packetBuffer[m_numBytesProcessed++] & 0xFF) << 8));
        }

        // Read a little endian 32 bit integer without bias from the wire (for character sets).
        //
        internal int readInt32Little()
        {
            // Four bytes low first: 0x04, 0x03, 0x02, 0x01 gives 0x01020304.
            return ((m_packetBuffer[m_numBytesProcessed++] & 0xFF) +
                           ((m_packetBuffer[m_numBytesProcessed++] & 0xFF) << 8) +
                           ((m_packetBuffer[m_numBytesProcessed++] & 0xFF) << 16) +
                           ((m_packetBuffer[m_numBytesProcessed++] & 0xFF) << 24));
        }

        // Read an ASCII string from the wire (for character sets).
        //

        internal string readString(int nrOfBytes)
        {
            // Unlike the fixed-width readers this goes through readBytes, so the string may span
            // packets; it decodes with m_encoding directly, not through the session.
            byte [] bytes = new byte[nrOfBytes];
            readBytes(bytes, 0, nrOfBytes);
            return m_encoding.GetString(bytes, 0, nrOfBytes);
        }

    }


    /// <summary>
    /// Asks the socket only for the bytes of one packet at a time, so the buffer never holds data
    /// past m_endPacketOffset.
    /// </summary>
    internal class OracleDataProviderSinglePacket : OracleDataProvider
    {
        internal OracleDataProviderSinglePacket(OracleSession session, TcpClient tcpClient)
            : base(session, tcpClient)
        {
            // Starts at MAX_PACKET_SIZE and grows when a longer packet arrives.
            m_packetBufferSize = OracleDataProvider.MAX_PACKET_SIZE;
            m_packetBuffer = new byte[m_packetBufferSize];
        }

        protected override void readPacket()
        {
            // This next action results in the return of an empty buffer.
            m_idle = false;
            m_numBytesInPacketBuffer = 0;
            // The two length bytes are read first; a Read may return only one, and the second is
            // then requested alone.
            m_numBytesInPacketBuffer += getArrayOfBytesFromSocket(m_packetBuffer, 0, 2);
            if (m_numBytesInPacketBuffer == 1)
            {
                m_numBytesInPacketBuffer += getArrayOfBytesFromSocket(m_packetBuffer, 1, 1);
            }
            // The big-endian length in bytes 0 and 1 covers the whole packet, header included, so
            // it is also the end offset; 0x01, 0x2C gives 300.
            m_endPacketOffset = ((m_packetBuffer[0] & 0xFF) << 8) + (m_packetBuffer[1] & 0xFF);
            //
            // Adjust buffer size if the packet we just received was larger than the buffer.
            //
            while (m_endPacketOffset > m_packetBufferSize)
            {
                // The new buffer is exactly the packet length, so the loop body runs once; the
                // bytes already read are copied over.
                byte[] b = new byte[m_endPacketOffset];
                Array.Copy(m_packetBuffer, b, m_numBytesInPacketBuffer);
                m_packetBuffer = b;
                m_packetBufferSize = m_endPacketOffset;
            }
            //
            // Now, read whatever is left of the packet into the buffer.
            //
            while (m_numBytesInPacketBuffer < m_endPacketOffset)
            {
                // Reads repeat until the whole packet is in, since each Read may return less than
                // asked.
                m_numBytesInPacketBuffer += getArrayOfBytesFromSocket(m_packetBuffer, m_numBytesInPacketBuffer, m_endPacketOffset - m_numBytesInPacketBuffer);
            }
            m_NSPacketType = m_packetBuffer[4];
            // The cursor starts past the 8-byte header, and m_idle returns to true only once the
            // full packet is in.
            m_numBytesProcessed = OracleDataProvider.NSPT_HEADER_SIZE;
            m_idle = true;
        }

        internal override void receivePacket()
        {
            // Each call starts a new reply from an empty buffer through receive().
            receive();
        }

    }


    /// <summary>
    /// Reads from the socket in requests of m_socketRequestSize bytes, so one read can bring in
    /// several packets; later packets are then served from the buffer without touching the socket.
    /// </summary>
    internal sealed class OracleDataProviderMultiPacket : OracleDataProvider
    {
        private int m_socketRequestSize;
        internal OracleDataProviderMultiPacket(OracleSession session, TcpClient tcpClient, int socketRequestSize)
            : base(session, tcpClient)
        {
            m_socketRequestSize = socketRequestSize;
            // One request plus MAX_PACKET_SIZE, so a partial packet smaller than MAX_PACKET_SIZE
            // moved to the front still leaves room for a full request behind it.
            m_packetBufferSize = socketRequestSize + OracleDataProvider.MAX_PACKET_SIZE;
            m_packetBuffer = new byte[m_packetBufferSize];
        }

        /// <summary>
        /// Bytes already at the front (none, one, or a shifted partial packet) are kept, and more
        /// are appended until the packet starting at offset 0 is complete; any bytes past it belong
        /// to later packets.
        /// </summary>
        private void readFirstPacketInBuffer()
        {
            m_numBytesProcessed = 0;
            m_numBytesInPacketBuffer += getArrayOfBytesFromSocket(m_packetBuffer, m_numBytesInPacketBuffer, m_socketRequestSize);
            // With only one byte in hand the length is not yet known, so another request is made
            // at offset 1.
            if (m_numBytesInPacketBuffer == 1)
            {
                m_numBytesInPacketBuffer += getArrayOfBytesFromSocket(m_packetBuffer, 1, m_socketRequestSize);
            }
            m_endPacketOffset = ((m_packetBuffer[0] & 0xFF) << 8) + (m_packetBuffer[1] & 0xFF);

            // Each request asks for a full m_socketRequestSize, so the total received can go
            // beyond this packet.
            while (m_numBytesInPacketBuffer < m_endPacketOffset)
            {
                m_numBytesInPacketBuffer += getArrayOfBytesFromSocket(m_packetBuffer, m_numBytesInPacketBuffer, m_socketRequestSize);
            }
        }

        protected override void readPacket()
        {
            // If idle is true it guarentees that we are always reading from
            // position 0 in the packet buffer and that the packet buffer is empty.
            m_idle = false;
            // leftover counts bytes received but not yet consumed; the cases below decide whether
            // the next packet is already complete in the buffer.
            int leftover = m_numBytesInPacketBuffer - m_numBytesProcessed;
            if (leftover == 0)
            {
                // This case guarentees that the packet buffer is empty and we read the first packet.
                m_numBytesInPacketBuffer = 0;
                readFirstPacketInBuffer();
            }
            else
            {
                if (leftover == 1)
                {
                    // A single leftover byte is half a length, so it is moved to offset 0 and the
                    // rest comes from the socket.
                    m_packetBuffer[0] = m_packetBuffer[m_numBytesProcessed];
                    m_numBytesInPacketBuffer = 1;
                    readFirstPacketInBuffer();
                }
                else
                {
                    int nsPacketLength = ((m_packetBuffer[m_numBytesProcessed] & 0xFF) << 8) +
                        (m_packetBuffer[m_numBytesProcessed + 1] & 0xFF);
                    // If the next packet runs past the bytes held, the partial packet is shifted
                    // to offset 0 to be completed there; 900 leftover bytes of a 1000-byte packet
                    // move to the front and m_numBytesInPacketBuffer becomes 900.
                    if (nsPacketLength + m_numBytesProcessed > m_numBytesInPacketBuffer)
                    {
                        OracleStatistics statistics = m_session.Statistics;
                        if (statistics != null)
                        {
                            statistics.IncrementPartialPacketShifts();
                            statistics.AddPartialPacketShiftBytes(leftover);
                        }
                        Array.Copy(m_packetBuffer, m_numBytesProcessed, m_packetBuffer, 0, leftover);
                        m_numBytesInPacketBuffer = leftover;
                        readFirstPacketInBuffer();
                    }
                    else
                    {
                        // This if for the multiple packets in the buffer case.  It differs from
                        // readFirstPacketInBuffer() in that it does not read from the socket.
                        m_numBytesProcessed = m_endPacketOffset;
                        m_endPacketOffset += nsPacketLength;
                    }
                }
            }
            // The header is read where this packet starts: offset 0 after a socket read, the old
            // end offset otherwise.
            m_NSPacketType = m_packetBuffer[m_numBytesProcessed + 4];
            m_numBytesProcessed += OracleDataProvider.NSPT_HEADER_SIZE;
            m_idle = true;
        }

        internal override void receivePacket()
        {
            // Unlike receive(), the buffer is not cleared, so packets already buffered by an
            // earlier read are used first; only the reply statistics restart.
            startReply();
            readPacket();
            return;
        }

    }

}
