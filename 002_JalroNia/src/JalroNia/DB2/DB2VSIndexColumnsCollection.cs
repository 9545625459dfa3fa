/*
 * Lists the columns of each index in key order, with a flag that marks descending columns. Rows
 * come from SYSCAT.INDEXES joined to SYSCAT.INDEXCOLUSE on index schema and name. The shared
 * helpers supply the filtering and the sort.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
    class DB2VSIndexColumnsCollection : DB2VSMetaDataCollection
    {
        internal DB2VSIndexColumnsCollection() : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSIndexColumnsColumns();
        }
        protected override string CommandText
        {
            get
            {
                // IsDescending is 1 only for COLORDER 'D'; every other order code gives 0. COLSEQ
                // is cast to INTEGER for Ordinal, and DISTINCT removes any join rows that repeat.
                string query = "SELECT " +
                                        "DISTINCT " +
                                        "I.TABSCHEMA AS \"Schema\", " +
                                        "I.TABNAME AS \"Table\", " +
                                        "I.INDNAME  AS \"Index\", " +
                                        "IC.COLNAME AS \"Name\", " +
                                        "CAST( IC.COLSEQ AS INTEGER ) AS \"Ordinal\", " +
                                        "CAST( " +
                                          " CASE IC.COLORDER " +
                                            "WHEN 'D' THEN  1 " +
                                            "ELSE 0 " +
                                          "END" +
                                        " AS SMALLINT) AS \"IsDescending\" " +
                                    " FROM " +
                                        "SYSCAT.INDEXES I INNER JOIN " +
                                        "SYSCAT.INDEXCOLUSE IC ON " +
                                        "I.INDSCHEMA = IC.INDSCHEMA AND " +
                                        "I.INDNAME = IC.INDNAME ";

                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Positions 0, 1, 2 and 4 line up with Schema, Table, Index and Ordinal, so each
                // index's columns come out in key sequence.
                query += BuildOrderBy(0, 1, 2, 4);
                query += "FOR READ ONLY WITH UR";
                return query;
            }
        }
        #endregion
    }
}
