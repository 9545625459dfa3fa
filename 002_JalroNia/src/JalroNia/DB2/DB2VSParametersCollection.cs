/*
 * Lists the parameters of user procedures and user functions as one combined result, with
 * direction and type details. CommandText unions rows from SYSCAT.PROCPARMS and SYSCAT.FUNCPARMS
 * under the same column names. It skips any schema whose first three letters are SYS. The base
 * class maps each reader row. MapRowValues then resolves the native type name and derives the
 * provider, generic and CLR types from it. The select order, the MapRowValues indexes and the
 * order-by positions all depend on one another.
 */
namespace JalroNia.DB2
{
    class DB2VSParametersCollection : DB2VSMetaDataCollection
    {
        internal DB2VSParametersCollection()
            : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSParametersColumns();
        }
        /// <summary>
        /// Runs after the base mapping, so mappedValues already holds the selected values in select
        /// order: 5 is NativeDataType, 9 is UserDataType and 10 is ProviderDataType.
        /// </summary>
        protected override void MapRowValues(object[] readerValues, object[] mappedValues, MiviTra.Common.CommonCollectionQuery query)
        {
            base.MapRowValues(readerValues, mappedValues, query);

            // Index 10 holds the code page for procedure parameters but 0 for function parameters,
            // because the function half selects a constant there. It must be read before it is
            // overwritten below.
            string nativeType = (string)mappedValues[5];
            object providerDataType = mappedValues[10];

            nativeType = GetRealNativeTypeName(nativeType, providerDataType);

            // The provider type is looked up from the resolved name, not the catalog name. That
            // resolved name then replaces both NativeDataType and UserDataType. Indexes 10 to 12
            // receive the DB2DbType and the generic and CLR types derived from it.
            DB2DbType providerType = GetNativeDbType(nativeType);
            mappedValues[5] = nativeType;
            mappedValues[9] = nativeType;

            mappedValues[10] = providerType;
            mappedValues[11] = GetGenericDbType(providerType);
            mappedValues[12] = GetCLRType(providerType);
        }
        /// <summary>
        /// Both halves of the UNION ALL must keep the same thirteen columns in the same order. Each
        /// parameter table is joined to its routine table on schema, name and SPECIFICNAME. This
        /// way the parameters of an overloaded routine attach only to the overload they belong to.
        /// </summary>
        protected override string CommandText
        {
            get
            {
                // Procedure modes IN, OUT and INOUT map to 'IN', 'OUT' and 'IN/OUT'. Any other
                // mode yields NULL, because that CASE has no ELSE. For functions, ordinal 0 is
                // reported as 'OUT' and every other ordinal as 'IN'. A DECIMAL with LENGTH 9 gives
                // Length 9/2 + 1 = 5, Precision 9, and SCALE as Scale. Types not listed get NULL
                // precision and scale here, not 0. TIMESTAMP gets Scale 6.
                string query = "SELECT "+
                                  "PP.PROCSCHEMA                   AS \"Schema\", "+
                                  "PP.PROCNAME                     AS \"Procedure\", "+
                                  "PP.PARMNAME                     AS \"Name\", "+
                                  "CAST(PP.ORDINAL AS INTEGER)     AS \"Ordinal\", " +
                                  "CAST (  " +
                                  "    CASE " +
                                  "       WHEN PP.PARM_MODE  ='IN'    THEN  'IN' " +
                                  "       WHEN PP.PARM_MODE  ='OUT'   THEN  'OUT' " +
                                  "       WHEN PP.PARM_MODE = 'INOUT' THEN  'IN/OUT' " +
                                  "    END " +
                                  "    AS VARCHAR(18) ) " + "             AS \"Direction\", " +
                                  "PP.TYPENAME \t\t\t      AS \"NativeDataType\", " +
								  "CAST( " +
                                  "   CASE " +
                                  "       WHEN PP.TYPENAME = 'DECIMAL' THEN PP.LENGTH/2 + 1 " +
                                  "       ELSE LENGTH " +
                                  "   END "+
                                  " AS INTEGER) " + "                    AS \"Length\", "+       
                                  "CAST( " +
                                  "   CASE " +
                                  "       WHEN PP.TYPENAME ='SMALLINT'    THEN   5 " +
                                  "       WHEN PP.TYPENAME ='INTEGER'     THEN  10 " +
                                  "       WHEN PP.TYPENAME ='BIGINT'      THEN  19 " +
                                  "       WHEN PP.TYPENAME ='DOUBLE'      THEN  15 " +
                                  "       WHEN PP.TYPENAME ='REAL'        THEN   7 " +
                                  "       WHEN PP.TYPENAME ='DECIMAL'     THEN   LENGTH " +
                                  "       ELSE NULL " +
                                  "    END " +
                                  "    AS INTEGER ) " + "            AS \"Precision\", "+
                                  "CAST ( " +
                                  "   CASE " +
                                  "       WHEN PP.TYPENAME ='TIMESTAMP'   THEN   6 " +
                                  "       WHEN PP.TYPENAME ='DECIMAL'     THEN   SCALE " +
                                  "       ELSE NULL " +
                                  "   END " +
                                  "   AS INTEGER ) "+ "         AS \"Scale\", " +
                                  "PP.TYPENAME                       AS \"UserDataType\", "+
                                  "PP.CODEPAGE                       AS \"ProviderDataType\", " +
                                  "CAST ( 0  AS INTEGER )            AS \"ProviderDbType\", " +
                                  "CAST ('FrameworkDataType' AS VARCHAR(128)) AS \"FrameworkDataType\" " +
                               "FROM " +
                                  "SYSCAT.PROCPARMS " + "   PP "+
                                  "inner join " +
                                  "SYSCAT.PROCEDURES " + "  P "+

                                  " ON " +
                                  "PP.PROCSCHEMA   = P.PROCSCHEMA " +
                                  "AND "+
                                  "PP.PROCNAME     = P.PROCNAME " +
                                  "AND "+
                                  "PP.SPECIFICNAME = P.SPECIFICNAME " +
                                  "WHERE " +
                                  "SUBSTR(PP.PROCSCHEMA, 1, 3) != 'SYS' " +

                                  "UNION ALL "+
                                  
                                  "SELECT "+
                                  "FP.FUNCSCHEMA                   AS \"Schema\", "+
                                  "FP.FUNCNAME                     AS \"Procedure\", "+
                                  "FP.PARMNAME                     AS \"Name\", "+
                                  "CAST(FP.ORDINAL AS INTEGER)     AS \"Ordinal\", "+
                                  "CAST (  " +
                                  "    CASE " +
                                  "       WHEN FP.ORDINAL = 0 THEN 'OUT' " +
                                  "       ELSE 'IN' " +
                                  "    END " +
                                  "    AS VARCHAR(18) ) " + "            AS \"Direction\", " +
                                  "FP.TYPENAME \t\t\t      AS \"NativeDataType\", " +
                                  "CAST(" +
                                  "   CASE " +
                                  "       WHEN FP.TYPENAME = 'DECIMAL' THEN FP.LENGTH/2 + 1 " +
                                  "       ELSE LENGTH " +
                                  "   END " +
                                  "AS INTEGER)                   AS \"Length\", " +
                                  "CAST( " +
                                  "   CASE " +
                                  "       WHEN FP.TYPENAME ='SMALLINT'    THEN   5 " +
                                  "       WHEN FP.TYPENAME ='INTEGER'     THEN  10 " +
                                  "       WHEN FP.TYPENAME ='BIGINT'      THEN  19 " +
                                  "       WHEN FP.TYPENAME ='DOUBLE'      THEN  15 " +
                                  "       WHEN FP.TYPENAME ='REAL'        THEN   7 " +
                                  "       WHEN FP.TYPENAME ='DECIMAL'     THEN   LENGTH " +
                                  "       ELSE NULL " +
                                  "    END " +
                                  "    AS INTEGER ) " + "            AS \"Precision\", " +
                                  "CAST ( " +
                                  "   CASE " +
                                  "       WHEN FP.TYPENAME ='TIMESTAMP'   THEN   6 " +
                                  "       WHEN FP.TYPENAME ='DECIMAL'     THEN   SCALE " +
                                  "       ELSE NULL " +
                                  "   END " +
                                  "   AS INTEGER ) "+ "         AS \"Scale\", " +
                                  "FP.TYPENAME                       AS \"UserDataType\", "+
                                  "CAST ( 0  AS INTEGER )            AS \"ProviderDataType\", " +
                                  "CAST ( 0  AS INTEGER )            AS \"ProviderDbType\", " +
                                  "CAST ('FrameworkDataType' AS VARCHAR(128)) AS \"FrameworkDataType\" " +
                               "FROM " +
                                  "SYSCAT.FUNCPARMS FP " +
                                  "inner join " +
                                  "SYSCAT.FUNCTIONS " + "  F "+
                                  " ON " +
                                  "FP.FUNCSCHEMA   = F.FUNCSCHEMA " +
                                  "AND "+
                                  "FP.FUNCNAME     = F.FUNCNAME " +
                                  "AND "+
                                  "FP.SPECIFICNAME = F.SPECIFICNAME " +
                                  "WHERE "+
                                  "F.TYPE != 'T' " + // Exclude all table functions because there is no Parameter metadata for that.
                                  "AND SUBSTR(FP.FUNCSCHEMA, 1, 3) != 'SYS'" + "\r\n";

                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Positions 0, 1 and 3 line up with Schema, Procedure and Ordinal, so each
                // routine's parameters come out in ordinal order.
                query += BuildOrderBy(0, 1, 3);
                // Reads the catalog at uncommitted-read isolation.
                query += "FOR READ ONLY WITH UR";

                return query;
            }
        }
        #endregion
    }
}
