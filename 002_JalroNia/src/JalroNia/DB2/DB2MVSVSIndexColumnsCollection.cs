/*
 * Builds the SQL that lists the key columns of every index by joining SYSIBM.SYSINDEXES to
 * SYSIBM.SYSKEYS on index creator and index name. The base SELECT has no WHERE of its own. It goes
 * through the inherited BuildWithSelect, and then BuildWhereClause, the ordering and the read-only
 * suffix are appended. COLSEQ is cast to INTEGER as Ordinal, and IsDescending is 1 only when
 * ORDERING is 'D' and 0 for any other value.
 */
using System;

/// Data Provider For IBM DB2
///
/// DB2MVSVSIndexColumnsCollection - Index Columns schema
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSIndexColumnsCollection : DB2VSIndexColumnsCollection
   {
       internal DB2MVSVSIndexColumnsCollection()
       {
	   MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {

		string commandText =
                       "SELECT I.TBCREATOR" +
                           "        AS \"Schema\"," +
                           "        I.TBNAME" +
                           "        AS \"Table\"," +
                           "        I.NAME" +
                           "        AS \"Index\"," +
                           "        IC.COLNAME" +
                           "        AS \"Name\"," +
                           "        CAST( IC.COLSEQ AS INTEGER ) AS \"Ordinal\"," +
                           "        CAST(" +
                           "           CASE IC.ORDERING" +
                           "             WHEN 'D' THEN  1" +
                           "             ELSE 0" +
                           "           END" +
                           "          AS SMALLINT) AS \"IsDescending\"" +
			   " FROM" +
			   "  SYSIBM.SYSINDEXES I" + 
		     "      INNER JOIN" +
		     "      SYSIBM.SYSKEYS IC" +
		     " ON " + 
		     "  I.CREATOR = IC.IXCREATOR" + 
		     "   AND " +
		     " I.NAME   = IC.IXNAME" ;

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Sorted by schema, table, index and ordinal.
		commandText += BuildOrderBy(new int[] { 0, 1, 2, 4 });
		// Read-only with uncommitted read, the same as the other catalog queries in this
		// namespace.
		commandText += "FOR READ ONLY WITH UR";

		return commandText;
	   }
	}
    }
}
