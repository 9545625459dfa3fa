/*
 * Builds the SQL that lists views (SYSIBM.SYSTABLES rows with TYPE 'V') that CURRENT SQLID may
 * read. A view qualifies when the ID has SYSADMAUTH 'Y' or 'G', has DBADMAUTH on the database that
 * holds the view, or has SELECTAUTH granted to itself or to PUBLIC or PUBLIC*. Joining
 * SYSIBM.SYSTABAUTH gives one row per grant, so DISTINCT keeps one row per schema and name, and
 * views whose creator starts with SYS are dropped. Results are sorted by Schema and Name, and the
 * query ends read-only with uncommitted read.
 */
using System;

/// Data Provider For IBM DB2
///
/// DB2MVSVSViewsCollection - Retrieves all the views for a defined schema
///

namespace JalroNia.DB2
{
    internal class DB2MVSVSViewsCollection : DB2VSViewsCollection
    {
	internal DB2MVSVSViewsCollection()
	{
	    MaxColumnLength = 18;
	}

	protected override string CommandText
	{
	    get
	    {
		 string commandText = 
		       "SELECT DISTINCT" +
		           "    T.CREATOR AS \"Schema\"," +
		           "    T.NAME    AS \"Name\"," +
		           "    CAST ('USER' AS VARCHAR(18) ) AS \"Type\"" +
		      " FROM" +
		           "    SYSIBM.SYSTABLES T" +
		           "      JOIN" +
		           "    SYSIBM.SYSTABAUTH TA" +
		           "      ON" +
		           "              TA.TCREATOR = T.CREATOR" +
		           "         AND  TA.TTNAME   = T.NAME" +
                      " WHERE  " +
		           "  ( EXISTS (" +
		           "         SELECT *" +
		           "         FROM   SYSIBM.SYSUSERAUTH UA" +
		           "         WHERE" +
		           "             UA.GRANTEE   = CURRENT SQLID" +
		           "         AND UA.SYSADMAUTH IN ('Y', 'G') )" +
		           "     OR" +
		           "     EXISTS (" +
		           "         SELECT *" +
		           "         FROM   SYSIBM.SYSDBAUTH DB" +
		           "         WHERE" +
		           "             DB.GRANTEE   = CURRENT SQLID" +
		           "         AND DB.DBADMAUTH IN ('Y', 'G')" +
		           "         AND DB.NAME = T.DBNAME )" +
		           "     OR ( (" +
		           "    ( TA.GRANTEE   = CURRENT SQLID )" +
		           "          OR" +
		           "  ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) )" +
		           "       AND" +
		           "  TA.SELECTAUTH IN ('Y', 'G') ) )" +
		           "    AND" +
		           "  SUBSTR(T.CREATOR, 1, 3) != 'SYS'" +
		           "    AND" +
		           "  T.TYPE IN ('V')";

		 commandText = BuildWithSelect(commandText);
		 commandText += BuildWhereClause();
	         commandText += BuildOrderBy(new int[] { 0, 1 });
		 commandText += "FOR READ ONLY WITH UR";

		 return commandText;
	    }
	}
   }
}
