/*
 * Sends a data message holding a session id, a window value defaulting to 300 and the content of a
 * ByteSource, then reads and discards one reply byte. DataSource must be set before WriteTo, which
 * calls two of its members: one supplies a value written with WriteCompactInt32, the other writes
 * the payload last.
 */
namespace JalroNia.Oracle.Wire
{
	internal class DataSessionMessage : ProtocolMessage
	{
		private short sessionId;
		private ByteSource dataSource;

		internal ByteSource DataSource
		{
			set
			{
				this.dataSource = value;
			}
		}

		internal short Window
		{
			set
			{
				this.window = value;
			}
		}

		internal short SessionId
		{
			set
			{
				this.sessionId = value;
			}
		}

		private short window = 300;

		internal DataSessionMessage() : base(129)
		{
		}

		internal override void WriteTo(PacketWriter writer)
		{
			writer.WriteCompactInt16(this.sessionId);
			writer.WriteBoolean(true);
			writer.WriteCompactInt32(dataSource.method_3());
			writer.WriteCompactInt16(this.window);
			writer.WriteByte(0);
			writer.WriteByte(0);
			writer.WriteByte(0);
			writer.WriteByte(1);
			this.dataSource.method_5(writer);
		}

		internal override void ReadResponse(PacketReader reader)
		{
			reader.ReadByte();
		}
	}
}
