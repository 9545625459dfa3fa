namespace MiviTra.Utility
{
    /// <summary>
    /// Where a buffer reads its bytes from (PagedBufferBase.ReadFromSource).
    /// </summary>
    internal abstract class DataSource
    {
        /// <summary>
        /// Reads up to count bytes into buffer at offset and returns how many were read; at the
        /// end of the data it throws UtilException with reason NO_MORE_DATA_TO_READ.
        /// </summary>
        internal abstract int read(byte[] buffer, int offset, int count);
    }
}
