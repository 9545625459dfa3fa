/*
 * Reads a large object lazily from the locator bytes it is given. The first GetValue, GetBytes or
 * ReadInto call fetches the whole value through a LobLocator into a paged buffer, and every later
 * call reads from that buffer. A null buffer stands for database null.
 */
namespace JalroNia.DB2
{
    using System;
    using System.IO;
    using MiviTra.Utility;

    internal partial class LobValueReader
    {
        internal ConnectionSession session;
        //Lob stream's length.
        private int len;
        // Lob Stream,if expected length is smaller than read length.
        private MiviTra.Utility.PagedTempBuffer lobStream;	//Lob readed so far.

        // data bytes.
        private byte[] lobBytes;
        /// <summary>
        /// Set only after the locator read returns, so later calls reuse the buffer and length
        /// instead of reading again.
        /// </summary>
        private bool isReaded;

        internal LobValueReader(ConnectionSession parent, byte[] data)
        {
            lobBytes = data;
            len = -1;
            session = parent;

            isReaded = false;
        }

        /// <summary>Reads the value behind the locator (lobBytes) through a LobLocator.</summary>
        private void ReadLob()
        {
            LobLocator locator = new LobLocator(session, lobBytes, null);
            locator.Read(out lobStream, out len);
            isReaded = true;
        }

        internal object GetValue()
        {
            object objData = null;
            if (!isReaded)
            {
                ReadLob();
            }
            if (lobStream == null)
            {
                objData = System.DBNull.Value;
            }
            else
            {
                objData = lobStream.ReadBytes(0, len);
            }
            return objData;
        }

        internal byte[] GetBytes()
        {
            byte[] objData = null;

            object ob = GetValue();

            // DBNull and null both give a null array.
            if (ob != System.DBNull.Value && ob != null)
            {
                objData = (byte[])ob;
            }

            return objData;
        }

        //Copy lob data into the byte array
        internal long ReadInto(long startIndex, byte[] bytes, int offset, int len)
        {
            int remain = 16383;
            byte[] byteData;
            int allRead = 0;
            bool toReturn = false;

            if (!isReaded)
            {
                ReadLob();
            }

            if (bytes == null)
            {
                return this.len;
            }

            do
            {
                // Here len is the parameter, the count the caller asked for, which hides the
                // field. For len 40000 the reads are 16383, 16383, then 7234, and that last read
                // matching realRemain ends the loop.
                int realRemain = len - allRead;
                if (realRemain <= remain) remain = realRemain;
                byteData = lobStream.ReadBytes((int)(startIndex + allRead), remain);

                if (byteData != null && byteData.Length > 0)
                {
                    if (byteData.Length == realRemain) toReturn = true;
                    System.Array.Copy(byteData, 0, bytes, offset + allRead, byteData.Length);
                    allRead += byteData.Length;
                }
                else
                {
                    // An empty read means no bytes remain from this position, so the count copied
                    // so far is returned, even if short of len.
                    toReturn = true;
                }
            } while (!toReturn);
            return allRead;
        }
    }
}
