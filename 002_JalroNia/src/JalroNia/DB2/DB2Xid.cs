namespace JalroNia.DB2
{
    // A DB2Xid object represents the id of a distributed transaction.
    // This class is specified as part of the XA interface.
    // This class gets used by transaction management to identify in-doubt
    // transactions needed to be resolved.
    public sealed class DB2Xid
    {
        // format ID.
        public int formatID;
        // the global transaction ID.
        public byte[] gtrid;
        // the branch qualifier.
        public byte[] bqual;

        /// <summary>
        /// The arrays are stored as given, not copied, so later changes by the caller show through
        /// this object.
        /// </summary>
        public DB2Xid(int formatID, byte[] gtrid, byte[] bqual)
        {
            this.formatID = formatID;
            this.gtrid = gtrid;
            this.bqual = bqual;
        }

        public override string ToString()
        {
            // gtrid and bqual must not be null, because their Length is read here and a null array
            // throws.
            return string.Format("fmtID:{0},gtrid:0x{1},bqual:0x{2}", formatID, Database.Common.DataUtilities.ToHex(gtrid, gtrid.Length), Database.Common.DataUtilities.ToHex(bqual, bqual.Length));
        }
    }
}
