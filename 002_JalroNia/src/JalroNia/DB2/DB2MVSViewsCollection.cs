namespace JalroNia.DB2
{
	using System.Data.Common;

	/// <summary>
	/// Retrieves view information for the OS390 vendor.
	/// </summary>
	internal class DB2MVSViewsCollection : DB2ViewsCollection
	{
		/// <summary>
		/// Lists views with their text and check option, checked through view dependencies against
		/// the base tables.
		/// </summary>
		internal DB2MVSViewsCollection() : base()
		{
			MaxColumnLength = 18;
		}

		protected override string CommandText
		{
			get
			{
				// A view with several text segments gives several rows; SEQNO is
				// kept so the text parts can be told apart. Visibility here checks SYSADM or a
				// SELECT grant on the base table only, with no DBADM branch. DATE_MODIFIED is
				// always the literal text 'DBNULL'.
				const string cmd = 
					"SELECT " +
					"   V.CREATOR                     AS \"TABLE_SCHEMA\"," +
					"   V.NAME                        AS \"TABLE_NAME\"," +
					"   V.TEXT                        AS \"VIEW_DEFINITION\"," +
					"	CAST ( " +
					"		CASE " +
					"			WHEN V.CHECK = 'Y' THEN 1 " +
					"			ELSE 0 " +
					"		END " +
					"	AS SMALLINT)						  AS \"CHECK_OPTION\"," +
					"   CAST (NULL AS SMALLINT )           AS \"IS_UPDATABLE\"," +
					"   T.REMARKS                     AS \"DESCRIPTION\"," +
					"   CAST (T.CREATEDTS AS VARCHAR(26))                                  AS \"DATE_CREATED\"," +
					"   CAST ('DBNULL'      AS VARCHAR(26))                                  AS \"DATE_MODIFIED\"," +
					"   V.SEQNO " +
					" FROM " +
					"   SYSIBM.SYSVIEWS V" +
					"     JOIN" +
					"   SYSIBM.SYSTABLES T" +
					"     ON" +
					"             T.CREATOR = V.CREATOR" +
					"        AND  T.NAME    = V.NAME " +
					"WHERE" +
					"  ( EXISTS (" +
					"        SELECT *" +
					"       FROM   SYSIBM.SYSUSERAUTH UA" +
					"        WHERE" +
					"              UA.GRANTEE   = CURRENT SQLID" +
					"        AND UA.SYSADMAUTH IN ('Y', 'G') )" +
					"    OR EXISTS (" +
					"        SELECT *" +
					"       FROM   SYSIBM.SYSVIEWDEP VD" +
					"         JOIN SYSIBM.SYSTABAUTH TA" +
					"           ON     TA.TCREATOR = VD.BCREATOR" +
					"              AND TA.TTNAME   = VD.BNAME" +
					"        WHERE" +
					"              VD.DCREATOR = V.CREATOR" +
					"        AND VD.DNAME    = V.NAME" +
					"        AND ( (   " +
					"           ( TA.GRANTEE   = CURRENT SQLID ) " +
					"         OR " +
					"           ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) ) " +
					"      AND " +
					"        TA.SELECTAUTH IN ('Y', 'G') ) ) ) ";

				string schemaFilter = BuildWithSelect( cmd );
				schemaFilter += BuildWhereClause( );
				// Sorted by schema and view name only, so the order of text segments within a view
				// is not fixed by this query.
				schemaFilter += BuildOrderBy( 0, 1 );
				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;
			}
		}
	}
}
