using System;

namespace MiviTra.Parser
{
	/// <summary>Contains info about tokens in SQL queries.
	/// 
	/// </summary>
	/// <version>2.21
	/// </version>
	internal class BaseSQLToken
	{
        internal const String footprint = "$Revision:   1.7  $";

		// Token types that BaseSQLScanner gives (see SQLTokenTypes for the parser's names).
		internal const int COMMA = 1;
		internal const int COMMENT = 2;
		// a comparison operator other than '=': < > <= >= <> !=
		internal const int OPERATOR = 3;
		// a name in the quoted-identifier delimiters, e.g. "my table"
		internal const int QUOTED_NAME = 4;
		internal const int DOT = 5;
		internal const int EOF = 6;
		internal const int EQUAL = 7;
		internal const int QUESTION_MARK = 8;
		// a word: name, keyword or number
		internal const int NAME = 9;
		internal const int LEFT_BRACE = 10;
		internal const int LEFT_PAREN = 11;
		internal const int RIGHT_BRACE = 12;
		internal const int RIGHT_PAREN = 13;
		internal const int STRING_LITERAL = 14;
		internal const int SEMICOLON = 15;
		internal const int UNKNOWN = 16;
		internal const int WHITESPACE = 17;
		// @name, in the dialects that mark parameters with '@'
		internal const int PARAMETER = 18;
		// :name, in the dialects that mark parameters with ':'
		internal const int COLON_PARAMETER = 19;
	    /// <summary>token type
	    /// </summary>
		internal int Type
		{
			set
			{
				m_type = value;
			}
			
			get
			{
				return m_type;
			}
		}
		/// <summary>token value
		/// </summary>
		internal String Value
		{
			set
			{
				m_value = value;
			}
			
			get
			{
				return m_value;
			}
		}
		private String m_value;
		private int m_type;
		
		
		/// <summary> Case insensitive String comparison.
		/// 
		/// </summary>
		/// <param name="str">The string to compare to m_value.
		/// </param>
		/// <returns> true if str matches m_valuge, false if not.
		/// </returns>
        internal bool equalsIgnoreCase(System.String str)
		{
			// A null on both sides compares equal, so a null value matches a null argument.
			if (String.Compare(str, m_value, true) == 0)
			{
				return true;
			}
			return false;
		}
	}
}
