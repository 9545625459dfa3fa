/*
 * Builds the SQL that lists stored procedures (ROUTINETYPE 'P') from SYSIBM.SYSROUTINES that
 * CURRENT SQLID may see. A procedure is listed when the ID has SYSADMAUTH 'Y' or 'G', owns it, or
 * has EXECUTEAUTH 'Y' or 'G' granted to itself as a user or to PUBLIC or PUBLIC*. The join to
 * SYSIBM.SYSROUTINEAUTH gives one row per grant, so DISTINCT reduces these to one row per schema
 * and name. Schemas beginning with SYS are left out, and Type is always 'USER'.
 */
using System;

/// Data Provider For IBM DB2
///
/// DB2MVSVSProceduresCollection - Retrieves Procedures.
///

namespace JalroNia.DB2
{
    internal class DB2MVSVSProceduresCollection : DB2VSProceduresCollection
    {
	internal DB2MVSVSProceduresCollection()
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
		    "    CAST ( 'USER' AS VARCHAR(18) ) AS \"Type\" FROM" +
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
		    "   AND R.ROUTINETYPE = 'P'" +
		    "   AND" +
		    "  SUBSTR(R.SCHEMA, 1, 3) <> 'SYS' " ;

		// This is the only collection in this namespace that passes false as the second argument
		// to BuildWithSelect.
		commandText = BuildWithSelect(commandText,  false);
		commandText += BuildWhereClause();
		commandText += BuildOrderBy(new int[] { 0, 1 });
		commandText += "FOR READ ONLY WITH UR";

		return commandText;
	    }
	}
    }
}
