/*
 * Reads a reply describing parameter directions: a header, two UB2 fields that are skipped, then
 * one direction byte per column. Each byte is tested against both the IN (0x20) and OUT (0x10)
 * bits, so a byte with both bits counts toward both totals. For example, directions 0x20, 0x30 and
 * 0x10 give InputParams 2 and OutputParams 2.
 */
namespace JalroNia.Oracle.Wire
{
	internal class TTIIOVDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.5  $";
		internal const byte	IN	= 0x20;
		internal const byte	OUT	= 0x10;

		internal TTIIOVDataPacket() : base(TTIPacketCode.TTIIOV)
		{
		}

		internal int InputParams
		{
			get
			{
				return m_inParams;
			}
		}

		internal int OutputParams
		{
			get
			{
				return m_outParams;
			}
		}

		internal byte[] Direction
		{
			get
			{
				return m_direction;
			}
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			m_flags				= reader.readByte();
			m_numColumns		= reader.readUB2();
			m_iterations		= reader.readUB2();
			m_currIterations	= reader.readUB2();
			m_bufferLen			= reader.readUB2();

			reader.readUB2(); // skip
			reader.readUB2(); // skip

			m_direction = new byte[m_numColumns];

			for (int i = 0; i < m_numColumns; i++)
			{
				m_direction[i] = reader.readByte();

				if ((m_direction[i] & IN) == IN)
					m_inParams++;

				if ((m_direction[i] & OUT) == OUT)
					m_outParams++;
			}
		}

		private byte		m_flags;
		private int		m_numColumns;
		private int		m_iterations;
		private int		m_currIterations;
		private int		m_bufferLen;
		private int		m_inParams;
		private int		m_outParams;
		private byte[]		m_direction;
	}
}
