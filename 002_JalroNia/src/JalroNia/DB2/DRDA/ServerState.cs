/*
 * Byte-backed server states using consecutive codes 0xF0 through 0xF3; zero is unnamed.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ServerState: byte
	{
		Ready = 0xF0, 
		Busy = 0xF1, 
		Suspended = 0xF2, 
		Closed = 0xF3 
	} 
}
