namespace JalroNia.DB2
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    //Pool of value buffers.
    internal partial class ValueBufferPool
    {
        //Max Cached message number.
        private const int cMaxCached = 128;
        //variant message for normal conversion.
        private Stack<PooledValueBuffer> cached = new Stack<PooledValueBuffer>();
        //variant message for alter encoding.
        private Stack<PooledValueBuffer> altercached = new Stack<PooledValueBuffer>();
        /// <summary>
        /// Registry of buffers, separate from the two reuse stacks.
        /// </summary>
        private List<PooledValueBuffer> dataList = new List<PooledValueBuffer>();

        //Create a message according to normal conversion.
        internal PooledValueBuffer Acquire()
        {
            // The stack itself is the lock, so pops from concurrent callers never hand out the
            // same buffer twice.
            lock (cached)
            {
                if (cached.Count > 0)
                {
                    return cached.Pop();
                }
                // An empty stack is not an error; a new unbacked buffer tied to this pool is made
                // instead.
                return new PooledValueBuffer(this);
            }
        }

        //Create a message according alter encoding.
        internal PooledValueBuffer AcquireEncoded(Encoding encoding)
        {
            lock (altercached)
            {
                if (altercached.Count > 0)
                {
                    PooledValueBuffer msg;
                    msg = altercached.Pop();
                    // A reused buffer keeps its old encoding until this line replaces it, so it
                    // must run before the buffer is returned.
                    msg.Encoding = encoding;
                    return msg;
                }
                // A fresh buffer here is stream-backed with length zero, unlike the one made by
                // Acquire.
                return new PooledValueBuffer(this, new MiviTra.Utility.PagedTempBuffer(), 0, encoding);
            }
        }

        //Create message according to given paramter collection.
        internal PooledValueBuffer CreateFromBytes(byte[] data, int len, Encoding encoding)
        {
            return new PooledValueBuffer(this, data, len, encoding);
        }

        internal PooledValueBuffer CreateFromStream(MiviTra.Utility.PagedTempBuffer stream, int len, Encoding encoding)
        {
            return new PooledValueBuffer(this, stream, len, encoding);
        }

        /// <summary>
        /// Takes a released buffer back onto the stack it came from (a stream-backed one onto
        /// the encoded stack), up to cMaxCached each.
        /// </summary>
        internal void Return(PooledValueBuffer buffer)
        {
            Stack<PooledValueBuffer> stack = buffer.IsStreamBacked ? altercached : cached;
            lock (stack)
            {
                if (stack.Count < cMaxCached)
                {
                    stack.Push(buffer);
                }
            }
        }
    }

    //High performance message for .NET.
    internal class PooledValueBuffer
    {
        //Whether the message is held in a stream.
        private bool del = false;

        //Byte stream of message.
        private MiviTra.Utility.PagedTempBuffer fileStream = null;
        //Byte array of message.
        private byte[] byteArray = null;
        //Length of message.
        private int length = 0;

        //Specified a character set.
        private Encoding curEncoding;

        //The pool.
        ValueBufferPool pool;

        /// <summary>
        /// True only when the bytes live in a PagedTempBuffer rather than a byte array.
        /// </summary>
        internal bool IsStreamBacked { get { return del; } }

        //Create a message.
        internal PooledValueBuffer(ValueBufferPool owner)
        {
            pool = owner;
            del = false;
            fileStream = null;
            byteArray = null;
            length = 0;
        }

        //Create a message and initlize its value through a byte array.
        internal PooledValueBuffer(ValueBufferPool owner, byte[] data, int offset, Encoding encoding)
        {
            pool = owner;
            del = false;
            fileStream = null;
            byteArray = data;
            // The third argument is stored as the length; later reads treat bytes 0 to length-1 as
            // the data.
            length = offset;
            curEncoding = encoding;
        }

        //Create a message and initlize its value through a file stream.
        internal PooledValueBuffer(ValueBufferPool owner, MiviTra.Utility.PagedTempBuffer stream, int offset, Encoding encoding)
        {
            pool = owner;
            del = true;
            fileStream = stream;
            byteArray = null;
            length = offset;
            curEncoding = encoding;
        }

        /// <summary>
        /// A buffer from Acquire stays empty until bytes or a stream are attached.
        /// </summary>
        internal bool IsEmpty { get { return (byteArray == null && fileStream == null); } }

        internal bool HasNoEncoding { get { return (curEncoding == null); } }

        //Get the length of message.
        public int Count { get { return length; } set { length = value; } }

        public Encoding Encoding { get { return curEncoding; } set { curEncoding = value; } }

        //Read bytes from message.
        internal int ReadBytes(int startIndex, byte[] bytes, int offset, int len)
        {
            //bytes == null, Get the length of this message.
            if (bytes == null)
            {
                return length;
            }
            else
            {
                // Reads are clipped to the end of the data: with length 100, start 90 and len 20,
                // only 10 bytes are copied.
                int remain = length - startIndex;
                if (remain < len) len = remain;
                if (del)
                {
                    return fileStream.ReadRange(startIndex, bytes, offset, len);
                }

                Array.Copy(byteArray, startIndex, bytes, offset, len);
                return len;
            }
        }

        internal byte[] ToByteArray()
        {
            byte[] tmp = new byte[length];
            if (del)
            {
                // For a stream-backed buffer, ReadBytes clips to length and so fills the whole
                // array.
                ReadBytes(0, tmp, 0, length);
            }
            else
            {
                System.Array.Copy(byteArray, tmp, length);
            }
            return tmp;
        }

        //Copy message,then convert it to a character string according the specified character set.
        internal int ReadChars(int startIndex, char[] chars, int offset, int len)
        {
            //chars == null, Get the length of this message.
            if (chars == null)
            {
                return length;
            }
            else
            {
                int remain = length - startIndex;
                if (remain < len) len = remain;

                if (del)
                {
                    // Stream data is decoded in chunks of at most 16383 bytes, so memory stays
                    // bounded for large values.
                    int numPer = 16383;
                    byte[] bytes = new byte[numPer];
                    int allChars = 0, readNum;
                    int readed = 0;
                    int toRead = len;
                    // A Decoder keeps partial multi-byte characters between chunks, so a character
                    // split across two reads still decodes correctly.
                    Decoder decoder = curEncoding.GetDecoder();

                    do
                    {
                        if (toRead <= numPer) numPer = toRead;
                        readNum = fileStream.ReadRange(startIndex + readed, bytes, 0, numPer);
                        readed += readNum;
                        toRead -= readNum;
                        if (readNum > 0)
                        {
                            // The flush flag is true only on the last chunk, when the decoder must
                            // emit any bytes it still holds.
                            allChars += decoder.GetChars(bytes, 0, readNum, chars, offset + allChars, toRead <= 0);
                        }
                    } while (toRead > 0);
                    return allChars;
                }
                else
                {
                    return curEncoding.GetChars(byteArray, startIndex, len, chars, offset);
                }
            }
        }

        //Get value of the message.
        internal string ToText()
        {
            if (del)
            {
                // A null array returns the byte length, used as the char buffer size; this is
                // enough because an encoding never yields more chars than bytes.
                int cnt = ReadChars(0, (char[])null, 0, 0);
                char[] testbuf = new char[cnt];
                int read = ReadChars(0, testbuf, 0, cnt);
                // Only the chars actually decoded are kept, which can be fewer than the byte count
                // for multi-byte text.
                return new System.String(testbuf, 0, read);
            }
            else
            {
                return curEncoding.GetString(byteArray, 0, length);
            }
        }

        internal MiviTra.Utility.PagedTempBuffer GetStream { get { return fileStream; } }
        internal byte[] GetArray { get { return byteArray; } }
        //Return message to the pool
        internal void Release()
        {
            pool.Return(this);
        }
    }
}
