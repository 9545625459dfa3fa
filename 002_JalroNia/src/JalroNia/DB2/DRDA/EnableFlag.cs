/*
 * Short-backed on/off flag; Disabled is 0 and so the default.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum EnableFlag: short
	{
		Disabled = 0x0000,
		Enabled = 0x0001
	}
}
