/*
 * Gives each database provider a fixed integer code, with 999 for unknown.
 */
using System.ComponentModel;

namespace MiviTra.License
{
	internal enum LicProviderType : int
	{
		Oracle = 1,
		Sybase = 2,
		SequeLink = 3,
		SQLServer = 4,
		DB2 = 5,
		Pervasive = 6,
		Unknown = 999
	};
}
