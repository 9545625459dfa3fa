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

	// Whether the next token is a number (the scanner reads one as a name); nothing is taken.
	private bool IsNumberAhead()
	{
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		Scanner.scanPosition = position;
		return token.Type == BaseSQLToken.NAME && char.IsDigit(token.Value[0]);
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
	// An escape's word (T, D, TS, FN, OJ); when the host keeps escapes for itself (kind 1) the
	// word is read as a blank.
	private bool MatchEscapeWord(string word, int kind)
	{
		if (!MatchKeyword(word, false)) {
			return false;
		}
		if (kind == 1) {
			current.get_text = " ";
			current.get_type = 1020;
		}
		return true;
	}

	// An escape the host doesn't translate: everything up to its closing brace goes below it,
	// and it becomes plain text.
	private void KeepEscapeAsText(ParseNode escape, int kind)
	{
		SkipEscapeBody(kind);
		escape.AddChild(current);
		escape.get_type = 1016;
	}

	// The word of a time escape {t '...'}.
	private bool ParseFunctionEscapeBody(int kind)
	{
		return MatchEscapeWord("T", kind);
	}

	// The word of a date escape {d '...'}.
	private bool ParseDateTimeEscapeBody(int kind)
	{
		return MatchEscapeWord("D", kind);
	}

	// The word of a timestamp escape {ts '...'}.
	private bool ParseScalarEscapeBody(int kind)
	{
		return MatchEscapeWord("TS", kind);
	}

	// The rest of a literal escape: its string and the closing brace when the escape is
	// translated (kind 2); otherwise everything up to the brace, and the escape becomes plain text.
	private bool FinishEscape(ParseNode escape, int kind)
	{
		current = null;
		int position = Scanner.scanPosition;
		if (kind != 2) {
			KeepEscapeAsText(escape, kind);
			return true;
		}
		if (MatchLiteral()) {
			escape.AddChild(current);
			if (MatchEscapeClose(kind)) {
				escape.AddChild(current);
				return true;
			}
		}
		Scanner.scanPosition = position;
		current = null;
		return false;
	}

	// The rest of a call escape: the procedure name, its parameter list and the closing brace
	// when the escape is translated (kind 2); otherwise everything up to the brace.
	private bool FinishCallEscape(ParseNode escape, int kind)
	{
		current = null;
		int position = Scanner.scanPosition;
		if (kind != 2) {
			KeepEscapeAsText(escape, kind);
			return true;
		}
		if (ParseTableName()) {
			escape.AddChild(current);
			if (ParseParenthesizedTokens()) {
				escape.AddChild(current);
				if (MatchEscapeClose(kind)) {
					escape.AddChild(current);
					return true;
				}
			}
		}
		Scanner.scanPosition = position;
		current = null;
		return false;
	}

	// The scalar function escape {fn name(...)}.
	private bool ParseOtherEscape()
	{
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8200);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8200);
			escape.AddChild(current);
			if (MatchEscapeWord("FN", kind)) {
				escape.AddChild(current);
				if (kind != 2) {
					KeepEscapeAsText(escape, kind);
					current = escape;
					return true;
				}
				if (MatchScalarFunctionName()) {
					escape.AddChild(current);
					if (ParseParenthesizedTokens()) {
						escape.AddChild(current);
						if (MatchEscapeClose(kind)) {
							escape.AddChild(current);
							current = escape;
							return true;
						}
					}
				}
			}
		}
		Scanner.scanPosition = position;
		current = null;
		return false;
	}

	// A function name; its node type tells which scalar function it is.
	private bool MatchScalarFunctionName()
	{
		current = null;
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type != BaseSQLToken.NAME) {
			Scanner.scanPosition = position;
			return false;
		}
		TakeToken(MiviTra.Common.CommonFunctionEscape.validateScalarFunctionName(token.Value), token.Value);
		return true;
	}

	// The outer join escape {oj ...}: a joined table when the escape is translated (kind 2),
	// otherwise everything up to the brace.
	private bool ParseOuterJoinEscape()
	{
		current = null;
		int position = Scanner.scanPosition;
		int kind = GetHostOption(8208);
		if (BeginEscape(kind)) {
			ParseNode escape = new ParseNode(8208);
			escape.AddChild(current);
			if (MatchEscapeWord("OJ", kind)) {
				escape.AddChild(current);
				if (kind != 2) {
					KeepEscapeAsText(escape, kind);
					current = escape;
					return true;
				}
				if (ParseJoinedTable()) {
					escape.AddChild(current);
					if (MatchEscapeClose(kind)) {
						escape.AddChild(current);
						current = escape;
						return true;
					}
				}
			}
		}
		Scanner.scanPosition = position;
		current = null;
		return false;
	}

	// LEFT, RIGHT or FULL, then OUTER JOIN; the join node takes the kind of outer join.
	private bool MatchJoinOperator(ParseNode join)
	{
		current = null;
		int position = Scanner.scanPosition;
		ParseNode words = new ParseNode(1016);
		int type = 0;
		if (MatchLeft()) {
			type = 1035;
		}
		else if (MatchRight()) {
			type = 1036;
		}
		else if (MatchFull()) {
			type = 1037;
		}
		if (type != 0) {
			words.AddChild(current);
			if (MatchKeyword("outer", false)) {
				words.AddChild(current);
				if (MatchKeyword("join", false)) {
					words.AddChild(current);
					join.get_type = type;
					current = words;
					return true;
				}
			}
		}
		Scanner.scanPosition = position;
		current = null;
		return false;
	}

	// An extension name the escape knows.
	private bool ParseExtensionName()
	{
		current = null;
		int position = Scanner.scanPosition;
		BaseSQLToken token = Scanner.getNextToken();
		if (token.Type != BaseSQLToken.NAME || !MiviTra.Common.CommonExtensionEscape.validateExtensionName(token.Value)) {
			Scanner.scanPosition = position;
			return false;
		}
		TakeToken(1016, token.Value);
		return true;
	}

	// Tokens up to the first of the given kinds (or the end), joined as one node.
	private bool ParseTokensOf(int[] stopKinds)
	{
		current = null;
		System.Text.StringBuilder text = new System.Text.StringBuilder(128);
		while (true) {
			int position = Scanner.scanPosition;
			BaseSQLToken token = Scanner.getNextToken();
			if (token.Type == BaseSQLToken.EOF || System.Array.IndexOf(stopKinds, token.Type) >= 0) {
				Scanner.scanPosition = position;
				break;
			}
			text.Append(token.Value);
		}
		if (text.Length == 0) {
			return false;
		}
		current = new ParseNode(1016, text.ToString());
		return true;
	}
}
}
