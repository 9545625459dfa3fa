/*
 * Lists the columns of each foreign key together with the column of the referenced key that each
 * one pairs with. The query starts from SYSCAT.REFERENCES and joins SYSCAT.KEYCOLUSE twice: once
 * for the foreign-key side and once for the referenced key. The shared helpers then add the
 * filtering and the sort.
 */
namespace JalroNia.DB2
{
    class DB2VSForeignKeyColumnsCollection : DB2VSMetaDataCollection
    {
        internal DB2VSForeignKeyColumnsCollection()
           : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSForeignKeyColumnsColumns();
        }
        protected override string CommandText
        {
            get
            {
                // Matching F.COLSEQ to P.COLSEQ pairs the columns by position. In a two-column
                // key, the second foreign-key column is paired with the second column of the
                // referenced key. DISTINCT removes any join rows that repeat.
                string query = "SELECT DISTINCT " +
                                        "R.TABSCHEMA AS \"Schema\", "+
                                        "R.TABNAME AS \"Table\", "+
                                        "R.CONSTNAME AS \"ForeignKey\", "+
                                        "F.COLNAME AS \"Name\", "+
                                        "F.COLSEQ AS \"Ordinal\", "+
                                        "P.COLNAME AS \"ReferencedTableColumn\" "+
                                       "FROM "+
                                        "SYSCAT.REFERENCES R INNER JOIN "+
                                        "SYSCAT.KEYCOLUSE F ON "+
                                        "R.TABSCHEMA = F.TABSCHEMA AND "+
                                        "R.TABNAME = F.TABNAME AND "+
                                        "R.CONSTNAME = F.CONSTNAME INNER JOIN "+
                                        "SYSCAT.KEYCOLUSE P ON "+
                                        "R.REFTABSCHEMA = P.TABSCHEMA AND "+
                                        "R.REFTABNAME = P.TABNAME AND "+
                                        "R.REFKEYNAME = P.CONSTNAME AND "+
                                         "F.COLSEQ = P.COLSEQ";

                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Positions 0, 1, 2 and 4 line up with Schema, Table, ForeignKey and Ordinal, so
                // each key's columns come out in sequence.
                query += BuildOrderBy(0, 1, 2, 4);
                query += "FOR READ ONLY WITH UR";

                return query;
            }
        }
        #endregion
    }
}
