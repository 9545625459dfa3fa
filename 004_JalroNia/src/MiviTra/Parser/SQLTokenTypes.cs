namespace MiviTra.Parser
{
	/// <summary>
	/// Token types that BaseSQLScanner hands to BaseSQLParser (BaseSQLToken.Type).
	/// </summary>
	internal sealed class SQLTokenTypes
	{
		internal const int CX_SUBTOKENTYPE_COMMA = BaseSQLToken.COMMA;
		internal const int CX_SUBTOKENTYPE_COMMENT = BaseSQLToken.COMMENT;
		internal const int CX_SUBTOKENTYPE_OPERATOR = BaseSQLToken.OPERATOR;
		internal const int CX_SUBTOKENTYPE_KEYWORD = BaseSQLToken.QUOTED_NAME;
		internal const int CX_SUBTOKENTYPE_DOT = BaseSQLToken.DOT;
		internal const int CX_SUBTOKENTYPE_EOF = BaseSQLToken.EOF;
		internal const int CX_SUBTOKENTYPE_EQUALS = BaseSQLToken.EQUAL;
		internal const int CX_SUBTOKENTYPE_QUESTION_MARK_PARAMETER = BaseSQLToken.QUESTION_MARK;
		internal const int CX_SUBTOKENTYPE_IDENTIFIER = BaseSQLToken.NAME;
		internal const int CX_SUBTOKENTYPE_LEFTBRACE = BaseSQLToken.LEFT_BRACE;
		internal const int CX_SUBTOKENTYPE_LEFTPAREN = BaseSQLToken.LEFT_PAREN;
		internal const int CX_SUBTOKENTYPE_RIGHTBRACE = BaseSQLToken.RIGHT_BRACE;
		internal const int CX_SUBTOKENTYPE_RIGHTPAREN = BaseSQLToken.RIGHT_PAREN;
		internal const int CX_SUBTOKENTYPE_STRINGLITERAL = BaseSQLToken.STRING_LITERAL;
		internal const int CX_SUBTOKENTYPE_SEMICOLON = BaseSQLToken.SEMICOLON;
		internal const int CX_SUBTOKENTYPE_UNKNOWNTOKEN = BaseSQLToken.UNKNOWN;
		internal const int CX_SUBTOKENTYPE_WHITESPACE = BaseSQLToken.WHITESPACE;
		internal const int CX_SUBTOKENTYPE_NAMED_PARAMETER = BaseSQLToken.PARAMETER;
		internal const int CX_SUBTOKENTYPE_COLON_PARAMETER = BaseSQLToken.COLON_PARAMETER;
	}
}
