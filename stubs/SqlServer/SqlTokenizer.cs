// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// Splits T-SQL text into tokens; comments and white space are dropped.
using System.Collections.Generic;
using System.Text;

namespace Stubs.SqlServer
{
	static class SqlTokenizer
	{
		static readonly string[] LongSymbols = { "<>", "<=", ">=", "!=", "!<", "!>", "||", "+=", "-=", "*=", "/=" };

		public static List<SqlToken> Tokenize(string sql)
		{
			var tokens = new List<SqlToken>();
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '-' && At(sql, i + 1) == '-')
				{
					while (i < sql.Length && sql[i] != '\n')
						i++;
				}
				else if (c == '/' && At(sql, i + 1) == '*')
				{
					int end = sql.IndexOf("*/", i + 2);
					i = end < 0 ? sql.Length : end + 2;
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && At(sql, i + 1) == '\''))
				{
					if (c != '\'')
						i++;
					tokens.Add(new SqlToken(SqlToken.Kinds.String, Quoted(sql, ref i, '\'')));
				}
				else if (c == '[')
				{
					tokens.Add(new SqlToken(SqlToken.Kinds.Quoted, Quoted(sql, ref i, ']')));
				}
				else if (c == '"')
				{
					tokens.Add(new SqlToken(SqlToken.Kinds.Quoted, Quoted(sql, ref i, '"')));
				}
				else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
				{
					int start = i;
					if (c == '0' && (At(sql, i + 1) == 'x' || At(sql, i + 1) == 'X'))
						i += 2;
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'
						|| ((sql[i] == '+' || sql[i] == '-') && (sql[i - 1] == 'e' || sql[i - 1] == 'E') && !sql.Substring(start, i - start).StartsWith("0x"))))
						i++;
					tokens.Add(new SqlToken(SqlToken.Kinds.Number, sql.Substring(start, i - start)));
				}
				else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
				{
					int start = i;
					i++;
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
						i++;
					string text = sql.Substring(start, i - start);
					tokens.Add(new SqlToken(c == '@' ? SqlToken.Kinds.Variable : SqlToken.Kinds.Word, text));
				}
				else
				{
					string symbol = c.ToString();
					foreach (string s in LongSymbols)
						if (string.CompareOrdinal(sql, i, s, 0, 2) == 0)
							symbol = s;
					i += symbol.Length;
					tokens.Add(new SqlToken(SqlToken.Kinds.Symbol, symbol));
				}
			}
			return tokens;
		}

		static char At(string s, int i)
		{
			return i < s.Length ? s[i] : '\0';
		}

		// Reads a quoted text starting at s[i] (the opening quote); a doubled closing quote stands for one.
		static string Quoted(string s, ref int i, char close)
		{
			var text = new StringBuilder();
			i++;
			while (i < s.Length)
			{
				if (s[i] == close)
				{
					if (At(s, i + 1) != close)
						break;
					i++;
				}
				text.Append(s[i]);
				i++;
			}
			i++;
			return text.ToString();
		}
	}
}
