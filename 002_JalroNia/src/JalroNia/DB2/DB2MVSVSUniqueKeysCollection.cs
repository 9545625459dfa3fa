/// Data Provider For IBM DB2
///
/// DB2MVSVSUniqueKeysCollection - The schema for unique keys
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSUniqueKeysCollection : DB2VSUniqueKeysCollection
   {
       internal DB2MVSVSUniqueKeysCollection()
       {
	   // Set before CommandText is read, as in each MVS collection in this namespace.
	   MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {

		// Keeps indexes whose UNIQUERULE is U, P, C, N, R or G, which leaves out the 'D' rule that
		// the index list reports as not unique. IsPrimary is 1 only for 'P'. A table with a
		// primary key and two other unique indexes therefore returns three rows, and only one of
		// them has IsPrimary 1.
		string commandText =
                       "SELECT I.TBCREATOR" +
                           "        AS \"Schema\"," +
                           "        I.TBNAME" +
                           "        AS \"Table\"," +
                           "        I.NAME" +
                           "        AS \"Name\"," +
                           "        CAST (" +
                           "          CASE" +
                           "            WHEN I.UNIQUERULE = 'P' THEN 1" +
                           "            ELSE 0" +
                           "          END" +
                           "        AS SMALLINT) AS \"IsPrimary\"" +
                       " FROM" +
                           " SYSIBM.SYSINDEXES I" +
                       " WHERE" +
                           " I.UNIQUERULE IN ( 'U', 'P', 'C', 'N', 'R', 'G')";

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Positions 0, 1, 2 sort by Schema, Table and index Name.
		commandText += BuildOrderBy(new int[] { 0, 1, 2 });
		commandText += "FOR READ ONLY WITH UR";

		return commandText;
	    }
       }
    }
}
