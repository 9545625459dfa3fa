/*
 * Describes procedure and function parameters as a sixteen-column metadata table.
 * AddSchemaTableColumns defines the columns, CommandText produces a DB2 catalog query whose select
 * list follows the same column order, and MapRowValues adjusts each fetched row after the base
 * mapping. The query carries the raw type name and code page in the type columns, and MapRowValues
 * replaces them with the resolved native type name, the DB2DbType code, its generic type code and
 * the CLR type.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
  internal class DB2ProcedureParametersCollection : DB2MetaDataCollection
  {
    internal DB2ProcedureParametersCollection ()
    {
    }

    protected override void AddSchemaTableColumns ()
    {
      // Columns are added only to an empty table, so a repeated call leaves the existing sixteen
      // in place.
      if ( this.SchemaTable.Columns.Count == 0 )
      {
        // The order here fixes the slots MapRowValues uses: 0 is the procedure schema, 12
        // DataType, 13 ProviderDefinedType, 14 ProviderGenericType and 15 NativeDataType.
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ProcedureSchema, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ProcedureName, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ParameterName, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.OrdinalPosition, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ParameterType, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ParameterHasDefault, typeof (bool));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.IsNullable, typeof (bool));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.CharacterMaximumLength, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.CharacterOctetLength, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.NumericPrecision, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.NumericScale, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.Description, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.DataType, typeof (object));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ProviderDefinedType, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ProviderGenericType, typeof (int));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.NativeDataType, typeof (string));
      }
    }

    protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
    {
      // Runs before the adjustments below, which read slots 13 and 15 and then overwrite slots 12
      // to 15.
      base.MapRowValues (readerValues, mappedValues, query);

      // Both inputs are read before slots 13 and 15 are overwritten; slot 13 holds the parameter's
      // CODEPAGE from the query, which GetRealNativeTypeName takes alongside the catalog type
      // name.
      string    nativeTypeName       = (string) mappedValues[15];
      object    providerDefinedValue = mappedValues[13];

      nativeTypeName = GetRealNativeTypeName (nativeTypeName, providerDefinedValue);

      // The resolved name, not the raw TYPENAME, drives the DB2DbType lookup, and that one value
      // feeds the CLR type, provider code and generic code set below.
      DB2DbType    nativeDbType    = GetNativeDbType (nativeTypeName);

      // Only the schema is trimmed; a non-string value such as DBNull fails the type test and is
      // left as it is.
      if ( mappedValues[0] != null
           && mappedValues[0] is string )
      {
        mappedValues[0] =
          ((string) mappedValues[0]).Trim ();
      }

      // The query's type name, code page and constant 0 in these three slots are replaced with the
      // CLR type, the DB2DbType as an int and its generic type as an int.
      mappedValues[12]  = GetCLRType (nativeDbType);
      mappedValues[13]  = (int) nativeDbType;
      mappedValues[14]  = (int) GetGenericDbType (nativeDbType);

      // NativeDataType ends as the resolved name, so it matches the name the type codes were
      // derived from.
      mappedValues[15] = nativeTypeName;
    }

    protected override string   CommandText
    {
      get
      {
        string    s;

        // The first branch reads procedure parameters from SYSCAT.PROCPARMS and the second, after
        // UNION ALL, function parameters; both must list the same sixteen columns in the same
        // order and types as AddSchemaTableColumns.
        s =
          "SELECT" +
          "    PP.PROCSCHEMA                   AS \"PROCEDURE_SCHEMA\"," +
          "    PP.PROCNAME                     AS \"PROCEDURE_NAME\"," +
          "    PP.PARMNAME                     AS \"PARAMETER_NAME\"," +
          "    CAST(PP.ORDINAL AS INTEGER)     AS \"ORDINAL_POSITION\",";

        // PARM_MODE IN, OUT and INOUT become INPUT, OUTPUT and INPUTOUTPUT; any other mode falls
        // through the CASE and yields NULL.
        s +=
          "    CAST (" +
          "      CASE" +
          "         WHEN PP.PARM_MODE  ='IN'    THEN  'INPUT'" +
          "         WHEN PP.PARM_MODE  ='OUT'   THEN  'OUTPUT'" +
          "         WHEN PP.PARM_MODE = 'INOUT' THEN  'INPUTOUTPUT'" +
          "      END" +
          "         AS VARCHAR(18) )              AS \"PARAMETER_TYPE\",";

        // No default information is read from the catalog; every parameter reports 0.
        s +=
          "    CAST ( 0 AS SMALLINT )             AS \"PARAMETER_HASDEFAULT\",";

        // A parameter counts as nullable (1) only when its routine's PARM_STYLE is one of the five
        // listed styles; any other style gives 0.
        s +=
          "    CAST(" +
          "        CASE" +
          "          WHEN  P.PARM_STYLE = 'DB2SQL'" +
          "             OR P.PARM_STYLE = 'SQL'" +
          "             OR P.PARM_STYLE = 'DB2GENRL'" +
          "             OR P.PARM_STYLE = 'JAVA'" +
          "             OR P.PARM_STYLE = 'GNRLNULL'" +
          "          THEN 1" +
          "          ELSE 0" +
          "        END" +
          "               AS SMALLINT )           AS \"IS_NULLABLE\",";


        // Only the four character types get a length; every other type reports 0.
        s +=
          "    CAST(" +
          "         CASE" +
          "            WHEN PP.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') THEN LENGTH" +
          "            ELSE 0" +
          "         END" +
          "       AS INTEGER)                     AS \"CHARACTER_MAXIMUM_LENGTH\",";

        // Both character branches yield LENGTH, so a VARCHAR(40) parameter reports 40 whether its
        // CODEPAGE is zero or not.
        s +=
          "    CAST(" +
          "         CASE" +
          "           WHEN PP.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND PP.CODEPAGE != 0" +
          "     THEN  LENGTH * 1" +
          "           WHEN PP.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND PP.CODEPAGE  = 0" +
          "     THEN  LENGTH" +
          "           ELSE 0" +
          "         END" +
          "       AS INTEGER )                    AS \"CHARACTER_OCTET_LENGTH\",";

        // Fixed precisions are used for the integer and floating types, DECIMAL takes its declared
        // LENGTH, so DECIMAL(9,2) gives 9, and unlisted types give NULL.
        s +=
          "     CAST(" +
          "         CASE" +
          "            WHEN PP.TYPENAME ='SMALLINT'    THEN   5" +
          "            WHEN PP.TYPENAME ='INTEGER'     THEN  10" +
          "            WHEN PP.TYPENAME ='BIGINT'      THEN  19" +
          "            WHEN PP.TYPENAME ='DOUBLE'      THEN  15" +
          "            WHEN PP.TYPENAME ='REAL'        THEN   7" +
          "            WHEN PP.TYPENAME ='DECIMAL'     THEN   LENGTH" +
          "           ELSE NULL" +
          "         END" +
          "            AS INTEGER )               AS \"NUMERIC_PRECISION\",";


        // TIMESTAMP always reports a scale of 6 and DECIMAL its SCALE, so DECIMAL(9,2) gives 2;
        // all other types give NULL.
        s +=
          "    CAST (" +
          "      CASE" +
          "         WHEN PP.TYPENAME ='TIMESTAMP'   THEN   6" +
          "         WHEN PP.TYPENAME ='DECIMAL'     THEN   SCALE" +
          "         ELSE NULL" +
          "      END" +
          "         AS INTEGER )                  AS \"NUMERIC_SCALE\",";

        // DATA_TYPE, PROVIDER_DEFINED_TYPE and PROVIDER_GENERIC_TYPE are provisional: MapRowValues
        // overwrites them, using the CODEPAGE carried here.
        s +=
          "    CAST( NULL AS VARCHAR(18) )        AS \"DESCRIPTION\","+
          "    PP.TYPENAME                        AS \"DATA_TYPE\","+
          "    PP.CODEPAGE                        AS \"PROVIDER_DEFINED_TYPE\","+
          "    CAST ( 0  AS INTEGER )             AS \"PROVIDER_GENERIC_TYPE\"," +
          "    PP.TYPENAME                        AS \"NATIVE_DATA_TYPE\"";



        s +=
        "  FROM" +
        "    SYSCAT.PROCPARMS    PP" +
        "      inner join" +
        "    SYSCAT.PROCEDURES   P";

        // Matching on SPECIFICNAME as well as schema and name ties each parameter to its own
        // routine, not to every routine that shares the schema and name.
        s +=
        "  ON" +
        "    PP.PROCSCHEMA   = P.PROCSCHEMA" +
        "   AND PP.PROCNAME     = P.PROCNAME" +
        "   AND PP.SPECIFICNAME = P.SPECIFICNAME";

        // UNION ALL keeps every row from both branches without removing duplicates.
        s += "     UNION ALL ";

        s +=
          " SELECT" +
          "    FP.FUNCSCHEMA                   AS \"PROCEDURE_SCHEMA\"," +
          "    FP.FUNCNAME                     AS \"PROCEDURE_NAME\"," +
          "    FP.PARMNAME                     AS \"PARAMETER_NAME\"," +
          "    CAST(FP.ORDINAL AS INTEGER)     AS \"ORDINAL_POSITION\",";

        // For functions the mode comes from the ordinal alone: ordinal 0 is reported as
        // RETURNVALUE and every other ordinal as INPUT.
        s +=
          "    CAST (" +
          "      CASE" +
          "          WHEN FP.ORDINAL = 0 THEN 'RETURNVALUE'" +
          "          ELSE 'INPUT'" +
          "      END" +
          "         AS VARCHAR(18) )              AS \"PARAMETER_TYPE\",";

        s +=
          "    CAST ( 0 AS SMALLINT )             AS \"PARAMETER_HASDEFAULT\",";

        s +=
          "    CAST(" +
          "        CASE" +
          "          WHEN  F.PARM_STYLE = 'DB2SQL'" +
          "             OR F.PARM_STYLE = 'SQL'" +
          "             OR F.PARM_STYLE = 'DB2GENRL'" +
          "             OR F.PARM_STYLE = 'JAVA'" +
          "             OR F.PARM_STYLE = 'GNRLNULL'" +
          "          THEN 1" +
          "          ELSE 0" +
          "        END" +
          "               AS SMALLINT )           AS \"IS_NULLABLE\",";


        s +=
          "    CAST(" +
          "         CASE" +
          "            WHEN FP.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') THEN LENGTH" +
          "            ELSE 0" +
          "         END" +
          "       AS INTEGER)                     AS \"CHARACTER_MAXIMUM_LENGTH\",";

        s +=
          "    CAST(" +
          "         CASE" +
          "           WHEN FP.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND FP.CODEPAGE != 0" +
          "     THEN  LENGTH * 1" +
          "           WHEN FP.TYPENAME IN ('CHARACTER', 'VARCHAR', 'LONG VARCHAR', 'CLOB') AND FP.CODEPAGE  = 0" +
          "     THEN  LENGTH" +
          "           ELSE 0" +
          "         END" +
          "       AS INTEGER )                    AS \"CHARACTER_OCTET_LENGTH\",";

        s +=
          "     CAST(" +
          "         CASE" +
          "            WHEN FP.TYPENAME ='SMALLINT'    THEN   5" +
          "            WHEN FP.TYPENAME ='INTEGER'     THEN  10" +
          "            WHEN FP.TYPENAME ='BIGINT'      THEN  19" +
          "            WHEN FP.TYPENAME ='DOUBLE'      THEN  15" +
          "            WHEN FP.TYPENAME ='REAL'        THEN   7" +
          "            WHEN FP.TYPENAME ='DECIMAL'     THEN   LENGTH" +
          "           ELSE NULL" +
          "         END" +
          "            AS INTEGER )               AS \"NUMERIC_PRECISION\",";


        s +=
          "    CAST (" +
          "      CASE" +
          "         WHEN FP.TYPENAME ='TIMESTAMP'   THEN   6" +
          "         WHEN FP.TYPENAME ='DECIMAL'     THEN   SCALE" +
          "         ELSE NULL" +
          "      END" +
          "         AS INTEGER )                  AS \"NUMERIC_SCALE\",";

        s +=
          "    CAST( NULL AS VARCHAR(18) )        AS \"DESCRIPTION\","+
          "    FP.TYPENAME                        AS \"DATA_TYPE\","+
          "    FP.CODEPAGE                        AS \"PROVIDER_DEFINED_TYPE\","+
          "    CAST ( 0  AS INTEGER )             AS \"PROVIDER_GENERIC_TYPE\"," +
          "    FP.TYPENAME                        AS \"NATIVE_DATA_TYPE\"";

        s +=
        "  FROM" +
        "    SYSCAT.FUNCPARMS FP" +
        "      inner join" +
        "    SYSCAT.FUNCTIONS F";

        // Same join on schema, name and SPECIFICNAME as in the procedure branch.
        s +=
        "  ON" +
        "    FP.FUNCSCHEMA   = F.FUNCSCHEMA" +
        "   AND FP.FUNCNAME     = F.FUNCNAME" +
        "   AND FP.SPECIFICNAME = F.SPECIFICNAME";

        // Functions whose TYPE is 'T' are left out; this WHERE applies only to the function
        // branch.
        s +=
          "  WHERE" + "    F.TYPE != 'T' ";

        // BuildWithSelect wraps the whole union before the filter, ordering and read-only clauses
        // are appended.
        s = BuildWithSelect (s);
        s +=  BuildWhereClause ();
        // Counted from zero in the select list, positions 0, 1 and 3 are schema, routine name and
        // ordinal position.
        s +=  BuildOrderBy (new int[] { 0, 1, 3 });
        // FOR READ ONLY WITH UR reads through a read-only cursor under uncommitted-read isolation,
        // so uncommitted catalog changes can show up.
        s +=  "FOR READ ONLY WITH UR";

        return s;
      }
    }
  }
}
