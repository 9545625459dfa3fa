/*
 * First-warning-date lookup outcome, which starts as Unknown by default.
 */
namespace MiviTra.License
{
	internal enum LicFirstWarnDateState
	{
		Unknown		= 0,
		Obtained	= 1,
		Failed		= 2
	}
}
