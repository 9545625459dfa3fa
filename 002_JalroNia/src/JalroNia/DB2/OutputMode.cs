/*
 * Two output modes implicitly numbered, HEX as 0 and JOBRUN as 1.
 */
namespace JalroNia.DB2
{
	internal enum OutputMode
	{
		HEX,
		JOBRUN
	}
}
