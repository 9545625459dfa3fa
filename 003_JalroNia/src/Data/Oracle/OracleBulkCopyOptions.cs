using System;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Specifies options for bulk copy operations.
	/// </summary>
	[Flags]
	public enum OracleBulkCopyOptions
	{
		/// <summary>
		/// Default behavior, no options selected
		/// </summary>
		Default                 = 0,

		/// <summary>
		/// Each batch of the bulk-copy operation will occur within a transaction.
		/// </summary>
		UseInternalTransaction  = 0x0020,

		/// <summary>
		/// Deletes all rows from table before inserting the new rows.
		/// </summary>
		Truncate                = 0x0040,
	}
}
