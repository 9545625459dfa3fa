using System;
using System.Text;

namespace MiviTra.Parser
{
	/// <summary>
	/// Splits SQL text into tokens for BaseSQLParser and the providers' small statement readers.
	/// Every character of the text belongs to exactly one token (white space and comments
	/// included), so the token values joined together give the text back. scanPosition can be
	/// saved and set again to rewind the scanner.
	/// </summary>
	internal class BaseSQLScanner
	{
		private string m_sql;
		private int m_position;
		private char m_quote;
		private char m_identifierOpen;
		private char m_identifierClose;
		private SQLDialect m_dialect;

		internal BaseSQLScanner()
		{
			m_sql = String.Empty;
		}

		/// <summary>
		/// quote encloses string literals, quotedIdentifierDelimiter encloses names ('[' is
		/// closed by ']'). A doubled delimiter inside stands for itself.
		/// </summary>
		internal void setup(string sql, char quote, char quotedIdentifierDelimiter, SQLDialect dialect = SQLDialect.Ansi)
		{
			m_sql = (sql == null) ? String.Empty : sql;
			m_position = 0;
			m_quote = quote;
			m_identifierOpen = quotedIdentifierDelimiter;
			m_identifierClose = (quotedIdentifierDelimiter == '[') ? ']' : quotedIdentifierDelimiter;
			m_dialect = dialect;
		}

		internal string getSQL()
		{
			return m_sql;
		}

		internal int scanPosition
		{
			get
			{
				return m_position;
			}
			set
			{
				m_position = value;
			}
		}

		internal static bool isWhiteSpace(char c)
		{
			return Char.IsWhiteSpace(c);
		}

		/// <summary>
		/// Names start with a letter or '_'; the dialects with temporary tables also allow '#'.
		/// </summary>
		internal static bool isValidFirstCharForIdentifierOrKeyword(SQLDialect dialect, char c)
		{
			if (Char.IsLetter(c) || c == '_')
				return true;
			return c == '#' && (dialect == SQLDialect.SQLServer || dialect == SQLDialect.Sybase);
		}

		private static bool isNameChar(char c)
		{
			return Char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
		}

		/// <summary>
		/// At the end of the text every call gives an EOF token with an empty value.
		/// </summary>
		internal BaseSQLToken getNextToken()
		{
			int start = m_position;
			int length = m_sql.Length;
			if (start >= length)
				return makeToken(BaseSQLToken.EOF, start);

			char c = m_sql[start];
			char next = (start + 1 < length) ? m_sql[start + 1] : '\0';
			m_position = start + 1;

			if (isWhiteSpace(c))
			{
				while (m_position < length && isWhiteSpace(m_sql[m_position]))
					m_position++;
				return makeToken(BaseSQLToken.WHITESPACE, start);
			}
			if (c == '-' && next == '-')
			{
				while (m_position < length && m_sql[m_position] != '\n' && m_sql[m_position] != '\r')
					m_position++;
				return makeToken(BaseSQLToken.COMMENT, start);
			}
			if (c == '/' && next == '*')
			{
				int end = m_sql.IndexOf("*/", start + 2, StringComparison.Ordinal);
				m_position = (end < 0) ? length : end + 2;
				return makeToken(BaseSQLToken.COMMENT, start);
			}
			if (c == m_quote)
			{
				skipDelimited(m_quote);
				return makeToken(BaseSQLToken.STRING_LITERAL, start);
			}
			if (c == m_identifierOpen)
			{
				skipDelimited(m_identifierClose);
				return makeToken(BaseSQLToken.QUOTED_NAME, start);
			}
			if (c == '@' && next == '@' && start + 2 < length && isNameChar(m_sql[start + 2]))
			{
				// a server variable such as @@IDENTITY is a name, not a parameter
				m_position = start + 2;
				skipName();
				return makeToken(BaseSQLToken.NAME, start);
			}
			if (c == '@' && isNameChar(next) && m_dialect != SQLDialect.Oracle)
			{
				skipName();
				return makeToken(BaseSQLToken.PARAMETER, start);
			}
			if (c == ':' && isNameChar(next) && (m_dialect == SQLDialect.Oracle || m_dialect == SQLDialect.Ansi))
			{
				skipName();
				return makeToken(BaseSQLToken.COLON_PARAMETER, start);
			}
			if (isNameChar(c))
			{
				skipName();
				return makeToken(BaseSQLToken.NAME, start);
			}
			switch (c)
			{
				case ',':
					return makeToken(BaseSQLToken.COMMA, start);
				case '.':
					return makeToken(BaseSQLToken.DOT, start);
				case '=':
					return makeToken(BaseSQLToken.EQUAL, start);
				case '?':
					return makeToken(BaseSQLToken.QUESTION_MARK, start);
				case '(':
					return makeToken(BaseSQLToken.LEFT_PAREN, start);
				case ')':
					return makeToken(BaseSQLToken.RIGHT_PAREN, start);
				case '{':
					return makeToken(BaseSQLToken.LEFT_BRACE, start);
				case '}':
					return makeToken(BaseSQLToken.RIGHT_BRACE, start);
				case ';':
					return makeToken(BaseSQLToken.SEMICOLON, start);
				case '<':
					if (next == '=' || next == '>')
						m_position++;
					return makeToken(BaseSQLToken.OPERATOR, start);
				case '>':
					if (next == '=')
						m_position++;
					return makeToken(BaseSQLToken.OPERATOR, start);
				case '!':
				case '^':
					if (next == '=')
					{
						m_position++;
						return makeToken(BaseSQLToken.OPERATOR, start);
					}
					break;
			}
			return makeToken(BaseSQLToken.UNKNOWN, start);
		}

		private void skipName()
		{
			while (m_position < m_sql.Length && isNameChar(m_sql[m_position]))
				m_position++;
		}

		/// <summary>
		/// Moves past the closing delimiter; a doubled one is part of the text. An unclosed text
		/// runs to the end.
		/// </summary>
		private void skipDelimited(char close)
		{
			int length = m_sql.Length;
			while (m_position < length)
			{
				if (m_sql[m_position++] == close)
				{
					if (m_position < length && m_sql[m_position] == close)
						m_position++;
					else
						return;
				}
			}
		}

		private BaseSQLToken makeToken(int type, int start)
		{
			BaseSQLToken token = new BaseSQLToken();
			token.Type = type;
			token.Value = m_sql.Substring(start, m_position - start);
			return token;
		}
	}
}
