/*
 * Builds the SQL that lists scalar functions, which are SYSIBM.SYSROUTINES rows with ROUTINETYPE
 * 'F' and FUNCTION_TYPE 'S'. It uses the same access test as the procedure list: SYSADMAUTH for
 * CURRENT SQLID, ownership, or an EXECUTE grant to the ID or to PUBLIC. DISTINCT removes the
 * duplicates that come from several grants on one routine, and schemas starting with SYS are
 * skipped. The text then goes through BuildWithSelect, BuildWhereClause and BuildOrderBy, sorts by
 * Schema and Name, and ends as a read-only uncommitted-read query.
 */
using System;

/// Data Provider For IBM DB2
///
/// DB2MVSVSScalarFunctionsCollection - Retrieves Scalar Functions.
///

namespace JalroNia.DB2
{
    internal class DB2MVSVSScalarFunctionsCollection : DB2VSScalarFunctionsCollection
    {
	internal DB2MVSVSScalarFunctionsCollection()
	{
	    MaxColumnLength = 18;
	}

	protected override string CommandText
	{
	    get
	    {
		string commandText =
		    "SELECT DISTINCT" +
		    "    R.SCHEMA AS \"Schema\"," +
		    "    R.NAME   AS \"Name\"," +
		    "    CAST ( 'USER' AS VARCHAR(18) ) AS \"Type\" "+
		    "FROM" +
		    " SYSIBM.SYSROUTINES R" +
		    "      INNER JOIN" +
		    "      SYSIBM.SYSROUTINEAUTH   RA" +
		    "        ON  R.SCHEMA = RA.SCHEMA" +
		    "        AND R.SPECIFICNAME  = RA.SPECIFICNAME" +
		    " WHERE  " +
		    "  ( EXISTS (" +
		    "         SELECT *" +
		    "         FROM   SYSIBM.SYSUSERAUTH UA" +
		    "         WHERE" +
		    "             UA.GRANTEE   = CURRENT SQLID" +
		    "         AND UA.SYSADMAUTH IN ('Y', 'G') )" +
		    "     OR" +
		    "         ( R.OWNER = CURRENT SQLID )" +
		    "     OR ( (" +
		    "    ( RA.GRANTEE   = CURRENT SQLID AND RA.GRANTEETYPE = 'U' )" +
		    "          OR" +
		    "  ( RA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) )" +
		    "       AND" +
		    "  RA.EXECUTEAUTH IN ('Y', 'G') ) )" +
		    "   AND R.ROUTINETYPE  = 'F'" +
		    "   AND R.FUNCTION_TYPE = 'S'" +
		    "   AND" +
		    "  SUBSTR(R.SCHEMA, 1, 3) <> 'SYS'" ;

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		commandText += BuildOrderBy(new int[] { 0, 1 });
		commandText += "FOR READ ONLY WITH UR";

		return commandText;
	    }
	}
    }
}
