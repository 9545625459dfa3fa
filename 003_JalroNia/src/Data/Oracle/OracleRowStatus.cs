namespace JalroNia.Oracle
{
	/// <summary>
	/// The outcome of one row of an array-bound execute.
	/// </summary>
	public enum OracleRowStatus
	{
		OK = 0,
		Failed = 1,
		SchemaViolation = 2
	}
}
