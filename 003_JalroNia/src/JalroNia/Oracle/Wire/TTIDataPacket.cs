namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// Base of the TTC messages carried in DATA packets. Each one starts with its one-byte TTC
	/// code (written by OracleNSPTDAPacket.appendTTISubPacket); streamOut writes the body of a
	/// request and streamIn reads the body of a reply.
	/// </summary>
	internal class TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private readonly TTIPacketCode m_ttcCode;

		internal TTIDataPacket(TTIPacketCode ttcCode)
		{
			m_ttcCode = ttcCode;
		}

		internal TTIPacketCode TTCCode
		{
			get { return m_ttcCode; }
		}

		/// <summary>Writes what follows the TTC code.</summary>
		internal virtual void streamHeader(OracleDataConsumer writer)
		{
		}

		internal virtual void streamOut(OracleDataConsumer writer)
		{
		}

		internal virtual void streamIn(OracleDataProvider reader)
		{
		}
	}
}
