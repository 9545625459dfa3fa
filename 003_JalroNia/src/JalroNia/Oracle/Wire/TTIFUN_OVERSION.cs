/*
 * Asks the server for its version. The request declares a 256-byte buffer, and the reply gives a
 * length, the version text and a numeric version kept in RetVerNum. When the wire and server
 * character sets differ, the text is read as raw bytes and decoded with reader.Encoding.
 */
namespace JalroNia.Oracle.Wire
{
	internal class TTIFUN_OVERSION : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.7  $";

		internal string RdbmsVersion;
		internal int RetVerNum;
		private bool wireCSmatchesOracleCS;

		internal TTIFUN_OVERSION(bool wireCSmatchesOracleCSArg) : base(59)
		{
			wireCSmatchesOracleCS = wireCSmatchesOracleCSArg;
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeBoolean(true);
			writer.writeSB2(256); // Size of buffer to return server version
			writer.writeBoolean(true);
			writer.writeBoolean(true);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			int	len = reader.readSB2();

			if (wireCSmatchesOracleCS)
			{
				RdbmsVersion = reader.readString(len);
			}
			else
			{
				byte[]	bytes = reader.readCLR(len);
				RdbmsVersion = reader.Encoding.GetString(bytes);
			}
			RetVerNum = reader.readSB4();				// long vsnnum 
		}
	}
}
