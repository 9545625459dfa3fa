/*
 * Builds the SQL text and result shape for four Oracle metadata collections: procedure parameters,
 * package-procedure parameters, tables and triggers. Each class adds its output columns to Table,
 * and its Prepare fills a fixed data-dictionary query with three restriction values from
 * QuoteOrDefault. Prepare then writes the text into the command from CreateBinding. The two
 * parameter classes share ProcedureParameterLoader, which keeps the query in commandTemplate and
 * adds a fourth placeholder for ref cursors. Its MapRow turns each row's DATA_TYPE into
 * normalized-type, provider-type, DbType and CLR-type columns.
 */
using System;
using System.Data.Common;
using MiviTra.Common;
namespace JalroNia.Oracle
{
    internal class ProcedureParameterLoader: OracleSchemaCollectionBase
    {
        /// <summary>
        /// The clause ends in AND because it goes into slot {3}, just before ARG.DATA_LEVEL = 0.
        /// The empty alternative leaves that condition intact.
        /// </summary>
        private const string ExcludeRefCursorClause = "ARG.DATA_TYPE <> 'REF CURSOR' AND";

        /// <summary>
        /// Holds a query with placeholders {0} to {3}; each subclass constructor sets it before
        /// Prepare formats it.
        /// </summary>
        protected string commandTemplate;

        /// <summary>
        /// The first nine columns line up by position with the nine columns the queries select,
        /// because MapRow copies values index for index. MapRow alone fills the last four from
        /// DATA_TYPE.
        /// </summary>
        protected override void AddTableColumns()
        {
            Table.Columns.Add(MetadataColumns.SchemaName, typeof(string));
            Table.Columns.Add(MetadataColumns.ProcedureName, typeof(string));
            Table.Columns.Add(MetadataColumns.ObjectName, typeof(string));
            Table.Columns.Add(MetadataColumns.OrdinalPosition, typeof(Int32));
            Table.Columns.Add(MetadataColumns.ParameterMode, typeof(string));
            Table.Columns.Add(MetadataColumns.TypeName, typeof(string));
            Table.Columns.Add(MetadataColumns.ColumnSize, typeof(Int32));
            Table.Columns.Add(MetadataColumns.NumericPrecision, typeof(Int32));
            Table.Columns.Add(MetadataColumns.NumericScale, typeof(Int32));
            Table.Columns.Add(MetadataColumns.NativeDataType, typeof(string));
            Table.Columns.Add(MetadataColumns.ProviderType, typeof(Int32));
            Table.Columns.Add(MetadataColumns.ProviderDbType, typeof(Int32));
            Table.Columns.Add(MetadataColumns.DataType, typeof(string));
        }

        internal override void Prepare()
        {
            string schema = QuoteOrDefault(0, ColumnNames.ProcedureSchema);
            string procedureName = QuoteOrDefault(1, ColumnNames.ProcedureName);
            string parameterName = QuoteOrDefault(2, ColumnNames.ParameterName);
            CommandFactory binding = CreateBinding();
            // In Standard ref-cursor mode, REF CURSOR arguments are filtered out of the results;
            // any other mode keeps them.
            string refCursorFilter = GetConnection().GetSettings().GetRefCursorMode() == OracleRefCursorMode.Standard ? ProcedureParameterLoader.ExcludeRefCursorClause : string.Empty;
            binding.GetCommand().CommandText = string.Format(commandTemplate, new object[]
            {
                schema,
                procedureName,
                parameterName,
                refCursorFilter
            });
        }

        protected override void MapRow(object[] sourceValues, object[] targetValues, CommandFactory binding)
        {
            int count = sourceValues.Length;
            // DATA_TYPE is the sixth selected column (index 5), so its value lands in the TypeName
            // column.
            int ordinal = Reader.GetOrdinal("DATA_TYPE");
            bool hasTimeZone = false;
            for (int i = 0; i < count; i++)
            {
                if (i != ordinal)
                {
                    targetValues[i] = sourceValues[i];
                }
                else
                {
                    // Both queries filter on DATA_TYPE IS NOT NULL, so this cast always receives a
                    // string.
                    string typeName = (string)sourceValues[ordinal];
                    typeName = OracleSchemaCollectionBase.NormalizeTypeName(typeName);
                    targetValues[i] = typeName;
                    OracleDbType oracleDbType = OracleTypeInfo.GetOracleDbType(typeName);
                    OracleTypeInfo typeInfo = OracleTypeInfo.ForDbType(oracleDbType);
                    string clrTypeName = OracleSchemaCollectionBase.GetClrType(oracleDbType).ToString();
                    // The derived columns are found by name, not by position. For one argument,
                    // the normalized name is stored twice, and the OracleDbType found for it goes
                    // to ProviderType. That type's DbType goes to ProviderDbType, and its CLR type
                    // name to DataType.
                    targetValues[Table.Columns.IndexOf(MetadataColumns.NativeDataType)] = typeName;
                    targetValues[Table.Columns.IndexOf(MetadataColumns.ProviderType)] = oracleDbType;
                    targetValues[Table.Columns.IndexOf(MetadataColumns.ProviderDbType)] = typeInfo.GetDbType();
                    targetValues[Table.Columns.IndexOf(MetadataColumns.DataType)] = clrTypeName;
                    if (oracleDbType == OracleDbType.TimestampWithTZ)
                    {
                        hasTimeZone = true;
                    }
                }
            }
            // This is applied after the loop because ColumnSize (index 6) follows DATA_TYPE (index
            // 5). Inside the loop, the copied DATA_LENGTH would overwrite it. A timestamp with
            // time zone therefore reports size 50.
            if (hasTimeZone)
            {
                targetValues[Table.Columns.IndexOf(MetadataColumns.ColumnSize)] = 50;
            }
        }
    }
    internal sealed class ProcedureParameterQuery: ProcedureParameterLoader
    {
        /// <summary>
        /// Selects the top-level (DATA_LEVEL 0) arguments of stand-alone procedures and functions.
        /// A nameless argument is reported as RETURN_VALUE, and an OUT argument at position 0
        /// becomes RETVAL. Precision is 15, 7 or 38 for BINARY_DOUBLE, BINARY_FLOAT and FLOAT, and
        /// 38 for a NUMBER without precision. FLOAT scale is 127.
        /// </summary>
        private const string QueryText = "SELECT * FROM ( SELECT   ARG.OWNER PROCEDURE_SCHEMA,  ARG.OBJECT_NAME PROCEDURE_NAME,  NVL(ARG.ARGUMENT_NAME, 'RETURN_VALUE') PARAMETER_NAME,  ARG.POSITION ORDINAL_POSITION,  DECODE(ARG.IN_OUT, 'OUT', DECODE(ARG.POSITION, 0, 'RETVAL', 'OUT'), ARG.IN_OUT) AS PARAMETER_TYPE,  ARG.DATA_TYPE,  ARG.DATA_LENGTH,  DECODE(ARG.DATA_TYPE, 'BINARY_DOUBLE', 15, 'BINARY_FLOAT', 7, 'FLOAT', 38, 'NUMBER', NVL(ARG.DATA_PRECISION, 38), 0) NUMERIC_PRECISION,  DECODE(ARG.DATA_TYPE, 'NUMBER', NVL(ARG.DATA_SCALE, 0), 'FLOAT', 127, 0) NUMERIC_SCALE FROM ALL_ARGUMENTS ARG, ALL_OBJECTS OBJ WHERE  ARG.OBJECT_ID = OBJ.OBJECT_ID AND  OBJ.OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION') AND  {3}  ARG.DATA_LEVEL = 0 AND  ARG.DATA_TYPE IS NOT NULL) PROCEDURE_PARAMETERS WHERE  PROCEDURE_SCHEMA = {0} AND  PROCEDURE_NAME = {1} AND  PARAMETER_NAME = {2} ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME, ORDINAL_POSITION";

        internal ProcedureParameterQuery()
        {
            commandTemplate = ProcedureParameterQuery.QueryText;
        }
    }
    internal sealed class PackageParameterQuery: ProcedureParameterLoader
    {
        /// <summary>
        /// Same shape for package members, except the name is PACKAGE.MEMBER. NVL(OVERLOAD, 1) = 1
        /// keeps only non-overloaded members and overload 1, so later overloads never appear.
        /// </summary>
        private const string QueryText = "SELECT * FROM ( SELECT   ARG.OWNER PROCEDURE_SCHEMA,  ARG.PACKAGE_NAME || '.' || ARG.OBJECT_NAME PROCEDURE_NAME,  NVL(ARG.ARGUMENT_NAME, 'RETURN_VALUE') PARAMETER_NAME,  ARG.POSITION ORDINAL_POSITION,  DECODE(ARG.IN_OUT, 'OUT', DECODE(ARG.POSITION, 0, 'RETVAL', 'OUT'), ARG.IN_OUT) AS PARAMETER_TYPE,  ARG.DATA_TYPE,  ARG.DATA_LENGTH,  DECODE(ARG.DATA_TYPE, 'BINARY_DOUBLE', 15, 'BINARY_FLOAT', 7, 'FLOAT', 38, 'NUMBER', NVL(ARG.DATA_PRECISION, 38), 0) NUMERIC_PRECISION,  DECODE(ARG.DATA_TYPE, 'NUMBER', NVL(ARG.DATA_SCALE, 0), 'FLOAT', 127, 0) NUMERIC_SCALE FROM ALL_ARGUMENTS ARG, ALL_OBJECTS OBJ WHERE  ARG.OBJECT_ID = OBJ.OBJECT_ID AND  OBJ.OBJECT_TYPE = 'PACKAGE' AND  NVL(ARG.OVERLOAD, 1) = 1 AND  {3}  ARG.DATA_LEVEL = 0 AND  ARG.DATA_TYPE IS NOT NULL) PROCEDURE_PARAMETERS WHERE  PROCEDURE_SCHEMA = {0} AND  PROCEDURE_NAME = {1} AND  PARAMETER_NAME = {2} ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME, ORDINAL_POSITION";

        internal PackageParameterQuery()
        {
            commandTemplate = PackageParameterQuery.QueryText;
        }
    }
    internal sealed class TableListQuery: OracleSchemaCollectionBase
    {
        /// <summary>
        /// Lists tables only and skips names beginning with BIN$. TABLE_TYPE is SYSTEM for owners
        /// in the DECODE list and USER for every other owner. The outer query filters on that
        /// derived value.
        /// </summary>
        private const string QueryText = "SELECT * FROM ( SELECT  OWNER TABLE_SCHEMA,  OBJECT_NAME TABLE_NAME,  DECODE(OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER') TABLE_TYPE,  CREATED DATE_CREATED,  LAST_DDL_TIME DATE_MODIFIED FROM  ALL_OBJECTS WHERE  OBJECT_NAME NOT LIKE 'BIN$%' AND  OBJECT_TYPE = 'TABLE') TABLES WHERE  TABLE_SCHEMA = {0} AND  TABLE_NAME = {1} AND  TABLE_TYPE = {2} ORDER BY TABLE_SCHEMA, TABLE_NAME";

        protected override void AddTableColumns()
        {
            Table.Columns.Add(MetadataColumns.SchemaName, typeof(string));
            Table.Columns.Add(MetadataColumns.ObjectName, typeof(string));
            Table.Columns.Add(MetadataColumns.TableType, typeof(string));
            // Created and Modified come from the dictionary columns CREATED and LAST_DDL_TIME.
            Table.Columns.Add("Created", typeof(DateTime));
            Table.Columns.Add("Modified", typeof(DateTime));
        }

        internal override void Prepare()
        {
            string schema = QuoteOrDefault(0, ColumnNames.TableSchema);
            string tableName = QuoteOrDefault(1, ColumnNames.TableName);
            string tableType = QuoteOrDefault(2, ColumnNames.TableType);
            CommandFactory binding = CreateBinding();
            binding.GetCommand().CommandText = string.Format(TableListQuery.QueryText, schema, tableName, tableType);
        }
    }
    internal class TriggerListQuery: OracleSchemaCollectionBase
    {
        /// <summary>
        /// Reads ALL_TRIGGERS. The restrictions are table schema, table name and trigger name, in
        /// that order, and results sort by the same three.
        /// </summary>
        private const string QueryText = "SELECT * FROM ( SELECT  TABLE_OWNER TABLE_SCHEMA,  TABLE_NAME,  TRIGGER_NAME,  OWNER TRIGGER_SCHEMA,  TRIGGER_TYPE,  TRIGGERING_EVENT,  STATUS,  ACTION_TYPE FROM  ALL_TRIGGERS) TRIGGERS WHERE  TABLE_SCHEMA = {0} AND  TABLE_NAME = {1} AND  TRIGGER_NAME = {2} ORDER BY TABLE_SCHEMA, TABLE_NAME, TRIGGER_NAME";

        protected override void AddTableColumns()
        {
            Table.Columns.Add(MetadataColumns.SchemaName, typeof(string));
            Table.Columns.Add(MetadataColumns.TableName, typeof(string));
            Table.Columns.Add(MetadataColumns.ObjectName, typeof(string));
            Table.Columns.Add("TriggerSchema", typeof(string));
            Table.Columns.Add("TriggerType", typeof(string));
            Table.Columns.Add("TriggeringEvent", typeof(string));
            Table.Columns.Add("Status", typeof(string));
            Table.Columns.Add("ActionType", typeof(string));
        }

        internal override void Prepare()
        {
            string schema = QuoteOrDefault(0, ColumnNames.TableSchema);
            string tableName = QuoteOrDefault(1, ColumnNames.TableName);
            string triggerName = QuoteOrDefault(2, "TRIGGER_NAME");
            CommandFactory binding = CreateBinding();
            binding.GetCommand().CommandText = string.Format(TriggerListQuery.QueryText, schema, tableName, triggerName);
        }
    }
}
