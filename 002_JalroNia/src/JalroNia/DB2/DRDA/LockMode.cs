/*
 * Short-backed lock modes 1 and 2; default 0 matches no member.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum LockMode: short
	{
		Shared = 0x0001,
		Exclusive = 0x0002
	}
}
