namespace JalroNia.Oracle.Wire
{
	internal class TTISCVDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.2  $";

		internal TTISCVDataPacket() : base(TTIPacketCode.TTISCV)
		{
		}

		internal void SetNumColumns(int numColumns)
		{
			// One bit per column, rounded up, e.g. 10 columns need 2 bytes.
			int	numBytes = (numColumns + 7)/8;

			if (m_sentMask == null || m_sentMask.Length != numBytes)
				m_sentMask = new byte[numBytes];
		}

		/* This is for inputting on the client */
		internal override void streamIn(OracleDataProvider reader)
		{
			// numBytes long and all set to 0 initially
			for (int i = 0; i < m_sentMask.Length; i++)
				m_sentMask[i] = 0;

			reader.readSB2(); // skip

			// Read in the ORIGINAL mask
			reader.readBytes(m_sentMask, 0, m_sentMask.Length);
		}

		internal byte[] SentMask
		{
			get
			{
				return m_sentMask;
			}
		}

		internal	byte[]	m_sentMask;
	}
}
