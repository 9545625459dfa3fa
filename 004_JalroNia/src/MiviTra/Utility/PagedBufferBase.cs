namespace MiviTra.Utility
{
    /// <summary>
    /// A byte buffer addressed by position (PagedTempBuffer keeps it in pages that may spill to a
    /// temporary file). Reads past the written length give fewer bytes; the counts returned are
    /// the bytes moved.
    /// </summary>
    internal abstract class PagedBufferBase
    {
        internal abstract void WriteByte(int pos, byte b);

        internal abstract int Write(int pos, byte[] bItm);

        internal abstract int WriteRange(int pos, byte[] bItm, int pos_in_bItm, int noOfBytes);

        /// <summary>
        /// Fills the buffer from pos with up to noOfBytes bytes read from st.
        /// </summary>
        internal abstract int ReadFromSource(int pos, DataSource st, int noOfBytes);

        internal abstract int ReadAllFrom(DataSource stream);

        internal abstract byte ReadByte(int pos);

        internal abstract byte[] ReadBytes(int pos, int len);

        internal abstract int ReadRange(int pos, byte[] tombsitem, int pos_in_item, int noOfBytes);

        /// <summary>
        /// Writes noOfBytes bytes from pos to targetBuf.
        /// </summary>
        internal abstract int CopyTo(int pos, DataTarget targetBuf, int noOfBytes);

        internal abstract int CopyAllTo(DataTarget targetBuf);

        /// <summary>
        /// Sets the length to zero.
        /// </summary>
        internal abstract void Clear();

        /// <summary>
        /// Clears the buffer; with useMemory the pages and the temporary file are also let go.
        /// </summary>
        internal abstract void Reset(bool useMemory);

        internal abstract int GetLength();
    }
}
