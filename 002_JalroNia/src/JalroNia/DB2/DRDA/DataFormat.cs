/*
 * Short-backed data format kinds numbered 0 to 3; Raw is default.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DataFormat: short
	{
		Raw = 0x0000,
		Text = 0x0001,
		Numeric = 0x0002,
		Temporal = 0x0003
	}
}
