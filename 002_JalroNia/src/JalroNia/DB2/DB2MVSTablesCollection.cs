/*
 * Builds the table list by joining separate selects over SYSIBM.SYSTABLES with UNION: one for user
 * tables, views and global temporary tables, one for system tables and views, one for aliases, and
 * one for synonyms when IncludeSynonyms is set. Every branch joins SYSIBM.SYSTABAUTH and keeps a
 * row only when the current SQLID has SYSADM, DBADM on the table's database, or a SELECT grant
 * either directly or through PUBLIC. The text then goes through BuildWithSelect, and the
 * restriction filter, the ordering and the read-only uncommitted-read clause are appended.
 */
namespace JalroNia.DB2
{
	using System.Data.Common;

	/// <summary>
	/// Extends DB2TablesCollection and provides support to GetSchema methods for OS390 vendor.
	/// </summary>
	internal class DB2MVSTablesCollection : DB2TablesCollection
	{
		internal DB2MVSTablesCollection() : base()
		{
			MaxColumnLength = 18;
		}

		protected override string CommandText
		{
			// The alias branch joins SYSTABAUTH on TBCREATOR and TBNAME, so an alias is visible
			// through the grants on its target table, and aliases get no SYS-creator split.
			get
			{	
				// Whether the creator starts with SYS decides between the first two branches.
				// Types T and V become TABLE and VIEW outside SYS and SYSTEM TABLE and SYSTEM VIEW
				// inside it, while a type G table under a SYS creator matches neither branch and
				// is left out. The join to SYSTABAUTH gives one row per authorization row, and
				// UNION collapses the identical rows this produces for a table granted several
				// times.
				string commandText =  
					"SELECT" +
					"   T.CREATOR AS \"TABLE_SCHEMA\"," +
					"   T.NAME    AS \"TABLE_NAME\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN T.TYPE ='T' THEN 'TABLE'" +
					"         WHEN T.TYPE ='V' THEN 'VIEW'" +
					"         WHEN T.TYPE ='G' THEN 'GLOBAL TEMPORARY'" +
					"      END" + 	
					"         AS VARCHAR(18) ) AS \"TABLE_TYPE\"," +
					"   T.REMARKS AS \"DESCRIPTION\"" +
					" FROM" +
					"   SYSIBM.SYSTABLES T" +
					"     JOIN" +
					"   SYSIBM.SYSTABAUTH TA" +
					"     ON" +
					"             TA.TCREATOR = T.CREATOR" +
					"        AND  TA.TTNAME   = T.NAME" +
					" WHERE" +
					"  ( EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE            " +
					"            UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSDBAUTH DB" +
					"        WHERE            " +
					"            DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = T.DBNAME ) " +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.SELECTAUTH IN ('Y', 'G') ) ) " +
					"     AND T.TYPE IN ('T', 'V', 'G') " + 
					"     AND SUBSTR(T.CREATOR, 1, 3) != 'SYS' " + 
					"UNION " +
					" SELECT" +
					"   T.CREATOR AS \"TABLE_SCHEMA\"," +
					"   T.NAME    AS \"TABLE_NAME\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN T.TYPE ='T' THEN 'SYSTEM TABLE'" +
					"         WHEN T.TYPE ='V' THEN 'SYSTEM VIEW'" +					
					"      END" + 	
					"         AS VARCHAR(18) ) AS \"TABLE_TYPE\"," +
					"   T.REMARKS AS \"DESCRIPTION\" " +
					" FROM" +
					"   SYSIBM.SYSTABLES T" +
					"     JOIN" +
					"   SYSIBM.SYSTABAUTH TA" +
					"     ON" +
					"             TA.TCREATOR = T.CREATOR" +
					"        AND  TA.TTNAME   = T.NAME " +
					" WHERE " +
					"   ( EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE            " +
					"            UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSDBAUTH DB" +
					"        WHERE            " +
					"            DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = T.DBNAME ) " +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.SELECTAUTH IN ('Y', 'G') ) ) " +
					"     AND T.TYPE IN ('T', 'V') " + 
					"     AND SUBSTR(T.CREATOR, 1, 3)  = 'SYS' " +
					"  UNION " +
					"SELECT" +
					"   T.CREATOR AS \"TABLE_SCHEMA\"," +
					"   T.NAME    AS \"TABLE_NAME\"," +
					"   CAST ( 'ALIAS' AS VARCHAR(18) ) AS \"TABLE_TYPE\"," +
					"   T.REMARKS AS \"DESCRIPTION\" " +
					"FROM" +
					"   SYSIBM.SYSTABLES T" +
					"     JOIN" +
					"   SYSIBM.SYSTABAUTH TA" +
					"     ON" +
					"             TA.TCREATOR = T.TBCREATOR" +
					"        AND  TA.TTNAME   = T.TBNAME" +
					" WHERE" +
					"  ( EXISTS (" +

					"    SELECT *" +
					"    FROM   SYSIBM.SYSUSERAUTH UA" +
					"    WHERE      " +
					"        UA.GRANTEE   = CURRENT SQLID" +
					"    AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"      SELECT *" +
					"      FROM   SYSIBM.SYSDBAUTH DB" +
					"      WHERE    " +
					"          DB.GRANTEE   = CURRENT SQLID" +
					"      AND DB.DBADMAUTH IN ('Y', 'G')" +
					"      AND DB.NAME = T.DBNAME ) " +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.SELECTAUTH IN ('Y', 'G') ) ) " +
					"    AND T.TYPE = 'A' ";

				if ( IncludeSynonyms )
				{
					// Synonym rows take their schema and name from SYSSYNONYMS, but their
					// DESCRIPTION and visibility come from the table the synonym points to. The
					// base text ends with a space, so this UNION appends without joining two
					// words.
					commandText += 
						"UNION " +
						" SELECT" +
						"   S.CREATOR AS \"TABLE_SCHEMA\"," +
						"   S.NAME    AS \"TABLE_NAME\"," +
						"   CAST ( 'SYNONYM' AS VARCHAR(18) ) AS \"TABLE_TYPE\"," +
						"   T.REMARKS AS \"DESCRIPTION\" " +
						" FROM" +
						"   SYSIBM.SYSSYNONYMS S" +
						"     JOIN" +
						"   SYSIBM.SYSTABLES T" +
						"     ON" +
						"           S.TBCREATOR = T.CREATOR" +
						"        AND  S.TBNAME    = T.NAME" +
						"     JOIN" +
						"   SYSIBM.SYSTABAUTH TA" +
						"     ON" +
						"             TA.TCREATOR = T.CREATOR" +
						"        AND  TA.TTNAME   = T.NAME" +
						" WHERE" + 
						"  ( EXISTS (" +
						"      SELECT *" +
						"      FROM   SYSIBM.SYSUSERAUTH UA" +
						"      WHERE" +
						"  	   UA.GRANTEE   = CURRENT SQLID" +
						"	AND UA.SYSADMAUTH IN ('Y', 'G') )" +
						"	OR" +
						"		EXISTS (" +
						"		  SELECT *" +
						"		  FROM   SYSIBM.SYSDBAUTH DB" +
						"		  WHERE" +
						"		      DB.GRANTEE   = CURRENT SQLID" +
						"		  AND DB.DBADMAUTH IN ('Y', 'G') " +
						"		  AND DB.NAME = T.DBNAME ) " +
						"   OR ( (   " +
						"           ( TA.GRANTEE   = CURRENT SQLID ) " +
						"          OR " +
						"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
						"      AND " +
						"        TA.SELECTAUTH IN ('Y', 'G') ) ) ";
				}
				string schemaFilter = BuildWithSelect( commandText );
				schemaFilter += BuildWhereClause( );
				// Zero-based positions 2, 0 and 1 sort by TABLE_TYPE first and then by schema and
				// name. Rows therefore group by the alphabetical order of the type text, with
				// ALIAS first and VIEW last.
				schemaFilter += BuildOrderBy( 2, 0, 1 );
				// Uncommitted read means tables or grants created in transactions that are not yet
				// committed can already be listed.
				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;
			}
		}
	}
}
