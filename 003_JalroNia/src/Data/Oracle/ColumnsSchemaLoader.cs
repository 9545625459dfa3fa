/*
 * Builds the SQL that lists table columns from ALL_TAB_COLUMNS and turns each result row into a
 * schema-table row. Prepare nests three format strings: the select list goes into the inner query,
 * and the inner query goes into the outer filter, which takes the schema, table and column
 * restrictions from arguments 0, 1 and 2. The ShowColumnDefaults and ShowDescriptions options each
 * add a select item in Prepare and a matching column in AddTableColumns. IncludeSynonyms appends a
 * second inner query over ALL_SYNONYMS by UNION ALL. MapRow copies values by position and replaces
 * the type name with CLR and provider type details.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class ColumnsSchemaLoader : OracleSchemaCollectionBase
    {
        /// <summary>
        /// Placeholders: {0} owner, {1} table name, {2} optional default item with its own trailing
        /// comma, {3} optional comments item with its leading comma. An owner of PUBLIC becomes a
        /// NULL schema. Example: a NUMBER column without declared precision or scale yields
        /// precision 38, radix 10 and scale 127. LOB and LONG types report 2147483647 as both
        /// lengths, and DATE gets datetime precision 0.
        /// </summary>
        private const string SelectListFormat = "  DECODE({0}, 'PUBLIC', NULL, {0}) TABLE_SCHEMA,  {1} TABLE_NAME,  ATC.COLUMN_NAME,  ATC.COLUMN_ID ORDINAL_POSITION,  DECODE(NVL(ATC.DEFAULT_LENGTH, 0), 0, 0, 1) COLUMN_HASDEFAULT,  {2}  DECODE(ATC.NULLABLE, 'N', 0, 1) IS_NULLABLE,  ATC.DATA_TYPE,DECODE(ATC.DATA_TYPE, 'BFILE', 2147483647, 'BLOB', 2147483647, 'CHAR', ATC.CHAR_COL_DECL_LENGTH, 'CLOB', 2147483647, 'LONG', 2147483647, 'LONG RAW', 2147483647, 'NCHAR', ATC.CHAR_COL_DECL_LENGTH,'NCLOB', 2147483647,'NVARCHAR2', ATC.CHAR_COL_DECL_LENGTH,'RAW', ATC.DATA_LENGTH, 'ROWID', ATC.DATA_LENGTH, 'VARCHAR', ATC.CHAR_COL_DECL_LENGTH, 'VARCHAR2', ATC.CHAR_COL_DECL_LENGTH, NULL) CHARACTER_MAXIMUM_LENGTH,DECODE(ATC.DATA_TYPE, 'BFILE', 2147483647, 'BLOB', 2147483647, 'CHAR', ATC.DATA_LENGTH, 'CLOB', 2147483647, 'LONG', 2147483647, 'LONG RAW', 2147483647, 'NCHAR', ATC.DATA_LENGTH,'NCLOB', 2147483647, 'NVARCHAR2', ATC.DATA_LENGTH, 'RAW', ATC.DATA_LENGTH, 'ROWID', ATC.DATA_LENGTH, 'VARCHAR', ATC.DATA_LENGTH, 'VARCHAR2', ATC.DATA_LENGTH, NULL) CHARACTER_OCTET_LENGTH,  DECODE(ATC.DATA_TYPE, 'BINARY_DOUBLE', 53, 'BINARY_FLOAT', 24, 'FLOAT', 38, 'NUMBER', NVL(ATC.DATA_PRECISION, 38), NULL) NUMERIC_PRECISION,  DECODE(ATC.DATA_TYPE, 'NUMBER', 10, 'FLOAT', 10, 'BINARY_DOUBLE', 2, 'BINARY_FLOAT', 2, NULL) AS NUMERIC_PRECISION_RADIX,  DECODE(ATC.DATA_TYPE, 'NUMBER', NVL(ATC.DATA_SCALE, 127), 'FLOAT', 127, NULL) NUMERIC_SCALE,  DECODE(SUBSTR(ATC.DATA_TYPE,1,9), 'TIMESTAMP', ATC.DATA_SCALE, 'DATE', 0, NULL) AS DATETIME_PRECISION,  NLS_CHARSET_NAME(NLS_CHARSET_ID(ATC.CHARACTER_SET_NAME)) AS CHARACTER_SET_NAME  {3}";

        /// <summary>
        /// Each of {0} and {1} is either a quoted literal or, with no restriction, the bare column
        /// name, so TABLE_NAME = TABLE_NAME keeps every row with a non-null name. {2} is an AND
        /// clause or empty, and {3} is the inner query.
        /// </summary>
        private const string OuterQueryFormat = "SELECT * FROM ({3}) COLUMNS WHERE   TABLE_NAME = {0} AND  COLUMN_NAME = {1}  {2} ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";

        /// <summary>
        /// {1} appends joined tables after ATC and {2} appends join conditions; table names
        /// starting with BIN$ are left out.
        /// </summary>
        private const string InnerQueryFormat = " SELECT  {0} FROM ALL_TAB_COLUMNS ATC {1} WHERE   ATC.TABLE_NAME NOT LIKE 'BIN$%'  {2}";

        private const string ColumnDefaultSelect = "ATC.DATA_DEFAULT COLUMN_DEFAULT,";

        private const string CommentsTable = ", ALL_COL_COMMENTS ACC";

        /// <summary>
        /// The (+) makes ACC the outer side, so columns without a comment row still come back, with
        /// null COMMENTS.
        /// </summary>
        private const string CommentsJoin = "AND ATC.OWNER = ACC.OWNER(+) AND ATC.TABLE_NAME = ACC.TABLE_NAME(+) AND ATC.COLUMN_NAME = ACC.COLUMN_NAME(+)";

        private const string CommentsSelect = ", ACC.COMMENTS";

        private const string SynonymsTable = ", ALL_SYNONYMS ASY";

        /// <summary>
        /// Each synonym adds another copy of its table's column rows, reported under the synonym's
        /// owner and name.
        /// </summary>
        private const string SynonymsJoin = "AND ATC.TABLE_NAME = ASY.TABLE_NAME AND ATC.OWNER = ASY.TABLE_OWNER";

        /// <summary>
        /// Column order mirrors the select list, and the two optional columns test the same options
        /// as Prepare; if the two diverge, MapRow's positional copy puts values in the wrong
        /// columns. The last three columns are filled only by MapRow.
        /// </summary>
        protected override void AddTableColumns()
        {
            this.Table.Columns.Add(ColumnNames.TableSchema, typeof(string));
            this.Table.Columns.Add(ColumnNames.TableName, typeof(string));
            this.Table.Columns.Add(ColumnNames.ColumnName, typeof(string));
            this.Table.Columns.Add(ColumnNames.OrdinalPosition, typeof(int));
            this.Table.Columns.Add(ColumnNames.ColumnHasDefault, typeof(bool));
            if (this.GetConnection().GetConnectionOptions().HasSchemaOption(CommonSchemaOptions.ShowColumnDefaults))
                this.Table.Columns.Add(ColumnNames.ColumnDefault, typeof(string));
            this.Table.Columns.Add(ColumnNames.IsNullable, typeof(bool));
            // Typed object because MapRow stores a CLR Type here, not the type name the query
            // returns.
            this.Table.Columns.Add(ColumnNames.DataType, typeof(object));
            this.Table.Columns.Add(ColumnNames.CharacterMaximumLength, typeof(int));
            this.Table.Columns.Add(ColumnNames.CharacterOctetLength, typeof(int));
            this.Table.Columns.Add(ColumnNames.NumericPrecision, typeof(int));
            this.Table.Columns.Add(ColumnNames.NumericPrecisionRadix, typeof(int));
            this.Table.Columns.Add(ColumnNames.NumericScale, typeof(int));
            this.Table.Columns.Add(ColumnNames.DatetimePrecision, typeof(int));
            this.Table.Columns.Add(ColumnNames.CharacterSetName, typeof(string));
            if (this.GetConnection().GetConnectionOptions().HasSchemaOption(CommonSchemaOptions.ShowDescriptions))
                this.Table.Columns.Add(ColumnNames.Description, typeof(string));
            this.Table.Columns.Add(ColumnNames.ProviderType, typeof(int));
            this.Table.Columns.Add(ColumnNames.ProviderDbType, typeof(int));
            this.Table.Columns.Add(ColumnNames.NativeDataType, typeof(string));
        }

        /// <summary>
        /// Example: arguments (null, EMP, null) give an empty schema clause, TABLE_NAME = 'EMP' and
        /// COLUMN_NAME = COLUMN_NAME.
        /// </summary>
        internal override void Prepare()
        {
            string text = base.BuildAndCondition(0, ColumnNames.TableSchema);
            string text2 = base.QuoteOrDefault(1, ColumnNames.TableName);
            string text3 = base.QuoteOrDefault(2, ColumnNames.ColumnName);
            CommandFactory class2 = base.CreateBinding();
            string text4 = this.GetConnection().GetConnectionOptions().HasSchemaOption(CommonSchemaOptions.ShowColumnDefaults) ? ColumnsSchemaLoader.ColumnDefaultSelect : "";
            string text5 = "";
            string text6 = "";
            string text7 = "";
            if (this.GetConnection().GetConnectionOptions().HasSchemaOption(CommonSchemaOptions.ShowDescriptions))
            {
                text5 = ColumnsSchemaLoader.CommentsTable;
                text6 = ColumnsSchemaLoader.CommentsJoin;
                text7 = ColumnsSchemaLoader.CommentsSelect;
            }
            string text8 = string.Format(ColumnsSchemaLoader.SelectListFormat, "ATC.OWNER", "ATC.TABLE_NAME", text4, text7);
            string text9 = string.Format(ColumnsSchemaLoader.InnerQueryFormat, text8, text5, text6);
            if (this.GetConnection().GetConnectionOptions().HasSchemaOption(CommonSchemaOptions.IncludeSynonyms))
            {
                string text10 = string.Format(ColumnsSchemaLoader.SelectListFormat, "ASY.OWNER", "ASY.SYNONYM_NAME", text4, text7);
                // Synonym table and join go after the optional comments ones; both halves share
                // one select list so the UNION ALL columns line up.
                string text11 = string.Format(ColumnsSchemaLoader.InnerQueryFormat, text10, text5 + ColumnsSchemaLoader.SynonymsTable, text6 + ColumnsSchemaLoader.SynonymsJoin);
                text9 = string.Format("{0} UNION ALL {1}", text9, text11);
            }
            class2.GetCommand().CommandText = string.Format(ColumnsSchemaLoader.OuterQueryFormat, new object[]
            {
                text2,
                text3,
                text,
                text9
            });
        }

        protected override void MapRow(object[] sourceRow, object[] targetRow, CommandFactory commandFactory)
        {
            // Every column except the reader's data type ordinal is copied across unchanged at the
            // same index.
            int num = sourceRow.Length;
            int ordinal = this.Reader.GetOrdinal(ColumnNames.DataType);
            bool flag = false;
            for (int i = 0; i < num; i++)
            {
                if (i != ordinal)
                    targetRow[i] = sourceRow[i];
                else
                {
                    // Normalizing first lets names such as TIMESTAMP(6) WITH TIME ZONE resolve.
                    // When table and reader positions agree, the name written here is overwritten
                    // by the CLR type, and the name itself is kept in NativeDataType.
                    string text = (string)sourceRow[ordinal];
                    text = OracleSchemaCollectionBase.NormalizeTypeName(text);
                    targetRow[i] = text;
                    OracleDbType dbType = OracleTypeInfo.GetDbTypeFromName(text);
                    OracleTypeInfo typeInfo = OracleTypeInfo.GetTypeInfo(dbType);
                    Type type = OracleSchemaCollectionBase.GetClrType(dbType);
                    targetRow[this.Table.Columns.IndexOf(ColumnNames.DataType)] = type;
                    targetRow[this.Table.Columns.IndexOf(ColumnNames.ProviderType)] = dbType;
                    targetRow[this.Table.Columns.IndexOf(ColumnNames.ProviderDbType)] = typeInfo.GetDbType();
                    targetRow[this.Table.Columns.IndexOf(ColumnNames.NativeDataType)] = text;
                    if (dbType == OracleDbType.TimestampWithTZ)
                        flag = true;
                }
            }
            // The query's length DECODEs yield NULL for TIMESTAMP types, and GetClrType maps
            // TimestampWithTZ to string, so both lengths are set to 50 for such columns.
            if (flag)
            {
                targetRow[this.Table.Columns.IndexOf(ColumnNames.CharacterMaximumLength)] = 50;
                targetRow[this.Table.Columns.IndexOf(ColumnNames.CharacterOctetLength)] = 50;
            }
        }
    }
}
