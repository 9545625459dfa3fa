/*
 * CPU license violation responses, ordered from None to Error.
 */
namespace MiviTra.License
{
	internal enum LicCpuViolationAction
	{
		None	= 0,
		Warn	= 1,
		Error	= 2
	}
}
