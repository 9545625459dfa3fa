/*
 * Builds the table-privilege query as five selects over SYSIBM.SYSTABAUTH joined by UNION, one
 * each for SELECT, DELETE, INSERT, UPDATE and REFERENCES. Every branch repeats the same visibility
 * test against CURRENT SQLID and differs only in the authority column it reads and the privilege
 * text it emits. The combined text goes through BuildWithSelect, and then the restriction filter,
 * the ordering and the read-only uncommitted-read clause are appended.
 */
namespace JalroNia.DB2
{
	using System.Data.Common;

	/// <summary>
	/// Extends DB2TablePrivilegesCollection and provides support to GetSchema for OS390 vendor.
	/// </summary>
	internal class DB2MVSTablePrivilegesCollection : DB2TablePrivilegesCollection
	{
		internal DB2MVSTablePrivilegesCollection( ) : base( )
		{
			MaxColumnLength = 18;
		}
		
		/// <summary>
		/// To add a privilege, copy a whole branch and swap in the new authority column both in its
		/// CASE and in its final IN test. If the two name different columns, IS_GRANTABLE and the
		/// filter no longer agree.
		/// </summary>
		protected override string CommandText
		{
			// A row passes if the current SQLID holds SYSADM ('Y' or 'G') in SYSUSERAUTH, or holds
			// DBADM on the table's database in SYSDBAUTH. It also passes if the grant itself is to
			// the current SQLID, PUBLIC or PUBLIC* and carries this branch's privilege.
			get
			{					
				// IS_GRANTABLE is 0 for 'Y', 1 for 'G' and NULL for any other value. The SYSADM
				// and DBADM tests do not look at the privilege column, so an administrator also
				// sees rows where the grant lacks that privilege. For example, an UPDATE-only
				// grant shows up in all five branches, with IS_GRANTABLE NULL in four of them.
				// Anyone else sees only rows where the privilege column is 'Y' or 'G'.
				const string cmdText = 
					"SELECT" +
					"   TA.GRANTOR                       AS \"GRANTOR\"," +
					"   TA.GRANTEE                       AS \"GRANTEE\"," +
					"   TA.TCREATOR                      AS \"TABLE_SCHEMA\"," +
					"   TA.TTNAME                        AS \"TABLE_NAME\"," +
					"   CAST ('SELECT' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN TA.SELECTAUTH ='Y' THEN 0" +
					"         WHEN TA.SELECTAUTH ='G' THEN 1" +
					"      END" + 	
					"         AS SMALLINT )              AS \"IS_GRANTABLE\"" +
					" FROM" +
					"   SYSIBM.SYSTABAUTH TA" +
					" WHERE" +
					"  ( EXISTS (" +
					"      SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE" +
					"              UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM    SYSIBM.SYSDBAUTH DB" +
					"        WHERE" +
					"              DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = TA.DBNAME )" +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.SELECTAUTH IN ('Y', 'G') ) )" +
					" UNION " +
					"SELECT" +
					"   TA.GRANTOR                       AS \"GRANTOR\"," +
					"   TA.GRANTEE                       AS \"GRANTEE\"," +
					"   TA.TCREATOR                      AS \"TABLE_SCHEMA\"," +
					"   TA.TTNAME                        AS \"TABLE_NAME\"," +
					"   CAST ('DELETE' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN TA.DELETEAUTH ='Y' THEN 0" +
					"         WHEN TA.DELETEAUTH ='G' THEN 1" +
					"      END" + 	
					"         AS SMALLINT )              AS \"IS_GRANTABLE\"" +
					" FROM" +
					"   SYSIBM.SYSTABAUTH TA" +
					" WHERE" +
					"  ( EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE" +
					"              UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSDBAUTH DB" +
					"        WHERE" +
					"              DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = TA.DBNAME )" +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.DELETEAUTH IN ('Y', 'G') ) )" +
					" UNION " +
					"SELECT" +
					"   TA.GRANTOR                       AS \"GRANTOR\"," +
					"   TA.GRANTEE                       AS \"GRANTEE\"," +
					"   TA.TCREATOR                      AS \"TABLE_SCHEMA\"," +
					"   TA.TTNAME                        AS \"TABLE_NAME\"," +
					"   CAST ('INSERT' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN TA.INSERTAUTH ='Y' THEN 0" +
					"         WHEN TA.INSERTAUTH ='G' THEN 1" +
					"      END" + 	
					"         AS SMALLINT )              AS \"IS_GRANTABLE\"" +
					" FROM" +
					"   SYSIBM.SYSTABAUTH TA" +
					" WHERE" +
					"  ( EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE" +
					"              UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSDBAUTH DB" +
					"        WHERE" +
					"              DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = TA.DBNAME )" +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.INSERTAUTH IN ('Y', 'G') ) )" +
					" UNION " +
					"SELECT" +
					"   TA.GRANTOR                       AS \"GRANTOR\"," +
					"   TA.GRANTEE                       AS \"GRANTEE\"," +
					"   TA.TCREATOR                      AS \"TABLE_SCHEMA\"," +
					"   TA.TTNAME                        AS \"TABLE_NAME\"," +
					"   CAST ('UPDATE' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN TA.UPDATEAUTH ='Y' THEN 0" +
					"         WHEN TA.UPDATEAUTH ='G' THEN 1" +
					"      END" + 	
					"         AS SMALLINT )              AS \"IS_GRANTABLE\"" +
					" FROM" +
					"   SYSIBM.SYSTABAUTH TA" +
					" WHERE" +
					"  ( EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE" +
					"              UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSDBAUTH DB" +
					"        WHERE" +
					"              DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = TA.DBNAME )" +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.UPDATEAUTH IN ('Y', 'G') ) )" +
					" UNION " +
					"SELECT" +
					"   TA.GRANTOR                       AS \"GRANTOR\"," +
					"   TA.GRANTEE                       AS \"GRANTEE\"," +
					"   TA.TCREATOR                      AS \"TABLE_SCHEMA\"," +
					"   TA.TTNAME                        AS \"TABLE_NAME\"," +
					"   CAST ('REFERENCES' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\"," +
					"   CAST (" +
					"      CASE" +
					"         WHEN TA.REFERENCESAUTH ='Y' THEN 0" +
					"         WHEN TA.REFERENCESAUTH ='G' THEN 1" +
					"      END" + 	
					"         AS SMALLINT )              AS \"IS_GRANTABLE\"" +
					" FROM" +
					"   SYSIBM.SYSTABAUTH TA" +
					" WHERE" +
					"  ( EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE" +
					"              UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR" +
					"    EXISTS (" +
					"        SELECT *" +
					"        FROM   SYSIBM.SYSDBAUTH DB" +
					"        WHERE" +
					"              DB.GRANTEE   = CURRENT SQLID" +
					"        AND DB.DBADMAUTH IN ('Y', 'G')" +
					"        AND DB.NAME = TA.DBNAME )" +
					"    OR ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.REFERENCESAUTH IN ('Y', 'G') ) ) " ;
                
				// UNION rather than UNION ALL drops rows that are identical in all six columns.
				// Because PRIVILEGE_TYPE differs per branch, only duplicates within one branch
				// merge, such as two SYSTABAUTH rows with the same grantor, grantee and flag on
				// one table.
				string schemaFilter = BuildWithSelect( cmdText );
				schemaFilter += BuildWhereClause( );
				// Zero-based positions 2, 3 and 4 sort by TABLE_SCHEMA, TABLE_NAME and then
				// PRIVILEGE_TYPE. GRANTOR and GRANTEE are not part of the ordering, so their order
				// within a privilege is not set here.
				schemaFilter += BuildOrderBy( 2, 3, 4 );
				// Uncommitted read lets the query see catalog rows from grants that are not yet
				// committed.
				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;
			}
		}
	}
}
