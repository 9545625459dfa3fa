namespace JalroNia.Oracle
{
	/// <summary>
	/// The state of one element of an array-bound output value.
	/// </summary>
	public enum OracleParameterStatus
	{
		Success = 0,
		NullFetched = 1,
		NullInsert = 2,
		Truncation = 3
	}
}
