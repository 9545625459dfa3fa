/*
 * Lists unique indexes and primary-key indexes from SYSCAT.INDEXES, with a flag that tells the two
 * apart. The shared helpers add the filtering and the sort.
 */
namespace JalroNia.DB2
{
    class DB2VSUniqueKeysCollection : DB2VSMetaDataCollection
    {
        internal DB2VSUniqueKeysCollection()
            : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSUniqueKeysColumns();
        }
        protected override string CommandText
        {
            get
            {
                // The WHERE keeps only UNIQUERULE 'U' and 'P'. The CASE has no ELSE, but because
                // of this filter it always yields 0 or 1: 1 for the primary key and 0 for any
                // other unique index.
                string query = "SELECT " +
                                        "DISTINCT " +
                                        "I.TABSCHEMA AS \"Schema\", " +
                                        "I.TABNAME AS \"Table\", " +
                                        "I.INDNAME AS \"Name\", " +
                                        "CAST ( " +
                                          " CASE " +
                                            "WHEN I.UNIQUERULE = 'U' THEN 0 " +
                                            "WHEN I.UNIQUERULE = 'P' THEN 1 " +
                                          "END" +
                                        " AS SMALLINT) AS \"IsPrimary\" " +
                                       " FROM " +
                                        "SYSCAT.INDEXES I " +
                                 "WHERE " +
                                        "I.UNIQUERULE IN ( 'U', 'P') " + "\r\n";
                
                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Sorted by Schema, Table and Name.
                query += BuildOrderBy(0, 1, 2);
                query += "FOR READ ONLY WITH UR";

                return query;
            }
        }
        #endregion
    }
}
