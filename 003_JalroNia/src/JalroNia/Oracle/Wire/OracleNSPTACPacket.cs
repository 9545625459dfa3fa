/*
 * Parses the Net8 accept reply by reading a fixed run of header fields, then an optional data
 * block, through the reader taken from the packet base class.
 */
using System;

namespace JalroNia.Oracle.Wire
{
/*
** Description:
**		This class represents an OracleNSPTAC packet
*/
///////////////////////////////////////
	internal class OracleNSPTACPacket : OracleNSPTxxPacket
	{
		internal const string footprint = "$Revision:   1.13  $";
		internal short					version;
		internal short					options;
		internal int					SDUSize;
		internal int				TDUSize;
		internal int				byteOrder;
		internal int					dataLen;
		internal int					dataOffset;
		internal byte					flags1;
		internal byte					flags2;
		internal byte[]					data;

		internal OracleNSPTACPacket(OracleCommunication commArg):base(commArg)
		{}

		internal void receiveReply()
		{
			// Fields are read in wire order with 16-bit big-endian reads, the int fields included,
			// so moving one line misreads every field after it.
			version				= reader.readInt16BIG();
			options				= reader.readInt16BIG();			
			SDUSize				= reader.readInt16BIG();
			TDUSize				= reader.readInt16BIG();
			byteOrder			= reader.readInt16BIG();
			dataLen				= reader.readInt16BIG();
			dataOffset			= reader.readInt16BIG();
			flags1				= (byte)reader.readByte();
			flags2				= (byte)reader.readByte();	
			// When dataLen is zero or negative nothing more is read and data stays null on a fresh
			// packet; dataOffset is stored but not used to place the read.
			if (dataLen > 0)
			{
				data = new byte[dataLen];
				reader.readBytes(data, 0, dataLen);
			}
		}
	}
	internal class OracleEOFException : Exception
	{
		public OracleEOFException()
		{}
	}
}
