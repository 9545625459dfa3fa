// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): the DB2 catalog views the provider's
// schema queries read (SYSCAT.TABLES, SYSCAT.COLUMNS, SYSCAT.TABAUTH, SYSCAT.DBAUTH), made as
// temporary SQLite views over SQLite's own catalog (sqlite_master, pragma_table_info), and the
// DB2 forms of a statement SQLite doesn't know turned into SQLite's: SYSCAT.X becomes SYSCAT_X,
// the CURRENT SQLID register the session's user, C.DEFAULT a quoted column, and a trailing
// FOR READ ONLY / WITH UR is dropped. The tables belong to the schema named after the user who
// opened the database (DB2's default schema), who holds every privilege on them. A described
// column's base table and column and whether it is a key (SQLite's column metadata) go in its
// SQLDXGRP.
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.DB2
{
	static class CatalogViews
	{
		const string DeclaredType = "upper(trim(substr(p.type, 1, instr(p.type || '(', '(') - 1)))";

		static readonly string[] Views =
		{
			"CREATE TEMP TABLE STANDIN_USER (NAME VARCHAR(128))",
			"INSERT INTO STANDIN_USER VALUES (upper(@user))",
			"CREATE TEMP VIEW SYSCAT_DBAUTH AS SELECT (SELECT NAME FROM STANDIN_USER) AS GRANTEE, 'U' AS GRANTEETYPE, 'Y' AS DBADMAUTH",
			"CREATE TEMP VIEW SYSCAT_TABLES AS SELECT (SELECT NAME FROM STANDIN_USER) AS TABSCHEMA, m.name AS TABNAME,"
				+ " CASE m.type WHEN 'view' THEN 'V' ELSE 'T' END AS TYPE, NULL AS REMARKS,"
				+ " NULL AS BASE_TABSCHEMA, NULL AS BASE_TABNAME"
				+ " FROM main.sqlite_master m WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%'",
			"CREATE TEMP VIEW SYSCAT_TABAUTH AS SELECT (SELECT NAME FROM STANDIN_USER) AS GRANTEE, 'U' AS GRANTEETYPE,"
				+ " TABSCHEMA, TABNAME, 'Y' AS SELECTAUTH FROM SYSCAT_TABLES",
			"CREATE TEMP VIEW SYSCAT_COLUMNS AS SELECT t.TABSCHEMA AS TABSCHEMA, t.TABNAME AS TABNAME,"
				+ " p.name AS COLNAME, p.cid AS COLNO, " + DeclaredType + " AS TYPENAME,"
				+ " CASE WHEN instr(p.type, '(') > 0 THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER)"
				+ " WHEN " + DeclaredType + " LIKE '%INT%' THEN 4 ELSE 0 END AS LENGTH,"
				+ " CASE WHEN instr(p.type, ',') > 0 THEN CAST(substr(p.type, instr(p.type, ',') + 1) AS INTEGER) ELSE 0 END AS SCALE,"
				+ " CASE WHEN p.\"notnull\" THEN 'N' ELSE 'Y' END AS NULLS, p.dflt_value AS \"DEFAULT\","
				+ " CASE WHEN " + DeclaredType + " LIKE '%CHAR%' OR " + DeclaredType + " = 'CLOB' THEN 1208 ELSE 0 END AS CODEPAGE,"
				+ " NULL AS REMARKS"
				+ " FROM SYSCAT_TABLES t, pragma_table_info(t.TABNAME) p",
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

		internal static string Rewrite(string sql)
		{
			sql = Regex.Replace(sql, @"\bSYSCAT\.(\w+)", "SYSCAT_$1", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bCURRENT\s+SQLID\b", "(SELECT GRANTEE FROM SYSCAT_DBAUTH)", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\b(\w+)\.DEFAULT\b", "$1.\"DEFAULT\"", RegexOptions.IgnoreCase);
			return Regex.Replace(sql, @"\s+FOR\s+READ\s+ONLY(\s+WITH\s+UR)?\s*$|\s+WITH\s+UR\s*$", "", RegexOptions.IgnoreCase);
		}

		// The base table, base column and key flag ("1") of each of the statement's first count
		// columns; nulls for an expression, or where SQLite can't tell. Asking runs the statement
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
						bases[i] = new[] { row["BaseTableName"] as string, row["BaseColumnName"] as string, true.Equals(row["IsKey"]) ? "1" : "0" };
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
	}
}
