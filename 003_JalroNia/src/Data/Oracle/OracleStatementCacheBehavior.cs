namespace JalroNia.Oracle
{
	/// <summary>
	/// Whether a command's statement goes into the connection's statement cache.
	/// </summary>
	public enum OracleStatementCacheBehavior
	{
		Implicit = 0,
		Cache = 1,
		DoNotCache = 2
	}
}
