namespace MiviTra.Utility
{
    /// <summary>
    /// Where a buffer writes its bytes to (PagedBufferBase.CopyTo).
    /// </summary>
    internal abstract class DataTarget
    {
        internal abstract void write(byte[] buffer, int offset, int count);
    }
}
