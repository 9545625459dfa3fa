/*
 * Sends a fixed body of constant values that takes no caller input. From the reply it reads an SB2
 * count and then discards that many SB4 values, so nothing is kept.
 */
namespace JalroNia.Oracle.Wire
{
	internal sealed class TTIFUN_ORPC : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.1  $";

		internal TTIFUN_ORPC() : base(67)
		{
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeUB4(0);
			writer.writeUB4(3);
			writer.writeByte(1);
			writer.writeUB4(3);
			writer.writeByte(0);
			writer.writeUB4(0);
			writer.writeByte(0);
			writer.writeUB4(0);
			writer.writeByte(1);
			writer.writeUB4(3);
			writer.writeByte(1);
			writer.writeByte(0);
			writer.writeUB4(0);
			writer.writeByte(0);
			writer.writeByte(0);
			writer.writeUB4(0);
			writer.writeByte(0);
			writer.writeUB4(7);
			writer.writeUB4(0);
			writer.writeUB4(0);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			for (int i = reader.readSB2(), j = 0; j < i; j++)
				reader.readSB4();
		}
	}
}
