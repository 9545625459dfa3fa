using System;

namespace JalroNia.DB2
{
	/// <summary>
	/// DB2XmlDescribeType is a a 2-value enumeration, integer type, semantically equivalent to a Java int.
	/// </summary>
	internal enum DB2XmlDescribeType
	{
		/// <summary>
		/// String is first, so its value is 0 and Binary's is 1.
		/// </summary>
		String,
		Binary
	}
}
