// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// Rewrites one T-SQL statement into the SQLite dialect: [names], N'..', TOP n, '+' on strings,
// the T-SQL functions the clients send, dbo. and INFORMATION_SCHEMA. prefixes and the DDL of
// CREATE TABLE.
using System;
using System.Collections.Generic;
using System.Text;

namespace Stubs.SqlServer
{
	sealed class SqlTranslator
	{
		const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
		const string NowUtc = "strftime('%Y-%m-%d %H:%M:%f','now')";

		// The T-SQL functions that SQLite knows under another name or form.
		static readonly HashSet<string> Mapped = new HashSet<string> { "getdate", "sysdatetime", "getutcdate", "sysutcdatetime", "scope_identity",
			"isnull", "len", "datalength", "charindex", "substring", "left", "right", "count_big", "newid", "year", "month", "day",
			"datepart", "datename", "dateadd", "datediff", "convert", "object_id", "schema_name", "user_name", "serverproperty", "db_name" };

		readonly List<SqlToken> t;
		readonly Func<string, bool> isStringVariable;
		bool concat;

		SqlTranslator(List<SqlToken> tokens, Func<string, bool> isStringVariable)
		{
			t = tokens;
			this.isStringVariable = isStringVariable;
		}

		public static string Translate(List<SqlToken> tokens, Func<string, bool> isStringVariable)
		{
			var translator = new SqlTranslator(tokens, isStringVariable);
			if (tokens.Count > 2 && tokens[0].Is("CREATE") && tokens[1].Is("TABLE"))
				return translator.CreateTable();
			return translator.Range(0, tokens.Count);
		}

		// Index of the ")" that closes the "(" at i.
		public static int Match(List<SqlToken> tokens, int i)
		{
			int depth = 0;
			for (; i < tokens.Count; i++)
			{
				if (tokens[i].Is("("))
					depth++;
				else if (tokens[i].Is(")") && --depth == 0)
					return i;
			}
			throw new FormatException("Incorrect syntax: missing ')'.");
		}

		// Splits tokens [from, to) at the commas outside parentheses.
		public static List<int[]> Split(List<SqlToken> tokens, int from, int to)
		{
			var parts = new List<int[]>();
			int start = from;
			for (int i = from; i < to; i++)
			{
				if (tokens[i].Is("("))
					i = Match(tokens, i);
				else if (tokens[i].Is(","))
				{
					parts.Add(new[] { start, i });
					start = i + 1;
				}
			}
			if (to > from)
				parts.Add(new[] { start, to });
			return parts;
		}

		string Range(int from, int to)
		{
			var sb = new StringBuilder();
			string limit = null;
			concat = false;
			for (int i = from; i < to; i++)
			{
				SqlToken tok = t[i];
				SqlToken next = i + 1 < to ? t[i + 1] : null;
				if (tok.Is("("))
				{
					int close = Match(t, i);
					bool chain = concat;
					Append(sb, "(" + Range(i + 1, close) + ")");
					concat = chain;
					i = close;
				}
				else if (tok.Kind == SqlToken.Kinds.Word && next != null && next.Is("("))
				{
					int close = Match(t, i + 1);
					bool chain = concat;
					if (!tok.Is("WITH") || close == i + 2 || !IsHint(t[i + 2], t[i + 3]))
						Append(sb, Function(tok.Text.ToLowerInvariant(), i + 2, close));
					concat = chain;
					i = close;
				}
				else if (tok.IsName && next != null && next.Is(".") && i + 2 < to && t[i + 2].IsName
					&& (tok.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) || (i + 3 < to && t[i + 3].Is(".") && t[i + 2].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase))))
				{
					i++;
				}
				else if (tok.Is("INFORMATION_SCHEMA") && next != null && next.Is(".") && i + 2 < to && t[i + 2].IsName)
				{
					// the views of SqlCatalog
					Append(sb, Token(new SqlToken(SqlToken.Kinds.Quoted, "INFORMATION_SCHEMA." + t[i + 2].Text.ToUpperInvariant())));
					i += 2;
				}
				else if (tok.Is("SELECT") && limit == null && Top(i + 1, to, next) >= 0)
				{
					int top = Top(i + 1, to, next);
					int end = t[top + 1].Is("(") ? Match(t, top + 1) : top + 1;
					limit = Range(top + 1, end + 1);
					Append(sb, "SELECT");
					if (top > i + 1)
						Append(sb, t[i + 1].Text);
					i = end;
					if (i + 1 < to && t[i + 1].Is("PERCENT"))
						i++;
				}
				else if (tok.Is("+") && (concat || IsStringOperand(i - 1 >= from ? t[i - 1] : null) || IsStringOperand(next)))
				{
					Append(sb, "||");
					concat = true;
				}
				else if (tok.Is("CLUSTERED") || tok.Is("NONCLUSTERED") || tok.Is("ROWGUIDCOL"))
				{
				}
				else if ((tok.Is("ON") || tok.Is("TEXTIMAGE_ON")) && next != null && next.Text.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase) && (i + 2 >= to || !t[i + 2].Is("KEY")))
				{
					i++;
				}
				else
				{
					if (tok.Is(",") || tok.Is("=") || tok.Is("<") || tok.Is(">") || tok.Is("<>") || tok.Is("!=") || tok.Is("<=") || tok.Is(">=")
						|| tok.Is("AND") || tok.Is("OR") || tok.Is("WHEN") || tok.Is("THEN") || tok.Is("ELSE") || tok.Is("END") || tok.Is("FROM") || tok.Is("WHERE") || tok.Is("AS"))
						concat = false;
					Append(sb, Token(tok));
				}
			}
			if (limit != null)
				Append(sb, "LIMIT " + limit);
			return sb.ToString();
		}

		// Index of TOP after SELECT [DISTINCT|ALL], or -1.
		int Top(int i, int to, SqlToken next)
		{
			if (next != null && (next.Is("DISTINCT") || next.Is("ALL")))
				i++;
			return i + 1 < to && t[i].Is("TOP") ? i : -1;
		}

		static bool IsHint(SqlToken first, SqlToken second)
		{
			if (second != null && second.Is("="))
				return true;
			foreach (string hint in new[] { "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "TABLOCK", "PAGLOCK", "READPAST", "XLOCK" })
				if (first.Is(hint))
					return true;
			return false;
		}

		bool IsStringOperand(SqlToken tok)
		{
			return tok != null && (tok.Kind == SqlToken.Kinds.String || (tok.Kind == SqlToken.Kinds.Variable && isStringVariable(tok.Text)));
		}

		static void Append(StringBuilder sb, string text)
		{
			if (sb.Length > 0)
				sb.Append(' ');
			sb.Append(text);
		}

		string Token(SqlToken tok)
		{
			switch (tok.Kind)
			{
				case SqlToken.Kinds.Quoted:
					return "\"" + tok.Text.Replace("\"", "\"\"") + "\"";
				case SqlToken.Kinds.String:
					return "'" + tok.Text.Replace("'", "''") + "'";
				case SqlToken.Kinds.Number:
					return tok.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? "X'" + tok.Text.Substring(2) + "'" : tok.Text;
				case SqlToken.Kinds.Variable:
					switch (tok.Text.ToUpperInvariant())
					{
						case "@@IDENTITY":
							return "last_insert_rowid()";
						case "@@ROWCOUNT":
							return "changes()";
						case "@@ERROR":
							return "0";
						case "@@VERSION":
							return "'Microsoft SQL Server stand-in over SQLite'";
						case "@@TRANCOUNT":
							return "@__trancount";
					}
					return tok.Text;
			}
			if (tok.Is("CURRENT_TIMESTAMP"))
				return Now;
			return tok.Text;
		}

		string Function(string name, int from, int to)
		{
			if (name == "cast")
			{
				int asAt = to - 1;
				while (asAt > from && !t[asAt].Is("AS"))
					asAt--;
				return Cast(Range(from, asAt), asAt + 1, to);
			}
			if (!Mapped.Contains(name))
				return Token(t[from - 2]) + "(" + Range(from, to) + ")";
			var parts = Split(t, from, to);
			var a = new List<string>();
			foreach (int[] p in parts)
				a.Add(Range(p[0], p[1]));
			string part = a.Count > 0 ? a[0].ToLowerInvariant() : "";
			switch (name)
			{
				case "getdate":
				case "sysdatetime":
					return Now;
				case "getutcdate":
				case "sysutcdatetime":
					return NowUtc;
				case "scope_identity":
					return "last_insert_rowid()";
				case "isnull":
					return "ifnull(" + a[0] + ", " + a[1] + ")";
				case "len":
					return "length(rtrim(" + a[0] + "))";
				case "datalength":
					return "length(" + a[0] + ")";
				case "charindex":
					return "instr(" + a[1] + ", " + a[0] + ")";
				case "substring":
					return "substr(" + string.Join(", ", a) + ")";
				case "left":
					return "substr(" + a[0] + ", 1, " + a[1] + ")";
				case "right":
					return "substr(" + a[0] + ", -(" + a[1] + "))";
				case "count_big":
					return "count(" + string.Join(", ", a) + ")";
				case "newid":
					return "lower(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))";
				case "year":
				case "month":
				case "day":
					return DatePart(name, a[0]);
				case "datepart":
					return DatePart(part, a[1]);
				case "datename":
					return DateName(part, a[1]);
				case "dateadd":
					return DateAdd(part, a[1], a[2]);
				case "datediff":
					return DateDiff(part, a[1], a[2]);
				case "convert":
					return Cast(a.Count > 2 ? Style(a[1], a[2]) : a[1], parts[0][0], parts[0][1]);
				case "db_name":
					return SqlCatalog.DatabaseName;
				case "schema_name":
				case "user_name":
					return "'dbo'";
				case "serverproperty":
					// a default instance (no name) with the default collation
					return "(CASE lower(" + a[0] + ") WHEN 'collation' THEN 'SQL_Latin1_General_CP1_CI_AS' END)";
				case "object_id":
					return "(SELECT 1 FROM sqlite_master WHERE lower(name) = replace(replace(replace(lower(" + a[0] + "), 'dbo.', ''), '[', ''), ']', '')"
						+ " UNION SELECT 1 FROM __procedures WHERE lower(name) = replace(replace(replace(lower(" + a[0] + "), 'dbo.', ''), '[', ''), ']', ''))";
			}
			throw new InvalidOperationException(name);
		}

		// CAST(expr AS type) for the type written in tokens [from, to).
		string Cast(string expr, int from, int to)
		{
			string type = t[from].Text.ToLowerInvariant();
			if (type == "date")
				return "date(" + expr + ")";
			if (type.Contains("date") || type == "time")
				return "(" + expr + ")";
			int length;
			if (type.Contains("char") && to - from == 4 && int.TryParse(t[from + 2].Text, out length))
				return "substr(CAST(" + expr + " AS TEXT), 1, " + length + ")";
			return "CAST(" + expr + " AS " + Affinity(type) + ")";
		}

		// CONVERT(type, date, style): the date as text in that style.
		static string Style(string date, string style)
		{
			string format;
			switch (style.Trim())
			{
				case "101": format = "%m/%d/%Y"; break;
				case "102": format = "%Y.%m.%d"; break;
				case "103": format = "%d/%m/%Y"; break;
				case "104": format = "%d.%m.%Y"; break;
				case "108": format = "%H:%M:%S"; break;
				case "110": format = "%m-%d-%Y"; break;
				case "111": format = "%Y/%m/%d"; break;
				case "112": format = "%Y%m%d"; break;
				case "23": format = "%Y-%m-%d"; break;
				case "120": format = "%Y-%m-%d %H:%M:%S"; break;
				case "121": case "126": format = "%Y-%m-%d %H:%M:%f"; break;
				default: return date;
			}
			return "ifnull(strftime('" + format + "', " + date + "), " + date + ")";
		}

		// The SQLite type a SQL Server type name converts to.
		public static string Affinity(string type)
		{
			type = type.ToLowerInvariant();
			if (type.Contains("int") || type == "bit")
				return "INTEGER";
			if (type == "float" || type == "real")
				return "REAL";
			if (type.Contains("money") || type == "decimal" || type == "numeric")
				return "NUMERIC";
			if (type.Contains("binary") || type == "image")
				return "BLOB";
			return "TEXT";
		}

		static string DatePart(string part, string date)
		{
			string format;
			switch (part)
			{
				case "year": case "yy": case "yyyy": format = "%Y"; break;
				case "month": case "mm": case "m": format = "%m"; break;
				case "day": case "dd": case "d": format = "%d"; break;
				case "hour": case "hh": format = "%H"; break;
				case "minute": case "mi": case "n": format = "%M"; break;
				case "second": case "ss": case "s": format = "%S"; break;
				case "dayofyear": case "dy": case "y": format = "%j"; break;
				case "week": case "wk": case "ww": format = "%W"; break;
				case "weekday": case "dw": case "w": return "(CAST(strftime('%w', " + date + ") AS INTEGER) + 1)";
				case "quarter": case "qq": case "q": return "((CAST(strftime('%m', " + date + ") AS INTEGER) + 2) / 3)";
				default: throw new FormatException("DATEPART " + part + " is not supported.");
			}
			return "CAST(strftime('" + format + "', " + date + ") AS INTEGER)";
		}

		static string DateName(string part, string date)
		{
			string[] names;
			string number;
			if (part == "month" || part == "mm" || part == "m")
			{
				names = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
				number = DatePart("month", date) + " - 1";
			}
			else if (part == "weekday" || part == "dw" || part == "w")
			{
				names = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.DayNames;
				number = "CAST(strftime('%w', " + date + ") AS INTEGER)";
			}
			else
				return "CAST(" + DatePart(part, date) + " AS TEXT)";
			var sb = new StringBuilder("(CASE " + number);
			for (int i = 0; i < names.Length && names[i].Length > 0; i++)
				sb.Append(" WHEN " + i + " THEN '" + names[i] + "'");
			return sb.Append(" END)").ToString();
		}

		static string DateAdd(string part, string number, string date)
		{
			string unit;
			switch (part)
			{
				case "year": case "yy": case "yyyy": unit = "years"; break;
				case "quarter": case "qq": case "q": number = "(" + number + ") * 3"; unit = "months"; break;
				case "month": case "mm": case "m": unit = "months"; break;
				case "week": case "wk": case "ww": number = "(" + number + ") * 7"; unit = "days"; break;
				case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": case "weekday": case "dw": case "w": unit = "days"; break;
				case "hour": case "hh": unit = "hours"; break;
				case "minute": case "mi": case "n": unit = "minutes"; break;
				case "second": case "ss": case "s": unit = "seconds"; break;
				case "millisecond": case "ms": number = "(" + number + ") / 1000.0"; unit = "seconds"; break;
				default: throw new FormatException("DATEADD " + part + " is not supported.");
			}
			return "strftime('%Y-%m-%d %H:%M:%f', " + date + ", (" + number + ") || ' " + unit + "')";
		}

		static string DateDiff(string part, string start, string end)
		{
			switch (part)
			{
				case "year": case "yy": case "yyyy":
					return "(" + DatePart("year", end) + " - " + DatePart("year", start) + ")";
				case "month": case "mm": case "m":
					return "((" + DatePart("year", end) + " * 12 + " + DatePart("month", end) + ") - (" + DatePart("year", start) + " * 12 + " + DatePart("month", start) + "))";
				case "day": case "dd": case "d":
					return "CAST(julianday(date(" + end + ")) - julianday(date(" + start + ")) AS INTEGER)";
				case "week": case "wk": case "ww":
					return "(CAST(julianday(date(" + end + ")) - julianday(date(" + start + ")) AS INTEGER) / 7)";
				case "hour": case "hh":
					return "CAST(round((julianday(strftime('%Y-%m-%d %H:00', " + end + ")) - julianday(strftime('%Y-%m-%d %H:00', " + start + "))) * 24) AS INTEGER)";
				case "minute": case "mi": case "n":
					return "CAST(round((julianday(strftime('%Y-%m-%d %H:%M', " + end + ")) - julianday(strftime('%Y-%m-%d %H:%M', " + start + "))) * 1440) AS INTEGER)";
				case "second": case "ss": case "s":
					return "CAST(round((julianday(strftime('%Y-%m-%d %H:%M:%S', " + end + ")) - julianday(strftime('%Y-%m-%d %H:%M:%S', " + start + "))) * 86400) AS INTEGER)";
			}
			throw new FormatException("DATEDIFF " + part + " is not supported.");
		}

		// CREATE TABLE name (columns and constraints): types kept as declared (the result
		// sets are typed from them), IDENTITY as INTEGER PRIMARY KEY AUTOINCREMENT, text compared as SQL Server compares it.
		string CreateTable()
		{
			int open = 2;
			while (open < t.Count && !t[open].Is("("))
				open++;
			int close = Match(t, open);
			var defs = Split(t, open + 1, close);
			string identity = null;
			var columns = new List<string>();
			var types = new List<KeyValuePair<string, string>>();
			foreach (int[] d in defs)
			{
				if (t[d[0]].Is("CONSTRAINT") || t[d[0]].Is("PRIMARY") || t[d[0]].Is("FOREIGN") || t[d[0]].Is("UNIQUE") || t[d[0]].Is("CHECK"))
					continue;
				for (int i = d[0]; i < d[1]; i++)
					if (t[i].Is("IDENTITY"))
						identity = t[d[0]].Text;
			}
			foreach (int[] d in defs)
			{
				if (t[d[0]].Is("CONSTRAINT") || t[d[0]].Is("PRIMARY") || t[d[0]].Is("FOREIGN") || t[d[0]].Is("UNIQUE") || t[d[0]].Is("CHECK"))
				{
					int key = d[0];
					while (key < d[1] && !t[key].Is("KEY") && !t[key].Is("UNIQUE") && !t[key].Is("CHECK"))
						key++;
					if (identity != null && key > d[0] && t[key - 1].Is("PRIMARY"))
						continue;
					columns.Add(Range(d[0], d[1]));
					continue;
				}
				columns.Add(Column(d[0], d[1], identity));
				types.Add(new KeyValuePair<string, string>(t[d[0]].Text, t[d[0] + 1].Text));
			}
			string table = Range(2, open);
			return "CREATE TABLE " + table + " (" + string.Join(", ", columns) + ")" + DateTriggers(table, types);
		}

		// The triggers that keep a table's date columns (name, type) in one text form (as SQL
		// Server keeps them as dates), so that they compare rightly; "" for a table without one.
		public static string DateTriggers(string table, IEnumerable<KeyValuePair<string, string>> columns)
		{
			var dates = new List<string>();
			foreach (KeyValuePair<string, string> c in columns)
			{
				string type = c.Value.ToLowerInvariant(), name = "\"" + c.Key.Replace("\"", "\"\"") + "\"";
				if (type.Contains("date"))
					dates.Add(name + " = ifnull(strftime('" + (type == "date" ? "%Y-%m-%d" : "%Y-%m-%d %H:%M:%f") + "', " + name + "), " + name + ")");
			}
			string sql = "";
			if (dates.Count > 0)
				foreach (string e in new[] { "INSERT", "UPDATE" })
					sql += "; CREATE TRIGGER \"__" + e + "_" + table.Trim('"') + "\" AFTER " + e + " ON " + table + " BEGIN UPDATE " + table + " SET "
						+ string.Join(", ", dates) + " WHERE rowid = NEW.rowid; END";
			return sql;
		}

		string Column(int from, int to, string identity)
		{
			string name = Token(new SqlToken(SqlToken.Kinds.Quoted, t[from].Text));
			int i = from + 1;
			string type = t[i].Text.ToLowerInvariant();
			i++;
			if (i < to && t[i].Is("("))
			{
				int close = Match(t, i);
				var size = new StringBuilder();
				for (int j = i + 1; j < close; j++)
					size.Append(t[j].Is("max") ? "2147483647" : t[j].Text);
				type += "(" + size + ")";
				i = close + 1;
			}
			var rest = new StringBuilder();
			int start = i;
			for (; i < to; i++)
			{
				if (t[i].Is("IDENTITY") || t[i].Is("COLLATE") || (t[i].Is("PRIMARY") && t[from].Text == identity) || t[i].Is("NOT") && i + 1 < to && t[i + 1].Is("FOR"))
				{
					Append(rest, Range(start, i));
					if (t[i].Is("NOT"))
						i += 2;
					else if (i + 1 < to && (t[i + 1].Is("(") || t[i + 1].Is("KEY") || t[i].Is("COLLATE")))
						i = t[i + 1].Is("(") ? Match(t, i + 1) : i + 1;
					start = i + 1;
				}
				else if (t[i].Is("DEFAULT") && i + 1 < to && t[i + 1].Kind == SqlToken.Kinds.Word && i + 2 < to && t[i + 2].Is("("))
				{
					Append(rest, Range(start, i + 1));
					int close = Match(t, i + 2);
					Append(rest, "(" + Range(i + 1, close + 1) + ")");
					i = close;
					start = i + 1;
				}
			}
			Append(rest, Range(start, to));
			if (t[from].Text == identity)
				return name + " INTEGER PRIMARY KEY AUTOINCREMENT " + rest;
			if (Affinity(type) == "TEXT" && !type.Contains("date"))
				rest.Append(" COLLATE SQL_Latin1_General_CP1_CI_AS");
			return name + " " + type + " " + rest;
		}
	}
}
