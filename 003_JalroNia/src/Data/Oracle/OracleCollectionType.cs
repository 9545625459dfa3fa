namespace JalroNia.Oracle
{
	/// <summary>
	/// Specifies whether a parameter's value is a single value or an array bound as a PL/SQL
	/// associative array or a RETURNING INTO array.
	/// </summary>
	public enum OracleCollectionType
	{
		None = 0,
		PLSQLAssociativeArray = 1,
		ReturningIntoArray = 2
	}
}
