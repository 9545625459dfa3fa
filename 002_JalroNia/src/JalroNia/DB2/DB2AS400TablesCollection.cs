/*
 * Builds the SQL for the AS400 tables collection from SYSIBM.SQLTABLES. Each BASE TABLE or VIEW
 * row gets a computed type of TABLE, SYSTEM TABLE, VIEW or SYSTEM VIEW, based on its name and
 * schema. Restriction 0 is mapped to the TABLE_SCHEM column. Restriction 2, the type, is kept out
 * of the generic column mapping and instead bound as a positional parameter against the computed
 * type. The type filter and its parameter are added before the text from BuildWhereClause, and the
 * result is sorted by computed type, schema and name.
 */
using System.Data.Common;

using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	internal class DB2AS400TablesCollection : DB2TablesCollection
	{
		internal DB2AS400TablesCollection() {}

		/// <summary>
		/// Maps a restriction index to the column it filters, or to null. Index 0 filters on
		/// TABLE_SCHEM. Index 2 returns null because the type filter is written by CommandText
		/// against the computed type, not a raw column. Every other index, such as 1, uses the base
		/// mapping unchanged.
		/// </summary>
		protected override string GetRestrictionColumnName(int restrictionIndex)
		{
			switch(restrictionIndex)
			{
				case 0:
					return "TABLE_SCHEM";
				case 2:
					return null; // we get table type externally, not from SQLTables
				default:
					return base.GetRestrictionColumnName(restrictionIndex);
			}
		}

		/// <summary>
		/// Builds the full query text and, when a type restriction is present, adds its parameter
		/// to Query.Command as a side effect. Some examples of the classification: a BASE TABLE
		/// named SYSDUMMY in schema MYLIB becomes SYSTEM TABLE because the name starts with SYS;
		/// ORDERS in QGPL becomes TABLE; ORDERS in QSYS becomes SYSTEM TABLE; ORDERS in MYLIB stays
		/// TABLE. Materialized query tables are always excluded, and every later fragment begins
		/// with AND or ORDER BY after this WHERE.
		/// </summary>
		protected override string CommandText { get
		{
			// The TABLE_TYPE CASE appears three times: in the select list, in the type filter and
			// in ORDER BY. All three must stay identical, or filtering and sorting will disagree
			// with the returned type. The rule order matters: a name starting with SYS is classed
			// as system first; then the general-purpose user library QGPL is a user library before
			// any other schema starting with Q is classed as system.
			string SQL = "SELECT "
                + "  TABLE_SCHEM, "
                + "  TABLE_NAME, "
                + "  (CASE "
                + "    WHEN TABLE_TYPE = 'BASE TABLE' THEN "
                + "      (CASE "
                + "        WHEN LEFT(TABLE_NAME, 3) = 'SYS' THEN 'SYSTEM TABLE' "
                + "        WHEN TABLE_SCHEM = 'QGPL' THEN 'TABLE' "
                + "        WHEN LEFT(TABLE_SCHEM, 1) = 'Q' THEN 'SYSTEM TABLE' "
                + "        WHEN TABLE_SCHEM IN ('SYSCAT', 'SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION') THEN 'SYSTEM TABLE' "
                + "        ELSE 'TABLE' "
                + "      END) "
                + "    WHEN TABLE_TYPE = 'VIEW' THEN "
                + "      (CASE "
                + "        WHEN LEFT(TABLE_NAME, 3) = 'SYS' THEN 'SYSTEM VIEW' "
                + "        WHEN TABLE_SCHEM = 'QGPL' THEN 'VIEW' "
                + "        WHEN LEFT(TABLE_SCHEM, 1) = 'Q' THEN 'SYSTEM VIEW' "
                + "        WHEN TABLE_SCHEM IN ('SYSCAT', 'SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION') THEN 'SYSTEM VIEW' "
                + "        ELSE 'VIEW' "
                + "      END)"
                + "    ELSE TABLE_TYPE "
                + "  END) as TABLE_TYPE, "
                + "  CAST (NULL as VARCHAR(128)) as \"DESCRIPTION\" "
                + "FROM "
                + "  SYSIBM.SQLTABLES "
                + "WHERE "
                + "  (TABLE_TYPE != 'MATERIALIZED QUERY TABLE') ";

			// filter on the computed table type through a parameter
			if(HasRestriction(2))
			{
				// The "=?" compares the computed type, not the raw TABLE_TYPE. A restriction of
				// TABLE therefore matches only user base tables, and BASE TABLE matches no base
				// table, since no base table keeps that raw value after the CASE.
				SQL += "  AND (" +
                       "   CASE " +
                       "     WHEN TABLE_TYPE = 'BASE TABLE' THEN " +
                       "       (CASE " +
                       "         WHEN LEFT(TABLE_NAME, 3) = 'SYS' THEN 'SYSTEM TABLE' " +
                       "         WHEN TABLE_SCHEM = 'QGPL' THEN 'TABLE' " +
                       "         WHEN LEFT(TABLE_SCHEM, 1) = 'Q' THEN 'SYSTEM TABLE' " +
                       "         WHEN TABLE_SCHEM IN ('SYSCAT', 'SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION') THEN 'SYSTEM TABLE' " +
                       "         ELSE 'TABLE' " +
                       "       END) " +
                       "     WHEN TABLE_TYPE = 'VIEW' THEN " +
                       "       (CASE " +
                       "         WHEN LEFT(TABLE_NAME, 3) = 'SYS' THEN 'SYSTEM VIEW' " +
                       "         WHEN TABLE_SCHEM = 'QGPL' THEN 'VIEW' " +
                       "         WHEN LEFT(TABLE_SCHEM, 1) = 'Q' THEN 'SYSTEM VIEW' " +
                       "         WHEN TABLE_SCHEM IN ('SYSCAT', 'SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION') THEN 'SYSTEM VIEW' " +
                       "         ELSE 'VIEW' " +
                       "       END)" +
                       "     ELSE TABLE_TYPE " +
                       "   END)" +
                       "=? ";


                // Reads the type restriction value given by the caller for index 2.
                string restriction = GetRestriction(2);

                // The parameter is created from and added to the same command that will run this
                // text. Its marker is the first one written here, ahead of anything
                // BuildWhereClause appends.
                System.Data.Common.DbParameter param = Query.Command.CreateParameter();
                // The value is bound only after passing through TranslateRestrictionValue for
                // index 2, not as the raw string.
                param.Value = TranslateRestrictionValue(2, restriction);
                Query.Command.Parameters.Add(param);
            }

            // Appends the remaining restrictions through the base builder. Index 2 has no column
            // name, so it is not repeated here.
            SQL += BuildWhereClause(false);

			// Rows are grouped by computed type, then ordered by schema and then name within each
			// type. The CASE must match the select list so that the grouping follows the type the
			// caller sees.
			SQL += "ORDER BY "
				+  "  (CASE"
                +  "    WHEN TABLE_TYPE = 'BASE TABLE' THEN"
                +  "     (CASE" 
                +  "       WHEN LEFT(TABLE_NAME, 3) = 'SYS' THEN 'SYSTEM TABLE'"
                +  "       WHEN TABLE_SCHEM = 'QGPL' THEN 'TABLE'"
                +  "       WHEN LEFT(TABLE_SCHEM, 1) = 'Q' THEN 'SYSTEM TABLE'"
                + "        WHEN TABLE_SCHEM IN ('SYSCAT', 'SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION') THEN 'SYSTEM TABLE'" 
                +  "       ELSE 'TABLE'"
                +  "     END)" 
                +  "    WHEN TABLE_TYPE = 'VIEW' THEN"
                +  "     (CASE" 
                +  "       WHEN LEFT(TABLE_NAME, 3) = 'SYS' THEN 'SYSTEM VIEW'" 
                +  "       WHEN TABLE_SCHEM = 'QGPL' THEN 'VIEW'"
                +  "       WHEN LEFT(TABLE_SCHEM, 1) = 'Q' THEN 'SYSTEM VIEW'"
                + "        WHEN TABLE_SCHEM IN ('SYSCAT', 'SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION') THEN 'SYSTEM VIEW'" 
                +  "       ELSE 'VIEW'"
                +  "     END)"
				+  "    ELSE TABLE_TYPE"
				+  "  END),"
				+  "  TABLE_SCHEM,"
				+  "  TABLE_NAME";

			// The returned text and the parameter already on Query.Command must be used together,
			// because the "?" marker depends on that parameter.
			return SQL;
		}}
	}
}
