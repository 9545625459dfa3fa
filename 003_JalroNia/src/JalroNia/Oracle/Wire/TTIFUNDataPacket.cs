namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// A function call (TTC code TTIFUN): the function code and a sequence number follow the TTC
	/// code, then the function's own arguments. Its reply parameters (TTIRPA) are read by
	/// streamIn. A bare instance calls a function that takes no arguments (commit, rollback,
	/// logoff, ...).
	/// </summary>
	internal class TTIFUNDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private static byte s_sequence;

		protected byte m_functionCode;

		internal TTIFUNDataPacket(byte functionCode) : base(TTIPacketCode.TTIFUN)
		{
			m_functionCode = functionCode;
		}

		internal byte FunctionCode
		{
			get { return m_functionCode; }
		}

		internal override void streamHeader(OracleDataConsumer writer)
		{
			writer.writeByte(m_functionCode);
			// The sequence number wraps from 255 to 1; 0 is not used.
			s_sequence = (byte)(s_sequence == 255 ? 1 : s_sequence + 1);
			writer.writeByte(s_sequence);
		}
	}
}
