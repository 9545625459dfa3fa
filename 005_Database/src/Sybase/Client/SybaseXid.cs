namespace Sybase.Client
{
	/// <summary>
	/// The id of a distributed (XA) transaction branch: format id, global transaction id and
	/// branch qualifier.
	/// </summary>
	public sealed class SybaseXid
	{
		public int formatID;
		public byte[] gtrid;
		public byte[] bqual;

		public SybaseXid(int formatID, byte[] gtrid, byte[] bqual)
		{
			this.formatID = formatID;
			this.gtrid = gtrid;
			this.bqual = bqual;
		}
	}
}
