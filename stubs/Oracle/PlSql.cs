// Stand-in for an Oracle server: the little of PL/SQL the stand-in runs. CREATE PROCEDURE and
// CREATE FUNCTION keep the code (STANDIN_CODE) and its arguments (STANDIN_ARGUMENTS, which
// ALL_ARGUMENTS shows); code whose body is made of SQL statements, NULL, assignments and (for a
// function) RETURN is valid, any other is kept as created with compilation errors. A block
// (BEGIN ... END;) runs statements, assignments to bind variables, calls of the valid code and
// DBMS_UTILITY.NAME_RESOLVE; the binds it assigns are its output values. A block may declare
// variables and tables (TABLE OF ... INDEX BY) first, and hold inner blocks whose errors an
// EXCEPTION WHEN OTHERS handler takes (SQLCODE, SQLERRM; SQL%ROWCOUNT is the last statement's
// row count); a table assigned to a bind goes out as an array.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs.Oracle
{
	sealed class PlSql
	{
		const int MaxDepth = 16;

		static readonly Regex Header = new Regex(@"^\s*CREATE\s+(?:OR\s+REPLACE\s+)?(PROCEDURE|FUNCTION|PACKAGE\s+BODY|PACKAGE)\s+(""[^""]+""|[A-Za-z0-9_$#.]+)\s*(?:\((.*?)\))?\s*(?:RETURN\s+([A-Za-z0-9_]+)\s*)?(?:AS|IS)\s+(.*)$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex Body = new Regex(@"^\s*BEGIN\s+(.*?)\s*END\s*[A-Za-z0-9_$#]*\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex Argument = new Regex(@"^\s*([A-Za-z0-9_$#]+)\s+(IN\s+OUT|IN|OUT)?\s*([A-Za-z0-9_]+)", RegexOptions.IgnoreCase);
		static readonly Regex Assignment = new Regex(@"^\s*:v(\d+)\s*:=\s*(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex Call = new Regex(@"^\s*([A-Za-z0-9_$#.]+)\s*(?:\((.*)\))?\s*$", RegexOptions.Singleline);
		static readonly Regex Sql = new Regex(@"^\s*(INSERT|UPDATE|DELETE|SELECT|WITH|CREATE|DROP|ALTER|MERGE|COMMIT|ROLLBACK)\b", RegexOptions.IgnoreCase);
		static readonly Regex Bind = new Regex(@"'(?:[^']|'')*'|:(?!=)([A-Za-z_][A-Za-z0-9_$#]*)");
		static readonly Regex Declared = new Regex(@"^\s*DECLARE\s+(.*?)\bBEGIN\s+(.*?)\s*END\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex TableType = new Regex(@"^\s*TYPE\s+([A-Za-z0-9_$#]+)\s+IS\s+TABLE\b", RegexOptions.IgnoreCase);
		static readonly Regex Variable = new Regex(@"^\s*([A-Za-z_][A-Za-z0-9_$#]*)\s+([A-Za-z_][A-Za-z0-9_]*)\s*(?:\([^)]*\))?\s*(?::=\s*(.+))?$", RegexOptions.Singleline);
		static readonly Regex LocalAssignment = new Regex(@"^\s*([A-Za-z_][A-Za-z0-9_$#]*)\s*(?:\(\s*(.+?)\s*\))?\s*:=\s*(.+)$", RegexOptions.Singleline);
		static readonly Regex Handler = new Regex(@"\bEXCEPTION\s+WHEN\s+OTHERS\s+THEN\b", RegexOptions.IgnoreCase);

		readonly SqlRunner runner;
		// The running block's variables (a table is a SortedDictionary by index), the last
		// statement's row count and the error an exception handler sees.
		Dictionary<string, object> locals;
		long rowCount;
		long sqlCode;
		string sqlErrm;

		public PlSql(SqlRunner runner)
		{
			this.runner = runner;
		}

		// The bind names of a text renumbered :v0, :v1, ... in the order they first appear (the
		// order of the values the client sends).
		public static string NumberBinds(string sql)
		{
			var slots = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			return Bind.Replace(sql, delegate(Match m)
			{
				if (!m.Groups[1].Success)
					return m.Value;
				int slot;
				if (!slots.TryGetValue(m.Groups[1].Value, out slot))
				{
					slot = slots.Count;
					slots[m.Groups[1].Value] = slot;
				}
				return ":v" + slot.ToString(CultureInfo.InvariantCulture);
			});
		}

		// Keeps CREATE PROCEDURE / FUNCTION / PACKAGE code; null for any other statement.
		public StatementResult Create(string sql)
		{
			Match header = Header.Match(sql);
			if (!header.Success)
				return null;
			string kind = Regex.Replace(header.Groups[1].Value.ToUpperInvariant(), @"\s+", " ");
			string name = header.Groups[2].Value.Trim('"').ToUpperInvariant();
			bool valid = (kind == "PROCEDURE" || kind == "FUNCTION") && Runnable(header.Groups[5].Value);
			runner.ExecuteNumbered("DELETE FROM STANDIN_CODE WHERE NAME = :v0", new List<object> { name });
			runner.ExecuteNumbered("DELETE FROM STANDIN_ARGUMENTS WHERE OBJECT_NAME = :v0", new List<object> { name });
			runner.ExecuteNumbered("INSERT INTO STANDIN_CODE VALUES (:v0, :v1, :v2, :v3)", new List<object> { name, kind, valid ? 1 : 0, sql });
			if (header.Groups[4].Success)
				runner.ExecuteNumbered("INSERT INTO STANDIN_ARGUMENTS VALUES (:v0, 0, NULL, :v1, 'OUT')", new List<object> { name, header.Groups[4].Value.ToUpperInvariant() });
			int position = 0;
			foreach (string text in SqlText.SplitTopLevel(header.Groups[3].Value, ','))
			{
				Match argument = Argument.Match(text);
				if (!argument.Success)
					continue;
				string direction = argument.Groups[2].Success ? Regex.Replace(argument.Groups[2].Value.ToUpperInvariant(), @"\s+", "/") : "IN";
				runner.ExecuteNumbered("INSERT INTO STANDIN_ARGUMENTS VALUES (:v0, :v1, :v2, :v3, :v4)",
					new List<object> { name, ++position, argument.Groups[1].Value.ToUpperInvariant(), argument.Groups[3].Value.ToUpperInvariant(), direction });
			}
			var result = new StatementResult();
			if (!valid)
				result.CompiledWithErrors = kind == "PROCEDURE" ? 24 : kind == "FUNCTION" ? 91 : kind == "PACKAGE" ? 94 : 97;
			return result;
		}

		// A body the stand-in can run: BEGIN, then statements it knows, then END.
		static bool Runnable(string body)
		{
			Match block = Body.Match(body);
			if (!block.Success)
				return false;
			foreach (string statement in SqlText.SplitTopLevel(block.Groups[1].Value, ';'))
			{
				string s = statement.Trim();
				if (s.Length == 0 || s.Equals("NULL", StringComparison.OrdinalIgnoreCase) || Sql.IsMatch(s)
					|| Regex.IsMatch(s, @"^RETURN\b", RegexOptions.IgnoreCase) || Regex.IsMatch(s, @"^[A-Za-z0-9_$#]+\s*:=", RegexOptions.IgnoreCase))
					continue;
				return false;
			}
			return true;
		}

		// Runs a block; the binds it assigned, or null when the text is not a block.
		public bool[] RunBlock(string sql, List<object> binds)
		{
			locals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			Match declared = Declared.Match(sql);
			Match block = declared.Success ? declared : Body.Match(sql);
			if (!block.Success)
				return null;
			bool[] assigned = new bool[binds == null ? 0 : binds.Count];
			if (declared.Success)
				Declare(declared.Groups[1].Value, binds);
			object ignored;
			Run(block.Groups[declared.Success ? 2 : 1].Value, binds, assigned, 0, out ignored);
			return assigned;
		}

		// The declarations: table types, then variables (tables start empty).
		void Declare(string declarations, List<object> binds)
		{
			var tableTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string declaration in SqlText.SplitTopLevel(declarations, ';'))
			{
				Match type = TableType.Match(declaration);
				Match variable = Variable.Match(declaration);
				if (type.Success)
					tableTypes.Add(type.Groups[1].Value);
				else if (variable.Success && tableTypes.Contains(variable.Groups[2].Value))
					locals[variable.Groups[1].Value] = new SortedDictionary<long, object>();
				else if (variable.Success)
					locals[variable.Groups[1].Value] = variable.Groups[3].Success ? Evaluate(variable.Groups[3].Value, binds, 0) : null;
				else if (declaration.Trim().Length > 0)
					throw new ServerError(6550, "PL/SQL: declaration ignored: " + declaration.Trim());
			}
		}

		// An inner block: its statements, and on an error its handler (if it has one).
		void RunInner(string block, List<object> binds, bool[] assigned, int depth)
		{
			Match handler = Handler.Match(block);
			object ignored;
			try
			{
				Run(handler.Success ? block.Substring(0, handler.Index) : block, binds, assigned, depth, out ignored);
			}
			catch (ServerError e)
			{
				if (!handler.Success)
					throw;
				sqlCode = -e.Number;
				sqlErrm = e.Message;
				Run(block.Substring(handler.Index + handler.Length), binds, assigned, depth, out ignored);
			}
		}

		// Statements apart at their semicolons, an inner BEGIN ... END; kept whole.
		static List<string> Statements(string text)
		{
			var statements = new List<string>();
			int depth = 0;
			foreach (string part in SqlText.SplitTopLevel(text, ';'))
			{
				string trimmed = part.Trim();
				if (depth > 0)
					statements[statements.Count - 1] += ";" + part;
				else
					statements.Add(part);
				if (Regex.IsMatch(trimmed, @"^BEGIN\b", RegexOptions.IgnoreCase))
					depth++;
				if (depth > 0 && Regex.IsMatch(trimmed, @"^END(\s+[A-Za-z0-9_$#]+)?$", RegexOptions.IgnoreCase))
					depth--;
			}
			return statements;
		}

		// Runs statements; true when a RETURN ended them (its value in returned).
		bool Run(string statements, List<object> binds, bool[] assigned, int depth, out object returned)
		{
			returned = null;
			if (depth > MaxDepth)
				throw new ServerError(6550, "PL/SQL: too many nested calls");
			foreach (string part in Statements(statements))
			{
				string statement = part.Trim();
				if (statement.Length == 0 || statement.Equals("NULL", StringComparison.OrdinalIgnoreCase))
					continue;
				Match inner = Body.Match(statement);
				if (inner.Success && Regex.IsMatch(statement, @"^BEGIN\b", RegexOptions.IgnoreCase))
				{
					RunInner(inner.Groups[1].Value, binds, assigned, depth);
					continue;
				}
				Match returning = Regex.Match(statement, @"^RETURN\s+(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				if (returning.Success)
				{
					returned = Evaluate(returning.Groups[1].Value, binds, depth);
					return true;
				}
				Match assignment = Assignment.Match(statement);
				if (assignment.Success)
				{
					int index = int.Parse(assignment.Groups[1].Value, CultureInfo.InvariantCulture);
					if (index >= assigned.Length)
						throw new ServerError(1008, "not all variables bound");
					binds[index] = Evaluate(assignment.Groups[2].Value, binds, depth);
					assigned[index] = true;
					continue;
				}
				Match local = LocalAssignment.Match(statement);
				if (local.Success && locals != null && locals.ContainsKey(local.Groups[1].Value))
				{
					object value = Evaluate(local.Groups[3].Value, binds, depth);
					var table = locals[local.Groups[1].Value] as SortedDictionary<long, object>;
					if (local.Groups[2].Success && table != null)
						table[Convert.ToInt64(Evaluate(local.Groups[2].Value, binds, depth), CultureInfo.InvariantCulture)] = value;
					else
						locals[local.Groups[1].Value] = value;
					continue;
				}
				if (Sql.IsMatch(statement))
				{
					rowCount = runner.ExecuteNumbered(statement, binds).RowsAffected;
					continue;
				}
				Match call = Call.Match(statement);
				if (!call.Success)
					throw new ServerError(6550, "PL/SQL: statement ignored: " + statement);
				string[] arguments = call.Groups[2].Success ? SqlText.SplitTopLevel(call.Groups[2].Value, ',').ToArray() : new string[0];
				if (call.Groups[1].Value.Equals("DBMS_UTILITY.NAME_RESOLVE", StringComparison.OrdinalIgnoreCase))
					NameResolve(arguments, binds, assigned);
				else if (call.Groups[1].Value.Equals("SYS.DBMS_DESCRIBE.DESCRIBE_PROCEDURE", StringComparison.OrdinalIgnoreCase)
					|| call.Groups[1].Value.Equals("DBMS_DESCRIBE.DESCRIBE_PROCEDURE", StringComparison.OrdinalIgnoreCase))
					DescribeProcedure(arguments, binds, assigned);
				else
					Invoke(call.Groups[1].Value, arguments, binds, assigned, depth, "PROCEDURE");
			}
			return false;
		}

		// An expression: a table (its elements in index order), a call of a stored function, else
		// SQL's value of it with the block's variables, SQL%ROWCOUNT, SQLCODE and SQLERRM as values.
		object Evaluate(string expression, List<object> binds, int depth)
		{
			object local;
			if (locals != null && locals.TryGetValue(expression.Trim(), out local) && local is SortedDictionary<long, object>)
				return new List<object>(((SortedDictionary<long, object>)local).Values).ToArray();
			if (locals != null)
			{
				expression = Regex.Replace(expression, @"\bSQL%ROWCOUNT\b", rowCount.ToString(CultureInfo.InvariantCulture), RegexOptions.IgnoreCase);
				expression = ReplaceName(expression, "SQLCODE", sqlCode.ToString(CultureInfo.InvariantCulture));
				expression = ReplaceName(expression, "SQLERRM", Literal(sqlErrm));
				foreach (KeyValuePair<string, object> variable in locals)
					expression = ReplaceName(expression, variable.Key, Literal(variable.Value));
			}
			Match call = Call.Match(expression);
			if (call.Success && call.Groups[2].Success && Lookup(call.Groups[1].Value) != null)
			{
				bool[] ignored = new bool[binds.Count];
				return Invoke(call.Groups[1].Value, SqlText.SplitTopLevel(call.Groups[2].Value, ',').ToArray(), binds, ignored, depth, "FUNCTION");
			}
			StatementResult value = runner.ExecuteNumbered("SELECT " + expression + " FROM DUAL", binds);
			return value.Rows.Count > 0 ? value.Rows[0][0] : null;
		}

		string[] Lookup(string name)
		{
			name = name.Trim('"').ToUpperInvariant();
			int dot = name.LastIndexOf('.');
			if (dot >= 0 && name.Substring(0, dot) == runner.User)
				name = name.Substring(dot + 1);
			StatementResult found = runner.ExecuteNumbered("SELECT KIND, VALID, TEXT, rowid FROM STANDIN_CODE WHERE NAME = :v0", new List<object> { name });
			if (found.Rows.Count == 0)
				return null;
			object[] row = found.Rows[0];
			return new string[] { name, Convert.ToString(row[0], CultureInfo.InvariantCulture), Convert.ToString(row[1], CultureInfo.InvariantCulture),
				Convert.ToString(row[2], CultureInfo.InvariantCulture), Convert.ToString(row[3], CultureInfo.InvariantCulture) };
		}

		// Runs stored code: its parameter names in the body stand for the call's arguments.
		object Invoke(string name, string[] arguments, List<object> binds, bool[] assigned, int depth, string kind)
		{
			string[] code = Lookup(name);
			if (code == null)
				throw new ServerError(6550, "PLS-00201: identifier '" + name.ToUpperInvariant() + "' must be declared");
			if (code[2] != "1")
				throw new ServerError(6575, "Package or function " + code[0] + " is in an invalid state");
			Match header = Header.Match(code[3]);
			List<string> parameters = new List<string>();
			foreach (string text in SqlText.SplitTopLevel(header.Groups[3].Value, ','))
			{
				Match argument = Argument.Match(text);
				if (argument.Success)
					parameters.Add(argument.Groups[1].Value);
			}
			string[] actual = new string[parameters.Count];
			for (int i = 0; i < arguments.Length; i++)
			{
				Match named = Regex.Match(arguments[i], @"^\s*([A-Za-z0-9_$#]+)\s*=>\s*(.+)$", RegexOptions.Singleline);
				int index = named.Success ? parameters.FindIndex(p => p.Equals(named.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) : i;
				if (index < 0 || index >= actual.Length)
					throw new ServerError(6550, "PLS-00306: wrong number or types of arguments in call to '" + code[0] + "'");
				actual[index] = (named.Success ? named.Groups[2].Value : arguments[i]).Trim();
				// PL/SQL has no ? markers.
				if (actual[index] == "?")
					throw new ServerError(6550, "PLS-00103: Encountered the symbol \"?\"");
			}
			string body = Body.Match(header.Groups[5].Value).Groups[1].Value;
			for (int i = 0; i < parameters.Count; i++)
				body = ReplaceName(body, parameters[i], actual[i] ?? "NULL");
			object returned;
			Run(body, binds, assigned, depth + 1, out returned);
			return returned;
		}

		// DBMS_UTILITY.NAME_RESOLVE(name, context, schema, part1, part2, dblink, part1_type, object_number).
		void NameResolve(string[] arguments, List<object> binds, bool[] assigned)
		{
			if (arguments.Length != 8)
				throw new ServerError(6550, "PLS-00306: wrong number or types of arguments in call to 'NAME_RESOLVE'");
			int nameSlot = Slot(arguments[0]);
			string name = nameSlot >= 0 ? Convert.ToString(binds[nameSlot], CultureInfo.InvariantCulture) : arguments[0].Trim('\'', ' ');
			string[] code = Lookup(name);
			if (code == null)
				throw new ServerError(6564, "object " + name.ToUpperInvariant() + " does not exist");
			object[] values = { runner.User, null, code[0], null, code[1] == "FUNCTION" ? 8 : 7, long.Parse(code[4], CultureInfo.InvariantCulture) };
			for (int i = 0; i < values.Length; i++)
			{
				int slot = Slot(arguments[i + 2]);
				if (slot >= 0)
				{
					binds[slot] = values[i];
					assigned[slot] = true;
				}
			}
		}

		// DBMS_DESCRIBE.DESCRIBE_PROCEDURE(name, reserved1, reserved2, overload, position, level,
		// argument_name, datatype, default_value, in_out, length, precision, scale, radix, spare):
		// the arrays of the code's arguments, by position (0: a function's result).
		void DescribeProcedure(string[] arguments, List<object> binds, bool[] assigned)
		{
			if (arguments.Length != 15)
				throw new ServerError(6550, "PLS-00306: wrong number or types of arguments in call to 'DESCRIBE_PROCEDURE'");
			int nameSlot = Slot(arguments[0]);
			string name = nameSlot >= 0 ? Convert.ToString(binds[nameSlot], CultureInfo.InvariantCulture) : arguments[0].Trim('\'', ' ');
			string[] code = Lookup(name);
			if (code == null)
				throw new ServerError(20001, "ORU-10035: cannot describe a package (" + name.ToUpperInvariant() + ") only a procedure within a package");
			List<object[]> rows = runner.ExecuteNumbered("SELECT POSITION, ARGUMENT_NAME, DATA_TYPE, IN_OUT FROM STANDIN_ARGUMENTS WHERE OBJECT_NAME = :v0 ORDER BY POSITION",
				new List<object> { code[0] }).Rows;
			int n = rows.Count;
			var columns = new object[12][];
			for (int c = 0; c < columns.Length; c++)
				columns[c] = new object[n];
			for (int i = 0; i < n; i++)
			{
				string type = Convert.ToString(rows[i][2], CultureInfo.InvariantCulture);
				string direction = Convert.ToString(rows[i][3], CultureInfo.InvariantCulture);
				columns[0][i] = 0L;									// overload
				columns[1][i] = rows[i][0];							// position
				columns[2][i] = 0L;									// level
				columns[3][i] = rows[i][1] == DBNull.Value ? null : rows[i][1];
				columns[4][i] = (long)TypeCode(type);
				columns[5][i] = 0L;									// default value
				columns[6][i] = direction == "IN" ? 0L : direction == "OUT" ? 1L : 2L;
				columns[7][i] = 0L;									// length
				columns[8][i] = 0L;									// precision
				columns[9][i] = 0L;									// scale
				columns[10][i] = type == "NUMBER" ? 10L : 0L;		// radix
				columns[11][i] = 0L;								// spare
			}
			for (int c = 0; c < columns.Length; c++)
			{
				int slot = Slot(arguments[c + 3]);
				if (slot >= 0)
				{
					binds[slot] = columns[c];
					assigned[slot] = true;
				}
			}
		}

		// The server's type code of a type name.
		static int TypeCode(string type)
		{
			switch (type)
			{
				case "NUMBER": case "INTEGER": case "FLOAT": return SqlRunner.NUMBER;
				case "DATE": return SqlRunner.DATE;
				case "RAW": return SqlRunner.RAW;
				case "CHAR": case "NCHAR": return SqlRunner.CHAR;
				default: return SqlRunner.VARCHAR2;
			}
		}

		// A value as SQL text.
		static string Literal(object value)
		{
			if (value == null || value == DBNull.Value)
				return "NULL";
			if (value is string)
				return "'" + ((string)value).Replace("'", "''") + "'";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static int Slot(string argument)
		{
			Match m = Regex.Match(argument.Trim(), @"^:v(\d+)$");
			return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : -1;
		}

		// A name replaced as a whole word outside quotes.
		static string ReplaceName(string text, string name, string replacement)
		{
			return Regex.Replace(text, @"'(?:[^']|'')*'|(?<![A-Za-z0-9_$#:.])" + Regex.Escape(name) + @"(?![A-Za-z0-9_$#])",
				m => m.Value.StartsWith("'") ? m.Value : replacement, RegexOptions.IgnoreCase);
		}
	}
}
