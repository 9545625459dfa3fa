/*
 * Connection lifecycle stages numbered 0 to 5 as short values.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ConnectionStage: short
	{
		Closed = 0x0000,
		Opened = 0x0001,

		Authenticated = 0x0002,
		Bound = 0x0003,
		Executing = 0x0004,

		Terminated = 0x0005
	}
}
