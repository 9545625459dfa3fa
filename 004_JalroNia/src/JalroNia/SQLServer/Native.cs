namespace JalroNia.SQLServer
{
	/// <summary>
	/// Codes of the ODBC catalog functions that the schema collections compare with what the
	/// server's catalog procedures return.
	/// </summary>
	internal static class Native
	{
		/// <summary>
		/// The TYPE column of sp_statistics (ODBC SQLStatistics).
		/// </summary>
		internal enum DDSqlIndexType
		{
			SQL_TABLE_STAT = 0,
			SQL_INDEX_CLUSTERED = 1,
			SQL_INDEX_HASHED = 2,
			SQL_INDEX_OTHER = 3
		}
	}
}
