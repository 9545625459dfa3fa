/*
 * Short-backed transaction modes 0 to 3; AutoCommit is 0, the default.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum TransactionMode: short
	{
		AutoCommit = 0x0000,
		Manual = 0x0001,
		ReadOnly = 0x0002,
		ReadWrite = 0x0003
	}
}
