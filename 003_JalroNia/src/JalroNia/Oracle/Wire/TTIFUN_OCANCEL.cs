namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// Cancels the rest of the open result of the cursor with the given handle; the cursor stays
	/// open for another execute.
	/// </summary>
	internal class TTIFUN_OCANCEL : TTIFUNDataPacket
	{
		private readonly short m_cid;

		internal TTIFUN_OCANCEL(short cid) : base(OracleNet8Define.FUN_OCANCEL)
		{
			m_cid = cid;
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeSB2(m_cid);
		}
	}
}
