using System;
using System.Text;

namespace MiviTra.Parser
{
    /// <summary>
    /// A stream for Strings.
    /// </summary>
    internal abstract class UtilStringStream
    {
        /// <summary>
        /// Write a string into a stream using the specified charset encoding.
        /// </summary>
        /// <param name="str">a string to be written into a stream</param>
        /// <param name="encoding">a charset encoding to be used to encode a string in bytes before writing it into a string</param>
        internal abstract void write(String str, Encoding encoding);
    }
}
