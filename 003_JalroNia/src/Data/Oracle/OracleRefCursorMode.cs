namespace JalroNia.Oracle
{
	/// <summary>
	/// How REF CURSOR parameters of a procedure are returned: as result sets of the reader
	/// (Implicit, Standard, FirstStatementResult) or only through their parameters (Explicit).
	/// </summary>
	public enum OracleRefCursorMode
	{
		Implicit = 0,
		Explicit = 1,
		Standard = 2,
		FirstStatementResult = 3
	}
}
