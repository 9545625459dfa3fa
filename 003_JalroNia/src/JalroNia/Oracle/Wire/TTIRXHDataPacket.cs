/*
 * Reads a row header: counts, then an optional mask of which columns the next row carries, then a
 * trailing block that is skipped. When the latest header had no mask, SentMask returns null, and a
 * null mask makes TTIRXDDataPacket read every column.
 */
namespace JalroNia.Oracle.Wire
{
	using System;

	internal class TTIRXHDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.10  $";

		internal TTIRXHDataPacket() : base(TTIPacketCode.TTIRXH)
		{
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			Flags           = reader.readByte();
			NumColumns      = reader.readUB2();
			Iterations      = reader.readUB2();
			CurrIterations  = reader.readUB2();
			BufferLen       = reader.readUB2();
			int len         = reader.readUB2();

			if (len > 0)
			{
				int	len2 = reader.readByte();

				// The mask array is reused when its size matches, so a SentMask returned earlier
				// is overwritten by the next header.
				if (m_sentMask == null || m_sentMask.Length != len2)
					m_sentMask = new byte[len2];

				reader.readBytes(m_sentMask, 0, len2);
				m_maskValid = true;
			}
			else
				m_maskValid = false;

			int	num = reader.readUB2();

			if (num > 0)
				reader.skipCLR();
		}

		internal byte[] SentMask
		{
			get
			{
				if (! m_maskValid)
					return null;
				else
					return m_sentMask;
			}
		}

		internal byte		Flags;
		internal int		NumColumns;
		internal int		Iterations;
		internal int		CurrIterations;
		internal int		BufferLen;

		internal	bool	m_maskValid;
			internal	byte[]	m_sentMask;
	}
}
