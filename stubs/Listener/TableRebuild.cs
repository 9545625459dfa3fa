// Shared by the Oracle and Sybase stand-ins in stubs/: the ALTER TABLE forms SQLite has no
// statement for, run by rebuilding the table as SQLite's own procedure does it (a new table from
// the changed CREATE TABLE, the rows copied, the old table dropped, the new one renamed, its
// indexes made again):
// - MODIFY col [type] [DEFAULT value] [NULL | NOT NULL], or MODIFY (col ..., col ...): only what is
//   given changes, as on the server;
// - DROP CONSTRAINT name: the key named so in the table's definition, or as the stand-ins'
//   catalogs name it (PK_<table>, FK_<table>_<n>, the name of the index that keeps a key); a key
//   added by ALTER TABLE ... ADD CONSTRAINT is a unique index here, and is dropped as one.
// A name may be quoted "so" or [so]. Faults are raised as SQLite's errors are (no such table,
// column or constraint), and each stand-in gives them as its server's errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs
{
	sealed class TableRebuild
	{
		static readonly Regex Modify = new Regex(@"^\s*ALTER\s+TABLE\s+(""[^""]+""|[^\s""]+)\s+MODIFY\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex DropConstraint = new Regex(@"^\s*ALTER\s+TABLE\s+(""[^""]+""|[^\s""]+)\s+DROP\s+CONSTRAINT\s+(""[^""]+""|[^\s""]+)(?:\s+CASCADE)?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		// The words that begin a column's constraint (the words before the first are its type).
		static readonly HashSet<string> ClauseStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "CONSTRAINT", "PRIMARY", "NOT", "NULL", "UNIQUE", "CHECK", "DEFAULT", "REFERENCES", "COLLATE" };
		static readonly HashSet<string> TableConstraint = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK" };

		readonly SqliteConnection db;
		readonly SqliteTransaction transaction;
		readonly string table;
		readonly List<string> parts;

		TableRebuild(SqliteConnection db, SqliteTransaction transaction, string name)
		{
			this.db = db;
			this.transaction = transaction;
			string sql = null;
			using (var command = Command("SELECT name, sql FROM sqlite_master WHERE type = 'table' AND name = :name COLLATE NOCASE"))
			{
				command.Parameters.Add(new SqliteParameter(":name", name));
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					if (!reader.Read())
						throw new SqliteException("no such table: " + name);
					table = reader.GetString(0);
					sql = reader.GetString(1);
				}
			}
			parts = Split(sql.Substring(sql.IndexOf('(') + 1, sql.LastIndexOf(')') - sql.IndexOf('(') - 1));
		}

		// Runs the statement when it is one of the forms above; false when it is not.
		public static bool Run(SqliteConnection db, SqliteTransaction transaction, string sql)
		{
			Match modify = Modify.Match(sql);
			Match drop = DropConstraint.Match(sql);
			if (!modify.Success && !drop.Success)
				return false;
			SqliteTransaction own = transaction == null ? db.BeginTransaction() : null;
			try
			{
				var rebuild = new TableRebuild(db, transaction ?? own, Unquote((modify.Success ? modify : drop).Groups[1].Value));
				if (modify.Success)
				{
					string columns = modify.Groups[2].Value.Trim();
					if (columns.StartsWith("(") && columns.EndsWith(")"))
						columns = columns.Substring(1, columns.Length - 2);
					foreach (string column in Split(columns))
						rebuild.ModifyColumn(Words(column));
					rebuild.Rebuild();
				}
				else if (rebuild.Drop(Unquote(drop.Groups[2].Value)))
					rebuild.Rebuild();
				if (own != null)
					own.Commit();
			}
			finally
			{
				if (own != null)
					own.Dispose();
			}
			return true;
		}

		SqliteCommand Command(string sql)
		{
			return new SqliteCommand(sql, db, transaction);
		}

		void Execute(string sql)
		{
			using (SqliteCommand command = Command(sql))
				command.ExecuteNonQuery();
		}

		// MODIFY's words for one column: name, then any of type, DEFAULT value, NULL, NOT NULL.
		void ModifyColumn(List<string> change)
		{
			int index = parts.FindIndex(part => !IsTableConstraint(part) && Same(Words(part)[0], change[0]));
			if (index < 0)
				throw new SqliteException("no such column: " + change[0]);
			List<string> words = Words(parts[index]);
			List<List<string>> clauses = Clauses(words, out int typeEnd);
			List<List<string>> changes = Clauses(change, out int changeTypeEnd);
			var column = new List<string> { words[0] };
			column.AddRange((changeTypeEnd > 1 ? change : words).GetRange(1, (changeTypeEnd > 1 ? changeTypeEnd : typeEnd) - 1));
			foreach (List<string> clause in clauses)
			{
				bool replaced = changes.Exists(c => IsNullability(c) ? IsNullability(clause) : Same(Core(c)[0], Core(clause)[0]));
				if (!replaced)
					column.AddRange(clause);
			}
			foreach (List<string> clause in changes)
				column.AddRange(clause);
			parts[index] = string.Join(" ", column);
		}

		// Drops the named key; false when it was a unique index (dropped as such).
		bool Drop(string name)
		{
			string indexSql = null;
			bool isIndex = false;
			using (var command = Command("SELECT sql FROM sqlite_master WHERE type = 'index' AND name = :name COLLATE NOCASE AND tbl_name = :table"))
			{
				command.Parameters.Add(new SqliteParameter(":name", name));
				command.Parameters.Add(new SqliteParameter(":table", table));
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						isIndex = true;
						indexSql = reader.IsDBNull(0) ? null : reader.GetString(0);
					}
				}
			}
			if (indexSql != null)
			{
				Execute("DROP INDEX \"" + name + "\"");
				return false;
			}
			// Named in the definition: a table's constraint, or a column's.
			if (parts.RemoveAll(part => IsTableConstraint(part) && Same(Words(part)[0], "CONSTRAINT") && Same(Words(part)[1], name)) > 0)
				return true;
			if (RemoveColumnClause(clause => Same(clause[0], "CONSTRAINT") && Same(clause[1], name)))
				return true;
			// Named by the catalog: the key's kind and columns found in SQLite's own lists.
			string kind = null;
			string referenced = null;
			List<string> columns = new List<string>();
			string upper = table.ToUpperInvariant();
			if (isIndex)
			{
				kind = "UNIQUE";
				columns = List("SELECT name FROM pragma_index_info(:name) ORDER BY seqno", name);
			}
			else if (Same(name, "PK_" + upper))
			{
				kind = "PRIMARY";
				columns = List("SELECT name FROM pragma_table_info(:name) WHERE pk > 0 ORDER BY pk", table);
			}
			else if (name.StartsWith("FK_" + upper + "_", StringComparison.OrdinalIgnoreCase))
			{
				kind = "FOREIGN";
				string id = name.Substring(upper.Length + 4);
				columns = List("SELECT \"from\" FROM pragma_foreign_key_list(:name) WHERE id = " + int.Parse(id, CultureInfo.InvariantCulture) + " ORDER BY seq", table);
				referenced = List("SELECT \"table\" FROM pragma_foreign_key_list(:name) WHERE id = " + int.Parse(id, CultureInfo.InvariantCulture), table).Find(t => true);
			}
			if (kind == null || columns.Count == 0)
				throw new SqliteException("no such constraint: " + name);
			// A unique index over the primary key's columns is the key itself.
			if (isIndex && SameColumns(columns, List("SELECT name FROM pragma_table_info(:name) WHERE pk > 0 ORDER BY pk", table)))
				kind = "PRIMARY";
			if (parts.RemoveAll(part => IsTableConstraint(part) && Same(Core(Words(part))[0], kind) && SameColumns(columns, KeyColumns(Core(Words(part))))) > 0)
				return true;
			if (columns.Count == 1)
			{
				string key = kind == "FOREIGN" ? "REFERENCES" : kind;
				int index = parts.FindIndex(part => !IsTableConstraint(part) && Same(Words(part)[0], columns[0]));
				if (index >= 0 && RemoveClause(index, clause => Same(Core(clause)[0], key) && (referenced == null || Same(Core(clause)[1], referenced))))
					return true;
			}
			throw new SqliteException("no such constraint: " + name);
		}

		bool RemoveColumnClause(Predicate<List<string>> match)
		{
			for (int index = 0; index < parts.Count; index++)
			{
				if (!IsTableConstraint(parts[index]) && RemoveClause(index, match))
					return true;
			}
			return false;
		}

		bool RemoveClause(int index, Predicate<List<string>> match)
		{
			List<string> words = Words(parts[index]);
			List<List<string>> clauses = Clauses(words, out int typeEnd);
			if (clauses.RemoveAll(match) == 0)
				return false;
			List<string> column = words.GetRange(0, typeEnd);
			foreach (List<string> clause in clauses)
				column.AddRange(clause);
			parts[index] = string.Join(" ", column);
			return true;
		}

		// A new table from the changed definition takes the rows, the old one's name and indexes.
		void Rebuild()
		{
			List<string> indexes = List("SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = :name AND sql IS NOT NULL", table);
			Execute("DROP TABLE IF EXISTS STANDIN_REBUILD");
			Execute("CREATE TABLE STANDIN_REBUILD (" + string.Join(", ", parts) + ")");
			Execute("INSERT INTO STANDIN_REBUILD SELECT * FROM \"" + table + "\"");
			Execute("DROP TABLE \"" + table + "\"");
			Execute("PRAGMA legacy_alter_table = ON");
			try
			{
				Execute("ALTER TABLE STANDIN_REBUILD RENAME TO \"" + table + "\"");
			}
			finally
			{
				Execute("PRAGMA legacy_alter_table = OFF");
			}
			foreach (string index in indexes)
				Execute(index);
		}

		List<string> List(string sql, string name)
		{
			var values = new List<string>();
			using (SqliteCommand command = Command(sql))
			{
				command.Parameters.Add(new SqliteParameter(":name", name));
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
						values.Add(Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture));
				}
			}
			return values;
		}

		static bool IsTableConstraint(string part)
		{
			return TableConstraint.Contains(Words(part)[0]);
		}

		// A clause without its CONSTRAINT name.
		static List<string> Core(List<string> clause)
		{
			return Same(clause[0], "CONSTRAINT") && clause.Count > 2 ? clause.GetRange(2, clause.Count - 2) : clause;
		}

		static bool IsNullability(List<string> clause)
		{
			string first = Core(clause)[0];
			return Same(first, "NULL") || Same(first, "NOT");
		}

		// The column names of PRIMARY KEY (...), UNIQUE (...) or FOREIGN KEY (...) REFERENCES ...
		static List<string> KeyColumns(List<string> core)
		{
			string list = core.Find(word => word.StartsWith("("));
			var columns = new List<string>();
			if (list != null)
			{
				foreach (string column in Split(list.Substring(1, list.Length - 2)))
					columns.Add(Words(column)[0]);
			}
			return columns;
		}

		static bool SameColumns(List<string> a, List<string> b)
		{
			return a.Count == b.Count && a.TrueForAll(column => b.Exists(other => Same(column, other)));
		}

		// A column's words split into its constraints; typeEnd is where its type's words end.
		static List<List<string>> Clauses(List<string> words, out int typeEnd)
		{
			var clauses = new List<List<string>>();
			typeEnd = words.Count;
			for (int i = 1; i < words.Count; i++)
			{
				List<string> last = clauses.Count > 0 ? clauses[clauses.Count - 1] : null;
				bool named = last != null && last.Count == 2 && Same(last[0], "CONSTRAINT");
				bool continues = last != null && (Same(last[last.Count - 1], "NOT") || Same(last[last.Count - 1], "DEFAULT"));
				if (ClauseStart.Contains(words[i]) && !named && !continues)
				{
					if (last == null)
						typeEnd = i;
					clauses.Add(new List<string>());
				}
				if (clauses.Count > 0)
					clauses[clauses.Count - 1].Add(words[i]);
			}
			return clauses;
		}

		static bool Same(string a, string b)
		{
			return string.Equals(Unquote(a), Unquote(b), StringComparison.OrdinalIgnoreCase);
		}

		static string Unquote(string name)
		{
			return name.Length > 1 && (name[0] == '"' && name[name.Length - 1] == '"' || name[0] == '[' && name[name.Length - 1] == ']') ? name.Substring(1, name.Length - 2) : name;
		}

		// Words apart from white space; a quoted string or a bracketed group is one word.
		static List<string> Words(string text)
		{
			var words = new List<string>();
			int i = 0;
			while (i < text.Length)
			{
				if (char.IsWhiteSpace(text[i]))
				{
					i++;
					continue;
				}
				int start = i;
				int depth = 0;
				while (i < text.Length && (depth > 0 || !char.IsWhiteSpace(text[i])))
				{
					char c = text[i];
					if (c == '\'' || c == '"')
					{
						int end = text.IndexOf(c, i + 1);
						i = end < 0 ? text.Length : end + 1;
						continue;
					}
					if (c == '(')
						depth++;
					else if (c == ')')
						depth--;
					i++;
				}
				words.Add(text.Substring(start, i - start));
			}
			return words;
		}

		// The parts of a list apart at the commas outside brackets and quotes.
		static List<string> Split(string list)
		{
			List<string> items = SqlText.SplitTopLevel(list, ',').ConvertAll(item => item.Trim());
			items.RemoveAll(item => item.Length == 0);
			return items;
		}
	}
}
