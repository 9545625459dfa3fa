/*
 * Lists four trace levels, Level0 through Level3, numbered 0 to 3.
 */
namespace Database.Common
{
	internal enum CommonTraceLevel
	{
		Level0 = 0,
		Level1,
		Level2,
		Level3
	}
}
