/*
 * Distinguishes string from binary column data; String is the default zero.
 */
namespace JalroNia.DB2
{
	using System;

	internal enum ColumnDataKind
	{
		String,
		Binary
	}
}
