/*
 * Lists foreign-key constraints from SYSCAT.REFERENCES, with the schema, table and key name that
 * each constraint refers to. CommandText builds the query through the shared helpers. After the
 * base mapping, MapRowValues trims the referenced schema value.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
    class DB2VSForeignKeysCollection : DB2VSMetaDataCollection
    {
        internal DB2VSForeignKeysCollection()
           : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSForeignKeysColumns();
        }
        protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
        {
            base.MapRowValues(readerValues, mappedValues, query);

            // Index 3 is ReferencedTableSchema. It is trimmed only when it holds a string, so null
            // and non-string values pass through unchanged.
            if (mappedValues.Length > 0 && mappedValues[3] != null && mappedValues[3] is string)
                mappedValues[3] = ((string)mappedValues[3]).Trim();
        }
        protected override string CommandText
        {
            get
            {
                string query = "SELECT DISTINCT " +
                                        "R.TABSCHEMA as \"Schema\", "+
                                        "R.TABNAME as \"Table\", "+
                                        "R.CONSTNAME as \"Name\", "+
                                        "R.REFTABSCHEMA as \"ReferencedTableSchema\", "+
                                        "R.REFTABNAME as \"ReferencedTableName\", "+
                                        "R.REFKEYNAME as \"PrimaryKeyName\" "+
                                    "FROM SYSCAT.REFERENCES R";

                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Sorted by Schema, Table and Name, which are positions 0 to 2 in the select list.
                query += BuildOrderBy(0, 1, 2);
                query += "FOR READ ONLY WITH UR";

                return query;
            }
        }
        #endregion
    }
}
