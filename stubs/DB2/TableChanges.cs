// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): the ALTER TABLE forms of DB2's that
// SQLite lacks: DROP CONSTRAINT of a table's primary key (named PK_<table>, as the catalog views
// name it), ADD CONSTRAINT name PRIMARY KEY (columns) (a key the views then name PK_<table>) and
// ALTER COLUMN column SET DATA TYPE type, DROP NOT NULL or SET NOT NULL. SQLite changes none in
// place, so the table is made again as its own catalog (its pragmas) tells, with the change, its
// rows copied over and its indexes made again (a table with a key without a rowid, as
// CatalogViews.WithoutRowid makes one).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.DB2
{
	static class TableChanges
	{
		static readonly Regex Alter = new Regex(@"^\s*ALTER\s+TABLE\s+(?<table>""[^""]+""|\w+)\s+(?:DROP\s+CONSTRAINT\s+(?<constraint>""[^""]+""|\w+)"
			+ @"|ADD\s+CONSTRAINT\s+(?:""[^""]+""|\w+)\s+PRIMARY\s+KEY\s*\((?<key>[^)]+)\)"
			+ @"|ALTER\s+COLUMN\s+(?<column>""[^""]+""|\w+)\s+(?:SET\s+DATA\s+TYPE\s+(?<type>.+?)|(?<nulls>DROP|SET)\s+NOT\s+NULL))\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		// Makes the change; false for any other statement (a constraint other than the primary
		// key too: SQLite then gives its own error).
		internal static bool Apply(SqliteConnection db, SqliteTransaction transaction, string sql)
		{
			Match match = Alter.Match(sql);
			if (!match.Success)
				return false;
			string table = Unquote(match.Groups["table"].Value);
			bool dropKey = match.Groups["constraint"].Success;
			if (dropKey && !string.Equals(Unquote(match.Groups["constraint"].Value), "PK_" + table, StringComparison.OrdinalIgnoreCase))
				return false;
			string column = match.Groups["column"].Success ? Unquote(match.Groups["column"].Value) : null;
			List<string> parts = new List<string>(), names = new List<string>();
			SortedDictionary<long, string> key = new SortedDictionary<long, string>();
			foreach (object[] row in Rows(db, transaction, "SELECT name, type, \"notnull\", dflt_value, pk FROM pragma_table_info(@p) ORDER BY cid", table))
			{
				string name = Quote((string)row[0]);
				bool changed = column != null && string.Equals((string)row[0], column, StringComparison.OrdinalIgnoreCase);
				bool notNull = changed && match.Groups["nulls"].Success ? match.Groups["nulls"].Value.ToUpperInvariant() == "SET" : Convert.ToInt64(row[2]) != 0;
				parts.Add(name + " " + (changed && match.Groups["type"].Success ? match.Groups["type"].Value : (string)row[1]) + (notNull ? " NOT NULL" : "")
					+ (row[3] is DBNull ? "" : " DEFAULT " + row[3]));
				names.Add(name);
				if (Convert.ToInt64(row[4]) > 0)
					key.Add(Convert.ToInt64(row[4]), name);
			}
			if (names.Count == 0)
				return false;
			if (key.Count > 0 && !dropKey)
				parts.Add("PRIMARY KEY (" + string.Join(", ", key.Values) + ")");
			if (match.Groups["key"].Success)
				parts.Add("PRIMARY KEY (" + match.Groups["key"].Value + ")");
			foreach (object[] index in Rows(db, transaction, "SELECT name FROM pragma_index_list(@p) WHERE origin = 'u'", table))
				parts.Add("UNIQUE (" + string.Join(", ", Rows(db, transaction, "SELECT name FROM pragma_index_info(@p) ORDER BY seqno", (string)index[0]).ConvertAll(r => Quote((string)r[0]))) + ")");
			foreach (object[] row in Rows(db, transaction, "SELECT id, \"table\", group_concat('\"' || \"from\" || '\"', ', '), group_concat('\"' || \"to\" || '\"', ', '), on_delete"
				+ " FROM (SELECT * FROM pragma_foreign_key_list(@p) ORDER BY id, seq) GROUP BY id", table))
				parts.Add("FOREIGN KEY (" + row[2] + ") REFERENCES " + Quote((string)row[1]) + (row[3] is DBNull ? "" : " (" + row[3] + ")") + " ON DELETE " + row[4]);
			List<object[]> indexes = Rows(db, transaction, "SELECT sql FROM main.sqlite_master WHERE type = 'index' AND tbl_name = @p AND sql IS NOT NULL", table);
			Run(db, transaction, CatalogViews.WithoutRowid("CREATE TABLE STANDIN_REBUILD (" + string.Join(", ", parts) + ")"));
			Run(db, transaction, "INSERT INTO STANDIN_REBUILD SELECT " + string.Join(", ", names) + " FROM " + Quote(table));
			Run(db, transaction, "DROP TABLE " + Quote(table));
			Run(db, transaction, "PRAGMA legacy_alter_table = ON");
			Run(db, transaction, "ALTER TABLE STANDIN_REBUILD RENAME TO " + Quote(table));
			Run(db, transaction, "PRAGMA legacy_alter_table = OFF");
			foreach (object[] index in indexes)
				Run(db, transaction, (string)index[0]);
			return true;
		}

		static string Unquote(string name)
		{
			return name.StartsWith("\"") ? name.Substring(1, name.Length - 2) : name;
		}

		static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		static List<object[]> Rows(SqliteConnection db, SqliteTransaction transaction, string sql, string parameter)
		{
			List<object[]> rows = new List<object[]>();
			using (SqliteCommand command = new SqliteCommand(sql, db, transaction))
			{
				command.Parameters.AddWithValue("@p", parameter);
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						reader.GetValues(values);
						rows.Add(values);
					}
				}
			}
			return rows;
		}

		static void Run(SqliteConnection db, SqliteTransaction transaction, string sql)
		{
			using (SqliteCommand command = new SqliteCommand(sql, db, transaction))
				command.ExecuteNonQuery();
		}
	}
}
