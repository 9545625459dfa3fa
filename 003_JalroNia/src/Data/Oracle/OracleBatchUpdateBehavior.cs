namespace JalroNia.Oracle
{
	/// <summary>
	/// How the data adapter sends a batch of updates: statement by statement, or array-bound.
	/// </summary>
	public enum OracleBatchUpdateBehavior
	{
		NoOptimizations = 0,
		ArrayBindOnlyInserts = 1,
		ArrayBindWhenPossible = 2
	}
}
