namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// The describe of a result (TTIDCB): sent ahead of the rows of an execute, and inside the
	/// output value of a ref cursor. Each column is read as the describe function reads it
	/// (TTIFUN_ODNY.ReadColumn).
	/// </summary>
	internal class TTIDCBDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private readonly OracleSession m_session;
		private OracleColumnCollection m_columns;

		internal TTIDCBDataPacket(OracleSession session) : base(TTIPacketCode.TTIDCB)
		{
			m_session = session;
		}

		internal OracleColumnCollection Columns
		{
			get { return m_columns; }
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			reader.skipCLR();
			reader.readSB4();
			ColumnsStreamIn(reader);
		}

		internal void ColumnsStreamIn(OracleDataProvider reader)
		{
			int count = reader.readSB2();
			m_columns = null;
			if (count > 0)
			{
				m_columns = new OracleColumnCollection(count);
				reader.readByte();
				for (int i = 0; i < count; i++)
					m_columns.Array[i] = TTIFUN_ODNY.ReadColumn(m_session, reader);
			}
			reader.skipVCS();
			if (m_session.ServerVersionNumber >= 1000000)
			{
				reader.readSB4();
				reader.readSB4();
			}
		}
	}
}
