/*
 * Sends a fixed request and stores the SB2 returned by the server in cid, which stays -1 until
 * streamIn has run.
 */
namespace JalroNia.Oracle.Wire
{
	internal class TTIFUN_OOPEN : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.6  $";
		internal short cid	= -1;

		internal TTIFUN_OOPEN() : base(2)
		{
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeBoolean(true);
			writer.writeByte(0);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			cid	= reader.readSB2();
		}
	}
}
