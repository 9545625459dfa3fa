/*
 * Short-backed byte order flag; BigEndian is 0, hence the default.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ByteOrder: short
	{
		BigEndian = 0x0000, 
		LittleEndian = 0x0001
	}
}
