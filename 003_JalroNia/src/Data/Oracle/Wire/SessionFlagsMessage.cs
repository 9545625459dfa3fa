/*
 * Sends a short message made of a fixed leading 1, the Level byte, Timeout written with
 * WriteCompactInt16 and a fixed four-byte tail, then reads and discards one reply byte. Level and
 * Timeout stay 0 unless set before WriteTo.
 */
namespace JalroNia.Oracle.Wire
{
	internal sealed class SessionFlagsMessage : ProtocolMessage
	{
		internal const byte FlagPrimary = 1;

		internal const byte FlagSecondary = 2;

		internal const byte FlagExtended = 4;

		private short timeout;

		private byte level;

		internal byte Level
		{
			set
			{
				this.level = value;
			}
		}

		internal short Timeout
		{
			set
			{
				this.timeout = value;
			}
		}

		internal SessionFlagsMessage() : base(130)
		{
		}

		internal override void WriteTo(PacketWriter writer)
		{
			writer.WriteByte(1);
			writer.WriteByte(this.level);
			writer.WriteCompactInt16(this.timeout);
			writer.WriteByte(0);
			writer.WriteByte(0);
			writer.WriteByte(0);
			writer.WriteByte(1);
		}

		internal override void ReadResponse(PacketReader reader)
		{
			reader.ReadByte();
		}
	}
}
