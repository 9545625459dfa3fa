/*
 * Byte-backed yes/no flag; default 0 is neither, since No is 0xF0.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum YesNo:byte
	{
		No = 0xF0, 
		Yes = 0xF1
	} 
}
