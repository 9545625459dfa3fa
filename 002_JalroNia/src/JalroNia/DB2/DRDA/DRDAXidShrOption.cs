/*
 * Gives short codes to PARTIAL (0, also the enum default) and COMPLETE (1).
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DRDAXidShrOption : short
	{
		PARTIAL = 0, COMPLETE = 1,
	}
}
