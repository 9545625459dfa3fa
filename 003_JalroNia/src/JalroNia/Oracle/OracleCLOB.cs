using System;
using System.Text;
using System.IO;

namespace JalroNia.Oracle
{
    /// <include file='doc\OracleCLOB.uex' path='docs/doc[@for="OracleCLOB"]/*' />
    /// <remarks>
    /// 
    /// This class represents a Clob or a NClob.
    /// </remarks>
    /// <internalonly/>
    internal class OracleCLOB : OracleLOB
    {
        internal const string footprint = "$Revision:   1.33  $";

        /// <summary>
        /// Index into the locator that chooseEncoding inspects to detect a multibyte character set.
        /// </summary>
        private const int MULTI_CHAR_BYTE = 0x6;

        // this value is used to detect a multicharacter set
        // that uses more then 1 byte per character
        private const byte MULTI_CHAR_INDICATOR = 0x80;

        private int m_charSetId;
        private int m_charSetForm;
        private Encoding m_encoding;
        private int m_maxCharsPerChunk;

        internal OracleCLOB (OracleSession session, byte[] locators, int locatorOffset, int locatorLength, bool nClob, int timeout)
            : base (session, locators, locatorOffset, locatorLength, 112, timeout)
        {
            // NCLOBs use the national charset with form 2; plain CLOBs use the current charset
            // with form 1.
            if (nClob)
            {
                m_charSetId = m_session.NationalCharset;
                m_charSetForm = 2;
            }
            else
            {
                m_charSetId = m_session.CurrentCharset;
                m_charSetForm = 1;
            }

            chooseEncoding ();

            // calculate the number of characters we will read at a time
            // need enough room to read 1 full character in the worst case
            // we could read more characters if the data is all single byte
            // character set but we would have to have a fairly complex
            // chunker to read progressively and waste space...
            int bytesPerChar = m_encoding.GetMaxByteCount (1);
            // The chunk size is counted in characters so a worst-case chunk still fits the byte
            // limit. For example, at 4 bytes per character this gives 8128 characters.
            m_maxCharsPerChunk = MAX_LOB_CHUNK/bytesPerChar;
        }

        internal OracleCLOB(OracleSession session, OracleParameter parameter, int paramRow, bool nClob, int maxLength, int timeout)
            : base (session, 112, timeout)
        {
            if (nClob)
            {
                m_charSetId = m_session.NationalCharset;
                m_charSetForm = 2;
            }
            else
            {
                m_charSetId = m_session.CurrentCharset;
                m_charSetForm = 1;
            }

            // The LOB must be created before chooseEncoding, because that method reads the
            // locator, which is not set until createLOB returns.
            createLOB (m_charSetId, m_charSetForm);
            chooseEncoding();

            // calculate the number of characters we will write at a time
            // need enough room to read 1 full character in the worst case
            // we could read more characters if the data is all single byte
            // character set but we would have to have a fairly complex
            // chunker to write progressively and waste space...
            int bytesPerChar = m_encoding.GetMaxByteCount(1);
            m_maxCharsPerChunk = MAX_LOB_CHUNK / bytesPerChar;

            
            object colValue;
            // A null parameter is written as an empty string, which still makes one zero-length
            // write.
            if (parameter.IsNull (paramRow))
            {
                colValue = string.Empty;
            }
            else
            {
                colValue = parameter.GetCoercedValueInternal (paramRow);
            }

            if (colValue is TextReader)
            {
                writeFromTextReader((TextReader)colValue);
            }
            else
            {
                string clobValue = (string) colValue;
                writeString (clobValue, maxLength);
            }
        }

        /// <summary>
        /// Depends on m_locator already being set; both constructors ensure this before calling.
        /// </summary>
        private void chooseEncoding()
        {
            // check the character size from the locator
            if(m_locator[MULTI_CHAR_BYTE] == MULTI_CHAR_INDICATOR)
            {
                // doubleword character set - what endian is it
                if(m_session.ServerVersionNumber == 817000 ||
                    m_session.ServerVersionNumber == 816000)
                {
                    // for these server versions the byte order follows
                    // the server's endianness
                    if(m_session.ServerIsBigEndian)
                    {
                        m_encoding = Encoding.BigEndianUnicode;
                    }
                    else
                    {
                        m_encoding = Encoding.Unicode;
                    }
                }
                else
                {
                    // Multibyte locators from servers other than the two versions above use the
                    // driver's own encoding instead of a byte-order choice.
                    m_encoding = new OracleIntArrayEncoding();
                }
                
            }
            else
            {
                if(m_charSetForm == 2)
                {
                    m_encoding = m_session.NationalEncoding;
                }
                else
                {
                    m_encoding = m_session.Encoding;
                }
            }
        }

        #region Public methods
        internal string getString()
        {
            StringBuilder sb = null;
            byte[] data = m_session.GetBytesBuffer(MAX_LOB_CHUNK);
            int charOffset = 0;
            bool lastChunk = false;
            char [] charData = null;
            int bytesRead;
            int charCount, charsRead;

            do
            {
                // Offsets and amounts for this LOB are counted in characters, while the buffer
                // holds bytes; the byte buffer is sized for the worst case.
                bytesRead = readLOB(charOffset, 
                                    m_maxCharsPerChunk, 
                                    data, 0, 
                                    MAX_LOB_CHUNK);

                if (bytesRead > 0)
                {
                    // there may be a better way to convert a byte to char count. however,
                    // a safeguard is to use encoding's max character count to estimate 
                    // the maximum byte count instead.
                    charCount = m_encoding.GetMaxCharCount(bytesRead);
                    // Capped at the chunk character count, since a read never returns more
                    // characters than were requested.
                    charCount = Math.Min(charCount, m_maxCharsPerChunk);

                    // if buffer is allocated big enough the first time it should never grow.
                    if(charData == null || charCount > charData.Length)
                    {
                        charData = m_session.GetCharsBuffer(charCount);
                    }

                    // decompose into UNICODE code points with our data.
                    charsRead = m_encoding.GetChars(data, 0, bytesRead, charData, 0);

                    charOffset += charsRead;
                    
                    // A short first chunk returns directly without creating a StringBuilder; a
                    // short later chunk ends the loop after appending.
                    if (charsRead < m_maxCharsPerChunk)
                    {
                        if (sb == null)
                        {
                            return new string (charData, 0, charsRead);
                        }
                        else
                        {
                            lastChunk = true;
                        }
                    }
            
                    if(sb == null)
                    {
                        // we know the MAX that is there to be read. If our data is not
                        // english, there is some expansion. The rate of expanstion is unknown
                        // so we get our buffers to the right size and then stop growing.
                        // for max efficiency we could track the expansion the first time
                        // and then never grow them needlessly - this is too much work though
                        // given we can only guess at the correct size.
                        sb = new StringBuilder(charsRead);
                    }
                    sb.Append(charData, 0, charsRead);
                }
                else
                {
                    lastChunk = true;
                }
            }
            while (lastChunk == false);

            string retVal;
            if (sb == null)
            {
                // Reached only when the very first read returns no data.
                retVal = string.Empty;
            }
            else
            {
                retVal = sb.ToString();
            }

            return retVal;
        }

        internal long getChars(long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            int totalRead = 0;
            bool lastChunk = false;

            byte[] data = m_session.GetBytesBuffer(MAX_LOB_CHUNK);
            do
            {
                // Requests never exceed the chunk character limit or the characters still wanted.
                int toFetch = Math.Min(m_maxCharsPerChunk, length-totalRead);
                int fetched = readLOB((int)(fieldOffset + totalRead), toFetch, data, 0, MAX_LOB_CHUNK);

                if (fetched > 0)
                {
                    int charsRead = m_encoding.GetChars(data, 0, fetched, buffer, bufferOffset+totalRead);                    

                    totalRead += charsRead;

                    // Stops either on a short chunk or once the caller's requested count is
                    // filled, whichever comes first.
                    if (charsRead < m_maxCharsPerChunk || totalRead == length)
                    {
                        lastChunk = true;
                    }
                }
                else
                {
                    lastChunk = true;
                }
            }
            while (lastChunk == false);

            return totalRead;
        }

        internal void writeString(string clobValue, int maxLength)
        {
            char[] charData;
            // Values longer than maxLength are cut to maxLength characters; shorter values are
            // sent whole.
            if (clobValue.Length > maxLength)
            {
                charData = clobValue.ToCharArray(0, maxLength);
            }
            else
            {
                charData = clobValue.ToCharArray();
            }

            writeCharArray(charData);
        }

        internal void writeFromTextReader(TextReader reader)
        {
            int writeOffset = 0;

            // allocate the char buffer we read in to at once. we will reuse this
            // to read the data on each chunk.
            char[] charData = m_session.GetCharsBuffer(m_maxCharsPerChunk);
            int numCharsRead;
            byte[] byteData = null;

            do
            {
                // The loop continues only while the reader fills the whole buffer.
                numCharsRead = reader.Read(charData, 0, m_maxCharsPerChunk);
                
                if (numCharsRead != 0)
                {
                    // convert encoding to what the server expects
                    int bytesNum;
                    // The byte buffer is sized from the first chunk only. No later chunk is
                    // larger, because every chunk is at most m_maxCharsPerChunk characters.
                    if(byteData == null)
                    {
                        // size the byte buffer once for the first chunk read
                        bytesNum = m_encoding.GetMaxByteCount(numCharsRead);
                        byteData = m_session.GetBytesBuffer(bytesNum);
                    }

                    // The LOB offset and amount below are in characters, while the byte length
                    // passed with them is the encoded size.
                    int bytesRead = m_encoding.GetBytes(charData, 0, numCharsRead, byteData, 0);
                    
                    // write that chunk to the LOB at the correct location
                    writeLOB(writeOffset, numCharsRead, byteData, 0, bytesRead, 0);
                    
                    // adjust our write offset to the next chunk
                    writeOffset += numCharsRead;
                }
            }
            while (numCharsRead == m_maxCharsPerChunk);
        }

        internal void writeCharArray(char[] clobValue)
        {
            int charDataLen = clobValue.Length;
            byte[] byteData = null;

            int writeOffset = 0;
            int currentCharLength = 0;

            do
            {
                // Splits the array into chunks of at most m_maxCharsPerChunk characters. An empty
                // array still makes one write of zero characters.
                if (writeOffset + m_maxCharsPerChunk> charDataLen)
                {
                    currentCharLength = charDataLen - writeOffset;
                }
                else
                {
                    currentCharLength = m_maxCharsPerChunk;
                }

                // convert encoding to what the server expects
                int bytesNum;
                // The first chunk is always the largest, so sizing from it covers every later
                // chunk.
                if(byteData == null)
                {
                    // size the byte buffer once for the first chunk
                    bytesNum = m_encoding.GetMaxByteCount(currentCharLength);
                    byteData = m_session.GetBytesBuffer(bytesNum);
                }

                int bytesRead = m_encoding.GetBytes(clobValue, writeOffset, currentCharLength, byteData, 0);

                // write that chunk to the LOB at the correct location
                writeLOB(writeOffset, currentCharLength, byteData, 0, bytesRead, 0);
                
                // The offset advances in characters, matching the character-based offsets the
                // server uses.
                writeOffset += currentCharLength;
            }
            while (writeOffset < charDataLen);
        }
        #endregion
    }
}
