using System.Text;

namespace JalroNia.DB2
{
internal sealed partial class ConnectionSession
{
    /// <summary>
    /// The most bytes one character takes in the server's single-byte encoding (1 for a
    /// single-byte code page), by which a bulk copy scales its fixed lengths.
    /// </summary>
    internal int EncodingFactor
    {
        get
        {
            Encoding encoding = drdaConnection.ServerEncoding;
            return encoding.IsSingleByte ? 1 : encoding.GetMaxByteCount(1) - encoding.GetMaxByteCount(0);
        }
    }
}
}
