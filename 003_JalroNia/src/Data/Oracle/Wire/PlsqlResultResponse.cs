/*
 * Reads a typed reply with a kind byte, a 16-bit count and one ignored byte. It then handles the
 * body by kind, and writes nothing.
 */
namespace JalroNia.Oracle.Wire
{
internal class PlsqlResultResponse : TtcDataMessage
{
	protected ConnectionContext connection;
	internal PlsqlResultResponse(ConnectionContext connection) : base(WireResult.Parameter) => this.connection = connection;
	internal override void ReadBody(PacketReader reader)
	{
		int kind = reader.ReadByte();
		int count = reader.ReadInt16();
		reader.ReadByte();
		// Kind 5 always throws. Kinds 1 and 6 throw only when count is above zero. Kind 2 skips
		// count bytes, and kinds 3, 4 and any others read nothing further.
		switch (kind)
		{
			case 1:
				for(int index = 0; index < count; index++)
					throw OracleExceptionFactory.Net8ProtocolError();
				break;
			case 2:
			{
				for(int index = 0; index < count; index++)
					reader.ReadByte();
				break;
			}
			case 3:
			case 4:
			{
				break;
			}
			case 5:
			{
				throw OracleExceptionFactory.Net8ProtocolError();
			}
			case 6:
			{
				for(int index = 0; index < count; index++)
					throw OracleExceptionFactory.Net8ProtocolError();
				break;
			}
		}
	}
	internal override void WriteBody(PacketWriter writer)
	{
	}
	
} // end of class PlsqlResultResponse
}
