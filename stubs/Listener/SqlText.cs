// Shared by the Oracle, DB2 and Sybase (TableRebuild) stand-ins in stubs/: SQL text split at a
// separator outside quotes and parentheses (parameter lists, a block's statements).
using System.Collections.Generic;
using System.Text;

namespace Stubs
{
	static class SqlText
	{
		internal static List<string> SplitTopLevel(string text, char separator)
		{
			var parts = new List<string>();
			var current = new StringBuilder();
			int depth = 0;
			bool quoted = false;
			foreach (char c in text ?? "")
			{
				if (c == '\'')
					quoted = !quoted;
				else if (!quoted && c == '(')
					depth++;
				else if (!quoted && c == ')')
					depth--;
				if (c == separator && !quoted && depth == 0)
				{
					parts.Add(current.ToString());
					current.Length = 0;
				}
				else
					current.Append(c);
			}
			if (current.ToString().Trim().Length > 0)
				parts.Add(current.ToString());
			return parts;
		}
	}
}
