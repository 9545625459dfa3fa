/*
 * Short-backed section kinds; Named, Prepared and Described occupy distinct bits 1, 2, 4.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum SectionType: short
	{
		Default = 0x0000,
		Named = 0x0001,
		Prepared = 0x0002,
		Described = 0x0004
	}
}
