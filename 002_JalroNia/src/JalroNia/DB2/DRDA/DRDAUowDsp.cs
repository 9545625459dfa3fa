/*
 * Gives short codes 1 and 2 to COMMITTED and ROLLEDBACK; 0 has no name.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DRDAUowDsp : short
	{
		COMMITTED = 1, ROLLEDBACK = 2,
	}
}
