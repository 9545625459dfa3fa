namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// Closes the server cursor with the given handle.
	/// </summary>
	internal class TTIFUN_OCLOSE : TTIFUNDataPacket
	{
		private readonly short m_cid;

		internal TTIFUN_OCLOSE(short cid) : base(OracleNet8Define.FUN_OCLOSE)
		{
			m_cid = cid;
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeSB2(m_cid);
		}
	}
}
