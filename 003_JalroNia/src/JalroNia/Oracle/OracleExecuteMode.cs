namespace JalroNia.Oracle
{
	/// <summary>
	/// Values are explicit, so keep them stable if they are stored or compared as numbers.
	/// </summary>
	internal enum OracleExecuteMode
	{
		Reader=0,
		NonQuery=1,
		Scalar=2,
		// The statement kinds a bind is made for, as the parser's getType() gives them
		// (MiviTra.Parser.BaseSQL.SQL_UNKNOWN and SQL_DML_CALL).
		esq_execute_sql=0,
		esq_execute_proc=3
	}
}
