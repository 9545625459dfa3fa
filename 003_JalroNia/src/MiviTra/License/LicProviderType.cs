/*
 * Provider codes start at 1, so zero names no member.
 */
namespace MiviTra.License
{
	internal enum LicProviderType
	{
		Oracle			= 1,
		Sybase			= 2,
		SequeLink		= 3,
		SQLServer		= 4,
		DB2				= 5,
		Pervasive		= 6,
		Unknown			= 999
	}
}
