namespace JalroNia.Oracle
{
	/// <summary>
	/// When a transaction's changes are written: as the server's default commit does.
	/// </summary>
	public enum OracleCommitBehavior
	{
		ServerDefault = 0
	}
}
