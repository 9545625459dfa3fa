namespace JalroNia.Oracle
{
	/// <summary>
	/// Maximum bind lengths, in bytes, of the fixed-size bind types.
	/// </summary>
	internal sealed class OracleConst
	{
		internal const int ESQ_MAXNUMBERLEN = 22;			// a NUMBER: exponent byte and up to 21 mantissa bytes
		internal const int ESQ_MAXREALBINDLEN = 4;			// BINARY_FLOAT
		internal const int ESQ_MAXDOUBLEBINDLEN = 8;		// BINARY_DOUBLE
		internal const int ESQ_MAXDATEBINDLEN = OracleUtility.DATE_MAX_SIZE;
		internal const int ESQ_MAXTIMESTAMPBINDLEN = OracleUtility.TIMESTAMP_MAX_SIZE;
		internal const int ESQ_ROWIDLEN_8 = OracleUtility.ROWID_MAX_SIZE;
	}
}
