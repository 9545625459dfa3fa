// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// One lexical token of a T-SQL text.
namespace Stubs.SqlServer
{
	sealed class SqlToken
	{
		public enum Kinds { Word, Quoted, String, Number, Variable, Symbol }

		public readonly Kinds Kind;
		// Words and symbols as written; identifiers, strings and variables without their quotes.
		public readonly string Text;

		public SqlToken(Kinds kind, string text)
		{
			Kind = kind;
			Text = text;
		}

		public bool Is(string word)
		{
			return (Kind == Kinds.Word || Kind == Kinds.Symbol) && string.Equals(Text, word, System.StringComparison.OrdinalIgnoreCase);
		}

		// A name: a word or a [quoted] identifier.
		public bool IsName
		{
			get { return Kind == Kinds.Word || Kind == Kinds.Quoted; }
		}

		// The token as T-SQL text again.
		public string ToSql()
		{
			switch (Kind)
			{
				case Kinds.Quoted:
					return "[" + Text.Replace("]", "]]") + "]";
				case Kinds.String:
					return "N'" + Text.Replace("'", "''") + "'";
			}
			return Text;
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
