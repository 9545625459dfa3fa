using System.Diagnostics;
using System.Runtime;
using System.Text;

namespace JalroNia.Oracle
{
    /// <summary>
    /// Unicode encoding that minimizes endian-ness issues.
    ///
    /// Each character starts with a tag byte:
    ///     0: the zero character; no further bytes follow
    ///     1: one byte follows, holding a character whose upper byte is 0
    ///     2: two bytes follow, holding the character in the configured byte order
    ///     
    /// </summary>
    internal class OracleIntArrayEncoding: Encoding
    {
        /// <summary>
        /// Selects the byte order for two-byte characters only. A character whose upper byte is
        /// zero is written as a single byte and is unaffected by this setting.
        /// </summary>
        private bool m_bigEndian;

        internal OracleIntArrayEncoding()
        {
            // Big-endian is the default byte order.
            m_bigEndian = true;
        }

        internal OracleIntArrayEncoding(bool bigEndian)
        {
            m_bigEndian = bigEndian;
        }

        /// <summary>
        /// Returns the number of bytes required to encode a range of Unicode characters.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            int ret = 0;
            // Characters with a non-zero upper byte cost 3 bytes (tag plus two bytes), and all
            // others cost 2 (tag plus one byte). For "aé€" the count is 2+2+3 = 7.
            int ci = index + count;
            while (index < ci)
            {
                int c = chars[index++];
                // if the upper byte of the character is not 0, we need 3 bytes in our encoding to handle it
                byte ch = (byte)(c >> 8);
                if (ch != 0)
                {
                    ret += 3;
                }
                else
                {
                    ret += 2;
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts a set of Unicode characters into a corresponding array of bytes. GetMaxByteCount(charCount) bytes
        /// must be available at bytes, or bad stuff will happen.
        ///
        /// Returns the number of bytes actually written to the byte array.
        /// </summary>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            int byteStart = byteIndex;
            int charEnd = charIndex + charCount;
            while (charIndex < charEnd)
            {
                // No bounds checking is done here. The caller must supply at least
                // GetMaxByteCount(charCount) bytes from byteIndex onward, or the writes run past
                // the array.
                int c = (int)chars[charIndex++];
                byte low = (byte)(c & 0xff);
                byte high = (byte)(c >> 8);
                // Zero characters take this check's else branch and are written with tag 1
                // followed by byte 0, so this method never emits tag 0.
                if (high != 0)
                {
                    bytes[byteIndex++] = (byte)2;
                    if (m_bigEndian == true)
                    {
                        bytes[byteIndex++] = (byte)high;
                        bytes[byteIndex++] = (byte)low;
                    }
                    else
                    {
                        bytes[byteIndex++] = (byte)low;
                        bytes[byteIndex++] = (byte)high;
                    }
                }
                else
                {
                    bytes[byteIndex++] = (byte)1;
                    bytes[byteIndex++] = low;
                }
            }

            return byteIndex - byteStart;
        }

        /// <summary>
        /// Converts a set of bytes to Unicode characters, returning the count of characters converted.
        /// </summary>
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            int charStart = charIndex;
            int byteEnd = byteIndex + byteCount;
            while (byteIndex < byteEnd)
            {
                // Each tag decides how many payload bytes to consume. The payload reads are not
                // checked against byteEnd, so a tag at the end of the range reads beyond it.
                switch (bytes[byteIndex++])
                {
                case 0:
                    chars[charIndex++] = (char)0;
                    break;
                case 1:
                    chars[charIndex++] = (char)(bytes[byteIndex++]);
                    break;
                case 2:
                    int ch;
                    if (m_bigEndian == true)
                    {
                        // The byte order must match the order the data was encoded with. With the
                        // wrong setting, 0x20AC would decode as 0xAC20.
                        ch = ((int)bytes[byteIndex] << 8) + (int)bytes[byteIndex + 1];
                    }
                    else
                    {
                        ch = ((int)bytes[byteIndex + 1] << 8) + (int)bytes[byteIndex];
                    }
                    chars[charIndex++] = (char)ch;
                    byteIndex += 2;
                    break;
                default:
                    // Any tag above 2 fails in debug builds and throws a wire protocol error in
                    // all builds. Characters written before the bad tag stay in the output.
                    Debug.Assert(false);
                    throw OEM.WireProtocolError();
                }
            }

            return charIndex - charStart;
        }

        /// <summary>
        /// returns the maxmimum number of chars that can be encoded from byteCount bytes.
        ///
        /// we have to consume 2 or more bytes per character, so the maximum number of
        /// chars can be gotten by dividing the byteCount by 2 and adding any odd bytes.
        /// </summary>
        public override int GetMaxCharCount(int byteCount)
        {
            // Because the zero tag takes one byte, 5 bytes could hold at most 2 + 1 = 3 characters
            // under this formula.
            return (byteCount / 2) + (byteCount % 2);
        }

        /// <summary>
        /// returns the maximum number of bytes that we'll need to encode charCount.
        ///
        /// Since we'll need at most 3 bytes for any character, we can just multiply charCount by 3.
        /// </summary>
        public override int GetMaxByteCount(int charCount)
        {
            // For example, 4 characters need at most 12 bytes.
            return charCount * 3;
        }
        
        /// <summary>
        /// return the actual number of chars that bytes will turn into.
        /// </summary>
        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            int ret = 0;
            int contentEnd = index + count;
            while (index < contentEnd)
            {
                // This loop must advance exactly as GetChars does for each tag, so that the two
                // methods agree on the character count and on where the input ends.
                switch (bytes[index++])
                {
                case 0:
                    ret++;
                    break;
                case 1:
                    index++;
                    ret++;
                    break;
                case 2:
                    index += 2;
                    ret++;
                    break;
                default:
                    Debug.Assert(false);
                    throw OEM.WireProtocolError();
                }
            }

            return ret;
        }
    }
}
