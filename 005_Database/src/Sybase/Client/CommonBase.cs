namespace Sybase.Client
{
	/// <summary>
	/// Defines values for parameter status.
	/// </summary>
	public enum SybaseParameterStatus
	{
		/// <summary>
		/// Valid value
		/// </summary>
		OK = 0,

		/// <summary>
		/// Just NULL
		/// </summary>
		Null = 2
	}

	/// <summary>
	/// Defines values for row status.
	/// </summary>
	public enum SybaseRowStatus
	{
		/// <summary>
		/// No errors.
		/// </summary>
		OK = 0,
		
		/// <summary>
		/// An error was generated when inserting the row.
		/// </summary>
		Failed = 1, 

		/// <summary>
		/// A schema violation occurred during row insertion.
		/// </summary>
		SchemaViolation = 2
	}
}
