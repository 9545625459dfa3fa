// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// Runs the T-SQL of one session on its SQLite database: splits batches into statements, keeps
// variables, transactions and stored procedures (kept in the table __procedures), and hands
// every other statement, translated, to SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.SqlServer
{
	sealed class SqlEngine : IDisposable
	{
		static readonly string[] Starters = { "WAITFOR", "DECLARE", "IF", "ELSE", "BEGIN", "END", "RETURN", "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER", "USE",
			"WHILE", "PRINT", "COMMIT", "ROLLBACK", "TRUNCATE", "GRANT", "DENY", "REVOKE", "SAVE", "RAISERROR" };

		readonly string dataFolder;
		SqliteConnection db;
		TdsResponse response;
		int transactionCount;
		long transactionId;
		Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		bool returning;
		int returnStatus;

		static SqlEngine()
		{
			SqliteFunction.RegisterFunction(typeof(SqlServerCollation));
		}

		public SqlEngine(string dataFolder)
		{
			this.dataFolder = dataFolder;
		}

		public string Database { get; private set; }

		// Browse mode (SET NO_BROWSETABLE ON): results from one table carry TABNAME and COLINFO.
		bool browse;

		// Asks the session whether the client sent an attention (cancel); checked while waiting.
		public Func<bool> Cancelled;

		// The table of the last INSERT BULK, which the bulk load data that follows fills.
		string bulkTable;

		public void BulkInsert(List<string> columns, List<object[]> rows, TdsResponse r)
		{
			response = r;
			if (bulkTable == null)
				throw Fail(4804, "The bulk load data has no INSERT BULK before it.");
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "INSERT INTO \"" + bulkTable + "\" (" + string.Join(", ", columns.Select(c => "\"" + c + "\"")) + ") VALUES ("
					+ string.Join(", ", columns.Select((c, i) => "@b" + i)) + ")";
				foreach (object[] row in rows)
				{
					cmd.Parameters.Clear();
					for (int i = 0; i < row.Length; i++)
						cmd.Parameters.Add(new SqliteParameter("@b" + i, ToSqlite(row[i])));
					cmd.ExecuteNonQuery();
				}
			}
			bulkTable = null;
			r.StatementDone(TdsResponse.CmdInsert, rows.Count, InTransaction);
		}

		public bool InTransaction
		{
			get { return transactionCount > 0; }
		}

		// An error that goes to the client as an ERROR token with this number.
		public static Exception Fail(int number, string message)
		{
			var ex = new InvalidOperationException(message);
			ex.Data["Number"] = number;
			return ex;
		}

		// Opens (and on first use creates) the SQLite file of database name.
		public void Use(string name, TdsResponse r)
		{
			if (!Regex.IsMatch(name, @"^[A-Za-z0-9_]+$"))
				throw Fail(4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
			if (db != null)
				db.Dispose();
			Directory.CreateDirectory(dataFolder);
			db = new SqliteConnection("Data Source=" + Path.Combine(dataFolder, name + ".db") + ";Version=3;Default Timeout=30");
			db.Open();
			transactionCount = 0;
			using (var cmd = db.CreateCommand())
			{
				// Foreign keys hold, as in SQL Server.
				cmd.CommandText = "PRAGMA foreign_keys = ON; CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT);"
					+ " CREATE TABLE IF NOT EXISTS __parameters (procedure TEXT COLLATE NOCASE, ordinal INTEGER, name TEXT, type TEXT, output INTEGER)";
				cmd.ExecuteNonQuery();
			}
			SqlCatalog.CreateViews(db);
			string old = Database ?? "master";
			Database = name;
			if (r != null)
				r.EnvChange(1, name, old);
		}

		public void RunBatch(string sql, TdsResponse r)
		{
			response = r;
			NewScope();
			foreach (string part in Regex.Split(sql, @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
				Run(Statements(SqlTokenizer.Tokenize(part)));
		}

		// An RPC request: sp_executesql, or a stored procedure by name.
		public void RunRpc(string name, List<RpcParameter> parameters, TdsResponse r)
		{
			response = r;
			NewScope();
			string shortName = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
			Dictionary<string, object> outputs;
			if (shortName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				Bind(parameters.ElementAtOrDefault(1), parameters.Skip(2));
				response.ProcedureDepth++;
				Run(Statements(SqlTokenizer.Tokenize((string)parameters[0].Value)));
				response.ProcedureDepth--;
				outputs = vars;
				r.ReturnStatus(0);
			}
			else if (shortName.StartsWith("sp_cursor", StringComparison.OrdinalIgnoreCase))
				outputs = Cursor(shortName.ToLowerInvariant(), parameters);
			else if (SqlCatalog.Procedures.Contains(shortName.ToLowerInvariant()))
			{
				new SqlCatalog(db, Database).Run(shortName.ToLowerInvariant(), parameters.Select(p => p.Value).ToList(), r, InTransaction);
				outputs = vars;
				r.ReturnStatus(0);
			}
			else
			{
				var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				List<string> names = null;
				for (int i = 0; i < parameters.Count; i++)
				{
					if (parameters[i].Name.Length == 0)
						parameters[i].Name = (names = names ?? ParameterNames(shortName)).ElementAtOrDefault(i) ?? "@" + i;
					args[parameters[i].Name] = parameters[i].Value;
				}
				int status = Call(shortName, args, out outputs);
				r.ReturnStatus(status);
			}
			for (int i = 0; i < parameters.Count; i++)
			{
				RpcParameter p = parameters[i];
				if (!p.Output)
					continue;
				object value;
				outputs.TryGetValue(p.Name, out value);
				// Long text goes back as nvarchar(4000) where it fits (text types are no output type).
				string declared = p.Declared.Contains("(max)") || p.Declared.EndsWith("text") ? "" : p.Declared;
				r.ReturnValue(i, p.Name, TdsColumn.For(p.Name, declared, new[] { value }), Coerce(p.Declared, value));
			}
			r.ProcedureDone(-1, InTransaction);
		}

		// The parameters of sp_executesql and of a parameterised cursor: their declarations, then
		// their values.
		void Bind(RpcParameter declarations, IEnumerable<RpcParameter> values)
		{
			var definitions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (declarations != null && declarations.Value is string)
			{
				var tokens = SqlTokenizer.Tokenize((string)declarations.Value);
				foreach (int[] p in SqlTranslator.Split(tokens, 0, tokens.Count))
					definitions[tokens[p[0]].Text] = string.Join(" ", tokens.Skip(p[0] + 1).Take(p[1] - p[0] - 1).Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).Select(x => x.Text)).Replace(" (", "(");
			}
			foreach (RpcParameter p in values)
			{
				string declared;
				vars[p.Name] = p.Value;
				types[p.Name] = definitions.TryGetValue(p.Name, out declared) ? declared : p.Declared;
			}
		}

		// Server cursors: the rows of a statement kept by handle and handed out a fetch at a time.
		readonly Dictionary<int, KeyValuePair<List<TdsColumn>, Queue<object[]>>> cursors = new Dictionary<int, KeyValuePair<List<TdsColumn>, Queue<object[]>>>();
		int lastCursor;

		// While a cursor opens, the result sets its statement gives, instead of being sent.
		List<KeyValuePair<List<TdsColumn>, List<object[]>>> captured;

		// sp_cursoropen @cursor OUTPUT, @stmt, @scrollopt OUTPUT, @ccopt OUTPUT, @rowcount OUTPUT
		// [, @params, values]: the result's columns and (the fetch that comes with the open) its
		// first @rowcount rows; sp_cursorfetch @cursor, @fetchtype, @rownum, @nrows: the next
		// @nrows rows (no column metadata); sp_cursorclose @cursor. Returns the output values.
		Dictionary<string, object> Cursor(string name, List<RpcParameter> parameters)
		{
			string[] names = name == "sp_cursoropen" ? new[] { "@cursor", "@stmt", "@scrollopt", "@ccopt", "@rowcount" } : new[] { "@cursor", "@fetchtype", "@rownum", "@nrows" };
			var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < parameters.Count && i < names.Length; i++)
			{
				if (parameters[i].Name.Length == 0)
					parameters[i].Name = names[i];
				values[parameters[i].Name] = parameters[i].Value;
			}
			int handle = Convert.ToInt32(values["@cursor"]);
			KeyValuePair<List<TdsColumn>, Queue<object[]>> cursor;
			if (name == "sp_cursoropen")
			{
				Bind(parameters.ElementAtOrDefault(5), parameters.Skip(6));
				captured = new List<KeyValuePair<List<TdsColumn>, List<object[]>>>();
				var results = captured;
				try
				{
					Run(Statements(SqlTokenizer.Tokenize((string)values["@stmt"])));
				}
				finally
				{
					captured = null;
				}
				if (results.Count != 1)
					throw Fail(16937, "A server cursor cannot be opened on the given statement or statements.");
				handle = ++lastCursor;
				values["@cursor"] = handle;
				cursor = cursors[handle] = new KeyValuePair<List<TdsColumn>, Queue<object[]>>(results[0].Key, new Queue<object[]>(results[0].Value));
				response.ResultSet(cursor.Key, new List<object[]>());
			}
			else if (!cursors.TryGetValue(handle, out cursor))
				throw Fail(16916, "A cursor with the handle " + handle + " does not exist.");
			if (name == "sp_cursorclose")
				cursors.Remove(handle);
			else
			{
				var rows = new List<object[]>();
				for (int n = Convert.ToInt32(values[name == "sp_cursoropen" ? "@rowcount" : "@nrows"]); n > 0 && cursor.Value.Count > 0; n--)
					rows.Add(cursor.Value.Dequeue());
				response.Rows(cursor.Key, rows);
				response.ProcedureDepth++;
				response.StatementDone(TdsResponse.CmdSelect, rows.Count, InTransaction);
				response.ProcedureDepth--;
			}
			response.ReturnStatus(0);
			return values;
		}

		void NewScope()
		{
			vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			returning = false;
			returnStatus = 0;
		}

		// Splits a batch into statements: at ';' and at the words that begin a T-SQL statement.
		static List<List<SqlToken>> Statements(List<SqlToken> tokens)
		{
			var list = new List<List<SqlToken>>();
			var cur = new List<SqlToken>();
			int depth = 0, caseDepth = 0;
			bool insertPending = false, updatePending = false, withPending = false, whole = false;
			for (int i = 0; i < tokens.Count; i++)
			{
				SqlToken tok = tokens[i];
				SqlToken prev = cur.Count > 0 ? cur[cur.Count - 1] : null;
				SqlToken next = i + 1 < tokens.Count ? tokens[i + 1] : null;
				if (!whole && depth == 0 && caseDepth == 0)
				{
					if (tok.Is(";"))
					{
						Flush(list, ref cur);
						continue;
					}
					bool start = false;
					string word = tok.Kind == SqlToken.Kinds.Word ? tok.Text.ToUpperInvariant() : "";
					if (word == "SELECT")
					{
						start = !(prev != null && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("AS") || prev.Is("FOR")))
							&& !insertPending && !withPending;
						insertPending = withPending = false;
					}
					else if (word == "INSERT" || word == "UPDATE" || word == "DELETE")
						start = !withPending && !(prev != null && (prev.Is("ON") || prev.Is("FOR") || prev.Is("AFTER") || prev.Is(",") || prev.Is("OF")));
					else if (word == "VALUES" || word == "DEFAULT")
						insertPending = false;
					else if (word == "SET")
					{
						start = !updatePending && !(prev != null && (prev.Is("DELETE") || prev.Is("UPDATE")));
						updatePending = false;
					}
					else if (word == "WITH")
						start = next != null && next.IsName && !next.Is("CHECK") && !next.Is("NOCHECK") && !next.Is("TIES") && i + 2 < tokens.Count && (tokens[i + 2].Is("AS") || tokens[i + 2].Is("("));
					else if (Starters.Contains(word))
						start = (!(word == "EXEC" || word == "EXECUTE") || !insertPending)
							&& !((word == "ALTER" || word == "DROP") && cur.Count > 1 && cur[0].Is("ALTER") && cur[1].Is("TABLE"));
					if (start)
					{
						Flush(list, ref cur);
						insertPending = word == "INSERT";
						updatePending = word == "UPDATE";
						withPending = word == "WITH";
						whole = (word == "CREATE" || word == "ALTER") && next != null
							&& (next.Is("PROC") || next.Is("PROCEDURE") || next.Is("FUNCTION") || next.Is("TRIGGER") || next.Is("VIEW") || next.Is("OR"));
					}
				}
				if (tok.Is("("))
					depth++;
				else if (tok.Is(")"))
					depth--;
				else if (tok.Is("CASE"))
					caseDepth++;
				else if (tok.Is("END") && caseDepth > 0)
				{
					caseDepth--;
					cur.Add(tok);
					continue;
				}
				cur.Add(tok);
				if (!whole && depth == 0 && caseDepth == 0 && cur.Count == 1
					&& ((tok.Is("BEGIN") && !(next != null && (next.Is("TRAN") || next.Is("TRANSACTION") || next.Is("DISTRIBUTED") || next.Is("TRY") || next.Is("CATCH"))))
						|| (tok.Is("END") && !(next != null && (next.Is("TRY") || next.Is("CATCH")))) || tok.Is("ELSE")))
					Flush(list, ref cur);
			}
			Flush(list, ref cur);
			return list;
		}

		static void Flush(List<List<SqlToken>> list, ref List<SqlToken> cur)
		{
			if (cur.Count > 0)
				list.Add(cur);
			cur = new List<SqlToken>();
		}

		void Run(List<List<SqlToken>> statements)
		{
			for (int i = 0; i < statements.Count && !returning; )
				i = Step(statements, i);
		}

		// Runs statement i (with the block or branches it heads) and returns the index after it.
		int Step(List<List<SqlToken>> s, int i)
		{
			List<SqlToken> st = s[i];
			if (IsBlock(st))
			{
				int end = Skip(s, i) - 1;
				for (int j = i + 1; j < end && !returning; )
					j = Step(s, j);
				return end + 1;
			}
			if (st[0].Is("IF"))
			{
				int thenEnd = Skip(s, i + 1);
				bool hasElse = thenEnd < s.Count && s[thenEnd][0].Is("ELSE");
				if (Condition(st))
					Step(s, i + 1);
				else if (hasElse)
					Step(s, thenEnd + 1);
				return hasElse ? Skip(s, thenEnd + 1) : thenEnd;
			}
			if (st[0].Is("WHILE"))
			{
				while (!returning && Condition(st))
					Step(s, i + 1);
				return Skip(s, i + 1);
			}
			Simple(st);
			return i + 1;
		}

		static bool IsBlock(List<SqlToken> st)
		{
			return st.Count == 1 && st[0].Is("BEGIN");
		}

		// The index after statement i together with the block or branches it heads.
		static int Skip(List<List<SqlToken>> s, int i)
		{
			if (i >= s.Count)
				throw Fail(102, "Incorrect syntax near the end of the batch.");
			if (IsBlock(s[i]))
			{
				int depth = 0;
				for (int j = i; j < s.Count; j++)
				{
					if (IsBlock(s[j]))
						depth++;
					else if (s[j][0].Is("END") && --depth == 0)
						return j + 1;
				}
				throw Fail(102, "Incorrect syntax: BEGIN without END.");
			}
			if (s[i][0].Is("IF"))
			{
				int j = Skip(s, i + 1);
				return j < s.Count && s[j][0].Is("ELSE") ? Skip(s, j + 1) : j;
			}
			if (s[i][0].Is("WHILE"))
				return Skip(s, i + 1);
			return i + 1;
		}

		bool Condition(List<SqlToken> st)
		{
			var tokens = new List<SqlToken>();
			tokens.Add(new SqlToken(SqlToken.Kinds.Word, "CASE"));
			tokens.Add(new SqlToken(SqlToken.Kinds.Word, "WHEN"));
			tokens.AddRange(st.Skip(1));
			tokens.AddRange(SqlTokenizer.Tokenize("THEN 1 ELSE 0 END"));
			return Convert.ToInt64(Evaluate(tokens)) == 1;
		}

		void Simple(List<SqlToken> st)
		{
			string first = st[0].Text.ToUpperInvariant();
			SqlToken second = st.Count > 1 ? st[1] : null;
			if (first == "SET" && second != null && second.Kind == SqlToken.Kinds.Variable)
			{
				var value = st.GetRange(3, st.Count - 3);
				if (st[2].Text.Length == 2)
				{
					// SET @v += x: @v + (x)
					value.Insert(0, new SqlToken(SqlToken.Kinds.Symbol, "("));
					value.InsertRange(0, new[] { second, new SqlToken(SqlToken.Kinds.Symbol, st[2].Text.Substring(0, 1)) });
					value.Add(new SqlToken(SqlToken.Kinds.Symbol, ")"));
				}
				Assign(second.Text, Evaluate(value));
			}
			else if (first == "SET" && second != null && second.Is("NO_BROWSETABLE"))
			{
				browse = st.Count > 2 && st[2].Is("ON");
				response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
			}
			else if (first == "WAITFOR" && second != null && second.Is("DELAY") && st.Count > 2)
			{
				DateTime end = DateTime.UtcNow + TimeSpan.Parse(st[2].Text, CultureInfo.InvariantCulture);
				while (DateTime.UtcNow < end)
				{
					if (Cancelled != null && Cancelled())
					{
						var ex = new InvalidOperationException("cancelled");
						ex.Data["Attention"] = true;
						throw ex;
					}
					System.Threading.Thread.Sleep(20);
				}
				response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
			}
			else if (st[0].Kind == SqlToken.Kinds.Word && st[0].Text.StartsWith("sp_", StringComparison.OrdinalIgnoreCase))
			{
				// a batch may call a procedure by its name alone
				var call = new List<SqlToken> { new SqlToken(SqlToken.Kinds.Word, "EXEC") };
				call.AddRange(st);
				Exec(call);
			}
			else if (first == "INSERT" && second != null && second.Is("BULK") && st.Count > 2)
			{
				bulkTable = st[2].Text;
				response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
			}
			else if (first == "ALTER" && second != null && second.Is("TABLE") && AlterAt(st) > 0)
				AlterTable(st, AlterAt(st));
			else if (first == "SET" || first == "GRANT" || first == "DENY" || first == "REVOKE" || first == "SAVE"
				|| (first == "ALTER" && st.Any(x => x.Is("CONSTRAINT"))))
			{
				response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
			}
			else if (first == "DECLARE")
			{
				foreach (int[] p in SqlTranslator.Split(st, 1, st.Count))
				{
					int eq = st.FindIndex(p[0], p[1] - p[0], x => x.Is("="));
					var typeTokens = st.Skip(p[0] + 1).Take((eq < 0 ? p[1] : eq) - p[0] - 1).Where(x => !x.Is("AS"));
					string name = st[p[0]].Text;
					types[name] = string.Join(" ", typeTokens.Select(x => x.Text)).Replace(" (", "(").Replace("( ", "(").Replace(" )", ")").ToLowerInvariant();
					vars[name] = null;
					if (eq >= 0)
						Assign(name, Evaluate(st.GetRange(eq + 1, p[1] - eq - 1)));
				}
			}
			else if (first == "SELECT" && second != null && second.Kind == SqlToken.Kinds.Variable && st.Count > 2 && st[2].Is("="))
			{
				SelectAssign(st);
			}
			else if (first == "USE")
			{
				Use(second.Text, response);
				response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
			}
			else if (first == "BEGIN" && (second.Is("TRAN") || second.Is("TRANSACTION")))
				Begin(response);
			else if (first == "COMMIT")
				Commit(response);
			else if (first == "ROLLBACK")
				Rollback(response);
			else if ((first == "CREATE" || first == "ALTER") && st.Any(x => x.Is("PROC") || x.Is("PROCEDURE")) && (st[1].Is("PROC") || st[1].Is("PROCEDURE") || st[1].Is("OR")))
				CreateProcedure(st);
			else if (first == "DROP" && (second.Is("PROC") || second.Is("PROCEDURE")))
			{
				SqlToken name = st.Last(x => x.IsName);
				NonQuery("DELETE FROM __procedures WHERE name = @v0; DELETE FROM __parameters WHERE procedure = @v0", name.Text);
				response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
			}
			else if (first == "EXEC" || first == "EXECUTE")
				Exec(st);
			else if (first == "RETURN")
			{
				returnStatus = st.Count > 1 ? Convert.ToInt32(Evaluate(st.GetRange(1, st.Count - 1))) : 0;
				returning = true;
			}
			else if (first == "PRINT")
				response.Info(Convert.ToString(Evaluate(st.GetRange(1, st.Count - 1)), CultureInfo.InvariantCulture));
			else if (first == "RAISERROR")
			{
				int close = SqlTranslator.Match(st, 1);
				var args = SqlTranslator.Split(st, 2, close);
				object message = Evaluate(st.GetRange(args[0][0], args[0][1] - args[0][0]));
				throw Fail(50000, Convert.ToString(message, CultureInfo.InvariantCulture));
			}
			else if (first == "TRUNCATE")
				Execute(SqlTokenizer.Tokenize("DELETE FROM").Concat(st.Skip(2)).ToList());
			else
				Execute(st);
		}

		// In ALTER TABLE name ADD columns or keys, ... DROP CONSTRAINT c, ... DROP COLUMN c or ...
		// ALTER COLUMN c definition, the index of ADD, DROP or ALTER; -1 for the other forms.
		static int AlterAt(List<SqlToken> st)
		{
			int at = st.FindIndex(2, x => x.Is("ADD") || x.Is("DROP") || x.Is("ALTER"));
			if (at < 0 || at + 2 >= st.Count)
				return -1;
			SqlToken next = st[at + 1];
			return st[at].Is("ADD") || (st[at].Is("DROP") && (next.Is("CONSTRAINT") || next.Is("COLUMN"))) || next.Is("COLUMN") ? at : -1;
		}

		// ALTER TABLE's forms, run as SQLite's own procedure for them does it: the table is made
		// again with its definition changed (columns or keys added, a key or column taken out, a
		// column's definition replaced), the rows copied, the old table dropped, the new one
		// renamed, its indexes and triggers made again (the date triggers for its new columns).
		void AlterTable(List<SqlToken> st, int at)
		{
			string table = st[at - 1].Text, definition = null;
			var others = new List<string>();
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT type, name, sql FROM sqlite_master WHERE tbl_name = @table COLLATE NOCASE AND sql IS NOT NULL";
				cmd.Parameters.Add(new SqliteParameter("@table", table));
				using (var reader = cmd.ExecuteReader())
					while (reader.Read())
						if (reader.GetString(0) == "table")
							definition = reader.GetString(2);
						else if (!(reader.GetString(0) == "trigger" && reader.GetString(1).StartsWith("__")))
							others.Add(reader.GetString(2));
			}
			if (definition == null)
				throw Fail(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
			List<string> parts = Definitions(definition.Substring(definition.IndexOf('(') + 1));
			// The columns (name, type) of a definition list.
			Func<List<string>, List<KeyValuePair<string, string>>> columnsOf = list => list.Select(p => SqlTokenizer.Tokenize(p)).Where(p => p.Count > 1
				&& !(p[0].Is("CONSTRAINT") || p[0].Is("PRIMARY") || p[0].Is("FOREIGN") || p[0].Is("UNIQUE") || p[0].Is("CHECK")))
				.Select(p => new KeyValuePair<string, string>(p[0].Text, p[1].Text)).ToList();
			var kept = columnsOf(parts).Select(c => c.Key).ToList();
			// The definitions given from token i on (after ADD, or ALTER COLUMN), translated as CREATE TABLE's.
			Func<int, List<string>> given = i =>
			{
				var create = SqlTokenizer.Tokenize("CREATE TABLE t (");
				create.AddRange(st.Skip(i));
				create.Add(new SqlToken(SqlToken.Kinds.Symbol, ")"));
				string translated = SqlTranslator.Translate(create, IsStringVariable);
				return Definitions(translated.Substring(translated.IndexOf('(') + 1));
			};
			// The definition that begins with these words (a column's name, or CONSTRAINT and its name).
			Func<string[], int> find = words => parts.FindIndex(p => SqlTokenizer.Tokenize(p).Take(words.Length).Select(x => x.Text).SequenceEqual(words, StringComparer.OrdinalIgnoreCase));
			string name = st[at + 2].Text;
			if (st[at].Is("ADD"))
				parts.AddRange(given(at + 1));
			else if (st[at].Is("ALTER") && find(new[] { name }) >= 0)
				parts[find(new[] { name })] = given(at + 2)[0];
			else if (st[at + 1].Is("COLUMN") && find(new[] { name }) >= 0)
				parts.RemoveAt(find(new[] { name }));
			else if (st[at + 1].Is("CONSTRAINT") && find(new[] { "CONSTRAINT", name }) >= 0)
				parts.RemoveAt(find(new[] { "CONSTRAINT", name }));
			else
				throw Fail(4924, "ALTER TABLE failed because '" + name + "' does not exist in table '" + table + "'.");
			var columns = columnsOf(parts);
			string copied = string.Join(", ", kept.Where(k => columns.Any(c => string.Equals(c.Key, k, StringComparison.OrdinalIgnoreCase))).Select(k => "[" + k.Replace("]", "]]") + "]"));
			// Foreign keys are not checked while the table is away (a pragma that holds outside a transaction).
			if (!InTransaction)
				NonQuery("PRAGMA foreign_keys = OFF");
			try
			{
				NonQuery("SAVEPOINT rebuild; CREATE TABLE __rebuild (" + string.Join(", ", parts) + "); INSERT INTO __rebuild (" + copied + ") SELECT " + copied + " FROM [" + table
					+ "]; DROP TABLE [" + table + "]; ALTER TABLE __rebuild RENAME TO [" + table + "]" + SqlTranslator.DateTriggers("\"" + table.Replace("\"", "\"\"") + "\"", columns)
					+ "; " + string.Join("; ", others.Concat(new[] { "RELEASE rebuild" })));
			}
			catch
			{
				NonQuery("ROLLBACK TO rebuild; RELEASE rebuild");
				throw;
			}
			finally
			{
				if (!InTransaction)
					NonQuery("PRAGMA foreign_keys = ON");
			}
			response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
		}

		// The column and constraint definitions of a CREATE TABLE's list (the text after its "("),
		// split at its top-level commas (outside parentheses and quotes) up to its ")".
		public static List<string> Definitions(string list)
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			char quote = '\0';
			for (int i = 0; i < list.Length; i++)
			{
				char c = list[i];
				if (quote != '\0')
					quote = c == quote ? '\0' : quote;
				else if (c == '\'' || c == '"' || c == '[')
					quote = c == '[' ? ']' : c;
				else if (c == '(')
					depth++;
				else if ((c == ')' && --depth < 0) || (c == ',' && depth == 0))
				{
					parts.Add(list.Substring(start, i - start).Trim());
					start = i + 1;
					if (depth < 0)
						break;
				}
			}
			return parts;
		}

		void Assign(string name, object value)
		{
			if (!vars.ContainsKey(name))
				throw Fail(137, "Must declare the scalar variable \"" + name + "\".");
			string type;
			types.TryGetValue(name, out type);
			vars[name] = Coerce(type, value);
		}

		// A value as a variable of the given SQL Server type holds it.
		static object Coerce(string type, object value)
		{
			if (value == null || value is DBNull || string.IsNullOrEmpty(type))
				return value is DBNull ? null : value;
			switch (SqlTranslator.Affinity(type.Split('(')[0]))
			{
				case "INTEGER":
					return value is bool ? ((bool)value ? 1L : 0L) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
				case "REAL":
					return Convert.ToDouble(value, CultureInfo.InvariantCulture);
				case "NUMERIC":
					return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				case "BLOB":
					return value;
			}
			if (type.StartsWith("date") || type.StartsWith("smalldate"))
				return value is DateTime ? value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
			if (type == "uniqueidentifier")
				return value is Guid ? value : new Guid(value.ToString());
			return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		bool IsStringVariable(string name)
		{
			object value;
			string type;
			if (types.TryGetValue(name, out type) && type != null && type.Contains("char"))
				return true;
			return vars.TryGetValue(name, out value) && value is string;
		}

		// SELECT @a = x, @b = y FROM ...: the values of the last row go to the variables.
		void SelectAssign(List<SqlToken> st)
		{
			int from = st.FindIndex(x => x.Is("FROM"));
			int end = from < 0 ? st.Count : from;
			var targets = new List<string>();
			var query = new List<SqlToken> { st[0] };
			foreach (int[] p in SqlTranslator.Split(st, 1, end))
			{
				if (query.Count > 1)
					query.Add(new SqlToken(SqlToken.Kinds.Symbol, ","));
				targets.Add(st[p[0]].Text);
				query.AddRange(st.GetRange(p[0] + 2, p[1] - p[0] - 2));
			}
			query.AddRange(st.Skip(end));
			using (var cmd = Command(query))
			using (var reader = cmd.ExecuteReader())
				while (reader.Read())
					for (int i = 0; i < targets.Count; i++)
						Assign(targets[i], reader.GetValue(i));
			response.StatementDone(TdsResponse.CmdSelect, -1, InTransaction);
		}

		// The value of an expression (the first column of its first row).
		object Evaluate(List<SqlToken> expression)
		{
			var query = new List<SqlToken> { new SqlToken(SqlToken.Kinds.Word, "SELECT") };
			query.AddRange(expression);
			using (var cmd = Command(query))
			{
				object value = cmd.ExecuteScalar();
				return value is DBNull ? null : value;
			}
		}

		SqliteCommand Command(List<SqlToken> st)
		{
			var cmd = db.CreateCommand();
			cmd.CommandText = SqlTranslator.Translate(st, IsStringVariable);
			if (cmd.CommandText.Contains("@__trancount"))
				cmd.Parameters.Add(new SqliteParameter("@__trancount", (long)transactionCount));
			foreach (SqlToken tok in st)
			{
				if (tok.Kind != SqlToken.Kinds.Variable || tok.Text.StartsWith("@@") || cmd.Parameters.Contains(tok.Text))
					continue;
				object value;
				if (!vars.TryGetValue(tok.Text, out value))
					throw Fail(137, "Must declare the scalar variable \"" + tok.Text + "\".");
				cmd.Parameters.Add(new SqliteParameter(tok.Text, ToSqlite(value)));
			}
			return cmd;
		}

		static object ToSqlite(object value)
		{
			if (value == null)
				return DBNull.Value;
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			if (value is Guid || value is TimeSpan)
				return value.ToString();
			if (value is bool)
				return (bool)value ? 1L : 0L;
			return value;
		}

		void NonQuery(string sql, params object[] values)
		{
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = sql;
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.Add(new SqliteParameter("@v" + i, values[i]));
				cmd.ExecuteNonQuery();
			}
		}

		// Browse mode (SET NO_BROWSETABLE ON): for a SELECT from one table, the table and, for
		// each result column, its table column and whether it is part of the primary key.
		TdsResponse.BrowseInfo BrowseInfo(List<SqlToken> st, List<TdsColumn> columns)
		{
			int from = st.FindIndex(x => x.Is("FROM"));
			if (from < 0 || from + 1 >= st.Count || !st[from + 1].IsName
				|| (from + 2 < st.Count && !st[from + 2].Is("WHERE") && !st[from + 2].Is("ORDER")))
				return null;
			string table = st[from + 1].Text;
			var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT name, pk FROM pragma_table_info(@table)";
				cmd.Parameters.Add(new SqliteParameter("@table", table));
				using (var reader = cmd.ExecuteReader())
					while (reader.Read())
					{
						names.Add(reader.GetString(0));
						if (reader.GetInt64(1) > 0)
							keys.Add(reader.GetString(0));
					}
			}
			var info = new TdsResponse.BrowseInfo { Table = table, Columns = new byte[columns.Count] };
			for (int i = 0; i < columns.Count; i++)
				info.Columns[i] = (byte)(!names.Contains(columns[i].Name) ? 0x04 : keys.Contains(columns[i].Name) ? 0x08 : 0);
			return info;
		}

		// Runs a statement in SQLite: a result set, or a row count for INSERT, UPDATE and DELETE.
		void Execute(List<SqlToken> st)
		{
			st = Aliases(st);
			using (var cmd = Command(st))
			using (var reader = cmd.ExecuteReader())
			{
				if (reader.FieldCount > 0)
				{
					var rows = new List<object[]>();
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = reader.GetValue(i);
						rows.Add(row);
					}
					var columns = new List<TdsColumn>();
					List<bool> named = Named(st);
					List<string> converted = Converted(st);
					for (int i = 0; i < reader.FieldCount; i++)
					{
						string name = named == null || named.Count != reader.FieldCount || named[i] || reader.GetDataTypeName(i).Length > 0 ? reader.GetName(i) : "";
						string declared = reader.GetDataTypeName(i).Length == 0 && converted != null && converted.Count == reader.FieldCount && converted[i] != null
							? converted[i] : reader.GetDataTypeName(i);
						columns.Add(TdsColumn.For(name, declared, rows.Select(x => x[i])));
					}
					if (captured != null)
						captured.Add(new KeyValuePair<List<TdsColumn>, List<object[]>>(columns, rows));
					else
					{
						response.ResultSet(columns, rows, browse ? BrowseInfo(st, columns) : null);
						response.StatementDone(TdsResponse.CmdSelect, rows.Count, InTransaction);
					}
					return;
				}
				ushort command = st[0].Is("INSERT") ? TdsResponse.CmdInsert : st[0].Is("UPDATE") ? TdsResponse.CmdUpdate : st[0].Is("DELETE") ? TdsResponse.CmdDelete : TdsResponse.CmdOther;
				response.StatementDone(command, command == TdsResponse.CmdOther ? -1 : reader.RecordsAffected, InTransaction);
			}
		}

		// For each item of a SELECT list, whether it has a name (an alias or a column); SQL Server
		// names the others "" where SQLite names them by their text. Null where the list has a *.
		static List<bool> Named(List<SqlToken> st)
		{
			if (!st[0].Is("SELECT"))
				return null;
			var named = new List<bool>();
			foreach (int[] p in SelectList(st))
			{
				int last = p[1] - 1;
				if (st[last].Is("*"))
					return null;
				SqlToken before = last > p[0] ? st[last - 1] : null;
				named.Add(st[last].IsName && !st[last].Is("END") && (before == null || before.Is(".") || before.Is("AS") || before.Is(")") || before.IsName
					|| before.Kind == SqlToken.Kinds.String || before.Kind == SqlToken.Kinds.Number || before.Kind == SqlToken.Kinds.Variable));
			}
			return named;
		}

		// For each item of a SELECT list that is CONVERT(type, x) or CAST(x AS type), that type, which
		// SQL Server gives the column; null for the other items. Null where the list has a *.
		static List<string> Converted(List<SqlToken> st)
		{
			if (!st[0].Is("SELECT"))
				return null;
			var types = new List<string>();
			foreach (int[] p in SelectList(st))
			{
				string type = null;
				int a = p[0];
				if (st[a].Is("*") || st[p[1] - 1].Is("*"))
					return null;
				if (p[1] - a > 3 && (st[a].Is("CONVERT") || st[a].Is("CAST")) && st[a + 1].Is("("))
				{
					int close = SqlTranslator.Match(st, a + 1);
					if (st[a].Is("CONVERT"))
						type = st[a + 2].Text.ToLowerInvariant();
					else
					{
						int asAt = close - 1;
						while (asAt > a + 2 && !st[asAt].Is("AS"))
							asAt--;
						if (st[asAt].Is("AS"))
							type = string.Join("", st.Skip(asAt + 1).Take(close - asAt - 1).Select(x => x.Text)).ToLowerInvariant();
					}
				}
				types.Add(type);
			}
			return types;
		}

		// The items of a SELECT's list, as token ranges.
		static List<int[]> SelectList(List<SqlToken> st)
		{
			int end = 1;
			while (end < st.Count && !st[end].Is("FROM") && !st[end].Is("WHERE") && !st[end].Is("ORDER") && !st[end].Is("GROUP") && !st[end].Is("UNION"))
				end = st[end].Is("(") ? SqlTranslator.Match(st, end) + 1 : end + 1;
			return SqlTranslator.Split(st, 1, end);
		}

		// SELECT name = expression, ...: the T-SQL alias form, written as expression AS name.
		static List<SqlToken> Aliases(List<SqlToken> st)
		{
			if (!st[0].Is("SELECT"))
				return st;
			var result = new List<SqlToken> { st[0] };
			int next = 1;
			foreach (int[] p in SelectList(st))
			{
				result.AddRange(st.GetRange(next, p[0] - next));
				if (p[1] - p[0] > 2 && st[p[0]].IsName && st[p[0] + 1].Is("="))
				{
					result.AddRange(st.GetRange(p[0] + 2, p[1] - p[0] - 2));
					result.Add(new SqlToken(SqlToken.Kinds.Word, "AS"));
					result.Add(st[p[0]]);
				}
				else
					result.AddRange(st.GetRange(p[0], p[1] - p[0]));
				next = p[1];
			}
			result.AddRange(st.Skip(next));
			return result;
		}

		public void Begin(TdsResponse r)
		{
			if (transactionCount++ == 0)
			{
				NonQuery("BEGIN");
				transactionId++;
				if (r.Tds72)
					r.EnvChange(8, BitConverter.GetBytes(transactionId), new byte[0]);
			}
			r.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
		}

		public void Commit(TdsResponse r)
		{
			if (transactionCount == 0)
				throw Fail(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
			if (--transactionCount == 0)
			{
				NonQuery("COMMIT");
				if (r.Tds72)
					r.EnvChange(9, new byte[0], BitConverter.GetBytes(transactionId));
			}
			r.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
		}

		public void Rollback(TdsResponse r)
		{
			if (transactionCount == 0)
				throw Fail(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
			transactionCount = 0;
			NonQuery("ROLLBACK");
			if (r.Tds72)
				r.EnvChange(10, new byte[0], BitConverter.GetBytes(transactionId));
			r.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
		}

		// CREATE [OR ALTER] PROCEDURE / ALTER PROCEDURE: the definition is kept as text.
		void CreateProcedure(List<SqlToken> st)
		{
			int at = st.FindIndex(x => x.Is("PROC") || x.Is("PROCEDURE")) + 1;
			var definition = st.Skip(at).ToList();
			string name = ProcedureName(definition, out at);
			bool replace = !st[0].Is("CREATE") || st[1].Is("OR");
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT COUNT(*) FROM __procedures WHERE name = @name";
				cmd.Parameters.Add(new SqliteParameter("@name", name));
				if (!replace && Convert.ToInt64(cmd.ExecuteScalar()) > 0)
					throw Fail(2714, "There is already an object named '" + name + "' in the database.");
			}
			NonQuery("INSERT OR REPLACE INTO __procedures (name, definition) VALUES (@v0, @v1); DELETE FROM __parameters WHERE procedure = @v0",
				name, string.Join(" ", definition.Select(x => x.ToSql())));
			var parameters = ParameterRanges(definition, out at);
			for (int i = 0; i < parameters.Count; i++)
			{
				int[] p = parameters[i];
				NonQuery("INSERT INTO __parameters (procedure, ordinal, name, type, output) VALUES (@v0, @v1, @v2, @v3, @v4)", name, i + 1, definition[p[0]].Text,
					ParameterType(definition, p), definition.Skip(p[0]).Take(p[1] - p[0]).Any(x => x.Is("OUTPUT") || x.Is("OUT")));
			}
			response.StatementDone(TdsResponse.CmdOther, -1, InTransaction);
		}

		// The procedure's name (without its schema); after is the index past it.
		static string ProcedureName(List<SqlToken> definition, out int after)
		{
			int i = 0;
			while (i + 2 < definition.Count && definition[i + 1].Is("."))
				i += 2;
			after = i + 1;
			return definition[i].Text;
		}

		// The parameter declarations of a procedure's definition (name [AS] type [= default]
		// [OUTPUT]), as token ranges; asAt is the index of the AS that begins the body.
		static List<int[]> ParameterRanges(List<SqlToken> definition, out int asAt)
		{
			int at;
			ProcedureName(definition, out at);
			asAt = at;
			while (asAt < definition.Count && !definition[asAt].Is("AS"))
				asAt = definition[asAt].Is("(") ? SqlTranslator.Match(definition, asAt) + 1 : asAt + 1;
			int from = at, to = asAt;
			if (from < to && definition[from].Is("("))
			{
				to = SqlTranslator.Match(definition, from);
				from++;
			}
			return SqlTranslator.Split(definition, from, to);
		}

		// The declared type of parameter declaration p, e.g. varchar(30).
		static string ParameterType(List<SqlToken> definition, int[] p)
		{
			int eq = definition.FindIndex(p[0], p[1] - p[0], x => x.Is("="));
			var typeTokens = definition.Skip(p[0] + 1).Take((eq < 0 ? p[1] : eq) - p[0] - 1)
				.Where(x => !x.Is("AS") && !x.Is("OUTPUT") && !x.Is("OUT") && !x.Is("READONLY") && !x.Is("WITH"));
			return string.Join("", typeTokens.Select(x => x.Text)).ToLowerInvariant();
		}

		// Runs a stored procedure in a scope of its own; outputs are its parameters' values at the end.
		int Call(string name, Dictionary<string, object> args, out Dictionary<string, object> outputs)
		{
			string text;
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT definition FROM __procedures WHERE name = @name";
				cmd.Parameters.Add(new SqliteParameter("@name", name));
				text = cmd.ExecuteScalar() as string;
			}
			if (text == null)
				throw Fail(2812, "Could not find stored procedure '" + name + "'.");
			var definition = SqlTokenizer.Tokenize(text);
			int asAt;
			var parameters = ParameterRanges(definition, out asAt);
			var callerVars = vars;
			var callerTypes = types;
			NewScope();
			foreach (int[] p in parameters)
			{
				string param = definition[p[0]].Text;
				int eq = definition.FindIndex(p[0], p[1] - p[0], x => x.Is("="));
				types[param] = ParameterType(definition, p);
				vars[param] = null;
				object value;
				if (args.TryGetValue(param, out value))
					Assign(param, value);
				else if (eq >= 0)
					Assign(param, Evaluate(definition.GetRange(eq + 1, p[1] - eq - 1).Where(x => !x.Is("OUTPUT") && !x.Is("OUT") && !x.Is("READONLY")).ToList()));
				else
					throw Fail(201, "Procedure or function '" + name + "' expects parameter '" + param + "', which was not supplied.");
			}
			foreach (string arg in args.Keys)
				if (!vars.ContainsKey(arg))
					throw Fail(8145, arg + " is not a parameter for procedure " + name + ".");
			response.ProcedureDepth++;
			try
			{
				Run(Statements(definition.GetRange(asAt + 1, definition.Count - asAt - 1)));
			}
			finally
			{
				response.ProcedureDepth--;
			}
			int status = returnStatus;
			outputs = vars;
			vars = callerVars;
			types = callerTypes;
			returning = false;
			returnStatus = 0;
			return status;
		}

		// EXEC [@status =] name [@param =] value [OUTPUT], ...
		void Exec(List<SqlToken> st)
		{
			int i = 1;
			string statusVariable = null;
			if (st[i].Kind == SqlToken.Kinds.Variable && i + 1 < st.Count && st[i + 1].Is("="))
			{
				statusVariable = st[i].Text;
				i += 2;
			}
			var nameTokens = new List<SqlToken> { st[i] };
			while (i + 2 < st.Count && st[i + 1].Is("."))
			{
				i += 2;
				nameTokens.Add(st[i]);
			}
			string name = st[i].Text;
			i++;
			if (SqlCatalog.Procedures.Contains(name.ToLowerInvariant()))
			{
				var values = SqlTranslator.Split(st, i, st.Count).Select(p => Evaluate(st.GetRange(p[0], p[1] - p[0]))).ToList();
				new SqlCatalog(db, Database).Run(name.ToLowerInvariant(), values, response, InTransaction);
				response.ReturnStatus(0);
				response.ProcedureDone(-1, InTransaction);
				return;
			}
			var definitionText = ParameterNames(name);
			var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			var outputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			int position = 0;
			foreach (int[] p in SqlTranslator.Split(st, i, st.Count))
			{
				int from = p[0], to = p[1];
				string param = position < definitionText.Count ? definitionText[position] : "@" + position;
				if (st[from].Kind == SqlToken.Kinds.Variable && from + 1 < to && st[from + 1].Is("="))
				{
					param = st[from].Text;
					from += 2;
				}
				position++;
				if (st[to - 1].Is("OUTPUT") || st[to - 1].Is("OUT"))
				{
					to--;
					outputs[param] = st[from].Text;
				}
				if (!(to - from == 1 && st[from].Is("DEFAULT")))
					args[param] = Evaluate(st.GetRange(from, to - from));
			}
			Dictionary<string, object> results;
			int status = Call(name, args, out results);
			foreach (var o in outputs)
				Assign(o.Value, results[o.Key]);
			if (statusVariable != null)
				Assign(statusVariable, (long)status);
			response.ReturnStatus(status);
			response.ProcedureDone(-1, InTransaction);
		}

		// The parameter names of a stored procedure, in order (for positional EXEC arguments).
		List<string> ParameterNames(string name)
		{
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT definition FROM __procedures WHERE name = @name";
				cmd.Parameters.Add(new SqliteParameter("@name", name));
				string text = cmd.ExecuteScalar() as string;
				if (text == null)
					throw Fail(2812, "Could not find stored procedure '" + name + "'.");
				var tokens = SqlTokenizer.Tokenize(text);
				var names = new List<string>();
				foreach (SqlToken tok in tokens)
				{
					if (tok.Is("AS"))
						break;
					if (tok.Kind == SqlToken.Kinds.Variable && !names.Contains(tok.Text))
						names.Add(tok.Text);
				}
				return names;
			}
		}

		public void Dispose()
		{
			if (db != null)
				db.Dispose();
			db = null;
		}
	}
}
