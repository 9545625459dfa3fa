/*
 * Exchanges protocol details when a connection is set up. streamOut sends two fixed byte tables
 * for the client. streamIn parses the server's reply into its version, identifying string,
 * character set, flags and national character set. Fields that nothing here keeps are still read
 * and discarded so that the stream stays aligned.
 */
namespace JalroNia.Oracle.Wire
{
	using System.Text;
using System.Data.Common;

	internal class TTIPRODataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.12  $";

		//										  J  a  v  a  _  T  T  C -  8  .  2  .  0
		private static readonly	byte[]	proCliVerTTC81 = {0x06, 0x05, 0x04, 0x03, 0x02, 0x01, 0};
		private static readonly	byte[]	proCliStrTTC81 = {0x4a, 0x61, 0x76, 0x61, 0x5f, 0x54, 0x54, 0x43, 0x2d, 0x38, 0x2e, 0x32, 0x2e, 0x30, 0};
		
		internal TTIPRODataPacket(int oracleVerArg) : base(TTIPacketCode.TTIPRO)
		{
			oracleVersion = oracleVerArg;
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeBytes(proCliVerTTC81);
			writer.writeBytes(proCliStrTTC81);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			proSrvVer = reader.readByte();
			reader.readByte();
			proSrvStr = readNullTerminatedString(reader);
			srvCharSet = reader.readInt16Little();
			srvFlags = reader.readByte();
			noCharSetElems = reader.readInt16Little();

			int i;
			for (i=0; i<noCharSetElems; i++ )
			{
				reader.readByte();
				reader.readInt32Little();
			}

			// This is a two-byte big-endian length, and C# evaluates the two reads left to right.
			// For example, bytes 0x01 then 0x02 give 256 + 2 = 258.
			int len = 256 * reader.readByte() + reader.readByte();
			byte[] arr = new byte[len];

			reader.readBytes( arr, 0, len );

			if (len > 6)
			{
				// The national character set's index is bytes 5 and 6 of the block plus 9. For
				// example, 2 and 3 give index 14, and bytes 14 and 15 form a big-endian short. It
				// is taken only if index 15 lies inside the block; otherwise m_nationalCharset
				// stays 0.
				int cids = arr[5] + arr[6] + 9;

				if (cids + 1 < len)
					m_nationalCharset = (short)(arr[cids++] * 256 + arr[cids]);
			}

			// Server protocol version 6 and above appends two more length-prefixed blocks, which
			// are read and discarded.
			if (proSrvVer >= 6)
			{
				len = reader.readByte();
				arr = new byte[len];
				reader.readBytes( arr, 0, len );

				len = reader.readByte();
				arr = new byte[len];
				reader.readBytes( arr, 0, len );
			}

		}  // streamIn

		/// <summary>
		/// Turns each byte into one char until a zero byte, which is consumed but not appended.
		/// </summary>
		private	string readNullTerminatedString(OracleDataProvider myreader)
		{
			StringBuilder	sb = new StringBuilder(20);
			byte b;

			while ((b=myreader.readByte()) != 0)
				sb.Append((char) b);

			return sb.ToString();
		}

		internal short NationalCharset
		{
			get
			{
				return m_nationalCharset;
			}
		}

		private int		oracleVersion;
		internal int 		proSrvVer;
		internal string     	proSrvStr;
		internal int		srvCharSet;
		internal int		srvFlags;
		internal int		noCharSetElems;
		internal byte[]		charSetElems;
		private	short   m_nationalCharset;
	}
}
