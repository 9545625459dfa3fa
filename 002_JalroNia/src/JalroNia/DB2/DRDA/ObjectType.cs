/*
 * Short-backed object kinds; None is 0, others use sparse hexadecimal codes.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ObjectType: short
	{
		None = 0x0000,
		Package = 0x0070,
		Statement = 0x0071,
		Cursor = 0x0075,
		Database = 0x0076,
		Collection = 0x0078,
		Table = 0x007E,
		Column = 0x007F
	}
}
