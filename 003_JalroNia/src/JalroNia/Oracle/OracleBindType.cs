namespace JalroNia.Oracle
{
	/// <summary>
	/// The wire data type a parameter is bound as (cast to a byte into the bind's type field).
	/// The values are the server's external type codes listed in Wire.OracleNet8Define.
	/// </summary>
	internal enum OracleBindType
	{
		esq_bind_ansi_express_char = 1,		// ORA_VARCHAR
		esq_bind_ansi_numeric = 2,			// ORA_NUMBER
		esq_bind_ansi_long = 8,				// ORA_LONG
		esq_bind_ansi_date = 12,			// ORA_DATE
		esq_bind_ansi_binary = 15,			// ORA_VBI
		esq_bind_ansi_raw = 23,				// ORA_RAW
		esq_bind_ansi_long_raw = 24,		// ORA_LONG_RAW
		esq_bind_ansi_char = 96,			// ORA_CHAR
		esq_bind_ansi_nchar = 96,			// ORA_CHAR in the national character set form
		esq_bind_ansi_packed_real = 100,	// ORA_BINARY_FLOAT
		esq_bind_ansi_packed_double = 101,	// ORA_BINARY_DOUBLE
		esq_bind_ansi_refcursor = 102,		// ORA_RESULT_SET
		esq_bind_ansi_clob = 112,			// ORA_CLOB
		esq_bind_ansi_blob = 113,			// ORA_BLOB
		esq_bind_ansi_timestamp = 180		// ORA_TIMESTAMP
	}
}
