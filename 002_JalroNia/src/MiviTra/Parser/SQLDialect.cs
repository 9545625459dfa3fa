namespace MiviTra.Parser
{
	/// <summary>
	/// Database SQL dialects. Not all of them are supported (yet.)
	/// Please see ISO/IEC 9075-2:1999 and other documents.
	/// </summary>
	/// <remarks>
	/// This is a 5-value enumeration, integer type, semantically equivalent to a Java int.
	/// </remarks>
    internal enum SQLDialect
	{
		/// <summary>
		/// ANSI SQL dialect.
		/// </summary>
		Ansi,
		/// <summary>
		/// Oracle SQL dialect.
		/// </summary>
		Oracle,
		/// <summary>
		/// Sybase SQL dialect (may work for either ASE or ASA.)
		/// </summary>
		Sybase,
		/// <summary>
		/// SQLServer SQL dialect.
		/// </summary>
		SQLServer,
		/// <summary>
		/// DB2 SQL dialect.
		/// </summary>
		DB2
	}
}
