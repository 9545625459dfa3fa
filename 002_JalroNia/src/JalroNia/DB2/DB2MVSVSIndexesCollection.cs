/// Data Provider For IBM DB2
///
/// DB2MVSVSIndexesCollection
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSIndexesCollection : DB2VSIndexesCollection
   {
       internal DB2MVSVSIndexesCollection()
       {
	   // Fixed at construction so that it is in place before CommandText is first read.
	   MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {

		// Lists every index in SYSIBM.SYSINDEXES; the base text has no filter. IsUnique is 0 only
		// for UNIQUERULE 'D'. Every other rule, including the primary key rule 'P', reports 1.
		string commandText =
                       "SELECT I.TBCREATOR         as \"Schema\"," +
                           "        I.TBNAME            as \"Table\"," +
                           "        I.CREATOR           as \"IndexSchema\"," +
                           "        I.NAME              as \"Name\"," +
                           "        CAST (" +
                           "          CASE" +
                           "            WHEN I.UNIQUERULE = 'D' THEN 0" +
                           "            ELSE  1" +
                           "          END" +
                           "        AS SMALLINT)        as \"IsUnique\"" +
                       " FROM" +
                           " SYSIBM.SYSINDEXES I";

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Positions 0, 1, 3 sort by Schema, Table and the index Name, skipping IndexSchema.
		commandText += BuildOrderBy(new int[] { 0, 1, 3 });
		commandText += "FOR READ ONLY WITH UR";

		return commandText;

	    }
	}
    }
}
