/*
 * Reads and writes binary LOB content in chunks of at most MAX_LOB_CHUNK bytes, through the base
 * class calls readLOB and writeLOB. One constructor wraps an existing locator copied out of a
 * larger buffer and records type 114 instead of 113 when isBfile is set. The other constructor
 * first creates a new LOB with createLOB. It then fills that LOB from one parameter row, where the
 * value is a Stream or a byte array and a null row is written as an empty array. Opening and
 * closing a Bfile are passed on to the base class.
 */
using System;
using System.IO;

namespace JalroNia.Oracle
{
    /// <include file='doc\OracleBLOB.uex' path='docs/doc[@for="OracleBLOB"]/*' />
    /// <remarks>
    /// 
    /// This class represents a Blob or a Bfile.
    /// Both Blob and BFiles are represented by an "internal locator" within 
    /// the client application and can be handled exactly the same way.
    /// When a Bfile is queried, an internal locator is created on the client 
    /// representing the BFile. The internal locator provides the IaAPI functions
    /// with an ID with which it can access the actual BFile data on the server.
    /// BFiles are read only from client application.
    /// </remarks>
    /// <internalonly/>
    internal class OracleBLOB : OracleLOB
    {
        internal const string footprint = "$Revision:   1.27  $";

        private bool m_isBfile;

        internal OracleBLOB (OracleSession session, byte[] locators, int locatorOffset, int locatorLength, bool isBfile, int timeout)
            : base (session, locators, locatorOffset, locatorLength, 113, timeout)
        {
            if (isBfile)
            {
                // This replaces the type the base constructor stored; the base has already copied
                // the locator.
                m_lobType = 114;
            }
            m_isBfile = isBfile;
        }

        internal OracleBLOB(OracleSession session, OracleParameter parameter, int paramRow, int timeout)
            : base (session, 113, timeout)
        {
            // This must run before any write, because writeLOB sends m_locator, which this
            // constructor leaves unset until createLOB fills it.
            createLOB (0, 0);

            object lobValue;

            if (parameter.IsNull (paramRow))
            {
                // An empty array still causes one writeLOB call of length 0, because the loop in
                // writeBytes is a do-while.
                lobValue = new byte[0];
            }
            else
            {
                lobValue = parameter.GetCoercedValueInternal (paramRow);
            }

            if (lobValue is Stream)
            {
                writeFromStream ((Stream) lobValue);
            }
            else
            {
                // A value that is neither a Stream nor a byte array fails this cast with an
                // InvalidCastException.
                byte [] blobValue = (byte[]) lobValue;
                writeBytes (blobValue);
            }
        }

        /// <summary>
        /// Reads the whole LOB from offset 0 and appends each chunk. A chunk shorter than
        /// MAX_LOB_CHUNK, or a read of 0, ends the loop. An empty LOB returns null, not an empty
        /// array.
        /// </summary>
        internal byte[] getBytes ()
        {
            byte[] buffer = m_session.GetBytesBuffer (MAX_LOB_CHUNK);
            int lobLength;
            int readOffset = 0;
            bool lastChunk = false;
            byte[] retData = null;

            do
            {
                lobLength = readLOB (readOffset, MAX_LOB_CHUNK, buffer, 0, MAX_LOB_CHUNK);
                if (lobLength > 0)
                {
                    if (lobLength < MAX_LOB_CHUNK)
                    {
                        lastChunk = true;
                    }
                    readOffset += lobLength;
                    if (retData == null)
                    {
                        retData = new byte[lobLength];
                        Array.Copy (buffer, 0, retData, 0, lobLength);
                    }
                    else
                    {
                        // Each later chunk allocates a new array and copies into it. For example,
                        // after two full chunks readOffset is 65024, so tmp holds 32512 old bytes
                        // followed by 32512 new ones.
                        byte[] tmp = new byte[readOffset];
                        Array.Copy (retData, 0, tmp, 0, retData.Length);
                        Array.Copy (buffer, 0, tmp, retData.Length, lobLength);
                        retData = tmp;
                    }
                }
                else
                {
                    lastChunk = true;
                }
            }
            while (!lastChunk);

            return retData;
        }

        /// <summary>
        /// Copies up to length bytes, starting at the zero-based fieldOffset, into buffer at
        /// bufferOffset and returns how many bytes arrived.
        /// </summary>
        internal long getBytes(long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            int toFetch;
            int fetched;
            int totalRead = 0;
            bool lastChunk = false;

            do
            {
                // For example, with length 40000 the first fetch asks for 32512 bytes and the
                // second for 7488. The second chunk is shorter than MAX_LOB_CHUNK, so the loop
                // stops with 40000 read.
                toFetch = Math.Min(length-totalRead, MAX_LOB_CHUNK);
                if(toFetch == 0)
                {
                    lastChunk = true;
                }
                else
                {
                    fetched = readLOB((int)(fieldOffset + totalRead), toFetch, buffer, bufferOffset+totalRead, toFetch);
                    if (fetched > 0)
                    {
                        if (fetched < MAX_LOB_CHUNK)
                        {
                            lastChunk = true;
                        }
                        totalRead += fetched;
                    }
                    else
                    {
                        lastChunk = true;
                    }
                }
            }
            while (!lastChunk);

            return totalRead;
        }


        /// <summary>
        /// Writes the array in order at zero-based offsets. For example, 40000 bytes become a write
        /// of 32512 at offset 0 and then a write of 7488 at offset 32512.
        /// </summary>
        internal void writeBytes (byte[] blobValue)
        {
            int dataLength = blobValue.Length;

            int writeOffset = 0;
            int currentReadLength = MAX_LOB_CHUNK;

            do
            {
                if (writeOffset + MAX_LOB_CHUNK > dataLength)
                {
                    currentReadLength = dataLength - writeOffset;
                }

                writeLOB (writeOffset, currentReadLength, blobValue, writeOffset, currentReadLength, 0);

                writeOffset += currentReadLength;
            }
            while (writeOffset < dataLength);
        }
        internal void writeFromStream (Stream stream)
        {
            byte[] data = m_session.GetBytesBuffer (MAX_LOB_CHUNK);
            int readLength;
            int writeOffset = 0;

            do
            {
                // The loop continues until the stream reports end of data with a read of zero.
                readLength = stream.Read (data, 0, MAX_LOB_CHUNK);
                if (readLength != 0)
                {
                    // The offset grows by the bytes the stream actually returned, so short reads
                    // still leave no gaps in the LOB.
                    writeLOB (writeOffset, readLength, data, 0, readLength, 0);
                    writeOffset += readLength;
                }
            }
            while (readLength > 0);
        }
        /// <summary>
        /// Both calls send an open or close request for the current locator and store the locator
        /// from the reply.
        /// </summary>
        internal void openBfile ()
        {
            openOrCloseBfile (true);
        }
        internal void closeBfile ()
        {
            openOrCloseBfile (false);
        }
    }
}
