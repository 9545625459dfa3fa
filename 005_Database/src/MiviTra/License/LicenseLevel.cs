/*
 * Lists levels 1 to 7 and Unlimited as 999; no member has value 0.
 */
namespace MiviTra.License
{
	internal enum LicenseLevel 
	{
		Level1 = 1,
		Level2,
		Level3,
		Level4,
		Level5,
		Level6,
		Level7,

		Unlimited = 999
	}
}
