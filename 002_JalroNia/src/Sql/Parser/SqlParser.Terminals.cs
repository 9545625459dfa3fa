using MiviTra.Parser;

namespace Sql.Parser {
// The terminals of SqlParser: each reads one token from the scanner (Common's BaseSQLScanner)
// and, when it is the one asked for, leaves it in current as a node carrying the whitespace and
// comments that follow it; otherwise the scanner goes back and current is null.
internal sealed partial class SqlParser {
	// Leading whitespace and comments are read and dropped.
	private void Initialize()
	{
		MatchWhitespace();
		current = null;
	}

	// A run of whitespace and comments, as sibling nodes in current.
	private void MatchWhitespace()
	{
		current = null;
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type == BaseSQLToken.WHITESPACE || token.Type == BaseSQLToken.COMMENT) {
			ParseNode node = new ParseNode(token.Type == BaseSQLToken.WHITESPACE ? 1020 : 1021, token.Value);
			MatchWhitespace();
			if (current != null) {
				node.SetNextSibling(current);
			}
			current = node;
		}
		else {
			Scanner.scanPosition = position;
		}
	}

	// Makes a node of the token and hangs the whitespace after it below it.
	private void TakeToken(int nodeType, string text)
	{
		ParseNode node = new ParseNode(nodeType, text);
		MatchWhitespace();
		if (current != null) {
			node.AddChild(current);
		}
		current = node;
	}

	private bool MatchToken(int tokenType, int nodeType, bool lookAheadOnly)
	{
		current = null;
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type != tokenType) {
			Scanner.scanPosition = position;
			return false;
		}
		if (lookAheadOnly) {
			Scanner.scanPosition = position;
		}
		else {
			TakeToken(nodeType, token.Value);
		}
		return true;
	}

	// A keyword is read as a name (keywords may also name things) that equals it without case.
	private bool MatchKeyword(string keyword, bool lookAheadOnly)
	{
		current = null;
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type != BaseSQLToken.NAME || !token.equalsIgnoreCase(keyword)) {
			Scanner.scanPosition = position;
			return false;
		}
		if (lookAheadOnly) {
			Scanner.scanPosition = position;
		}
		else {
			TakeToken(1016, token.Value);
		}
		return true;
	}

	// A name, plain or quoted. Unless keywords are to be taken as names, the words that start
	// clauses and statements end it (and, in conditions, AND, OR and IS; in FROM lists the join
	// words).
	private bool MatchName(bool ignoreKeywords)
	{
		current = null;
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type != BaseSQLToken.NAME && token.Type != BaseSQLToken.QUOTED_NAME) {
			Scanner.scanPosition = position;
			return false;
		}
		if (!ignoreKeywords && token.Type == BaseSQLToken.NAME && IsReservedWord(token)) {
			Scanner.scanPosition = position;
			return false;
		}
		TakeToken(1016, token.Value);
		return true;
	}

	private static readonly string[] ClauseWords = {
		"SELECT", "FROM", "WHERE", "GROUP", "ORDER", "UNION", "EXCEPT", "HAVING", "INTERSECT",
		"VALUES", "LEFT", "RIGHT", "FULL", "FOR", "ON", "UPDATE", "INSERT", "DELETE", "CREATE",
		"ALTER", "DROP" };

	private bool IsReservedWord(BaseSQLToken token)
	{
		foreach (string word in ClauseWords) {
			if (token.equalsIgnoreCase(word)) {
				return true;
			}
		}
		bool inCondition = (mode & 8) != 0;
		bool inFrom = (mode & 16) != 0;
		if (inCondition && (token.equalsIgnoreCase("AND") || token.equalsIgnoreCase("OR") || token.equalsIgnoreCase("IS"))) {
			return true;
		}
		return inFrom && (token.equalsIgnoreCase("CROSS") || token.equalsIgnoreCase("NATURAL")
			|| token.equalsIgnoreCase("INNER") || token.equalsIgnoreCase("USING"));
	}

	// A token the scanner knows no kind for (an operator such as + or ||).
	private bool MatchOperator()
	{
		return MatchToken(BaseSQLToken.UNKNOWN, 1016, false);
	}

	private bool MatchLiteral()
	{
		return MatchToken(BaseSQLToken.STRING_LITERAL, 1016, false);
	}

	// The end of the text, after any whitespace.
	private bool MatchEnd()
	{
		current = null;
		int position = Scanner.scanPosition;
		MatchWhitespace();
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type != BaseSQLToken.EOF) {
			current = null;
			Scanner.scanPosition = position;
			return false;
		}
		current = new ParseNode(1016, null);
		return true;
	}

	// Takes whatever token comes next.
	private void SkipToken()
	{
		BaseSQLToken token = Scanner.getNextToken();
		TakeToken(1016, token.Value);
	}

	// The brace that opens an escape; when the host keeps escapes for itself (kind 1) the brace
	// is read as a blank.
	private bool BeginEscape(int kind)
	{
		return MatchBrace(BaseSQLToken.LEFT_BRACE, kind);
	}

	private bool MatchEscapeClose(int kind)
	{
		return MatchBrace(BaseSQLToken.RIGHT_BRACE, kind);
	}

	private bool MatchBrace(int tokenType, int kind)
	{
		if (!MatchToken(tokenType, 1016, false)) {
			return false;
		}
		if (kind == 1) {
			current.get_text = " ";
			current.get_type = 1020;
		}
		return true;
	}
}
}
