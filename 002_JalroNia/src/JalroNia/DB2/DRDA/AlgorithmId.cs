/*
 * Two short-backed identifiers; an uninitialized field is 0, matching neither.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum AlgorithmId: short
	{
		Primary = 0x2417,
		Secondary = 0x2418 
	}
}
