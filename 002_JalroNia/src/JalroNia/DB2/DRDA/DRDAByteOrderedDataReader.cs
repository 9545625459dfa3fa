/*
 * Reads a server reply off the connection socket and decodes typed values from it. receive() takes
 * packets with 6-byte headers through the connection's shared socketBuffer. It handles both
 * chained packets and extended packets, strips the headers and appends each payload to a paged
 * temp buffer. The typed readers then walk that buffer by readPosition, all through getByte or
 * getArrayOfBytes, which can instead serve a separate byte cache while ReadFromByteArray is on.
 * The socketBuffer window (numBytesInBuffer, numBytesReturnedFromBuffer) persists across calls, so
 * bytes read ahead for one packet remain available to the next. Integer reads follow the current
 * byte order, big-endian by default; string helpers swap order and encoding temporarily and
 * restore them.
 */
using System;
using System.Text;
using System.Net.Sockets;
using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
    internal sealed class DRDAByteOrderedDataReader
    {
        internal const string footprint =
        "$Revision:   1.34  $";
        /// <summary>
        /// Count of bytes of comm.socketBuffer already handed out; bytes from here up to
        /// numBytesInBuffer are read from the socket but not yet consumed.
        /// </summary>
        private int numBytesReturnedFromBuffer;
        /// <summary>
        /// Number of valid bytes placed in comm.socketBuffer by the last socket Read; the window
        /// persists across packets and replies until empty() clears it.
        /// </summary>
        private int numBytesInBuffer;
        /// <summary>
        /// Bytes already consumed from the current packet, header included, so
        /// NumBytesLeftInCurrentPacket yields only the payload still to fetch.
        /// </summary>
        private int numBytesReadFromCurrentPacket;
        /// <summary>
        /// True while another packet of the current reply must still be fetched; set by receive()
        /// and recomputed by signalEndOfPacket after each packet.
        /// </summary>
        private bool moreDataToRead;
        private int packetSize;
        private byte dssType;
        /// <summary>
        /// High nibble of header byte 3; bit 0x40 in it makes signalEndOfPacket expect another
        /// packet.
        /// </summary>
        private byte dssFlags;
        internal int corrId;
        /// <summary>
        /// Six-byte packet header buffer, reused for every packet; bytes 0-1 hold the length, byte
        /// 3 the type and flags, and bytes 4-5 the correlation id.
        /// </summary>
        private byte[] header;
        /// <summary>
        /// True while consecutive chunks of one extended packet are being read; in that mode no
        /// 6-byte header precedes a chunk, only a 2-byte length.
        /// </summary>
        private bool depacketizingExtendedPacket;
        /// <summary>
        /// Length word of the current extended chunk; the value 65535 means a further chunk follows
        /// and keeps both depacketizing and moreDataToRead on.
        /// </summary>
        private int extPacketChunkLen;
        /// <summary>
        /// Header bytes counted as already read at the start of an extended chunk: 6 for the first
        /// chunk, 2 for each continuation.
        /// </summary>
        private int extPacketHeaderLen;
        /// <summary>
        /// Secondary cache filled by cacheRemainingBytes and addBytesToCache and read while
        /// readFromByteArray is true; it is allocated once, at 32767 bytes.
        /// </summary>
        private byte[] byteArray;
        private byte[] tempArray;
        private char[] charArray;
        /// <summary>
        /// Scratch buffer for the 26 characters of a timestamp in readTimeStamp.
        /// </summary>
        private char[] charTimestampArray = new char[26];
        /// <summary>
        /// Holds the raw bytes of a packed or zoned decimal, which caps the field length at 32
        /// bytes.
        /// </summary>
        private byte[] decArray = new byte[32];
        private int[] decIntArray = new int[4];
        /// <summary>
        /// Next byte to read from tempBuffer; it runs from 0 up to length.
        /// </summary>
        private int readPosition;
        private int byteArrayReadPosition;
        private int byteArrayWritePosition;
        private int length;
        /// <summary>
        /// Read limit for byteArray, set to the whole array length when cache reading is switched
        /// on, not to the number of bytes written.
        /// </summary>
        private int byteArrayLength;
        private bool readFromByteArray;
        /// <summary>
        /// Paged buffer that holds the payload of the current reply with headers stripped; offsets
        /// 0 to length-1 are valid.
        /// </summary>
        private UtilPagedTempBuffer tempBuffer;
        internal DRDACommunication comm;
        /// <summary>
        /// Byte order for the integer and float readers; true (big-endian) by default, and the
        /// length-prefixed string helpers force it on temporarily.
        /// </summary>
        internal bool interpretAsBigEndian;
        private Encoding currentEncoding;
        /// <summary>
        /// Reusable scratch array of at least 256 bytes; the string readers enlarge it to the
        /// requested size and keep the larger array.
        /// </summary>
        private byte[] staticByteArray;
        private DRDATcpClient socket;
        private bool cacheMoreData = true;
        /// <summary>
        /// Offset just past the last byte copied by the socket readers; it is compared with len
        /// only when cacheMoreData is false.
        /// </summary>
        private int lastNumBytesWriten = 0;
        private NetworkStream socketInputStream = null;
        /// <summary>
        /// Read timeout in milliseconds, mirrored to the socket's ReceiveTimeout.
        /// </summary>
        private int timeoutPeriodForReads;

        /// <summary>
        /// Payload bytes of the current packet not yet fetched from the socket. For example, a
        /// header length of 16 with the 6 header bytes counted gives 10; it is 0 once no more
        /// packets are expected.
        /// </summary>
        internal int NumBytesLeftInCurrentPacket
        {
            get
            {
                if (!moreDataToRead)
                    return 0;
                else return
                    packetSize - numBytesReadFromCurrentPacket;
            }
        }

        internal int PacketSize
        {
            // Zero or negative values are ignored, so the previous packet size stays in effect.
            set
            {
                if (value > 0)
                    packetSize = value;
            }
        }

        internal int CurrentReadPosition
        {
            get
            {
                return readPosition;
            }
            // Only rewinding is accepted: a value between 0 and the current position is applied,
            // and any move forward or below zero is ignored.
            set
            {
                if (readPosition >= value && value >= 0)
                    readPosition = value;
            }
        }

        /// <summary>
        /// Bytes left in the temp buffer; it does not reflect the position inside the byteArray
        /// cache.
        /// </summary>
        internal long RemainingBytes
        {
            get
            {
                return length - readPosition;
            }
        }

        internal bool ReadFromByteArray
        {
            get
            {
                return readFromByteArray;
            }
            // Switching on restarts both cache cursors at 0 and lets reads run to the end of the
            // whole array; byteArray must already exist, so cacheRemainingBytes has to be called
            // first.
            set
            {
                readFromByteArray = value;
                if (readFromByteArray == true)
                {
                    byteArrayReadPosition = 0;
                    byteArrayWritePosition = 0;
                    byteArrayLength = byteArray.Length;
                }
            }
        }

        internal bool isLittleEndian { get { return !interpretAsBigEndian; } }

        internal bool isBigEndian { get { return interpretAsBigEndian; } }

        internal Encoding Encoding { get { return currentEncoding; } set { currentEncoding = value; } }

        /// <summary>
        /// Exposes the timeout in seconds while storing milliseconds. For example, setting 30
        /// stores 30000; reading a socket timeout of 2500 ms gives 2 by integer division, and any
        /// value of zero or less reads as 0.
        /// </summary>
        internal int TimeOutValue
        {
            get
            {
                // The socket's current ReceiveTimeout is taken first, so a timeout set directly on
                // the socket is also reported.
                if ((object)socket != null)
                    timeoutPeriodForReads = socket.ReceiveTimeout;

                if (timeoutPeriodForReads <= 0)
                    return 0;
                else
                    return (timeoutPeriodForReads / 1000);
            }
            set
            {
                timeoutPeriodForReads = value * 1000;
                if ((object)socket != null)
                    socket.ReceiveTimeout = timeoutPeriodForReads;
            }
        }

        /// <summary>
        /// Builds a reader with an empty temp buffer; receive() must run before any typed read,
        /// because length is 0 and reads would throw at once.
        /// </summary>
        internal DRDAByteOrderedDataReader(DRDACommunication commObj, Encoding encObj)
        {
            socket = commObj.Socket;
            readPosition = 0;

            length = 0;
            tempBuffer = new UtilPagedTempBuffer();
            interpretAsBigEndian = true;
            staticByteArray = new byte[256];
            tempArray = new byte[32800];
            currentEncoding = encObj;
            comm = commObj;
            numBytesReadFromCurrentPacket = 0;
            packetSize = 1024;
            moreDataToRead = false;
            header = new byte[6];
            depacketizingExtendedPacket = false;
            extPacketChunkLen = 0;
            extPacketHeaderLen = 0;
            numBytesReturnedFromBuffer = 0;
            numBytesInBuffer = 0;
            timeoutPeriodForReads = 0;

            // A failure to obtain the network stream is swallowed, leaving socketInputStream null.
            try
            {
                socketInputStream = socket.GetStream();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Builds a reader over a temp buffer that already holds tempBufferLen bytes, so the typed
        /// readers can start at offset 0 without calling receive().
        /// </summary>
        internal DRDAByteOrderedDataReader(DRDACommunication commObj, Encoding encObj,
            UtilPagedTempBuffer tempBufferParm, int tempBufferLen)
        {
            socket = commObj.Socket;
            readPosition = 0;
            length = tempBufferLen;
            tempBuffer = tempBufferParm;
            interpretAsBigEndian = true;
            staticByteArray = new byte[256];
            tempArray = new byte[32800];
            currentEncoding = encObj;
            comm = commObj;
            packetSize = 1024;
            moreDataToRead = false;
            header = new byte[6];
            depacketizingExtendedPacket = false;
            moreDataToRead = false;
            extPacketChunkLen = 0;
            extPacketHeaderLen = 0;
            numBytesReturnedFromBuffer = 0;
            numBytesInBuffer = 0;
            timeoutPeriodForReads = 0;

            try
            {
                socketInputStream = socket.GetStream();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Closes the temp buffer when the reader is finalized; the buffer handed to the second
        /// constructor is closed here too.
        /// </summary>
        ~DRDAByteOrderedDataReader()
        {
            if (tempBuffer != null)
                tempBuffer.close();
        }

        internal void setToBigEndian()
        {
            interpretAsBigEndian = true;
        }

        internal void setToLittleEndian()
        {
            interpretAsBigEndian = false;
        }

        /// <summary>
        /// True once every byte loaded by receive() has been consumed; reads from the byteArray
        /// cache do not advance readPosition.
        /// </summary>
        internal bool atEndOfReply()
        {
            return (readPosition == length);
        }

        /// <summary>
        /// Copies everything left in the temp buffer into the byteArray cache and advances
        /// readPosition to the end. It must run while ReadFromByteArray is false, because readBytes
        /// reads from the current source; with nothing left, getArrayOfBytes throws.
        /// </summary>
        internal void cacheRemainingBytes()
        {
            if (byteArray == null)
                byteArray = new byte[32767];

            byteArrayWritePosition = readBytes(byteArray, 0, (int)RemainingBytes);
        }

        /// <summary>
        /// Appends up to len more bytes from the current read source after the cache's write
        /// position.
        /// </summary>
        internal void addBytesToCache(int len)
        {
            byteArrayWritePosition += readBytes(byteArray, byteArrayWritePosition, len);
        }

        /// <summary>
        /// Single-byte source for all the integer readers: it takes from byteArray when cache
        /// reading is on, otherwise from tempBuffer at readPosition. It throws NO_MORE_DATA_TO_READ
        /// at the end of either one.
        /// </summary>
        internal byte getByte()
        {
            byte byteVal;
            if (readFromByteArray == true)
            {
                if (byteArrayReadPosition != byteArrayLength)
                {
                    byteVal = byteArray[byteArrayReadPosition];
                    byteArrayReadPosition++;
                }
                else
                    throw new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ);
            }
            else
            {
                if (readPosition != length)
                {
                    byteVal = tempBuffer.readByte(readPosition);
                    readPosition++;
                }
                else
                    throw new UtilException(
                        UtilExceptionReason.NO_MORE_DATA_TO_READ);
            }
            return byteVal;
        }

        /// <summary>
        /// Copies up to len bytes from the active source and returns how many were copied, which
        /// can be fewer than len near the end. It throws only when no byte at all remains.
        /// </summary>
        internal int getArrayOfBytes(byte[] b, int offset, int len)
        {
            if (((readPosition == length) && (readFromByteArray == false)) ||
                ((byteArrayReadPosition == byteArrayLength) && (readFromByteArray == true)))
                throw new UtilException(UtilExceptionReason.NO_MORE_DATA_TO_READ);

            int numBytesRead;
            if (readFromByteArray == true)
            {
                numBytesRead = Math.Min(len, (byteArrayLength - byteArrayReadPosition));
                Array.Copy(byteArray, byteArrayReadPosition, b, offset, numBytesRead);
                byteArrayReadPosition += numBytesRead;
            }
            else
            {
                numBytesRead = Math.Min(len, (length - readPosition));
                numBytesRead = tempBuffer.read(readPosition, b, offset, numBytesRead);
                readPosition += numBytesRead;
            }
            return numBytesRead;
        }


        /// <summary>
        /// Fills b from comm.socketBuffer and refills that buffer from the socket as needed. For
        /// example, with 100 bytes buffered and len 300, the 100 bytes are copied, one socket Read
        /// refills the buffer, and a recursive call copies the other 200 at offset+100. Each
        /// recursion performs one Read, so a len larger than socketBufferSize simply recurses
        /// again.
        /// </summary>
        internal int getArrayOfBytesFromSocket(byte[] b, int offset, int len)
        {
            int numBytesAvailableToReturnFromBuffer = numBytesInBuffer - numBytesReturnedFromBuffer;

            if (len > 0)
            {
                // The whole request is already buffered, so the bytes are copied and no socket I/O
                // happens.
                if (len <= numBytesAvailableToReturnFromBuffer)
                {
                    Array.Copy(comm.socketBuffer, numBytesReturnedFromBuffer, b, offset, len);
                    numBytesReturnedFromBuffer += len;
                    lastNumBytesWriten = offset + len;
                }
                else
                {
                    int numBytesToLoadIntoBuffer = len;

                    // Drains what is buffered first so that the bytes stay in stream order before
                    // the buffer is overwritten by the next Read.
                    if (numBytesAvailableToReturnFromBuffer > 0)
                    {
                        Array.Copy(comm.socketBuffer, numBytesReturnedFromBuffer, b, offset, numBytesAvailableToReturnFromBuffer);
                        numBytesToLoadIntoBuffer -= numBytesAvailableToReturnFromBuffer;
                        numBytesReturnedFromBuffer = numBytesInBuffer;
                        lastNumBytesWriten = offset + numBytesAvailableToReturnFromBuffer;
                    }

                    if (numBytesToLoadIntoBuffer > 0)
                    {
                        numBytesInBuffer = socketInputStream.Read(comm.socketBuffer, 0, comm.socketBufferSize);
                        // A zero-byte Read means the peer closed the connection; this is reported
                        // as a communication failure on the "receive" operation.
                        if (numBytesInBuffer == 0)
                            throw DB2Exception.createSQLCommunicationException(comm.ConnectionImpl, "receive", null);

                        numBytesReturnedFromBuffer = 0;

                        if (!cacheMoreData)
                        {
                            if (numBytesInBuffer > 0)
                            {
                                if ((numBytesInBuffer < comm.socketBufferSize) && (numBytesToLoadIntoBuffer >= numBytesInBuffer))
                                    numBytesToLoadIntoBuffer = numBytesInBuffer;
                            }
                            else
                                numBytesToLoadIntoBuffer = -1;
                        }

                        // Continues with the rest of the request into the freshly filled buffer,
                        // writing past the bytes already copied.
                        getArrayOfBytesFromSocket(b, offset + numBytesAvailableToReturnFromBuffer, numBytesToLoadIntoBuffer);
                    }
                }
            }

            if (!cacheMoreData && lastNumBytesWriten < len)
                len = lastNumBytesWriten;

            return len;
        }


        /// <summary>
        /// Same buffering scheme as getArrayOfBytesFromSocket, but it writes into tempBuffer at
        /// tempBufferOffset and reports a closed stream as END_OF_STREAM. populateTempBuffer uses
        /// it to append packet payloads.
        /// </summary>
        internal int getBytesFromSocketIntoTempBuffer(int tempBufferOffset, int len)
        {
            int numBytesAvailableToReturnFromBuffer = numBytesInBuffer - numBytesReturnedFromBuffer;

            if (len > 0)
            {
                if (len <= numBytesAvailableToReturnFromBuffer)
                {
                    tempBuffer.write(tempBufferOffset, comm.socketBuffer, numBytesReturnedFromBuffer, len);
                    numBytesReturnedFromBuffer += len;
                    lastNumBytesWriten = tempBufferOffset + len;
                }
                else
                {
                    int numBytesToLoadIntoBuffer = len;

                    if (numBytesAvailableToReturnFromBuffer > 0)
                    {
                        tempBuffer.write(tempBufferOffset, comm.socketBuffer, numBytesReturnedFromBuffer, numBytesAvailableToReturnFromBuffer);
                        numBytesToLoadIntoBuffer -= numBytesAvailableToReturnFromBuffer;
                        numBytesReturnedFromBuffer = numBytesInBuffer;
                        lastNumBytesWriten = tempBufferOffset + numBytesAvailableToReturnFromBuffer;
                    }

                    if (numBytesToLoadIntoBuffer > 0)
                    {
                        numBytesInBuffer = socketInputStream.Read(comm.socketBuffer, 0, comm.socketBufferSize);

                        if (numBytesInBuffer == 0)
                            throw new UtilException(UtilExceptionReason.END_OF_STREAM);

                        numBytesReturnedFromBuffer = 0;

                        if (!cacheMoreData)
                        {
                            if (numBytesInBuffer > 0)
                            {
                                if ((numBytesInBuffer < comm.socketBufferSize) && (numBytesToLoadIntoBuffer >= numBytesInBuffer))
                                    numBytesToLoadIntoBuffer = numBytesInBuffer;
                            }
                            else
                                numBytesToLoadIntoBuffer = -1;
                        }

                        getBytesFromSocketIntoTempBuffer(tempBufferOffset + numBytesAvailableToReturnFromBuffer, numBytesToLoadIntoBuffer);
                    }
                }
            }

            if (!cacheMoreData && lastNumBytesWriten < len)
                len = lastNumBytesWriten;

            return len;
        }


        /// <summary>
        /// this triggers the cleanup of the semi written segment
        /// </summary>
        internal void empty()
        {
            // Marks the reply as fully read and drops any socket bytes still buffered, so the next
            // receive() starts with a fresh socket Read.
            readPosition = length;
            numBytesInBuffer = 0;
            numBytesReturnedFromBuffer = 0;
            tempBuffer.truncate();
        }

        internal sbyte readInt8()
        {
            return (sbyte)getByte();
        }

        internal byte readUInt8()
        {
            return (getByte());
        }

        /// <summary>
        /// Shifts after each getByte follow C# left-to-right evaluation: in little-endian the first
        /// byte read is the low byte, and in big-endian it is the high byte. For example, bytes
        /// 0x01 0x02 give 0x0201 little-endian and 0x0102 big-endian.
        /// </summary>
        internal short readInt16()
        {
            if (isLittleEndian)
                return (short)(getByte() | (getByte() << 8));
            else
                return (short)((getByte() << 8) | getByte());
        }

        internal ushort readUInt16()
        {
            if (isLittleEndian)
                return (ushort)(getByte() | (getByte() << 8));
            else
                return (ushort)((getByte() << 8) | getByte());
        }

        /// <summary>
        /// In big-endian mode the first byte shifted by 24 sets the sign bit when it is 0x80 or
        /// above, so bytes FF FF FF FE read as -2.
        /// </summary>
        internal int readInt32()
        {
            if (isLittleEndian)
                return (int)(getByte() | (getByte() << 8) |
                    (getByte() << 16) | (getByte() << 24));
            else
                return (int)((getByte() << 24) |
                    (getByte() << 16) | (getByte() << 8) | getByte());
        }

        internal uint readUInt32()
        {
            if (isLittleEndian)
                return (uint)(getByte() | (getByte() << 8) |
                    (getByte() << 16) | (getByte() << 24));
            else
                return (uint)((getByte() << 24) |
                    (getByte() << 16) | (getByte() << 8) | getByte());
        }

        /// <summary>
        /// The four raw bytes are reversed only when the wire order differs from the machine's
        /// order, so BitConverter always sees native layout; the count returned by getArrayOfBytes
        /// is not checked.
        /// </summary>
        internal float readIEEE32BitFloat()
        {
            getArrayOfBytes(staticByteArray, 0, 4);
            if (isLittleEndian != BitConverter.IsLittleEndian)
                Array.Reverse(staticByteArray, 0, 4);

            return (BitConverter.ToSingle(staticByteArray, 0));
        }

        /// <summary>
        /// Every byte after the first is widened to long before shifting, because an int shift by
        /// 32 or more would wrap instead of reaching the upper bytes.
        /// </summary>
        internal long readInt64()
        {
            if (isLittleEndian)
                return (long)(getByte() | ((long)getByte() << 8) | ((long)getByte() << 16) |
                    ((long)getByte() << 24) | ((long)getByte() << 32) | ((long)getByte() << 40) |
                    ((long)getByte() << 48) | ((long)getByte() << 56));
            else
                return (long)(((long)getByte() << 56) | ((long)getByte() << 48) | ((long)getByte() << 40) |
                    ((long)getByte() << 32) | ((long)getByte() << 24) | ((long)getByte() << 16) |
                    ((long)getByte() << 8) | getByte());
        }

        internal ulong readUInt64()
        {
            if (isLittleEndian)
                return (ulong)(getByte() | ((long)getByte() << 8) | ((long)getByte() << 16) |
    ((long)getByte() << 24) | ((long)getByte() << 32) | ((long)getByte() << 40) |
                    ((long)getByte() << 48) | ((long)getByte() << 56));
            else
                return (ulong)(((long)getByte() << 56) | ((long)getByte() << 48) | ((long)getByte() << 40) |
    ((long)getByte() << 32) | ((long)getByte() << 24) | ((long)getByte() << 16) |
                    ((long)getByte() << 8) | getByte());
        }


        internal double readIEEE64BitDouble()
        {
            getArrayOfBytes(staticByteArray, 0, 8);
            if (isLittleEndian != BitConverter.IsLittleEndian)
                Array.Reverse(staticByteArray, 0, 8);

            return (BitConverter.ToDouble(staticByteArray, 0));
        }

        /// <summary>
        /// Reads nrOfBytes bytes, drops trailing zero bytes and decodes the rest with
        /// currentEncoding. For example, bytes 'A' 'B' 0 0 decode as "AB"; the first byte is never
        /// trimmed, so a run of zeros still decodes one character.
        /// </summary>
        internal string readString(int nrOfBytes)
        {
            if (nrOfBytes == 0)
                return String.Empty;

            if (nrOfBytes > staticByteArray.Length)
                staticByteArray = new byte[nrOfBytes];

            int numcharsread = getArrayOfBytes(staticByteArray, 0, nrOfBytes);
            int trimmedCharsToCopy = numcharsread;

            for (int x = numcharsread - 1; x > 0; x--)
            {
                if (staticByteArray[x] == 0)
                    trimmedCharsToCopy--;
                else break;
            }

            // The reusable char buffer holds at least 128 characters and grows to the trimmed byte
            // count, which is enough for encodings that produce no more chars than bytes.
            if (charArray == null || trimmedCharsToCopy > charArray.Length)
                charArray = new char[Math.Max(128, trimmedCharsToCopy)];

            int cnt = currentEncoding.GetChars(staticByteArray, 0, trimmedCharsToCopy, charArray, 0);
            return new string(charArray, 0, cnt);
        }

        /// <summary>
        /// Decodes like readString but keeps 0xFF bytes as separators: each one becomes the char
        /// U+00FF, and the text between them is decoded piece by piece so the encoding never sees
        /// the 0xFF byte. For example, bytes 'A' 'B' 0xFF 'C' yield "AB", then U+00FF, then "C".
        /// </summary>
        internal string readTokenString(int nrOfBytes, bool multibyteEncoding)
        {
            if (nrOfBytes == 0)
                return String.Empty;

            if (nrOfBytes > staticByteArray.Length)
                staticByteArray = new byte[nrOfBytes];

            int numcharsread = getArrayOfBytes(staticByteArray, 0, nrOfBytes);
            int trimmedCharsToCopy = numcharsread;

            for (int x = numcharsread - 1; x > 0; x--)
            {
                if (staticByteArray[x] == 0)
                    trimmedCharsToCopy--;
                else break;
            }

            bool isPreviousNul = false;
            byte msgTokenByte = 0xff;

            // For AS400 servers the string also ends at the first zero byte in single-byte data,
            // or before the first zero of two consecutive zeros in multibyte data. For example,
            // with multibyte data a zero pair at indexes 4 and 5 keeps 4 bytes.
            if (comm.ServerType == DRDAPlatform.AS400)
            {
                for (int i = 0; i < numcharsread; i++)
                {
                    if (staticByteArray[i] == 0)
                    {
                        if (multibyteEncoding)
                        {
                            if (isPreviousNul)
                            {
                                trimmedCharsToCopy = i - 1;
                                break;
                            }
                            isPreviousNul = true;
                        }
                        else
                        {
                            /// this is the end of string
                            trimmedCharsToCopy = i;
                            break;
                        }
                    }
                    else
                    {
                        isPreviousNul = false;
                    }
                }
            }

            if (charArray == null || trimmedCharsToCopy > charArray.Length)
                charArray = new char[Math.Max(128, trimmedCharsToCopy)];

            /// total number of chars generated from conversion routine
            int totalNumberOfCharsReadBack = 0;
            int previousTokenByteIndex = 0;
            int cnt;
            // IndexOf scans the whole scratch array, so hits at or beyond trimmedCharsToCopy,
            // including stale bytes from earlier reads, are ignored.
            int tokenByteOffset = Array.IndexOf(staticByteArray, msgTokenByte, previousTokenByteIndex);

            if (tokenByteOffset >= trimmedCharsToCopy)
                tokenByteOffset = -1;

            while (tokenByteOffset != -1)
            {
                cnt = currentEncoding.GetChars(staticByteArray, previousTokenByteIndex, tokenByteOffset - previousTokenByteIndex, charArray, totalNumberOfCharsReadBack);
                previousTokenByteIndex = (tokenByteOffset + 1);
                totalNumberOfCharsReadBack = (totalNumberOfCharsReadBack + cnt);
                charArray[totalNumberOfCharsReadBack] = '\u00ff';
                totalNumberOfCharsReadBack = (totalNumberOfCharsReadBack + 1);
                tokenByteOffset = Array.IndexOf(staticByteArray, msgTokenByte, previousTokenByteIndex);

                if (tokenByteOffset >= trimmedCharsToCopy)
                {
                    break;
                }
            }

            // Decodes the tail after the last separator, or the whole string when no separator was
            // found.
            cnt = currentEncoding.GetChars(staticByteArray, previousTokenByteIndex, trimmedCharsToCopy - previousTokenByteIndex, charArray, totalNumberOfCharsReadBack);
            totalNumberOfCharsReadBack = (totalNumberOfCharsReadBack + cnt);

            return new string(charArray, 0, totalNumberOfCharsReadBack);
        }



        /// <summary>
        /// Decodes nrOfBytes bytes into the caller's array using enc, or currentEncoding when enc
        /// is null, after trimming trailing zero bytes. It returns the number of chars produced,
        /// which may be below nrOfBytes for multibyte encodings.
        /// </summary>
        internal int readCharArray(char[] charArray, int nrOfBytes, Encoding enc)
        {
            Encoding tmpEnc = enc;

            if (nrOfBytes == 0)
                return 0;

            // The target must hold at least one char per byte, since the decoded count is only
            // known after conversion.
            if (charArray == null || charArray.Length < nrOfBytes)
                throw new ArgumentException("Target array too small.");

            if (tmpEnc == null)
                tmpEnc = currentEncoding;

            if (nrOfBytes > staticByteArray.Length)
                staticByteArray = new byte[nrOfBytes];

            int numcharsread = getArrayOfBytes(staticByteArray, 0, nrOfBytes);
            int trimmedCharsToCopy = numcharsread;

            for (int x = numcharsread - 1; x > 0; x--)
            {
                if (staticByteArray[x] == 0)
                    trimmedCharsToCopy--;
                else break;
            }

            int cnt = tmpEnc.GetChars(staticByteArray, 0, trimmedCharsToCopy, charArray, 0);
            return cnt;
        }

        internal int readBytes(byte[] byteArray, int offset, int len)
        {
            return getArrayOfBytes(byteArray, offset, len);
        }

        /// <summary>
        /// Skips bytes of the active source in chunks no larger than the scratch array.
        /// </summary>
        internal void readAndDiscardBytes(int numBytesToSkip)
        {
            while (numBytesToSkip > 0)
            {
                int numBytesRead =
                    Math.Min(numBytesToSkip, staticByteArray.Length);

                getArrayOfBytes(staticByteArray, 0, numBytesRead);
                numBytesToSkip -= numBytesRead;
            }
        }

        /// <summary>
        /// Fetches the packets of one reply back to back, writing only their payloads contiguously
        /// from offset 0 of the temp buffer. It returns the total payload length, which receive()
        /// stores as length.
        /// </summary>
        private int populateTempBuffer()
        {
            int tempArrayPos = 0;
            int numBytesPut = 0;

            while (moreDataToRead)
            {
                // The header must be parsed before the payload read, because it sets the packet
                // size and counts the header bytes as consumed.
                signalStartOfPacket();
                numBytesPut =
                    getBytesFromSocketIntoTempBuffer(tempArrayPos,
                    NumBytesLeftInCurrentPacket);

                tempArrayPos += numBytesPut;
                // Decides from the header flags or the extended-chunk state whether the loop
                // fetches another packet.
                signalEndOfPacket();
            }

            return tempArrayPos;
        }

        /// <summary>
        /// Loads one complete reply and rewinds the read position to its start. Anything still
        /// unread from the previous reply in the temp buffer is overwritten from offset 0.
        /// </summary>
        internal void receive()
        {
            readPosition = 0;
            numBytesReadFromCurrentPacket = 0;
            moreDataToRead = true;
            length = populateTempBuffer();
        }

        /// <summary>
        /// Looks at a byte already in the socket buffer, relative to the next unconsumed byte,
        /// without consuming it. It throws when that byte has not been read from the socket yet.
        /// </summary>
        internal byte peekCachedByte(int offset)
        {
            if (numBytesReturnedFromBuffer + offset > numBytesInBuffer)
                throw new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR);

            return comm.socketBuffer[numBytesReturnedFromBuffer + offset];
        }

        /// <summary>
        /// Compares the next 16-bit value in the current byte order and then rewinds readPosition
        /// by 2, so the value is read again next time; it rewinds only the temp-buffer position,
        /// not the byteArray cache.
        /// </summary>
        internal bool peekAhead(int compVal)
        {
            int aheadVal = readInt16();
            readPosition -= 2;
            if (readPosition < 0)
                readPosition = 0;
            return (compVal == aheadVal);
        }

        /// <summary>
        /// Keeps fetching while header flag bit 0x40 is set, or while an extended packet still has
        /// a full 65535 chunk pending; otherwise the reply is complete.
        /// </summary>
        private void signalEndOfPacket()
        {
            numBytesReadFromCurrentPacket = 0;
            if ((dssFlags & 0x40) != 0)
                moreDataToRead = true;
            else
                if ((depacketizingExtendedPacket)
                    && (extPacketChunkLen == 65535))
                moreDataToRead = true;
            else
                moreDataToRead = false;
        }

        /// <summary>
        /// Parses the next packet's framing and sets packetSize, dssType, dssFlags, corrId and the
        /// consumed-byte count. While an extended packet is being depacketized, no new 6-byte
        /// header is read and the previous header's type, flags and correlation id are reused.
        /// </summary>
        private void signalStartOfPacket()
        {
            int headerLen = 6;
            if (depacketizingExtendedPacket == false)
                while (headerLen > 0)
                    headerLen -= getArrayOfBytesFromSocket(header,
                        6 - headerLen, headerLen);
            // Each Package can be 32K max. First two bytes specify how many
            // bytes. But there can be multiple packages for each message. Each
            // package contains one dss (the dss signifes reply , object etc.).
            // Since the information can span multiple packets, we need a way
            // to determine when the information ends. The last packet of information
            // has a 0 in the first two bytes of the header.
            // Now, it is possible to have other packets such as OBJDSS(where we
            // might have objects to return to the client).
            int thisPacketLen = ((header[0] & 0xff) << 8) + (header[1] & 0xff);

            // Determine the kind of DSS this is
            if ((thisPacketLen == 65535) || depacketizingExtendedPacket)
            {
                // Each continuation chunk starts with a 2-byte big-endian length that counts
                // itself. A value of 65535 means a full 32767-byte chunk with more to follow; any
                // other value n gives packet size n, and depacketizing stops at the end of this
                // method.
                if (depacketizingExtendedPacket)
                {
                    byte[] extLenHeader = new byte[2];
                    getArrayOfBytesFromSocket(extLenHeader, 0, 2);
                    int extPacketLen =
                        ((extLenHeader[0] & 0xff) << 8) + (extLenHeader[1] & 0xff);
                    if (extPacketLen == 65535)
                    {
                        thisPacketLen = 32767;
                        extPacketChunkLen = 65535;
                    }
                    else
                    {
                        thisPacketLen = extPacketLen;
                        extPacketChunkLen =
                            ((extLenHeader[0] & 0xff) << 8) + (extLenHeader[1] & 0xff);
                        extPacketChunkLen -= 2;
                    }
                    extPacketHeaderLen = 2;
                }
                else if ((peekCachedByte(0) == 0x80) &&
                    (peekCachedByte(1) == 0x08) ||
                        (peekCachedByte(0) == 0x80) &&
                        (peekCachedByte(1) == 0x04))
                {
                    depacketizingExtendedPacket = true;
                    thisPacketLen = 32767;
                    extPacketChunkLen = 65535;
                    extPacketHeaderLen = 6;
                }
            }
            dssType = (byte)(header[3] & 0x0F);
            dssFlags = (byte)(header[3] & 0xF0);
            corrId = ((header[4] & 0xff) << 8) + (header[5] & 0xff);
            PacketSize = thisPacketLen;
            if (depacketizingExtendedPacket == false)
                numBytesReadFromCurrentPacket = 6;
            else
            {
                numBytesReadFromCurrentPacket = extPacketHeaderLen;
                if (extPacketChunkLen != 65535)
                    depacketizingExtendedPacket = false;
            }
        }

        /// <summary>
        /// Reads a pair of big-endian 16-bit length-prefixed strings of which only one is expected
        /// to be non-empty. A nonzero first length means a multibyte string, which is decoded with
        /// ServerMBCSEncoding or skipped when none is set, leaving null. The following two bytes
        /// are then discarded. Otherwise the second length gives a single-byte string in
        /// ServerEncoding, and 0 there returns defaultValue. For example, 00 00 00 03 'a' 'b' 'c'
        /// gives "abc".
        /// </summary>
        internal string readEncodedMutExStringWithLen16(string defaultValue)
        {
            string retVal = null;
            bool tmpInterpretAsBigEndian = interpretAsBigEndian;

            interpretAsBigEndian = true;

            Encoding orgEnc = currentEncoding;
            int byteLength = readInt16();


            if (byteLength != 0)
            {
                if (comm.ServerMBCSEncoding != null)
                {
                    currentEncoding = comm.ServerMBCSEncoding;
                    retVal = readString(byteLength);
                }
                else
                {
                    readAndDiscardBytes(byteLength);
                }
                readAndDiscardBytes(2);
            }
            else
            {
                int singleByteLength = readInt16();

                if (singleByteLength == 0)
                    retVal = defaultValue;
                else
                {
                    currentEncoding = comm.ServerEncoding;
                    retVal = readString(singleByteLength);
                }
            }

            // Byte order and encoding are restored on every normal path; an exception thrown by a
            // read leaves them as this method set them.
            interpretAsBigEndian = tmpInterpretAsBigEndian;
            currentEncoding = orgEnc;

            return retVal;
        }

        /// <summary>
        /// Same layout and encoding choice as readEncodedMutExStringWithLen16, but decodes through
        /// readTokenString so 0xFF separators are kept. The multibyte flag is true only for the
        /// first string of the pair.
        /// </summary>
        internal string readEncodedMutExTokenStringWithLen16(string defaultValue)
        {
            string retVal = null;
            bool tmpInterpretAsBigEndian = interpretAsBigEndian;

            interpretAsBigEndian = true;

            Encoding orgEnc = currentEncoding;
            int byteLength = readInt16();


            if (byteLength != 0)
            {
                if (comm.ServerMBCSEncoding != null)
                {
                    currentEncoding = comm.ServerMBCSEncoding;
                    retVal = readTokenString(byteLength, true);
                }
                else
                {
                    readAndDiscardBytes(byteLength);
                }
                readAndDiscardBytes(2);
            }
            else
            {
                int singleByteLength = readInt16();

                if (singleByteLength == 0)
                    retVal = defaultValue;
                else
                {
                    currentEncoding = comm.ServerEncoding;
                    retVal = readTokenString(singleByteLength, false);
                }
            }

            interpretAsBigEndian = tmpInterpretAsBigEndian;
            currentEncoding = orgEnc;

            return retVal;
        }


        /// <summary>
        /// Reads a big-endian 16-bit length and then that many bytes in enc. A length word with the
        /// high bit set reads as negative, so null is returned and no string bytes are consumed; a
        /// length of 0 returns an empty string.
        /// </summary>
        internal string readEncodedStringWithLen16(Encoding enc)
        {
            string s = null;
            bool tmpInterpretAsBigEndian = interpretAsBigEndian;
            interpretAsBigEndian = true;
            Encoding orgEnc = currentEncoding;
            currentEncoding = enc;

            int length = readInt16();
            if (length >= 0)
                s = readString(length);

            interpretAsBigEndian = tmpInterpretAsBigEndian;
            currentEncoding = orgEnc;
            return s;
        }

        /// <summary>
        /// Decodes a fixed-length field in enc and restores the previous encoding; length 0 gives
        /// an empty string and a negative length gives null.
        /// </summary>
        internal string readEncodedString(int length, Encoding enc)
        {
            string s = null;
            Encoding orgEnc = currentEncoding;
            currentEncoding = enc;

            if (length >= 0)
                s = readString(length);
            currentEncoding = orgEnc;

            return s;
        }

        /// <summary>
        /// Decodes a packed decimal: two digits per byte, with the last byte holding the least
        /// significant digit in its high nibble and the sign in its low nibble, where 0xB or 0xD
        /// means negative. For example, bytes 0x12 0x3C with scale 2 give 1.23, and 0x12 0x3D give
        /// -1.23. len must be from 1 to 32.
        /// </summary>
        internal decimal readDecimal(int len, int scale)
        {
            decimal retVal;
            bool sign = false;

            if (len <= 0 || len > decArray.Length)
                throw new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR);

            readBytes(decArray, 0, len);

            byte nibble = (byte)(decArray[len - 1] & (byte)0xF);
            if ((nibble == (byte)0xB) || (nibble == (byte)0xD))
                sign = true;
            // Fields longer than 10 bytes accumulate in decimal; up to 10 bytes a long is used,
            // and its two low 32-bit words become the decimal mantissa.
            if (len > 10)
            {
                retVal = decArray[len - 1] >> 4;
                decimal secDigitPlace = new decimal(0);
                decimal firstDigitPlace = new decimal(0);

                // exp starts at 1 because the last byte's digit already holds the units place;
                // each earlier byte adds its low nibble and then its high nibble at the next two
                // powers of ten.
                int exp = 1;
                for (int bytePos = len - 2; bytePos >= 0; bytePos--)
                {
                    secDigitPlace = (decimal)(decArray[bytePos] & (byte)0xF);
                    for (int x = 0; x < exp; x++)
                        secDigitPlace *= new decimal(10);
                    exp++;
                    retVal += secDigitPlace;

                    firstDigitPlace = (decimal)(decArray[bytePos] >> 4);
                    for (int y = 0; y < exp; y++)
                        firstDigitPlace *= new decimal(10);
                    exp++;
                    retVal += firstDigitPlace;
                }

                // The accumulated value has scale 0, so its 96-bit integer is reused with the
                // parsed sign and the requested scale, which moves the decimal point.
                int[] decBits = decimal.GetBits(retVal);
                retVal = new decimal(decBits[0], decBits[1], decBits[2], sign, (byte)scale);
            }
            else
            {
                long tmpMan;
                long man = (long)decArray[len - 1] >> 4;

                int exp = 1;
                for (int bytePos = len - 2; bytePos >= 0; bytePos--)
                {
                    tmpMan = decArray[bytePos] & 0xF;
                    for (int x = 0; x < exp; x++)
                        tmpMan *= 10;
                    exp++;
                    man += tmpMan;

                    tmpMan = (decArray[bytePos] >> 4);

                    for (int y = 0; y < exp; y++)
                        tmpMan *= 10;
                    exp++;
                    man += tmpMan;
                }

                decIntArray[0] = (int)(man & 0xFFFFFFFF);
                decIntArray[1] = (int)(man >> 32);
                decIntArray[2] = 0;
                retVal = new decimal(decIntArray[0], decIntArray[1], decIntArray[2], sign, (byte)scale);
            }

            return retVal;
        }

        /// <summary>
        /// Decodes a zoned decimal: one digit per byte in the low nibble, with the sign in the high
        /// nibble of the last byte, where 0xB or 0xD means negative. For example, bytes 0xF1 0xF2
        /// 0xD3 with scale 1 give -12.3. len must be from 1 to 32.
        /// </summary>
        internal decimal readZonedDecimal(int len, int scale)
        {
            decimal retVal;
            bool sign = false;

            if (len <= 0 || len > decArray.Length)
                throw new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR);

            readBytes(decArray, 0, len);

            byte nibble = (byte)(decArray[len - 1] >> 4);
            if ((nibble == (byte)0xB) || (nibble == (byte)0xD))
                sign = true;

            // Fields of up to 19 digits accumulate in a long; longer ones accumulate in decimal
            // before the sign and scale are applied.
            if (len > 19)
            {
                retVal = new decimal(0);
                decimal digit = new decimal(0);
                int exp = 0;

                for (int bytePos = len - 1; bytePos >= 0; bytePos--)
                {
                    digit = (decimal)(decArray[bytePos] & (byte)0xF);
                    for (int x = 0; x < exp; x++)
                        digit *= new decimal(10);
                    exp++;
                    retVal += digit;
                }

                int[] decBits = decimal.GetBits(retVal);
                retVal = new decimal(decBits[0], decBits[1], decBits[2], sign, (byte)scale);
            }
            else
            {
                long tmpMan;
                long man = 0;

                int exp = 0;
                for (int bytePos = len - 1; bytePos >= 0; bytePos--)
                {
                    tmpMan = decArray[bytePos] & 0xF;
                    for (int x = 0; x < exp; x++)
                        tmpMan *= 10;
                    exp++;
                    man += tmpMan;
                }

                decIntArray[0] = (int)(man & 0xFFFFFFFF);
                decIntArray[1] = (int)(man >> 32);
                decIntArray[2] = 0;
                retVal = new decimal(decIntArray[0], decIntArray[1], decIntArray[2], sign, (byte)scale);
            }

            return retVal;
        }

        /// <summary>
        /// Parses an 8-character time. When char 5 is '.' or ':', the format is hh.mm.ss (or
        /// hh:mm:ss). Otherwise it is hh:mm followed by AM or PM at positions 6-7, with seconds set
        /// to 0. For example, "12:30 AM" gives 00:30:00 and "01:15 PM" gives 13:15:00.
        /// </summary>
        internal TimeSpan readTime(Encoding enc)
        {
            int hour;
            int minute;
            int second;
            string wholeTime = readEncodedString(8, enc);
            if (wholeTime.Substring(5, 1).Equals(".") || wholeTime.Substring(5, 1).Equals(":"))
            {
                hour = Convert.ToInt32(wholeTime.Substring(0, 2));
                minute = Convert.ToInt32(wholeTime.Substring(3, 2));
                second = Convert.ToInt32(wholeTime.Substring(6, 2));
            }
            else
            {
                hour = Convert.ToInt32(wholeTime.Substring(0, 2));
                minute = Convert.ToInt32(wholeTime.Substring(3, 2));
                second = 0;

                if (hour == 12)
                {
                    if (wholeTime.Substring(6, 2).Equals("AM"))
                        hour = 0;
                }
                else
                    if (wholeTime.Substring(6, 2).Equals("PM"))
                    hour = hour + 12;
            }
            return new TimeSpan(hour, minute, second);
        }

        /// <summary>
        /// Parses a 10-character date whose format is chosen by the character at index 2. A '/'
        /// there means mm/dd/yyyy and a '.' means dd.mm.yyyy; anything else is taken as year, month
        /// and day at offsets 0, 5 and 8. Non-digit text makes Convert.ToInt32 throw.
        /// </summary>
        internal DateTime readDate(Encoding enc)
        {
            //mm/dd/yyyy
            //01234567890
            int year;
            int month;
            int day;
            string wholeDate = readEncodedString(10, enc);
            if (wholeDate.Substring(2, 1).Equals("/"))
            {
                year = Convert.ToInt32(wholeDate.Substring(6, 4));
                month = Convert.ToInt32(wholeDate.Substring(0, 2));
                day = Convert.ToInt32(wholeDate.Substring(3, 2));

            }
            else if (wholeDate.Substring(2, 1).Equals("."))
            {
                year = Convert.ToInt32(wholeDate.Substring(6, 4));
                month = Convert.ToInt32(wholeDate.Substring(3, 2));
                day = Convert.ToInt32(wholeDate.Substring(0, 2));

            }
            else
            {
                year = Convert.ToInt32(wholeDate.Substring(0, 4));
                month = Convert.ToInt32(wholeDate.Substring(5, 2));
                day = Convert.ToInt32(wholeDate.Substring(8, 2));
            }
            return new DateTime(year, month, day);
        }

        /*	yyyy-mm-dd-hh.mm.ss.nnnnnnnnn
             - 26
         */
        internal DateTime readTimeStamp(Encoding enc)
        {
            // Exactly 26 characters must decode; fewer, for example from trailing zero bytes
            // trimmed by readCharArray, throws.
            if (readCharArray(charTimestampArray, 26, enc) != 26)
                throw new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR);

            // Masking a decoded digit char with 15 yields its value ('7' is 0x37, giving 7); the
            // separators at indexes 4, 7, 10, 13, 16 and 19 are skipped.
            int year = ((int)charTimestampArray[0] & 15) * 1000 + ((int)charTimestampArray[1] & 15) * 100 +
                ((int)charTimestampArray[2] & 15) * 10 + ((int)charTimestampArray[3] & 15);
            int month = ((int)charTimestampArray[5] & 15) * 10 + ((int)charTimestampArray[6] & 15);
            int day = ((int)charTimestampArray[8] & 15) * 10 + ((int)charTimestampArray[9] & 15);
            int hours = ((int)charTimestampArray[11] & 15) * 10 + ((int)charTimestampArray[12] & 15);
            int minutes = ((int)charTimestampArray[14] & 15) * 10 + ((int)charTimestampArray[15] & 15);
            int seconds = ((int)charTimestampArray[17] & 15) * 10 + ((int)charTimestampArray[18] & 15);
            // The six fraction digits are scaled to 100-nanosecond ticks. For example, ".123456"
            // gives 1234560 ticks, that is 0.123456 s, and is added with AddTicks.
            long fractSeconds = ((int)charTimestampArray[20] & 15) * 1000000L +
                ((int)charTimestampArray[21] & 15) * 100000L +
                ((int)charTimestampArray[22] & 15) * 10000L +
                ((int)charTimestampArray[23] & 15) * 1000L +
                ((int)charTimestampArray[24] & 15) * 100L +
                ((int)charTimestampArray[25] & 15) * 10L;

            return (new DateTime(year, month, day, hours, minutes, seconds).AddTicks(fractSeconds));
        }

        /// <summary>
        /// Reads a package name with its consistency data using the comm argument's EBCDIC
        /// encoding. A length above 64 means three strings each prefixed with a 16-bit length;
        /// otherwise there are three fixed 18-byte fields with trailing spaces trimmed. Both forms
        /// end with an 8-byte flag string and a 16-bit value read in the current byte order.
        /// </summary>
        internal DRDAPkgNamCsn readPKGNAMCSN(int length, DRDACommunication comm)
        {
            string rdbnam;
            string rdbcolid;
            string pkgid;
            string rslsetflg;

            if (length > 64)
            {
                rdbnam = readEncodedStringWithLen16(comm.EbcdicEncoding);
                rdbcolid = readEncodedStringWithLen16(comm.EbcdicEncoding);
                pkgid = readEncodedStringWithLen16(comm.EbcdicEncoding);
            }
            else
            {
                rdbnam = readEncodedString(18, comm.EbcdicEncoding).TrimEnd();
                rdbcolid = readEncodedString(18, comm.EbcdicEncoding).TrimEnd();
                pkgid = readEncodedString(18, comm.EbcdicEncoding).TrimEnd();
            }

            rslsetflg = readEncodedString(8, comm.EbcdicEncoding);
            int stmtUUID = readInt16();

            return new DRDAPkgNamCsn(rdbnam, rdbcolid, pkgid, stmtUUID, rslsetflg);
        }
    }
}
