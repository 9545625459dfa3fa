/*
 * Lists three license kinds, Kind0 to Kind2, numbered 0 to 2.
 */
namespace MiviTra.License
{
	internal enum LicenseKind
	{
		Kind0 = 0,
		Kind1,
		Kind2
	}
}
