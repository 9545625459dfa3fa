/*
 * Byte-backed error classes numbered 0 to 5, starting with Info.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ErrorClass: byte
	{
		Info = 0x00, 
		Warning = 0x01, 
		Error = 0x02, 
		Severe = 0x03, 
		Fatal = 0x04, 
		Unknown = 0x05 
	}
}
