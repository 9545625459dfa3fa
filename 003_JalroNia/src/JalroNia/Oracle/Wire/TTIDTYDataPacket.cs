namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// Data type negotiation (TTIDTY): the client's input and output character sets and its
	/// flags, then its capability vectors and type table, here empty (a zero length for each
	/// vector and a single zero ending the table). The server answers with its own table,
	/// which ends with two zero bytes.
	/// </summary>
	internal class TTIDTYDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		internal short cliRIn;
		internal short cliRout;
		internal byte flags;

		internal TTIDTYDataPacket() : base(TTIPacketCode.TTIDTY)
		{
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeLittleEndianInt16(cliRIn);
			writer.writeLittleEndianInt16(cliRout);
			writer.writeByte(flags);
			writer.writeByte(0);		// compile-time capabilities
			writer.writeByte(0);		// run-time capabilities
			writer.writeByte(0);		// end of the type table
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			int zeros = 0;
			while (zeros < 2)
			{
				if (reader.readByte() == 0)
					zeros++;
				else
					zeros = 0;
			}
		}
	}
}
