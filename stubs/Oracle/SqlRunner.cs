// Stand-in for an Oracle server: runs the SQL of one session on its SQLite database. The few
// Oracle forms the provider sends are mapped (DUAL is a real one-row table, USER and SYSDATE
// become values, SYS. and the session user's own schema prefix are dropped, a comma join with
// (+) marks becomes LEFT JOINs, a key added by ALTER
// TABLE becomes a unique index, ALTER TABLE ... MODIFY and DROP CONSTRAINT rebuild the table
// (TableRebuild), ALTER SESSION is accepted and ignored); binds, numbered :v0,
// :v1, ... in the order they first appear, go to SQLite as named parameters; stored code and
// PL/SQL blocks go to PlSql. Autocommit follows the session's commit mode; SQLite errors come back as
// the server's error numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.Oracle
{
	sealed class ServerError : Exception
	{
		public readonly int Number;

		public ServerError(int number, string message) : base(string.Format(CultureInfo.InvariantCulture, "ORA-{0:D5}: {1}", number, message))
		{
			Number = number;
		}
	}

	// One column of a result: the server's type code, its sizes and whether it takes nulls.
	sealed class ResultColumn
	{
		public string Name;
		public int Type;
		public int MaxLength;
		public int Precision;
		public int Scale;
		public bool Nullable = true;
	}

	sealed class StatementResult
	{
		public List<ResultColumn> Columns;
		public List<object[]> Rows;
		public int RowsAffected;
		// The statement's command code when it succeeded with compilation errors, else 0.
		public int CompiledWithErrors;
	}

	sealed class SqlRunner : IDisposable
	{
		public const int VARCHAR2 = 1, NUMBER = 2, DATE = 12, RAW = 23, CHAR = 96, CLOB = 112, BLOB = 113;

		readonly SqliteConnection db;
		readonly string user;
		SqliteTransaction transaction;
		bool autoCommit = true;
		PlSql code;

		public string User
		{
			get { return user; }
		}

		// The code's tables take part in the session's transaction like any other.
		public void BeginIfManual()
		{
			if (!autoCommit && transaction == null)
				transaction = db.BeginTransaction();
		}

		public bool[] RunBlock(string sql, List<object> binds)
		{
			return code.RunBlock(PlSql.NumberBinds(sql), binds);
		}

		public SqlRunner(string file, string user)
		{
			this.user = user.ToUpperInvariant();
			db = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=30");
			db.Open();
			code = new PlSql(this);
			CreateCatalog();
			Run("CREATE TABLE IF NOT EXISTS DUAL (DUMMY VARCHAR2(1))", null);
			using (var count = new SqliteCommand("SELECT COUNT(*) FROM DUAL", db))
			{
				if (Convert.ToInt64(count.ExecuteScalar(), CultureInfo.InvariantCulture) == 0)
					Run("INSERT INTO DUAL VALUES ('X')", null);
			}
		}

		static SqlRunner()
		{
			SqliteFunction.RegisterFunction(typeof(DecodeFunction));
			SqliteFunction.RegisterFunction(typeof(NvlFunction));
			SqliteFunction.RegisterFunction(typeof(CharsetIdFunction));
			SqliteFunction.RegisterFunction(typeof(CharsetNameFunction));
			SqliteFunction.RegisterFunction(typeof(TypePartFunction));
			SqliteFunction.RegisterFunction(typeof(ToDateFunction));
		}

		// The dictionary views the provider queries, over this database's tables: objects,
		// columns, primary keys (constraint PK_<table>), indexes, views and (no) synonyms.
		void CreateCatalog()
		{
			string owner = "'" + user + "'";
			string tables = "sqlite_master m WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%' AND upper(m.name) <> 'DUAL' AND upper(m.name) NOT LIKE 'STANDIN%'";
			Run("CREATE TEMP VIEW ALL_OBJECTS AS SELECT " + owner + " AS OWNER, upper(m.name) AS OBJECT_NAME, upper(m.type) AS OBJECT_TYPE, " +
				"NULL AS CREATED, NULL AS LAST_DDL_TIME, 'VALID' AS STATUS FROM " + tables, null);
			Run("CREATE TEMP VIEW ALL_TAB_COLUMNS AS SELECT " + owner + " AS OWNER, upper(m.name) AS TABLE_NAME, upper(p.name) AS COLUMN_NAME, " +
				"p.cid + 1 AS COLUMN_ID, length(p.dflt_value) AS DEFAULT_LENGTH, p.dflt_value AS DATA_DEFAULT, " +
				"CASE WHEN p.[notnull] OR p.pk THEN 'N' ELSE 'Y' END AS NULLABLE, TYPE_PART(p.type, 0) AS DATA_TYPE, " +
				"TYPE_PART(p.type, 1) AS CHAR_COL_DECL_LENGTH, " +
				"CASE TYPE_PART(p.type, 0) WHEN 'NUMBER' THEN 22 WHEN 'DATE' THEN 7 ELSE TYPE_PART(p.type, 1) END AS DATA_LENGTH, " +
				"CASE TYPE_PART(p.type, 0) WHEN 'NUMBER' THEN TYPE_PART(p.type, 1) END AS DATA_PRECISION, " +
				"CASE TYPE_PART(p.type, 0) WHEN 'NUMBER' THEN coalesce(TYPE_PART(p.type, 2), CASE WHEN TYPE_PART(p.type, 1) IS NOT NULL THEN 0 END) END AS DATA_SCALE, " +
				"CASE WHEN TYPE_PART(p.type, 0) LIKE '%CHAR%' THEN 'CHAR_CS' END AS CHARACTER_SET_NAME " +
				"FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%' AND upper(m.name) <> 'DUAL' AND upper(m.name) NOT LIKE 'STANDIN%'", null);
			// Foreign keys are FK_<table>_<n> (SQLite's key id), referring to the other table's PK_<table>.
			Run("CREATE TEMP VIEW ALL_CONSTRAINTS AS SELECT DISTINCT " + owner + " AS OWNER, 'PK_' || upper(m.name) AS CONSTRAINT_NAME, 'P' AS CONSTRAINT_TYPE, " +
				"upper(m.name) AS TABLE_NAME, NULL AS R_OWNER, NULL AS R_CONSTRAINT_NAME, NULL AS DELETE_RULE, 'NOT DEFERRABLE' AS \"DEFERRABLE\" " +
				"FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0 " +
				"UNION ALL SELECT DISTINCT " + owner + ", 'FK_' || upper(m.name) || '_' || f.id, 'R', upper(m.name), " + owner + ", 'PK_' || upper(f.[table]), " +
				"upper(f.on_delete), 'NOT DEFERRABLE' FROM sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table'", null);
			Run("CREATE TEMP VIEW ALL_CONS_COLUMNS AS SELECT " + owner + " AS OWNER, 'PK_' || upper(m.name) AS CONSTRAINT_NAME, upper(m.name) AS TABLE_NAME, " +
				"upper(p.name) AS COLUMN_NAME, p.pk AS POSITION FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0 " +
				"UNION ALL SELECT " + owner + ", 'FK_' || upper(m.name) || '_' || f.id, upper(m.name), upper(f.[from]), f.seq + 1 " +
				"FROM sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table'", null);
			// Every index; the primary key's is named as its key, PK_<table>.
			string index = "CASE i.origin WHEN 'pk' THEN 'PK_' || upper(m.name) ELSE upper(i.name) END AS INDEX_NAME, ";
			Run("CREATE TEMP VIEW ALL_INDEXES AS SELECT " + owner + " AS OWNER, " + index + owner + " AS TABLE_OWNER, upper(m.name) AS TABLE_NAME, " +
				"CASE WHEN i.[unique] THEN 'UNIQUE' ELSE 'NONUNIQUE' END AS UNIQUENESS, NULL AS INITIAL_EXTENT FROM sqlite_master m JOIN pragma_index_list(m.name) i WHERE m.type = 'table'", null);
			Run("CREATE TEMP VIEW ALL_IND_COLUMNS AS SELECT " + owner + " AS INDEX_OWNER, " + index + owner + " AS TABLE_OWNER, upper(m.name) AS TABLE_NAME, " +
				"upper(c.name) AS COLUMN_NAME, c.seqno + 1 AS COLUMN_POSITION FROM sqlite_master m JOIN pragma_index_list(m.name) i JOIN pragma_index_info(i.name) c " +
				"WHERE m.type = 'table'", null);
			// A view's text is its query, after the AS of its CREATE VIEW.
			Run("CREATE TEMP VIEW ALL_VIEWS AS SELECT " + owner + " AS OWNER, upper(m.name) AS VIEW_NAME, length(m.sql) - instr(upper(m.sql), ' AS ') - 3 AS TEXT_LENGTH, " +
				"substr(m.sql, instr(upper(m.sql), ' AS ') + 4) AS TEXT FROM sqlite_master m WHERE m.type = 'view' AND m.name NOT LIKE 'sqlite%'", null);
			Run("CREATE TEMP VIEW ALL_SYNONYMS AS SELECT NULL AS OWNER, NULL AS SYNONYM_NAME, NULL AS TABLE_OWNER, NULL AS TABLE_NAME, NULL AS DB_LINK WHERE 0", null);
			Run("CREATE TABLE IF NOT EXISTS STANDIN_CODE (NAME VARCHAR2(128) PRIMARY KEY, KIND VARCHAR2(30), VALID NUMBER(1), TEXT CLOB)", null);
			Run("CREATE TABLE IF NOT EXISTS STANDIN_ARGUMENTS (OBJECT_NAME VARCHAR2(128), POSITION NUMBER(10), ARGUMENT_NAME VARCHAR2(128), DATA_TYPE VARCHAR2(30), IN_OUT VARCHAR2(9))", null);
			Run("CREATE TEMP VIEW ALL_ARGUMENTS AS SELECT " + owner + " AS OWNER, c.rowid AS OBJECT_ID, a.OBJECT_NAME, NULL AS PACKAGE_NAME, NULL AS OVERLOAD, 0 AS DATA_LEVEL, " +
				"a.POSITION, a.POSITION AS SEQUENCE, a.ARGUMENT_NAME, a.DATA_TYPE, a.IN_OUT, NULL AS DATA_LENGTH, NULL AS DATA_PRECISION, NULL AS DATA_SCALE, " +
				"NULL AS TYPE_NAME FROM STANDIN_ARGUMENTS a JOIN STANDIN_CODE c ON c.NAME = a.OBJECT_NAME", null);
						Run("CREATE TEMP VIEW ALL_USERS AS SELECT " + owner + " AS USERNAME, 1 AS USER_ID, NULL AS CREATED", null);
		}

		// Commit mode: on, each statement commits; off, statements join one transaction until
		// commit or rollback.
		public void SetAutoCommit(bool on)
		{
			if (on)
				Commit();
			autoCommit = on;
		}

		public void Commit()
		{
			if (transaction != null)
			{
				transaction.Commit();
				transaction = null;
			}
		}

		public void Rollback()
		{
			if (transaction != null)
			{
				transaction.Rollback();
				transaction = null;
			}
		}

		static readonly Regex AlterSession = new Regex(@"^\s*ALTER\s+SESSION\b", RegexOptions.IgnoreCase);
		static readonly Regex Dml = new Regex(@"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase);
		static readonly Regex Query = new Regex(@"^\s*(\(\s*)*(SELECT|WITH)\b", RegexOptions.IgnoreCase);

		// Runs a statement; a query returns its rows, anything else the rows it changed.
		public StatementResult Execute(string sql, List<object> binds)
		{
			return ExecuteNumbered(PlSql.NumberBinds(sql), binds);
		}

		// A statement whose binds are already numbered :v0, :v1, ... as the values are.
		public StatementResult ExecuteNumbered(string sql, List<object> binds)
		{
			StatementResult created = code.Create(sql);
			if (created != null)
				return created;
			sql = sql.Trim().TrimEnd(';');
			if (AlterSession.IsMatch(sql))
				return new StatementResult();
			if (!autoCommit && transaction == null)
				transaction = db.BeginTransaction();
			try
			{
				string translated = OuterJoins(Translate(sql));
				if (TableRebuild.Run(db, transaction, translated))
					return new StatementResult();
				return Run(translated, binds);
			}
			catch (SqliteException e)
			{
				throw MapError(e);
			}
		}

		StatementResult Run(string sql, List<object> binds)
		{
			using (var command = new SqliteCommand(sql, db, transaction))
			{
				if (binds != null)
				{
					for (int i = 0; i < binds.Count; i++)
						command.Parameters.Add(new SqliteParameter(":v" + i, binds[i] ?? DBNull.Value));
				}
				var result = new StatementResult();
				if (!Query.IsMatch(sql))
				{
					int changed = command.ExecuteNonQuery();
					// Only DML counts rows; SQLite repeats the last DML's count after other statements.
					result.RowsAffected = Dml.IsMatch(sql) ? Math.Max(0, changed) : 0;
					return result;
				}
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					result.Rows = new List<object[]>();
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						reader.GetValues(row);
						result.Rows.Add(row);
					}
					result.Columns = new List<ResultColumn>();
					for (int i = 0; i < reader.FieldCount; i++)
						result.Columns.Add(Describe(reader.GetName(i), reader.GetDataTypeName(i), result.Rows, i));
				}
				return result;
			}
		}

		// The SQL as SQLite takes it: USER and SYSDATE (outside quotes) become values; SYS. and the
		// user's own schema (its tables are this database's) are dropped; a name after a dot is
		// quoted, so a column named like an SQLite keyword (DEFERRABLE) is read.
		string Translate(string sql)
		{
			var sb = new System.Text.StringBuilder();
			bool skipDot = false;
			bool afterDot = false;
			foreach (Match m in Regex.Matches(sql, @"'(?:[^']|'')*'|""[^""]*""|[A-Za-z_][A-Za-z0-9_$#]*|\.|[^'""A-Za-z_.]+"))
			{
				string token = m.Value;
				bool quote = afterDot && char.IsLetter(token[0]);
				afterDot = token == ".";
				bool owner = string.Equals(token, "SYS", StringComparison.OrdinalIgnoreCase) || string.Equals(token, user, StringComparison.OrdinalIgnoreCase) || token == "\"" + user + "\"";
				if (owner && m.Index + token.Length < sql.Length && sql[m.Index + token.Length] == '.')
					skipDot = true;
				else if (skipDot && token == ".")
				{
					skipDot = false;
					afterDot = false;
				}
				else if (quote)
					sb.Append('"').Append(token).Append('"');
				else if (string.Equals(token, "USER", StringComparison.OrdinalIgnoreCase))
					sb.Append("'").Append(user).Append("'");
				else if (string.Equals(token, "SYSDATE", StringComparison.OrdinalIgnoreCase))
					sb.Append("strftime('%Y-%m-%d %H:%M:%S','now','localtime')");
				else
					sb.Append(token);
			}
			// SQLite adds no key to a table it holds: a key added later is its unique index.
			return AddKey.Replace(sb.ToString(), "CREATE UNIQUE INDEX $2 ON $1 $3");
		}

		// Oracle's outer join of a comma join: a table whose columns the WHERE marks (+) is joined
		// LEFT, on the conditions that mark it.
		static readonly Regex CommaJoin = new Regex(@"\bFROM\s+((?:[\w$#.""]+(?:\s+\w+)?\s*,\s*)+[\w$#.""]+(?:\s+\w+)?)\s+WHERE\s+((?:[^()']|'(?:[^']|'')*'|\(\+\))+?)(?=\s*\)|\s*$|\s+(?:ORDER|GROUP)\s+BY\b)", RegexOptions.IgnoreCase);

		static string OuterJoins(string sql)
		{
			return CommaJoin.Replace(sql, m =>
			{
				var conditions = new List<string>(Regex.Split(m.Groups[2].Value.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase));
				var from = new List<string>();
				var joins = new System.Text.StringBuilder();
				foreach (string item in m.Groups[1].Value.Split(','))
				{
					string table = item.Trim();
					string alias = Regex.Escape(table.Substring(table.LastIndexOf(' ') + 1));
					List<string> on = conditions.FindAll(c => Regex.IsMatch(c, @"(?<![\w$#.])" + alias + @"\.[\w$#""]+\s*\(\+\)", RegexOptions.IgnoreCase));
					if (on.Count == 0)
						from.Add(table);
					else
						joins.Append(" LEFT JOIN ").Append(table).Append(" ON ").Append(Regex.Replace(string.Join(" AND ", on), @"\s*\(\+\)", ""));
					conditions.RemoveAll(on.Contains);
				}
				if (joins.Length == 0)
					return m.Value;
				return "FROM " + string.Join(", ", from) + joins + " WHERE " + (conditions.Count > 0 ? string.Join(" AND ", conditions) : "1 = 1");
			});
		}

		static readonly Regex AddKey = new Regex(@"^\s*ALTER\s+TABLE\s+(\S+)\s+ADD\s+CONSTRAINT\s+(\S+)\s+(?:PRIMARY\s+KEY|UNIQUE)\s*(\(.*\))\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		static readonly Regex Sized = new Regex(@"\(\s*(\d+)\s*(?:,\s*(-?\d+)\s*)?\)");

		// The column's server type from its declared type, else from its values (text in the
		// stand-in's date form is a DATE, as an expression over a DATE column gives).
		static ResultColumn Describe(string name, string declared, List<object[]> rows, int ordinal)
		{
			var column = new ResultColumn();
			column.Name = name.ToUpperInvariant();
			string type = (declared ?? "").ToUpperInvariant();
			Match size = Sized.Match(type);
			int first = size.Success ? int.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
			int second = size.Success && size.Groups[2].Success ? int.Parse(size.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
			if (type.Length == 0 || type == "INTEGER" && !size.Success)
			{
				DateTime date;
				foreach (object[] row in rows)
				{
					object value = row[ordinal];
					if (value is long || value is int || value is double || value is decimal)
						type = "NUMBER";
					else if (value is byte[])
						type = "RAW";
					else if (value is string && DateTime.TryParseExact((string)value, OracleValues.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
						type = "DATE";
					else if (value != null && value != DBNull.Value)
						type = "VARCHAR2";
					if (type.Length > 0)
						break;
				}
			}
			if (type.Contains("LOB"))
			{
				// Fetched as a locator; the value is read through LOB operations.
				column.Type = type.Contains("CLOB") ? CLOB : BLOB;
				column.MaxLength = 4000;
			}
			else if (type.Contains("CHAR") || type.Contains("TEXT") || type.Length == 0)
			{
				column.Type = type.StartsWith("CHAR") || type.StartsWith("NCHAR") ? CHAR : VARCHAR2;
				column.MaxLength = first > 0 ? first : 4000;
			}
			else if (type.StartsWith("DATE") || type.StartsWith("TIMESTAMP"))
			{
				column.Type = DATE;
				column.MaxLength = 7;
			}
			else if (type.StartsWith("RAW") || type.Contains("BLOB") || type.Contains("BINARY"))
			{
				column.Type = RAW;
				column.MaxLength = first > 0 ? first : 2000;
			}
			else
			{
				column.Type = NUMBER;
				column.MaxLength = 22;
				column.Precision = first;
				column.Scale = second;
			}
			return column;
		}

		ServerError MapError(SqliteException e)
		{
			string message = e.Message;
			if (message.Contains("no such table"))
				return new ServerError(942, "table or view does not exist");
			if (message.Contains("no such column"))
				return new ServerError(904, "invalid identifier");
			if (message.Contains("no such constraint"))
				return new ServerError(2443, "Cannot drop constraint  - nonexistent constraint");
			if (message.Contains("UNIQUE constraint") || message.Contains("PRIMARY KEY"))
				return new ServerError(1, "unique constraint violated");
			if (message.Contains("NOT NULL constraint"))
				return new ServerError(1400, "cannot insert NULL");
			if (message.Contains("already exists"))
				return new ServerError(955, "name is already used by an existing object");
			if (message.Contains("literal does not match format string"))
				return new ServerError(1861, "literal does not match format string");
			if (message.Contains("database is locked") || message.Contains("busy"))
				return new ServerError(54, "resource busy");
			if (message.Contains("interrupted"))
				return new ServerError(1013, "user requested cancel of current operation");
			return new ServerError(900, "invalid SQL statement: " + message.Replace("\r", " ").Replace("\n", " "));
		}

		// Stops the statement that is running (the client sent a break): the connection's SQLite
		// handle is interrupted (Mono.Data.Sqlite offers this only on a reader that has already
		// started, so it is reached through the connection's own engine object).
		public void Interrupt()
		{
			object engine = typeof(SqliteConnection).GetField("_sql", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(db);
			engine.GetType().GetMethod("Cancel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Invoke(engine, null);
		}

		public void Dispose()
		{
			Rollback();
			db.Dispose();
		}
	}
}
