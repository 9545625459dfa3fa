using MiviTra.Common;

namespace MiviTra.Common
{
	/// <summary>
	/// Parameter mode of a sql statement
	/// </summary>
	/// <remarks>
	/// This is a 3-value enumeration, integer type, semantically equivalent to a Java int.
	/// </remarks>
    internal enum CommonParameterMode
	{
		/// <summary>
		/// Parameters are identified by ? only.
		/// </summary>
		ANSI,
		/// <summary>
		/// Parameters are identified by ordinal numbers.
		/// </summary>
		NativeByOrdinal,
		/// <summary>
		/// Parameters are identified by names.
		/// </summary>
		NativeByName
	}
}
