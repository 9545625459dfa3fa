// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// The catalog the clients read: the catalog procedures they call (sp_tables, sp_columns, sp_pkeys,
// sp_fkeys, sp_statistics, sp_table_privileges, sp_sproc_columns, sp_procedure_params_rowset) and
// the views their queries name (INFORMATION_SCHEMA.COLUMNS, PARAMETERS and ROUTINES; sysobjects,
// sysindexes, sysindexkeys), answered from SQLite's own catalog (sqlite_master and its pragmas) and
// the stand-in's tables of stored procedures (__procedures) and their parameters (__parameters).
// The one owner is dbo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.SqlServer
{
	sealed class SqlCatalog
	{
		public static readonly string[] Procedures = { "sp_tables", "sp_columns", "sp_pkeys", "sp_fkeys", "sp_statistics", "sp_table_privileges",
			"sp_sproc_columns", "sp_procedure_params_rowset" };

		// The database's name: that of its file.
		public const string DatabaseName = "(SELECT replace(replace(file, rtrim(file, replace(file, '/', '')), ''), '.db', '') FROM pragma_database_list WHERE name = 'main')";

		const string Visible = "name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_%' ESCAPE '\\'";

		// The views, made for each connection: TEMP views, which may read the database's own
		// tables. __declared holds the declared types of the columns (C) and procedure parameters
		// (P), __types what the types declare.
		static readonly string[] Views =
		{
			"CREATE TEMP VIEW sysobjects AS SELECT rowid AS id, name, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type, 1 AS uid FROM main.sqlite_master"
				+ " WHERE type IN ('table', 'view') AND " + Visible,
			"CREATE TEMP VIEW sysindexes AS SELECT o.id AS id, i.rowid AS indid, i.name AS name,"
				+ " CASE WHEN (SELECT l.\"unique\" FROM pragma_index_list(o.name) l WHERE l.name = i.name) THEN 2 ELSE 0 END AS status,"
				+ " (SELECT count(*) FROM pragma_index_info(i.name)) AS keycnt FROM sysobjects o, main.sqlite_master i WHERE i.type = 'index' AND i.tbl_name = o.name",
			"CREATE TEMP VIEW sysindexkeys AS SELECT o.id AS id, i.rowid AS indid, k.seqno + 1 AS keyno, k.cid + 1 AS colid"
				+ " FROM sysobjects o, main.sqlite_master i, pragma_index_info(i.name) k WHERE i.type = 'index' AND i.tbl_name = o.name",
			"CREATE TEMP VIEW __declared AS SELECT 'C' AS kind, o.name AS owner, c.cid + 1 AS ordinal, c.name AS name, lower(c.type) AS declared,"
				+ " c.\"notnull\" = 0 AS nullable, c.dflt_value AS def, 0 AS output FROM sysobjects o, pragma_table_info(o.name) c"
				+ " UNION ALL SELECT 'P', procedure, ordinal, name, type, 1, NULL, output FROM main.__parameters",
			"CREATE TEMP VIEW __types AS SELECT *,"
				+ " CASE WHEN data_type LIKE '%char' OR data_type LIKE '%binary' THEN (CASE WHEN size = 2147483647 OR declared LIKE '%(max)' THEN -1 ELSE size END) END AS char_length,"
				+ " CASE WHEN data_type IN ('decimal', 'numeric') THEN ifnull(size, 18) WHEN data_type = 'bigint' THEN 19 WHEN data_type = 'int' THEN 10"
				+ " WHEN data_type = 'smallint' THEN 5 WHEN data_type = 'tinyint' THEN 3 WHEN data_type = 'float' THEN 53 WHEN data_type = 'real' THEN 24"
				+ " WHEN data_type = 'money' THEN 19 WHEN data_type = 'smallmoney' THEN 10 END AS precision,"
				+ " CASE WHEN data_type IN ('decimal', 'numeric') THEN ifnull(second, 0) WHEN data_type IN ('bigint', 'int', 'smallint', 'tinyint') THEN 0"
				+ " WHEN data_type LIKE '%money' THEN 4 END AS scale"
				+ " FROM (SELECT *, trim(substr(declared, 1, instr(declared || '(', '(') - 1)) AS data_type,"
				+ " CASE WHEN instr(declared, '(') > 0 THEN CAST(substr(declared, instr(declared, '(') + 1) AS INTEGER) END AS size,"
				+ " CASE WHEN instr(declared, ',') > 0 THEN CAST(substr(declared, instr(declared, ',') + 1) AS INTEGER) END AS second FROM __declared)",
			"CREATE TEMP VIEW \"INFORMATION_SCHEMA.COLUMNS\" AS SELECT " + DatabaseName + " AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, owner AS TABLE_NAME,"
				+ " name AS COLUMN_NAME, ordinal AS ORDINAL_POSITION, def AS COLUMN_DEFAULT, CASE WHEN nullable THEN 'YES' ELSE 'NO' END AS IS_NULLABLE,"
				+ " data_type AS DATA_TYPE, char_length AS CHARACTER_MAXIMUM_LENGTH, precision AS NUMERIC_PRECISION, scale AS NUMERIC_SCALE FROM __types WHERE kind = 'C'",
			"CREATE TEMP VIEW \"INFORMATION_SCHEMA.PARAMETERS\" AS SELECT " + DatabaseName + " AS SPECIFIC_CATALOG, 'dbo' AS SPECIFIC_SCHEMA, owner AS SPECIFIC_NAME,"
				+ " ordinal AS ORDINAL_POSITION, CASE WHEN output THEN 'INOUT' ELSE 'IN' END AS PARAMETER_MODE, 'NO' AS IS_RESULT, name AS PARAMETER_NAME,"
				+ " data_type AS DATA_TYPE, char_length AS CHARACTER_MAXIMUM_LENGTH, precision AS NUMERIC_PRECISION, scale AS NUMERIC_SCALE FROM __types WHERE kind = 'P'",
			"CREATE TEMP VIEW \"INFORMATION_SCHEMA.ROUTINES\" AS SELECT " + DatabaseName + " AS ROUTINE_CATALOG, 'dbo' AS ROUTINE_SCHEMA, name AS ROUTINE_NAME,"
				+ " 'PROCEDURE' AS ROUTINE_TYPE, 'CREATE PROCEDURE ' || definition AS ROUTINE_DEFINITION FROM main.__procedures",
		};

		// The parameters of the procedures, each with its return value (ordinal 0) first.
		const string ProcedureParameters = "SELECT SPECIFIC_CATALOG, SPECIFIC_SCHEMA, SPECIFIC_NAME, PARAMETER_NAME, ORDINAL_POSITION, PARAMETER_MODE, DATA_TYPE,"
			+ " CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE FROM \"INFORMATION_SCHEMA.PARAMETERS\""
			+ " UNION ALL SELECT ROUTINE_CATALOG, ROUTINE_SCHEMA, ROUTINE_NAME, '@RETURN_VALUE', 0, 'RETURN', 'int', NULL, 10, 0 FROM \"INFORMATION_SCHEMA.ROUTINES\" ORDER BY 3, 5";

		const string TablesLayout = "TABLE_QUALIFIER:nvarchar(128) TABLE_OWNER:nvarchar(128) TABLE_NAME:nvarchar(128) TABLE_TYPE:varchar(32) REMARKS:varchar(254)";

		readonly SqliteConnection db;
		readonly string database;

		public SqlCatalog(SqliteConnection db, string database)
		{
			this.db = db;
			this.database = database;
		}

		public static void CreateViews(SqliteConnection db)
		{
			using (var cmd = db.CreateCommand())
				foreach (string view in Views)
				{
					cmd.CommandText = view;
					cmd.ExecuteNonQuery();
				}
		}

		// The rows of a query, nulls as null.
		List<object[]> Query(string sql, params object[] values)
		{
			var rows = new List<object[]>();
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = sql;
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.Add(new SqliteParameter("@v" + i, values[i]));
				using (var reader = cmd.ExecuteReader())
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
						rows.Add(row);
					}
			}
			return rows;
		}

		// The name a key was given in its table's definition (CONSTRAINT name PRIMARY KEY, FOREIGN
		// KEY or REFERENCES), found by the key's kind and its first column; null where it has none.
		string KeyName(string table, string column, params string[] kinds)
		{
			foreach (object[] d in Query("SELECT sql FROM main.sqlite_master WHERE type = 'table' AND name = @v0", table))
				foreach (string part in SqlEngine.Definitions(((string)d[0]).Substring(((string)d[0]).IndexOf('(') + 1)))
				{
					List<SqlToken> t = SqlTokenizer.Tokenize(part);
					int at = t.FindIndex(x => x.Is("CONSTRAINT"));
					if (at < 0 || at + 2 >= t.Count || !kinds.Any(k => t[at + 2].Is(k)))
						continue;
					int open = t.FindIndex(at, x => x.Is("("));
					string first = at > 0 ? t[0].Text : open > 0 && open + 1 < t.Count ? t[open + 1].Text : null;
					if (string.Equals(first, column, StringComparison.OrdinalIgnoreCase))
						return t[at + 1].Text;
				}
			return null;
		}

		// The name of a table's primary key: as its definition names it, else that of the index
		// SQLite keeps it in (none for a rowid key).
		object PrimaryKeyName(string table)
		{
			object[] key = Query("SELECT name, (SELECT name FROM pragma_index_list(@v0) WHERE origin = 'pk') FROM pragma_table_info(@v0) WHERE pk = 1", table).FirstOrDefault();
			return key == null ? null : KeyName(table, (string)key[0], "PRIMARY") ?? key[1];
		}

		// Runs a catalog procedure on its arguments (by position) and sends its result set.
		public void Run(string name, List<object> a, TdsResponse response, bool inTransaction)
		{
			Func<int, string> arg = i => i < a.Count && a[i] != null ? Convert.ToString(a[i]) : null;
			Func<object, string, bool> like = (value, pattern) => pattern == null || Regex.IsMatch(Convert.ToString(value), "^" + Regex.Replace(pattern,
				@"\[(.)\]|%|_|[^\[%_]+", m => m.Groups[1].Success ? Regex.Escape(m.Groups[1].Value) : m.Value == "%" ? ".*" : m.Value == "_" ? "." : Regex.Escape(m.Value)) + "$",
				RegexOptions.IgnoreCase | RegexOptions.Singleline);
			List<object[]> tables = Query("SELECT name, type FROM sysobjects ORDER BY type, name");
			Func<int, int, IEnumerable<string>> named = (table, owner) => tables.Where(t => (string)t[1] == "U" && like(t[0], arg(table)) && like("dbo", arg(owner))).Select(t => (string)t[0]);
			var rows = new List<object[]>();
			string layout;
			switch (name)
			{
				case "sp_tables":
					if (arg(0) == "" && arg(1) == "%" && arg(2) == "")
					{
						// The ODBC form that lists the owners (schemas): SQLite's databases but temp,
						// main as dbo.
						foreach (object[] d in Query("SELECT name FROM pragma_database_list WHERE name <> 'temp'"))
							rows.Add(new object[] { null, (string)d[0] == "main" ? "dbo" : d[0], null, null, null });
					}
					else
						foreach (object[] t in tables)
						{
							string type = (string)t[1] == "U" ? "TABLE" : "VIEW";
							if (like(t[0], arg(0)) && like("dbo", arg(1)) && (arg(3) == null || arg(3).ToUpperInvariant().Contains("'" + type + "'")))
								rows.Add(new object[] { database, "dbo", t[0], type, null });
						}
					layout = TablesLayout;
					break;
				case "sp_columns":
					// LENGTH and CHAR_OCTET_LENGTH count bytes: two a character for nchar/nvarchar.
					string octets = "CHARACTER_MAXIMUM_LENGTH * (CASE WHEN DATA_TYPE LIKE 'n%char' THEN 2 ELSE 1 END)";
					rows = Query("SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, 0, DATA_TYPE, ifnull(CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION),"
						+ " " + octets + ", NUMERIC_SCALE, 10, IS_NULLABLE = 'YES', NULL, COLUMN_DEFAULT, 0, NULL, " + octets + ", ORDINAL_POSITION,"
						+ " IS_NULLABLE, 0 FROM \"INFORMATION_SCHEMA.COLUMNS\" ORDER BY TABLE_NAME, ORDINAL_POSITION")
						.Where(r => like(r[2], arg(0)) && like(r[1], arg(1)) && like(r[3], arg(3))).ToList();
					layout = "TABLE_QUALIFIER:nvarchar(128) TABLE_OWNER:nvarchar(128) TABLE_NAME:nvarchar(128) COLUMN_NAME:nvarchar(128) DATA_TYPE:smallint TYPE_NAME:nvarchar(128)"
						+ " PRECISION:int LENGTH:int SCALE:smallint RADIX:smallint NULLABLE:smallint REMARKS:varchar(254) COLUMN_DEF:nvarchar(4000) SQL_DATA_TYPE:smallint"
						+ " SQL_DATETIME_SUB:smallint CHAR_OCTET_LENGTH:int ORDINAL_POSITION:int IS_NULLABLE:varchar(254) SS_DATA_TYPE:tinyint";
					break;
				case "sp_pkeys":
					foreach (string t in named(0, 1))
						foreach (object[] c in Query("SELECT name, pk FROM pragma_table_info(@v0) WHERE pk > 0 ORDER BY pk", t))
							rows.Add(new object[] { database, "dbo", t, c[0], c[1], PrimaryKeyName(t) });
					layout = "TABLE_QUALIFIER:nvarchar(128) TABLE_OWNER:nvarchar(128) TABLE_NAME:nvarchar(128) COLUMN_NAME:nvarchar(128) KEY_SEQ:smallint PK_NAME:nvarchar(128)";
					break;
				case "sp_fkeys":
					// The keys of the referencing tables (4th and 5th arguments) on the referenced
					// ones (1st and 2nd), with ODBC's rule codes.
					string[] rules = { "CASCADE", "NO ACTION", "SET NULL", "SET DEFAULT" };
					Func<object, int> rule = r => Array.IndexOf(rules, r) < 0 ? 1 : Array.IndexOf(rules, r);
					foreach (string t in named(3, 4))
						foreach (object[] k in Query("SELECT f.\"table\", ifnull(f.\"to\", (SELECT name FROM pragma_table_info(f.\"table\") WHERE pk = f.seq + 1)), f.\"from\", f.seq + 1,"
							+ " upper(f.on_update), upper(f.on_delete), (SELECT g.\"from\" FROM pragma_foreign_key_list(@v0) g WHERE g.id = f.id AND g.seq = 0)"
							+ " FROM pragma_foreign_key_list(@v0) f ORDER BY f.id, f.seq", t))
							if (like(k[0], arg(0)) && like("dbo", arg(1)))
								rows.Add(new object[] { database, "dbo", k[0], k[1], database, "dbo", t, k[2], k[3], rule(k[4]), rule(k[5]),
									KeyName(t, (string)k[6], "FOREIGN", "REFERENCES"), PrimaryKeyName((string)k[0]), 7 });
					layout = "PKTABLE_QUALIFIER:nvarchar(128) PKTABLE_OWNER:nvarchar(128) PKTABLE_NAME:nvarchar(128) PKCOLUMN_NAME:nvarchar(128) FKTABLE_QUALIFIER:nvarchar(128)"
						+ " FKTABLE_OWNER:nvarchar(128) FKTABLE_NAME:nvarchar(128) FKCOLUMN_NAME:nvarchar(128) KEY_SEQ:smallint UPDATE_RULE:smallint DELETE_RULE:smallint"
						+ " FK_NAME:nvarchar(128) PK_NAME:nvarchar(128) DEFERRABILITY:smallint";
					break;
				case "sp_statistics":
					// Each column of each index (4th argument: index names; 5th 'Y': unique ones
					// only); SQLite's indexes are neither clustered nor hashed (type 3). The index of
					// a primary key or UNIQUE constraint bears the constraint's name.
					foreach (string t in named(0, 1))
						foreach (object[] x in Query("SELECT l.name, l.\"unique\", k.seqno + 1, k.name, CASE WHEN k.\"desc\" THEN 'D' ELSE 'A' END, l.origin,"
							+ " (SELECT f.name FROM pragma_index_info(l.name) f WHERE f.seqno = 0) FROM pragma_index_list(@v0) l, pragma_index_xinfo(l.name) k WHERE k.key ORDER BY l.name, k.seqno", t))
						{
							object index = (string)x[5] == "pk" ? PrimaryKeyName(t) : (string)x[5] == "u" ? KeyName(t, (string)x[6], "UNIQUE") ?? x[0] : x[0];
							if (like(index, arg(3)) && (Convert.ToInt64(x[1]) != 0 || !string.Equals(arg(4), "Y", StringComparison.OrdinalIgnoreCase)))
								rows.Add(new object[] { database, "dbo", t, Convert.ToInt64(x[1]) != 0 ? 0 : 1, t, index, 3, x[2], x[3], x[4], null, null, null });
						}
					layout = "TABLE_QUALIFIER:nvarchar(128) TABLE_OWNER:nvarchar(128) TABLE_NAME:nvarchar(128) NON_UNIQUE:smallint INDEX_QUALIFIER:nvarchar(128)"
						+ " INDEX_NAME:nvarchar(128) TYPE:smallint SEQ_IN_INDEX:smallint COLUMN_NAME:nvarchar(128) COLLATION:char(1) CARDINALITY:int PAGES:int FILTER_CONDITION:varchar(128)";
					break;
				case "sp_table_privileges":
					// Nothing is granted here: the owner holds every privilege on its tables.
					foreach (string t in named(0, 1))
						foreach (string privilege in new[] { "DELETE", "INSERT", "REFERENCES", "SELECT", "UPDATE" })
							rows.Add(new object[] { database, "dbo", t, "dbo", "dbo", privilege, "YES" });
					layout = "TABLE_QUALIFIER:nvarchar(128) TABLE_OWNER:nvarchar(128) TABLE_NAME:nvarchar(128) GRANTOR:nvarchar(128) GRANTEE:nvarchar(128)"
						+ " PRIVILEGE:varchar(32) IS_GRANTABLE:varchar(3)";
					break;
				case "sp_sproc_columns":
					// ODBC's column types: 1 input, 2 input/output, 5 return value.
					foreach (object[] p in Query(ProcedureParameters))
						if (like(p[2], arg(0)) && like(p[1], arg(1)) && like(p[3], arg(3)))
							rows.Add(new object[] { p[0], p[1], p[2], p[3], (string)p[5] == "IN" ? 1 : (string)p[5] == "INOUT" ? 2 : 5, 0, p[6], p[7] ?? p[8], p[7], p[9], 10,
								1, null, null, 0, null, p[7], p[4], "YES", 0 });
					layout = "PROCEDURE_QUALIFIER:nvarchar(128) PROCEDURE_OWNER:nvarchar(128) PROCEDURE_NAME:nvarchar(134) COLUMN_NAME:nvarchar(128) COLUMN_TYPE:smallint"
						+ " DATA_TYPE:smallint TYPE_NAME:nvarchar(128) PRECISION:int LENGTH:int SCALE:smallint RADIX:smallint NULLABLE:smallint REMARKS:varchar(254)"
						+ " COLUMN_DEF:nvarchar(4000) SQL_DATA_TYPE:smallint SQL_DATETIME_SUB:smallint CHAR_OCTET_LENGTH:int ORDINAL_POSITION:int IS_NULLABLE:varchar(254) SS_DATA_TYPE:tinyint";
					break;
				default:
					// sp_procedure_params_rowset @procedure_name: OLE DB's parameter types 1 input,
					// 2 input/output, 4 return value.
					string procedure = arg(0) == null ? null : arg(0).Substring(arg(0).LastIndexOf('.') + 1).Trim('[', ']');
					foreach (object[] p in Query(ProcedureParameters))
						if (string.Equals((string)p[2], procedure, StringComparison.OrdinalIgnoreCase))
							rows.Add(new object[] { p[0], p[1], p[2], p[3], p[4], (string)p[5] == "IN" ? 1 : (string)p[5] == "INOUT" ? 2 : 4, false, null, true, 0,
								p[7], p[7], p[8], p[9], null, p[6] });
					layout = "PROCEDURE_CATALOG:nvarchar(128) PROCEDURE_SCHEMA:nvarchar(128) PROCEDURE_NAME:nvarchar(128) PARAMETER_NAME:nvarchar(128) ORDINAL_POSITION:smallint"
						+ " PARAMETER_TYPE:smallint PARAMETER_HASDEFAULT:bit PARAMETER_DEFAULT:nvarchar(255) IS_NULLABLE:bit DATA_TYPE:smallint CHARACTER_MAXIMUM_LENGTH:int"
						+ " CHARACTER_OCTET_LENGTH:int NUMERIC_PRECISION:smallint NUMERIC_SCALE:smallint DESCRIPTION:nvarchar(255) TYPE_NAME:nvarchar(128)";
					break;
			}
			string[] columns = layout.Split(' ');
			response.ResultSet(columns.Select((c, i) => TdsColumn.For(c.Split(':')[0], c.Split(':')[1], rows.Select(r => r[i]))).ToList(), rows);
			response.StatementDone(TdsResponse.CmdSelect, rows.Count, inTransaction);
		}
	}
}
