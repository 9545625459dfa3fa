namespace Sybase.Client
{
	/// <summary>
	/// Specifies the behavior of statement caches that are present in a connection.
	/// </summary>
	public enum SybaseStatementCacheBehavior
	{
		/// <summary>
		/// Instructs execute not to change anything about the cached statement behavior.
		/// </summary>
		Implicit = 0,

		/// <summary>
		/// Attempts to execute this query to insert or use a cached statement.
		/// If no caching is possible, this query is treated as if it has CachedStatementBehavior.DoNotCache.
		/// </summary>
		Cache = 1,

		/// <summary>
		/// Instructs execute to ignore a cached statement that matches this query. 
		/// </summary>
		DoNotCache = 2,
	}
}
