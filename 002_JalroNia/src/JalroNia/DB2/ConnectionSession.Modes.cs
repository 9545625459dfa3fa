using System.Text;

namespace JalroNia.DB2
{
internal sealed partial class ConnectionSession
{
    /// <summary>
    /// Whether a command outside a local transaction commits its work; off while an XA branch
    /// is associated with the session (XaRequestHandler's start to its end, as the older
    /// DB2XARequest switched it).
    /// </summary>
    internal bool IsAutoCommit = true;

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
