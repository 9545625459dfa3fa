/*
 * Holds an XA transaction identifier as public fields: a format ID, a global transaction ID and a
 * branch qualifier.
 */
namespace JalroNia.Oracle;

using MiviTra.Common;

public sealed class OracleXid
{
    public int formatID;
    public byte[] gtrid;
    public byte[] bqual;

    public OracleXid (int formatID, byte[] gtrid, byte[] bqual)
    {
        this.formatID = formatID;
        // The arrays are stored by reference, so later changes to the caller's arrays show up
        // here.
        this.gtrid = gtrid;
        this.bqual = bqual;
    }

    public override string ToString ()
    {
        // Both arrays must be non-null, since their Length is read to format them.
        return string.Format ("fmtID:{0},gtrid:0x{1},bqual:0x{2}",
            formatID,
            MiviTra.Utility.UtilDataConversions.bytesToString (gtrid, gtrid.Length),
            MiviTra.Utility.UtilDataConversions.bytesToString (bqual, bqual.Length));
    }
}
