namespace JalroNia.DB2
{
	using System;

	/// <summary>
	/// Options of a DB2BulkCopy. DB2BulkCopy.HasOption tests them as bits, so each member is a flag.
	/// </summary>
	[Flags]
	public enum DB2BulkCopyOptions
	{
		Default = 0,
		UseInternalTransaction = 1
	}
}
