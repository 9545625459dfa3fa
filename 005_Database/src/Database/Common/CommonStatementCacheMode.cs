namespace Database.Common
{
	/// <summary>
	/// Defines values for the StatementCacheMode connection property.
	/// </summary>
	internal enum CommonStatementCacheMode
	{
		/// <summary>
		/// Uses the use cached statement options that are attached to queries.
		/// </summary>
		ExplicitOnly = 0,

		/// <summary>
		/// Determines whether or not to avoid recompiling a statement that is executed multiple times.
		/// </summary>
		Auto
	}
}
