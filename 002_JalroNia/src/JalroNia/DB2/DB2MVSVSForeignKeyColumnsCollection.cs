/// Data Provider For IBM DB2
///
/// DB2MVSVSForeignKeyColumnsCollection - The schema for foreign keys columns
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSForeignKeyColumnsCollection : DB2VSForeignKeyColumnsCollection
   {
       internal DB2MVSVSForeignKeyColumnsCollection()
       {
          MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {
		// Each relationship in SYSRELS is joined to its columns in SYSFOREIGNKEYS and then to the
		// referenced table's columns in SYSCOLUMNS. KEYSEQ >= 1 keeps only columns that belong to
		// the referenced key. COLSEQ = KEYSEQ pairs the columns by position: the foreign key
		// column with COLSEQ 2 is matched to the referenced column with KEYSEQ 2, and that
		// column's name is returned as ReferencedTableCol.
		string commandText =
		    "SELECT R.CREATOR   as  \"Schema\"," +
		    "       R.TBNAME    as  \"Table\"," +
                    "       R.RELNAME   as  \"ForeignKey\"," +
		    "       F.COLNAME   as  \"Name\"," +
		    "	    F.COLSEQ    as  \"Ordinal\"," +
                    "       C.NAME      as  \"ReferencedTableCol\"" +
		    " FROM SYSIBM.SYSRELS R" +
		    "     INNER JOIN" +
		    "     SYSIBM.SYSFOREIGNKEYS F" +
		    "     ON" +
		    "    R.CREATOR   = F.CREATOR" +
		    "        AND R.TBNAME    = F.TBNAME" +
		    "        AND R.RELNAME   = F.RELNAME" +
		    "     INNER JOIN" +
		    "     SYSIBM.SYSCOLUMNS C" +
		    "     ON" +
		    "    R.REFTBCREATOR = C.TBCREATOR" +
		    "        AND R.REFTBNAME    = C.TBNAME" +
		    " WHERE" +
		    " " +
		    " C.KEYSEQ >=1" +
		    "      AND" +
		    " F.COLSEQ = C.KEYSEQ ";
		    

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Positions 0, 1, 2, 4 sort by Schema, Table, ForeignKey and Ordinal, so the columns of
		// one key come out in sequence.
		commandText += BuildOrderBy(new int[] { 0, 1, 2, 4 });
		commandText += "FOR READ ONLY WITH UR";	

		return commandText;
	 }
       }
   }
}
