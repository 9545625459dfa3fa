/*
 * Moves one chunk of LOB data through the caller's buffer. streamOut writes DataLength bytes
 * starting at DataOffset as a CLR value. streamIn reads into the same place, at most DataLength
 * bytes, then replaces DataLength with the number actually read. Data, DataOffset and DataLength
 * must therefore be set before either call.
 */
namespace JalroNia.Oracle.Wire
{
	internal class TTILOBDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.7  $";
		private OracleSession	m_session;

		internal TTILOBDataPacket(OracleSession session) : base(TTIPacketCode.TTILOBD)
		{
			m_session = session;
		}

		internal byte[] Data
		{
			get
			{
				return m_data;
			}

			set
			{
				m_data = value;
			}
		}

		internal int DataLength
		{
			get
			{
				return m_dataLength;
			}

			set
			{
				m_dataLength = value;
			}
		}

		internal int DataOffset
		{
			get
			{
				return m_dataOffset;
			}

			set
			{
				m_dataOffset = value;
			}
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeCLR(m_data, m_dataOffset, m_dataLength);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
 			m_dataLength = reader.readCLRInBuf(m_data, m_dataOffset, m_dataLength);
		}

		private byte[] m_data;
		private int m_dataLength;
		private int m_dataOffset;
	}
}
