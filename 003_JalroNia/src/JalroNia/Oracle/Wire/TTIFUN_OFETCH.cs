/*
 * Sends a fetch request with function code 5, writing only the cursor id and then the number of
 * rows wanted, both set through the properties beforehand.
 */
namespace JalroNia.Oracle.Wire
{
	internal class TTIFUN_OFETCH : TTIFUNDataPacket
	{
		private short                   m_cid;
		private int                     m_arraySize;
		
		internal TTIFUN_OFETCH() : base(5)
		{
			// Nothing to do
		}
		
		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeSB2 ( m_cid );
			writer.writeSB4 ( m_arraySize );
		}
		
		internal int ArraySize
		{
			get{ return m_arraySize; }
			set{ m_arraySize = value; }
		}
		
		internal short CursorID
		{
			set{ m_cid = value;}
			get{ return m_cid;  }
		}
	}
}
