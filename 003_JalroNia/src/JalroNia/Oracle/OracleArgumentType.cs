namespace JalroNia.Oracle
{
	internal enum OracleArgumentType
	{
		/// <summary>
		/// EXPRESSION is 0 and is therefore also the default of an uninitialized value.
		/// </summary>
		EXPRESSION		= 0,	// This is the default type  
		USER_PARAMETER	= 1,
		CURSOR_PARAMETER = 2,

	}
}
