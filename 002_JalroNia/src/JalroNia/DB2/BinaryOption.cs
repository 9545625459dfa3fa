/*
 * Two-value switch where Off is 0, the enum's default value.
 */
namespace JalroNia.DB2
{
	internal enum BinaryOption 
	{
		Off = 0,
		On = 1
	}
}
