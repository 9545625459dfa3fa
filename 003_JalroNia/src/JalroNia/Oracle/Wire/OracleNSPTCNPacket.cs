namespace JalroNia.Oracle.Wire
{
	using System.Text;

	/// <summary>
	/// The CONNECT packet: protocol versions, buffer sizes and the connect descriptor. submit
	/// sends it and returns the type of the answering packet (ACCEPT, REFUSE, REDIRECT, RESEND).
	/// </summary>
	internal class OracleNSPTCNPacket : OracleNSPTxxPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private const int VERSION = 314;
		private const int LOWEST_VERSION = 300;
		private const int SDU_SIZE = 2048;
		private const int TDU_SIZE = 32767;
		private const int NT_CHARACTERISTICS = 0x4F98;
		// The connect data follows the 8-byte header and the 26 bytes of fields below.
		private const int CONNECT_DATA_OFFSET = 34;

		private readonly string m_connectString;
		private readonly bool m_anonymous;

		internal OracleNSPTCNPacket(OracleCommunication commArg, string connectString, bool anonymous) : base(commArg)
		{
			m_connectString = connectString;
			m_anonymous = anonymous;
		}

		internal int submit(int timeout)
		{
			byte[] data = Encoding.ASCII.GetBytes(m_connectString);
			comm.NSPTPacketType = OracleNet8Define.NSPTCN;
			writer.writeBigEndianInt16(VERSION);
			writer.writeBigEndianInt16(LOWEST_VERSION);
			writer.writeBigEndianInt16(m_anonymous ? 1 : 0);	// service options
			writer.writeBigEndianInt16(SDU_SIZE);
			writer.writeBigEndianInt16(TDU_SIZE);
			writer.writeBigEndianInt16(NT_CHARACTERISTICS);
			writer.writeBigEndianInt16(0);						// line turnaround
			writer.writeLittleEndianInt16(1);					// the value 1 in this machine's byte order
			writer.writeBigEndianInt16(data.Length);
			writer.writeBigEndianInt16(CONNECT_DATA_OFFSET);
			writer.writeBigEndianInt32(0);						// maximum receivable connect data
			writer.writeByte(0);								// connect flags
			writer.writeByte(0);
			writer.writeBytes(data);
			comm.ReceiveTimeout = timeout;
			writer.send();
			reader.receive();
			return reader.NSPacketType;
		}
	}
}
