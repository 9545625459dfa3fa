namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// The REDIRECT packet: the address to connect to instead, as a connect descriptor text.
	/// </summary>
	internal class OracleNSPTRDPacket : OracleNSPTxxPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		internal string conString = string.Empty;

		internal OracleNSPTRDPacket(OracleCommunication commArg) : base(commArg)
		{
		}

		internal void receiveReply()
		{
			int length = reader.readInt16BIG();
			if (length > 0)
			{
				byte[] data = new byte[length];
				reader.readBytes(data, 0, length);
				conString = System.Text.Encoding.ASCII.GetString(data);
			}
		}
	}
}
