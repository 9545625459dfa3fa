/*
 * Lists the indexes of each table from SYSCAT.INDEXES, with a uniqueness flag. CommandText builds
 * the query through the shared helpers. After the base mapping, MapRowValues trims the index
 * schema.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
    class DB2VSIndexesCollection : DB2VSMetaDataCollection
    {
        internal DB2VSIndexesCollection() : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSIndexesColumns();
        }
        protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
        {
            base.MapRowValues(readerValues, mappedValues, query);

            // Index 2 is IndexSchema. Only a string value is trimmed, so null passes through
            // unchanged.
            if (mappedValues.Length > 0 && mappedValues[2] != null && mappedValues[2] is string)
                mappedValues[2] = ((string)mappedValues[2]).Trim();
        }
        protected override string CommandText
        {
            get
            {
                // IsUnique is 1 for UNIQUERULE 'U' and for 'P', and 0 for any other rule. A
                // primary-key index therefore also counts as unique.
                string query = "SELECT " +
                                        "DISTINCT " +
                                        "I.TABSCHEMA AS \"Schema\", " +
                                        "I.TABNAME AS \"Table\", " +
                                        "I.INDSCHEMA AS \"IndexSchema\", " +
                                        "I.INDNAME AS \"Name\", " +
                                        "CAST ( " +
                                          " CASE " +
                                            "WHEN I.UNIQUERULE = 'U' THEN 1 " +
                                            "WHEN I.UNIQUERULE = 'P' THEN 1 " +
                                            "ELSE  0 " +
                                          "END" +
                                        " AS SMALLINT) AS \"IsUnique\" " +
                                    " FROM " +
                                        "SYSCAT.INDEXES I ";
                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Positions 0, 1 and 2 line up with Schema, Table and IndexSchema. Within a table,
                // the rows are therefore ordered by index schema.
                query += BuildOrderBy(0, 1, 2);
                query += "FOR READ ONLY WITH UR";
                return query;
            }
        }
        #endregion
    }
}
