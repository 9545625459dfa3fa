namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// The REFUSE packet: the user and system reasons and a text that names the error as
	/// "(ERR=nnnnn)".
	/// </summary>
	internal class OracleNSPTRFPacket : OracleNSPTxxPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		internal int userReason;
		internal int systemReason;
		internal string errorString = string.Empty;

		internal OracleNSPTRFPacket(OracleCommunication commArg) : base(commArg)
		{
		}

		internal void receiveReply()
		{
			userReason = reader.readByte();
			systemReason = reader.readByte();
			int length = reader.readInt16BIG();
			if (length > 0)
			{
				byte[] data = new byte[length];
				reader.readBytes(data, 0, length);
				errorString = System.Text.Encoding.ASCII.GetString(data);
			}
		}
	}
}
