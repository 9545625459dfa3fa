/// Data Provider For IBM DB2
///
/// DB2MVSVSForeignKeysCollection - The schema for foreign keys
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSForeignKeysCollection : DB2VSForeignKeysCollection
   {
       internal DB2MVSVSForeignKeysCollection()
       {
	   MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {
		// The first branch handles relationships whose IXNAME is a single blank. For these, the
		// referenced key name is taken from the referenced table's index whose UNIQUERULE is 'P'.
		// The second branch takes IXNAME directly from SYSRELS when it is not blank and not
		// '99999999'. The branches are combined with UNION rather than UNION ALL, so a row
		// produced by both appears only once.
		string commandText =	"SELECT R.CREATOR     as \"Schema\"," +
		                        "       R.TBNAME       as \"Table\"," +
		                        "       R.RELNAME      as \"Name\"," +
                                        "       R.REFTBCREATOR as \"ReferencedTableSch\"," +
		                        "       R.REFTBNAME    as \"ReferencedTableNam\"," +
		                        "       I.NAME         as \"PrimaryKeyName\"" +
		      " FROM" +
		      " SYSIBM.SYSRELS R" +
		      "  INNER JOIN" +
		      "    SYSIBM.SYSINDEXES I" +
		      "  ON   " +
		      "  R.REFTBCREATOR  =" +
		      "    I.TBCREATOR" +
		      "  AND" + 
		      "  R.REFTBNAME     =" + 
		      "    I.TBNAME" +
		      " WHERE" +
		      "    R.IXNAME =  ' '" +
		      "     AND" +
		      "  I.UNIQUERULE = 'P'" +
		      " UNION" +
		      " SELECT R.CREATOR      as \"Schema\"," +
		      "        R.TBNAME       as \"Table\"," +
		      "        R.RELNAME      as \"Name\"," +
                      "        R.REFTBCREATOR as \"ReferencedTableSch\"," +
		      "        R.REFTBNAME    as \"ReferencedTableNam\"," +
		      "        R.IXNAME       as \"PrimaryKeyName\"" +
		      " FROM SYSIBM.SYSRELS R" +
		      " WHERE" +
		      "   R.IXNAME  !=  ' '" +
		      "     AND" +
		      " R.IXNAME  != '99999999'";

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Sorted by Schema, Table and Name, the first three positions of the select list.
		commandText += BuildOrderBy(new int[] { 0, 1, 2 });
		commandText += "FOR READ ONLY WITH UR";

		return commandText;	
	    }
       }
   }
}
