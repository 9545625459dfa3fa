/*
 * Builds the DB2 catalog query that lists the columns of tables and views, then turns each row's
 * type information into provider types. CommandText joins SYSCAT.COLUMNS to SYSCAT.TABLES and
 * works out ordinal, nullability, length, precision and scale in SQL. ColumnMapping passes the
 * first eleven reader values through. MapRowValues then replaces the type columns with values
 * computed from the native type name and the code page. All three overrides depend on one column
 * order, so moving or adding a select column means changing the mapping, the MapRowValues indexes
 * and the order-by positions together.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
    class DB2VSColumnsCollection : DB2VSMetaDataCollection
    {
        internal DB2VSColumnsCollection()
            : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSColumnsColumns();
        }
        protected override string CommandText
        {
            get
            {
                // COLNO is raised by one, so the first column (COLNO 0) reports Ordinal 1. For a
                // DECIMAL with LENGTH 9, Length is 9/2 + 1 = 5 under integer division, Precision
                // is 9 and Scale comes from SCALE. Other types keep LENGTH. Precision is fixed for
                // the listed types, for example 10 for INTEGER, and is 0 for any type not listed.
                // TIMESTAMP gets Scale 6. Nullable is 1 only for NULLS 'Y'. The 'T' and 'V' filter
                // keeps only columns of tables and views.
                string query = "SELECT \r\n" +
                "   C.TABSCHEMA                   AS \"Schema\", \r\n" +
                "   C.TABNAME                     AS \"Table\", \r\n" +
                "   C.COLNAME                     AS \"Name\", \r\n" +
                "   C.COLNO + 1                   AS \"Ordinal\", \r\n\t" +

                "CAST ( \r\n" +
                "\t\tCASE \r\n" +
                "\t\t\tWHEN C.NULLS='Y' THEN 1 \r\n" +
                "\t\t\tELSE 0 \r\n" +
                "\t\tEND \r\n" +
                "\tAS SMALLINT)                  AS \"Nullable\", \r\n" +
                
                "   C.TYPENAME                    AS \"NativeDataType\", \r\n" +
                
                "   CAST (  " +
                "      CASE " +
                        "WHEN C.TYPENAME ='DECIMAL'     THEN  LENGTH/2 + 1 " +
                        "ELSE LENGTH " +
                        "END " +
                        "AS INTEGER ) "+ "            AS \"Length\", \r\n"+
                
                "   CAST (  " +
                "      CASE " +
                        "WHEN C.TYPENAME ='SMALLINT'    THEN   5 " +
                        "WHEN C.TYPENAME ='INTEGER'     THEN  10 " +
                        "WHEN C.TYPENAME ='BIGINT'      THEN  19 " +
                        "WHEN C.TYPENAME ='DOUBLE'      THEN  15 " +
                        "WHEN C.TYPENAME ='REAL'        THEN   7 " +
                        "WHEN C.TYPENAME ='DECIMAL'     THEN   LENGTH " +
                        "ELSE 0 " +
                        "END " +
                        "AS INTEGER ) "+ "            AS \"Precision\", \r\n"+
                
                "   CAST (  " +
                "      CASE " +
                        "WHEN C.TYPENAME ='TIMESTAMP'   THEN   6 " +
                        "WHEN C.TYPENAME ='DECIMAL'     THEN   SCALE " +
                        "ELSE 0 " +
                        "END " +
                        "AS INTEGER ) "+ "            AS \"Scale\", \r\n" +
                
                "   C.TYPENAME                    AS \"UserDataType\", \r\n"+
                "   C.CODEPAGE        AS \"ProviderDataType\", \r\n" +
                "   CAST ( 0  AS INTEGER )        AS \"ProviderDbType\", \r\n" +
                "   CAST ( 'FrameworkDataType' AS VARCHAR(128) ) AS \"FrameworkDataType\" \r\n" +
                " FROM " +
                "   SYSCAT.COLUMNS C \r\n"+
                "   JOIN \r\n"+
                "   SYSCAT.TABLES T \r\n"+
                "   ON " +
                "           C.TABSCHEMA = T.TABSCHEMA \r\n"+
                "      AND  C.TABNAME   = T.TABNAME \r\n" +
                "WHERE "+
                "  T.TYPE IN ('T', 'V')"
                + "\r\n";

                // The shared helpers run in this order: the catalog text is wrapped first, then
                // the where clause and the sort are appended. Positions 0, 1 and 3 line up with
                // Schema, Table and Ordinal. WITH UR reads the catalog at uncommitted-read
                // isolation.
                query = BuildWithSelect(query);
                query += BuildWhereClause();
                query += BuildOrderBy(0, 1, 3);
                query += "FOR READ ONLY WITH UR";

                return query;
            }
        }
        protected override int[] ColumnMapping
        {
            get
            {
                // Built once and cached in m_columnMapping. Entries 0 to 10 take the reader value
                // at the same position. The two -1 entries stand for ProviderDbType and
                // FrameworkDataType, which MapRowValues fills in itself.
                if (m_columnMapping == null)
                    m_columnMapping = new int[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, -1, -1};

                return m_columnMapping;
            }
        }
        protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
        {
            base.MapRowValues(readerValues, mappedValues, query);

            // The code page at index 10 has to be read here, before index 10 is overwritten below.
            // GetRealNativeTypeName combines it with the catalog type name, and every later lookup
            // works from the name it returns.
            string nativeType = (string)mappedValues[5];
            object providerDataType = mappedValues[10];

            nativeType = GetRealNativeTypeName(nativeType, providerDataType);

            DB2DbType providerType = GetNativeDbType(nativeType);
            // The resolved name replaces both NativeDataType (5) and UserDataType (9). Index 10
            // then changes from the code page to the DB2DbType, and indexes 11 and 12 get the
            // generic and CLR types derived from it.
            mappedValues[5] = nativeType;
            mappedValues[9] = nativeType;

            mappedValues[10] = providerType;
            mappedValues[11] = GetGenericDbType(providerType);
            mappedValues[12] = GetCLRType(providerType);
        }
        #endregion
    }
}
