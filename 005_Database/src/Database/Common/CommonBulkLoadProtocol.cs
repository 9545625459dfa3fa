namespace Database.Common
{
	/// <summary>
	/// Defines values for Bulk Load Protocol.
	/// </summary>
	internal enum CommonBulkLoadProtocol
	{
		/// <summary>
		/// Use bulk load if requirements are met
		/// </summary>
		Auto = 0,
		/// <summary>
		/// Always try to use bulk load
		/// </summary>
		Bulk,
		/// <summary>
		/// Always use standard inserts
		/// </summary>
		Standard,
	}
}
