namespace MiviTra.Parser
{
	/// <summary>
	/// Process-level bits of BaseSQLParser; the same bits as BaseSQL.PROCESS_*. NONE keeps the
	/// whole text as one node, STATEMENT (exactly 1) parses one unknown statement.
	/// </summary>
	internal sealed class SQLProcessLevels
	{
		internal const int CX_PROCESSLEVEL_NONE = BaseSQL.PROCESS_NONE;
		internal const int CX_PROCESSLEVEL_STATEMENT = 0x01;
		internal const int CX_PROCESSLEVEL_PARAMETER = BaseSQL.PROCESS_PARAMS;
		internal const int CX_PROCESSLEVEL_ESCAPE = BaseSQL.PROCESS_ESCAPES;
		internal const int CX_PROCESSLEVEL_DML = BaseSQL.PROCESS_FULL;
		internal const int CX_PROCESSLEVEL_PREDICATE = BaseSQL.PROCESS_PREDICATES;
		internal const int CX_PROCESSLEVEL_FROM = BaseSQL.PROCESS_TABLES;
	}
}
