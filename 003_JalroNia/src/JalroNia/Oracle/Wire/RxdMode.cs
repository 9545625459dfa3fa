/*
 * Three named modes, with OALL7 as the zero default value.
 */
namespace JalroNia.Oracle.Wire
{
	internal enum RxdMode
	{
		OALL7,
		OALL8_BEFORE_92,
		OALL8_92
	}
}
