namespace JalroNia.Oracle
{
	/// <summary>
	/// Why an internal parameter collection is built: for a user's procedure call, for the
	/// procedure describe, or for the procedure cache's own queries.
	/// </summary>
	internal enum OCIParameterCollectionType
	{
		Internal = 0,
		DescribeProcedure = 1,
		ProcedureCache = 2
	}
}
