// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): the DB2 catalog views the provider's
// catalog queries read (SYSCAT.SCHEMATA, TABLES, COLUMNS, VIEWS, INDEXES, INDEXCOLUSE, KEYCOLUSE,
// TABCONST, REFERENCES, TABAUTH, DBAUTH, PROCEDURES, PROCPARMS, FUNCTIONS, FUNCPARMS, TRIGGERS and SYSIBM.SYSDUMMY1), made as
// temporary SQLite views over SQLite's own catalog (sqlite_master and its pragmas) and the
// stand-in's procedures (Procedures), and the DB2 forms of a statement SQLite doesn't know
// turned into SQLite's: SYSCAT.X and SYSIBM.X become SYSCAT_X and SYSIBM_X, the CURRENT SQLID
// register the session's user, CURRENT PATH the system schemas and the user's, VALUE(
// COALESCE(, CLOB(n) CLOB and BLOB(n) BLOB (n in bytes or with DB2's K, M, G), C.DEFAULT a quoted column, and a trailing FOR READ ONLY / FOR FETCH
// ONLY / WITH UR is dropped, as is the user's schema before a name. The tables belong to the
// schema named after the user who opened the database (DB2's default schema), who holds every
// privilege on them. A described column's base table and column and whether it is a key
// (SQLite's column metadata) go in its SQLDXGRP; a column the select list casts (CAST (... AS
// type) AS name) is described as that type, which SQLite doesn't keep for an expression.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.DB2
{
	static class CatalogViews
	{
		// A declared type (e.g. "varchar(20)", "DECIMAL(6,2)") in the named column: its name,
		// length (4 for an integer, 0 when none is given), scale and code page (UTF-8 for text).
		static string TypeName(string type)
		{
			return "upper(trim(substr(" + type + ", 1, instr(" + type + " || '(', '(') - 1)))";
		}

		static string TypeDetails(string type)
		{
			return " CASE WHEN instr(" + type + ", '(') > 0 THEN CAST(substr(" + type + ", instr(" + type + ", '(') + 1) AS INTEGER)"
				+ " WHEN " + TypeName(type) + " LIKE '%INT%' THEN 4 ELSE 0 END AS LENGTH,"
				+ " CASE WHEN instr(" + type + ", ',') > 0 THEN CAST(substr(" + type + ", instr(" + type + ", ',') + 1) AS INTEGER) ELSE 0 END AS SCALE,"
				+ " CASE WHEN " + TypeName(type) + " LIKE '%CHAR%' OR " + TypeName(type) + " = 'CLOB' THEN 1208 ELSE 0 END AS CODEPAGE";
		}

		static readonly string[] Views =
		{
			"CREATE TEMP TABLE STANDIN_USER (NAME VARCHAR(128))",
			"INSERT INTO STANDIN_USER VALUES (upper(@user))",
			"CREATE TEMP VIEW SYSIBM_SYSDUMMY1 AS SELECT 'Y' AS IBMREQD",
			"CREATE TEMP VIEW SYSCAT_DBAUTH AS SELECT (SELECT NAME FROM STANDIN_USER) AS GRANTEE, 'U' AS GRANTEETYPE, 'Y' AS DBADMAUTH",
			"CREATE TEMP VIEW SYSCAT_TABLES AS SELECT (SELECT NAME FROM STANDIN_USER) AS TABSCHEMA, m.name AS TABNAME,"
				+ " CASE m.type WHEN 'view' THEN 'V' ELSE 'T' END AS TYPE, NULL AS REMARKS,"
				+ " NULL AS BASE_TABSCHEMA, NULL AS BASE_TABNAME, NULL AS CREATE_TIME"
				+ " FROM main.sqlite_master m WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%' AND m.name NOT LIKE 'STANDIN%'",
			"CREATE TEMP VIEW SYSCAT_VIEWS AS SELECT (SELECT NAME FROM STANDIN_USER) AS VIEWSCHEMA, m.name AS VIEWNAME,"
				+ " m.sql AS TEXT, 'N' AS VIEWCHECK, 'Y' AS READONLY FROM main.sqlite_master m WHERE m.type = 'view'",
			"CREATE TEMP VIEW SYSCAT_TABAUTH AS SELECT 'SYSIBM' AS GRANTOR, (SELECT NAME FROM STANDIN_USER) AS GRANTEE, 'U' AS GRANTEETYPE,"
				+ " TABSCHEMA, TABNAME, 'Y' AS SELECTAUTH, 'Y' AS INSERTAUTH, 'Y' AS UPDATEAUTH, 'Y' AS DELETEAUTH, 'Y' AS REFAUTH FROM SYSCAT_TABLES",
			"CREATE TEMP VIEW SYSCAT_COLUMNS AS SELECT t.TABSCHEMA AS TABSCHEMA, t.TABNAME AS TABNAME,"
				+ " p.name AS COLNAME, p.cid AS COLNO, " + TypeName("p.type") + " AS TYPENAME," + TypeDetails("p.type") + ","
				+ " CASE WHEN p.\"notnull\" THEN 'N' ELSE 'Y' END AS NULLS, p.dflt_value AS \"DEFAULT\", NULL AS REMARKS"
				+ " FROM SYSCAT_TABLES t, pragma_table_info(t.TABNAME) p",
			// SQLite's indexes (a unique constraint's too) and, as an index of its own named
			// PK_<table>, each table's primary key (SQLite keeps no index for an INTEGER one).
			"CREATE TEMP VIEW SYSCAT_INDEXES AS SELECT t.TABSCHEMA AS TABSCHEMA, t.TABNAME AS TABNAME, t.TABSCHEMA AS INDSCHEMA,"
				+ " il.name AS INDNAME, CASE WHEN il.\"unique\" THEN 'U' ELSE 'D' END AS UNIQUERULE, 'REG' AS INDEXTYPE"
				+ " FROM SYSCAT_TABLES t, pragma_index_list(t.TABNAME) il WHERE il.origin <> 'pk'"
				+ " UNION SELECT t.TABSCHEMA, t.TABNAME, t.TABSCHEMA, 'PK_' || t.TABNAME, 'P', 'REG'"
				+ " FROM SYSCAT_TABLES t, pragma_table_info(t.TABNAME) p WHERE p.pk > 0",
			"CREATE TEMP VIEW SYSCAT_INDEXCOLUSE AS SELECT t.TABSCHEMA AS INDSCHEMA, il.name AS INDNAME, ix.name AS COLNAME,"
				+ " ix.seqno + 1 AS COLSEQ, CASE WHEN ix.\"desc\" THEN 'D' ELSE 'A' END AS COLORDER"
				+ " FROM SYSCAT_TABLES t, pragma_index_list(t.TABNAME) il, pragma_index_xinfo(il.name) ix"
				+ " WHERE il.origin <> 'pk' AND ix.key = 1"
				+ " UNION SELECT TABSCHEMA, CONSTNAME, COLNAME, COLSEQ, 'A' FROM SYSCAT_KEYCOLUSE WHERE CONSTNAME = 'PK_' || TABNAME",
			// The key columns: of each primary key, and of each foreign key (FK_<table>_<n>).
			"CREATE TEMP VIEW SYSCAT_KEYCOLUSE AS SELECT t.TABSCHEMA AS TABSCHEMA, t.TABNAME AS TABNAME, p.name AS COLNAME,"
				+ " p.pk AS COLSEQ, 'PK_' || t.TABNAME AS CONSTNAME FROM SYSCAT_TABLES t, pragma_table_info(t.TABNAME) p WHERE p.pk > 0"
				+ " UNION SELECT t.TABSCHEMA, t.TABNAME, f.\"from\", f.seq + 1, 'FK_' || t.TABNAME || '_' || f.id"
				+ " FROM SYSCAT_TABLES t, pragma_foreign_key_list(t.TABNAME) f",
			"CREATE TEMP VIEW SYSCAT_TABCONST AS SELECT DISTINCT TABSCHEMA, TABNAME, CONSTNAME,"
				+ " CASE WHEN CONSTNAME = 'PK_' || TABNAME THEN 'P' ELSE 'F' END AS TYPE FROM SYSCAT_KEYCOLUSE",
			"CREATE TEMP VIEW SYSCAT_REFERENCES AS SELECT DISTINCT t.TABSCHEMA AS TABSCHEMA, t.TABNAME AS TABNAME,"
				+ " 'FK_' || t.TABNAME || '_' || f.id AS CONSTNAME, t.TABSCHEMA AS REFTABSCHEMA, f.\"table\" AS REFTABNAME,"
				+ " 'PK_' || f.\"table\" AS REFKEYNAME,"
				+ " CASE f.on_delete WHEN 'CASCADE' THEN 'C' WHEN 'SET NULL' THEN 'N' ELSE 'A' END AS DELETERULE"
				+ " FROM SYSCAT_TABLES t, pragma_foreign_key_list(t.TABNAME) f",
			// SQLite's triggers: time and event read from the statement's head (up to ON <table>),
			// BEFORE when no time is given; SQLite has row triggers only.
			"CREATE TEMP VIEW SYSCAT_TRIGGERS AS SELECT (SELECT NAME FROM STANDIN_USER) AS TABSCHEMA, t.tbl_name AS TABNAME,"
				+ " (SELECT NAME FROM STANDIN_USER) AS TRIGSCHEMA, t.name AS TRIGNAME,"
				+ " CASE WHEN t.head LIKE '% INSTEAD %' THEN 'I' WHEN t.head LIKE '% AFTER %' THEN 'A' ELSE 'B' END AS TRIGTIME,"
				+ " CASE WHEN t.head LIKE '% INSERT %' THEN 'I' WHEN t.head LIKE '% DELETE %' THEN 'D' ELSE 'U' END AS TRIGEVENT,"
				+ " 'R' AS GRANULARITY FROM (SELECT m.name, m.tbl_name, substr(m.flat, 1, instr(m.flat, ' ON ')) AS head"
				+ " FROM (SELECT name, tbl_name, upper(replace(replace(replace(sql, char(9), ' '), char(10), ' '), char(13), ' ')) AS flat"
				+ " FROM main.sqlite_master WHERE type = 'trigger') m) t",
			"CREATE TEMP VIEW SYSCAT_SCHEMATA AS SELECT NAME AS SCHEMANAME, NAME AS OWNER, NAME AS DEFINER FROM STANDIN_USER",
			// The procedures the stand-in keeps (Procedures), in the user's schema.
			"CREATE TEMP VIEW SYSCAT_PROCEDURES AS SELECT (SELECT NAME FROM STANDIN_USER) AS PROCSCHEMA, upper(NAME) AS PROCNAME,"
				+ " 'SQL' AS LANGUAGE, BODY AS TEXT, NULL AS REMARKS, upper(NAME) AS SPECIFICNAME, 'SQL' AS PARM_STYLE FROM main.STANDIN_PROCEDURES",
			// No functions (nor their parameters): SQLite's are its own built-ins.
			"CREATE TEMP VIEW SYSCAT_FUNCTIONS AS SELECT NULL AS FUNCSCHEMA, NULL AS FUNCNAME, NULL AS LANGUAGE, NULL AS BODY,"
				+ " NULL AS REMARKS, NULL AS SPECIFICNAME, NULL AS PARM_STYLE, NULL AS TYPE WHERE 0",
			"CREATE TEMP VIEW SYSCAT_FUNCPARMS AS SELECT NULL AS FUNCSCHEMA, NULL AS FUNCNAME, NULL AS SPECIFICNAME, NULL AS PARMNAME,"
				+ " NULL AS ORDINAL, NULL AS TYPENAME, NULL AS LENGTH, NULL AS SCALE, NULL AS CODEPAGE WHERE 0",
			"CREATE TEMP VIEW SYSCAT_PROCPARMS AS SELECT (SELECT NAME FROM STANDIN_USER) AS PROCSCHEMA, upper(p.PROCEDURE) AS PROCNAME,"
				+ " upper(p.PROCEDURE) AS SPECIFICNAME, p.NAME AS PARMNAME, p.ORDINAL AS ORDINAL, upper(p.MODE) AS PARM_MODE, NULL AS TYPEID, NULL AS SOURCETYPEID,"
				+ " 'Y' AS NULLS, " + TypeName("p.TYPE") + " AS TYPENAME," + TypeDetails("p.TYPE")
				+ " FROM main.STANDIN_PROCEDURE_PARAMETERS p",
		};

		// Made on the connection when the user opens the database.
		internal static void Create(SqliteConnection db, string user)
		{
			foreach (string view in Views)
			{
				using (SqliteCommand command = new SqliteCommand(view, db))
				{
					command.Parameters.AddWithValue("@user", user ?? "");
					command.ExecuteNonQuery();
				}
			}
		}

		internal static string Rewrite(string sql, string user)
		{
			// A name qualified by the user's schema (the only one there is) names a table of the database.
			if (!String.IsNullOrEmpty(user))
				sql = Regex.Replace(sql, "(\"" + Regex.Escape(user.ToUpperInvariant()) + "\"|\\b" + Regex.Escape(user) + ")\\s*\\.\\s*(?=[\"\\w])", "", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\b(SYSCAT|SYSIBM)\.(\w+)", "$1_$2", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bCURRENT\s+SQLID\b", "(SELECT GRANTEE FROM SYSCAT_DBAUTH)", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bCURRENT[_ ]PATH\b", "('\"SYSIBM\",\"SYSFUN\",\"SYSPROC\",\"' || (SELECT NAME FROM STANDIN_USER) || '\"')", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bVALUE\s*\(", "COALESCE(", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\b([BC]LOB)\s*\(\s*\d+\s*[KMG]?\s*\)", "$1", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\b(\w+)\.DEFAULT\b", "$1.\"DEFAULT\"", RegexOptions.IgnoreCase);
			// DB2's timestamp literal as SQLite keeps a timestamp ('yyyy-MM-dd HH:mm:ss.FFFFFFF', as a parameter's is stored).
			sql = Regex.Replace(sql, @"'(\d{4}-\d\d-\d\d-\d\d\.\d\d\.\d\d(\.\d{1,6})?)'", m =>
			{
				DateTime at;
				return DateTime.TryParseExact(m.Groups[1].Value, "yyyy-MM-dd-HH.mm.ss.FFFFFF", CultureInfo.InvariantCulture, DateTimeStyles.None, out at)
					? "'" + at.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'" : m.Value;
			});
			sql = WithoutRowid(sql);
			return Regex.Replace(sql, @"\s+FOR\s+(READ|FETCH)\s+ONLY(\s+WITH\s+UR)?\s*$|\s+WITH\s+UR\s*$", "", RegexOptions.IgnoreCase);
		}

		// The base table, base column, key flag ("1") and nullable flag ("1") of each of the
		// statement's first count columns; nulls for an expression, or where SQLite can't tell. Asking runs the statement
		// (SQLite steps it once), so it runs in a savepoint that is rolled back.
		internal static string[][] BaseColumns(SqliteCommand statement, int count)
		{
			var bases = new string[count][];
			Run(statement, "SAVEPOINT base_columns");
			try
			{
				using (SqliteDataReader reader = statement.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
				{
					DataTable schema = reader.GetSchemaTable();
					for (int i = 0; i < count && i < schema.Rows.Count; i++)
					{
						DataRow row = schema.Rows[i];
						bases[i] = new[] { row["BaseTableName"] as string, row["BaseColumnName"] as string, true.Equals(row["IsKey"]) ? "1" : "0", true.Equals(row["AllowDBNull"]) ? "1" : "0" };
					}
				}
			}
			catch (SqliteException)
			{
			}
			finally
			{
				Run(statement, "ROLLBACK TO base_columns");
				Run(statement, "RELEASE base_columns");
				statement.Dispose();
			}
			return bases;
		}

		static void Run(SqliteCommand on, string sql)
		{
			using (SqliteCommand command = new SqliteCommand(sql, on.Connection, on.Transaction))
				command.ExecuteNonQuery();
		}

		// SQLDXGRP: key member, updatable, generated and parameter status (x86 order), then
		// big-endian an empty RDB name, correlation name, the base table, no schema (SQLite's
		// tables have none a statement may name) and the base column; null for an expression.
		internal static void ExtendedDescription(DdmWriter reply, string[] columnBase)
		{
			if (columnBase == null || columnBase[0] == null)
			{
				reply.Byte(0xFF);
				return;
			}
			reply.Byte(0);
			reply.Bytes(BitConverter.GetBytes((short)(columnBase[2] == "1" ? 1 : 0)));
			reply.Bytes(BitConverter.GetBytes((short)1));
			reply.Bytes(BitConverter.GetBytes((short)0));
			reply.Bytes(BitConverter.GetBytes((short)0));
			reply.Short(0);
			foreach (string name in new[] { "", columnBase[0], "", columnBase[1] })
			{
				byte[] bytes = Encoding.UTF8.GetBytes(name);
				reply.Short(bytes.Length);
				reply.Bytes(bytes);
				reply.Short(0);
			}
		}

		static readonly Regex KeyedTable = new Regex(@"^\s*CREATE\s+TABLE\b.*\bPRIMARY\s+KEY\b.*\)(?=\s*$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		// A CREATE TABLE with a key makes a table without a rowid: SQLite would make an INTEGER
		// key the rowid and number a NULL given for it.
		internal static string WithoutRowid(string sql)
		{
			return KeyedTable.Replace(sql, "$0 WITHOUT ROWID");
		}

		static readonly Regex Cast = new Regex(@"\bCAST\s*\((?:[^()]|\((?<d>)|\)(?<-d>))*?(?(d)(?!))\s+AS\s+(?<type>\w+)\s*(\([^()]*\))?\s*\)\s*AS\s+""?(?<name>\w+)""?",
			RegexOptions.IgnoreCase);

		// Each column the statement's select list names after a cast gets the cast's type.
		internal static void ApplyCasts(string sql, List<ColumnType> columns)
		{
			foreach (Match match in Cast.Matches(sql))
			{
				for (int i = 0; i < columns.Count; i++)
				{
					if (string.Equals(columns[i].Name, match.Groups["name"].Value, StringComparison.OrdinalIgnoreCase))
						columns[i] = ColumnType.Of(match.Groups["type"].Value, columns[i].Name, null);
				}
			}
		}
	}
}
