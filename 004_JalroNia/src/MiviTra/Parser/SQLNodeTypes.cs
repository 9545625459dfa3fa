namespace MiviTra.Parser
{
	/// <summary>
	/// Node types of the parse tree that BaseSQLParser builds. The values are those of the
	/// NODE_* constants in BaseSQLTreeNode, so trees from the parser and the code that walks
	/// them (BaseSQL, BaseSQLEscapeProcessor, CommonEscape) agree.
	/// </summary>
	internal sealed class SQLNodeTypes
	{
		internal const int CX_NODETYPE_SQL = BaseSQLTreeNode.NODE_ROOT;
		internal const int CX_NODETYPE_STATEMENT = BaseSQLTreeNode.NODE_STATEMENT_ROOT;
		internal const int CX_NODETYPE_SELECT_STMT = BaseSQLTreeNode.NODE_SELECT_STATEMENT;
		internal const int CX_NODETYPE_INSERT_STMNT = BaseSQLTreeNode.NODE_INSERT_STATEMENT;
		internal const int CX_NODETYPE_UPDATE_STMNT = BaseSQLTreeNode.NODE_UPDATE_STATEMENT;
		internal const int CX_NODETYPE_DELETE_STMT = BaseSQLTreeNode.NODE_DELETE_STATEMENT;
		internal const int CX_NODETYPE_CREATE_STMT = BaseSQLTreeNode.NODE_CREATE_TABLE_STATEMENT;
		internal const int CX_NODETYPE_OTHERSQL = BaseSQLTreeNode.NODE_UNKNOWN_STATEMENT;
		internal const int CX_NODETYPE_PAREN_EXPRESSION = BaseSQLTreeNode.NODE_PAREN_ROOT;
		internal const int CX_NODETYPE_FROM_CLAUSE = BaseSQLTreeNode.NODE_FROM_CLAUSE;
		internal const int CX_NODETYPE_WHERE_CLAUSE = BaseSQLTreeNode.NODE_WHERE_CLAUSE;
		internal const int CX_NODETYPE_GROUP_BY_CLAUSE = BaseSQLTreeNode.NODE_GROUPBY_CLAUSE;
		internal const int CX_NODETYPE_SET_OPERATION = BaseSQLTreeNode.NODE_SETOP_ROOT;
		internal const int CX_NODETYPE_ORDER_BY_CLAUSE = BaseSQLTreeNode.NODE_ORDERBY_CLAUSE;
		internal const int CX_NODETYPE_HAVING_CLAUSE = BaseSQLTreeNode.NODE_HAVING_CLAUSE;
		internal const int CX_NODETYPE_FOR_CLAUSE = BaseSQLTreeNode.NODE_FOR_CLAUSE;
		internal const int CX_NODETYPE_LIST = BaseSQLTreeNode.NODE_LIST_PART;
		internal const int CX_NODETYPE_STA_REP_SEP = BaseSQLTreeNode.NODE_STATEMENT_SEPARATOR;
		internal const int CX_NODETYPE_SQL_NODE = BaseSQLTreeNode.NODE_UNKNOWN;
		internal const int CX_NODETYPE_QUESTION_MARK_PARAMETER = BaseSQLTreeNode.NODE_ANSI_PARAM;
		internal const int CX_NODETYPE_NAMED_PARAMETER = BaseSQLTreeNode.NODE_AT_PARAM;
		internal const int CX_NODETYPE_COLON_PARAMETER = BaseSQLTreeNode.NODE_COLON_PARAM;
		internal const int CX_NODETYPE_COMMA_LITERAL = BaseSQLTreeNode.NODE_COMMA;
		internal const int CX_NODETYPE_WHITE_SPACE = BaseSQLTreeNode.NODE_WHITESPACE;
		internal const int CX_NODETYPE_COMMENT = BaseSQLTreeNode.NODE_COMMENT;
		internal const int CX_NODETYPE_QUERY_EXP = BaseSQLTreeNode.NODE_QUERY_EXP;
		internal const int CX_NODETYPE_TABLE_NODE = BaseSQLTreeNode.NODE_TABLE_REFERENCE;
		internal const int CX_NODETYPE_PARAMETER = BaseSQLTreeNode.NODE_ESCAPE_PARAMETER;
		internal const int CX_NODETYPE_LEFT_OUTER_JOIN = BaseSQLTreeNode.NODE_LEFT_OUTER_JOIN_OP;
		internal const int CX_NODETYPE_RIGHT_OUTER_JOIN = BaseSQLTreeNode.NODE_RIGHT_OUTER_JOIN_OP;
		internal const int CX_NODETYPE_FULL_OUTER_JOIN = BaseSQLTreeNode.NODE_FULL_OUTER_JOIN_OP;
		internal const int CX_NODETYPE_PREDICATE = BaseSQLTreeNode.NODE_PREDICATE_ROOT;
		internal const int CX_NODETYPE_PREDICATE_TYPE = BaseSQLTreeNode.NODE_PREDICATE_TYPE_ROOT;
		internal const int CX_NODETYPE_COMP_PREDICATE = BaseSQLTreeNode.NODE_COMPARISON_PREDICATE_ROOT;
		internal const int CX_NODETYPE_BETWEEN_PREDICATE = BaseSQLTreeNode.NODE_BETWEEN_PREDICATE_ROOT;
		internal const int CX_NODETYPE_IN_PREDICATE = BaseSQLTreeNode.NODE_IN_PREDICATE_ROOT;
		internal const int CX_NODETYPE_LIKE_PREDICATE = BaseSQLTreeNode.NODE_LIKE_PREDICATE_ROOT;
		internal const int CX_NODETYPE_TIME_ESCAPE = BaseSQLTreeNode.NODE_TIME_ESCAPE;
		internal const int CX_NODETYPE_DATE_ESCAPE = BaseSQLTreeNode.NODE_DATE_ESCAPE;
		internal const int CX_NODETYPE_TIMESTAMP_ESCAPE = BaseSQLTreeNode.NODE_TIMESTAMP_ESCAPE;
		internal const int CX_NODETYPE_FUNCTION_ESCAPE = BaseSQLTreeNode.NODE_FUNCTION_ESCAPE;
		internal const int CX_NODETYPE_OUTER_JOIN_ESCAPE = BaseSQLTreeNode.NODE_OUTER_JOIN_ESCAPE;
		internal const int CX_NODETYPE_CALL_ESCAPE = BaseSQLTreeNode.NODE_CALL_PROCEDURE_ESCAPE;
		internal const int CX_NODETYPE_CALL_OR_RETURN_ESCAPE = BaseSQLTreeNode.NODE_CALL_FUNCTION_ESCAPE;
		internal const int CX_NODETYPE_ESCAPE_ESCAPE = BaseSQLTreeNode.NODE_ESCAPE_ESCAPE;
		internal const int CX_NODETYPE_EXTENSION_ESCAPE = BaseSQLTreeNode.NODE_EXTENSION_ESCAPE;
	}
}
