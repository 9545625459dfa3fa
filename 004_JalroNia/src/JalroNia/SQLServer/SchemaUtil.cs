/*
 * Defines one SchemaCommandBase subclass per SQL Server metadata collection, each holding a SQL
 * text with numbered placeholders and, where the catalog result needs reshaping, overrides that
 * shape the output. AddColumnSet declares the columns of the inherited table field, AcceptRow
 * decides whether a catalog row is kept, and MapRow copies a kept row's values into the output
 * array by looking up each target column's index in table. MapRow depends on AddColumnSet having
 * added every column it names, because DataColumnCollection.IndexOf returns -1 for an unknown name
 * and indexing the array with -1 throws. Catalog rows are read by fixed position, so each MapRow
 * is tied to the exact column order of its query or system procedure.
 */
using System;
using System.ComponentModel;

using MiviTra.Common;

namespace JalroNia.SQLServer
{
    //================================================================= ProcedureQueries ==================================================================
    internal sealed class ProcedureQueries : SchemaCommandBase
    {
        /// <summary>
        /// Renames INFORMATION_SCHEMA.ROUTINES columns to PROCEDURE_* names and filters on schema
        /// {0}, name {1} and routine type {2}. ROUTINE_TYPE separates procedures from functions, so
        /// {2} picks which kind comes back; rows are sorted by catalog, schema and name.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "SELECT ROUTINE_CATALOG AS [PROCEDURE_CATALOG], ROUTINE_SCHEMA AS [PROCEDURE_SCHEMA], ROUTINE_NAME AS [PROCEDURE_NAME], " +
                                                           "ROUTINE_TYPE AS [PROCEDURE_TYPE] FROM (select ROUTINE_CATALOG, ROUTINE_SCHEMA, ROUTINE_NAME, ROUTINE_TYPE from "          +
                                                           "INFORMATION_SCHEMA.ROUTINES) AS [Procedures] WHERE [ROUTINE_SCHEMA] = {0} AND [ROUTINE_NAME] = {1} AND [ROUTINE_TYPE] = {2} " +
                                                           "ORDER BY [ROUTINE_CATALOG] ASC,[ROUTINE_SCHEMA] ASC,[ROUTINE_NAME] ASC";

        /// <summary>
        /// Same filter, ordering and renaming as SQL_FOR_METADATA_COLLECTION, plus
        /// ROUTINE_DEFINITION as a fifth column named PROCEDURE_DEFINITION. Keep the two texts in
        /// step when changing either, or the two variants will return different row sets.
        /// </summary>
        private const string SQL_FOR_MD_COLLECTION_WITH_DEFINITION = "SELECT ROUTINE_CATALOG AS [PROCEDURE_CATALOG], ROUTINE_SCHEMA AS [PROCEDURE_SCHEMA], ROUTINE_NAME AS [PROCEDURE_NAME], " +
                                                                     "ROUTINE_TYPE AS [PROCEDURE_TYPE], ROUTINE_DEFINITION AS [PROCEDURE_DEFINITION] FROM "               +
                                                                     "(select ROUTINE_CATALOG, ROUTINE_SCHEMA, ROUTINE_NAME, ROUTINE_TYPE, ROUTINE_DEFINITION from "     +
                                                                     "INFORMATION_SCHEMA.ROUTINES) AS [Procedures] WHERE [ROUTINE_SCHEMA] = {0} AND [ROUTINE_NAME] = {1} " +
                                                                     "AND [ROUTINE_TYPE] = {2} ORDER BY [ROUTINE_CATALOG] ASC,[ROUTINE_SCHEMA] ASC,[ROUTINE_NAME] ASC";
    }

    //================================================================= PrimaryKeysCollection ==================================================================
    internal sealed class PrimaryKeysCollection : SchemaCommandBase
    {
        /// <summary>
        /// sp_pkeys takes table name, owner and qualifier in that order, so {0} is the table name,
        /// {1} the owner, and the qualifier is passed as NULL.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "sp_pkeys {0}, {1}, NULL";

        /// <summary>
        /// Declares six output columns: table catalog, schema and name, then the key column, its
        /// Ordinal within the key and the constraint name. Ordinal is the only Int32 column; all
        /// others hold strings.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ColumnNames.TableCatalog, typeof(System.String));
            table.Columns.Add(ColumnNames.TableSchema,  typeof(System.String));
            table.Columns.Add(ColumnNames.TableName,    typeof(System.String));
            
            table.Columns.Add(ColumnNames.ColumnName,   typeof(System.String));
            table.Columns.Add(ColumnNames.Ordinal,      typeof(System.Int32));
            table.Columns.Add(ColumnNames.PrimaryKeyName, typeof(System.String));
        }
    }


    //================================================================= StatisticsCollection ==================================================================
    internal class StatisticsCollection : SchemaCommandBase
    {
        /// <summary>
        /// sp_statistics takes table name, owner, qualifier and index name in that order, so {0} is
        /// the table name, {1} the owner, the qualifier is NULL and {2} restricts the index name.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "sp_statistics {0}, {1}, NULL, {2}";

        /// <summary>
        /// MapRow finds every column by name, so this order fixes only the output layout, not the
        /// mapping. Cardinality is Int64 while Pages and OrdinalPosition are Int32.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ColumnNames.TableCatalog, typeof(System.String));
            table.Columns.Add(ColumnNames.TableSchema,  typeof(System.String));
            table.Columns.Add(ColumnNames.TableName,    typeof(System.String));

            table.Columns.Add(ColumnNames.IndexSchema,  typeof(System.String));
            table.Columns.Add(ColumnNames.IndexName,    typeof(System.String));

            table.Columns.Add(ColumnNames.IsUnique,     typeof(System.Boolean));
            table.Columns.Add(ColumnNames.IsClustered,  typeof(System.Boolean));

            table.Columns.Add(ColumnNames.IndexType,    typeof(System.String));

            table.Columns.Add(ColumnNames.OrdinalPosition, typeof(Int32));
            table.Columns.Add(ColumnNames.ColumnName,   typeof(System.String));
            table.Columns.Add(ColumnNames.SortOrder,    typeof(System.String));

            table.Columns.Add(ColumnNames.Cardinality,  typeof(Int64));
            table.Columns.Add(ColumnNames.Pages,        typeof(Int32));
        }

        /// <summary>
        /// a_objArray is indexed with the sp_statistics layout, in which position 5 is INDEX_NAME;
        /// a DBNull there marks a row describing the table as a whole rather than one column of an
        /// index.
        /// </summary>
        protected override bool AcceptRow(object[] a_objArray, RowContext a_rowContext)
        {
            if (a_objArray[5] == DBNull.Value)
            {
                // we only want the index rows
                return false;
            }

            return true;
        }

        protected override void MapRow(object[] a_objArrayFromCatalog, object[] a_objArray, RowContext a_rowContext)
        {
            // Positions 0 to 2 carry qualifier, owner and table name. IndexSchema is filled from
            // the table owner at position 1, so it always equals TableSchema.
            a_objArray[table.Columns.IndexOf(ColumnNames.TableCatalog)] = a_objArrayFromCatalog[0];
            a_objArray[table.Columns.IndexOf(ColumnNames.TableSchema)]  = a_objArrayFromCatalog[1];
            a_objArray[table.Columns.IndexOf(ColumnNames.TableName)]    = a_objArrayFromCatalog[2];
            a_objArray[table.Columns.IndexOf(ColumnNames.IndexSchema)]  = a_objArrayFromCatalog[1];
            a_objArray[table.Columns.IndexOf(ColumnNames.IndexName)]    = a_objArrayFromCatalog[5];

            // Position 3 is NON_UNIQUE, so its sense is inverted: a value converting to 0 becomes
            // IsUnique true, any other value false, and DBNull is stored unchanged.
            object non_uniqueness = a_objArrayFromCatalog[3];
            if (non_uniqueness != DBNull.Value)
            {
                if (HexConverter.ToInt32(non_uniqueness) == 0)
                {
                    // non_uniqueness is zero, meaning our index is unique
                    non_uniqueness = true;
                }
                else
                {
                    non_uniqueness = false;
                }
            }

            a_objArray[table.Columns.IndexOf(ColumnNames.IsUnique)]   = non_uniqueness;

            // Position 6 is TYPE, converted with HexConverter.ToInt32. A value of 2 gives HASH and
            // every other non-null value gives OTHER, so a clustered index (TYPE 1) is reported
            // with IndexType OTHER; DBNull passes through.
            object index_type = a_objArrayFromCatalog[6];
            if (index_type != DBNull.Value)
            {
                if (HexConverter.ToInt32(index_type) == 2)
                {
                    // index_type '2' is kind of 'HASH'
                    index_type = "HASH";
                }
                else
                {
                    index_type = "OTHER";
                }
            }
            a_objArray[table.Columns.IndexOf(ColumnNames.IndexType)]  = index_type;

            // IsClustered reads the same TYPE column as IndexType: TYPE 1 yields IsClustered true
            // with IndexType OTHER, TYPE 2 yields false with HASH, and TYPE 3 yields false with
            // OTHER.
            object clustered = a_objArrayFromCatalog[6];
            if (clustered != DBNull.Value)
            {
                if (HexConverter.ToInt32(clustered) == 1)
                {
                    // clustered is '1', meaning our index is clustered
                    clustered = true;
                }
                else
                {
                    clustered = false;
                }
            }
            a_objArray[table.Columns.IndexOf(ColumnNames.IsClustered)]  = clustered;

            // Positions 7 and 8 are SEQ_IN_INDEX and COLUMN_NAME, so there is one output row per
            // index column. A three-column index yields three rows that share IndexName, with
            // OrdinalPosition 1, 2 and 3.
            a_objArray[table.Columns.IndexOf(ColumnNames.OrdinalPosition)] = a_objArrayFromCatalog[7];
            a_objArray[table.Columns.IndexOf(ColumnNames.ColumnName)]      = a_objArrayFromCatalog[8];

            // Position 9 is COLLATION. A string A or D in any case becomes ASC or DESC; other
            // strings, non-string values and DBNull are stored as they came.
            object order_comp = a_objArrayFromCatalog[9];
            if (order_comp != DBNull.Value)
            {
                if (order_comp is string)
                {
                    if (StringComparer.InvariantCultureIgnoreCase.Equals((string)order_comp, "A"))
                    {
                        order_comp = "ASC";
                    }
                    else  if (StringComparer.InvariantCultureIgnoreCase.Equals((string)order_comp, "D"))
                    {
                        order_comp = "DESC";
                    }
                }
            }

            a_objArray[table.Columns.IndexOf(ColumnNames.SortOrder)]     = order_comp;

            // Positions 10 and 11 are CARDINALITY and PAGES, copied without conversion into the
            // Int64 and Int32 columns.
            a_objArray[table.Columns.IndexOf(ColumnNames.Cardinality)]   = a_objArrayFromCatalog[10];
            a_objArray[table.Columns.IndexOf(ColumnNames.Pages)]         = a_objArrayFromCatalog[11];
        }
    }

    //================================================================= ForeignKeysCollection ==================================================================
    internal class ForeignKeysCollection : SchemaCommandBase
    {
        /// <summary>
        /// The placeholders fill sp_fkeys' positional arguments: {0} and {1} are the primary-key
        /// table name and owner, {2} and {3} the foreign-key table name and owner, and both
        /// qualifiers are NULL.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "sp_fkeys {0}, {1}, NULL, {2}, {3}, NULL";

        /// <summary>
        /// Primary-key side first, then foreign-key side, then the column's place in the key, the
        /// update and delete rules, and the two constraint names.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ColumnNames.PkTableCatalog, typeof(System.String));
            table.Columns.Add(ColumnNames.PkTableSchema,  typeof(System.String));
            table.Columns.Add(ColumnNames.PkTableName,    typeof(System.String));
            table.Columns.Add(ColumnNames.PkColumnName,   typeof(System.String));

            table.Columns.Add(ColumnNames.FkTableCatalog, typeof(System.String));
            table.Columns.Add(ColumnNames.FkTableSchema,  typeof(System.String));
            table.Columns.Add(ColumnNames.FkTableName,    typeof(System.String));
            table.Columns.Add(ColumnNames.FkColumnName,   typeof(System.String));

            table.Columns.Add(ColumnNames.Ordinal,        typeof(System.Int32));
            table.Columns.Add(ColumnNames.UpdateRule,     typeof(System.String));
            table.Columns.Add(ColumnNames.DeleteRule,     typeof(System.String));
            table.Columns.Add(ColumnNames.PrimaryKeyName, typeof(System.String));
            table.Columns.Add(ColumnNames.ForeignKeyName, typeof(System.String));
        }

        /// <summary>
        /// Copies the sp_fkeys row by position. Positions 0 to 10 line up with the output order,
        /// but the result lists FK_NAME at 11 before PK_NAME at 12, so the last two assignments
        /// cross over. Position 8 is KEY_SEQ, the column's place within a multi-column key.
        /// </summary>
        protected override void MapRow(object[] a_objArrayFromCatalog, object[] a_objArray, RowContext a_rowContext)
        {
            a_objArray[table.Columns.IndexOf(ColumnNames.PkTableCatalog)] = a_objArrayFromCatalog[0];
            a_objArray[table.Columns.IndexOf(ColumnNames.PkTableSchema)]  = a_objArrayFromCatalog[1];
            a_objArray[table.Columns.IndexOf(ColumnNames.PkTableName)]    = a_objArrayFromCatalog[2];
            a_objArray[table.Columns.IndexOf(ColumnNames.PkColumnName)]   = a_objArrayFromCatalog[3];
            a_objArray[table.Columns.IndexOf(ColumnNames.FkTableCatalog)] = a_objArrayFromCatalog[4];
            a_objArray[table.Columns.IndexOf(ColumnNames.FkTableSchema)]  = a_objArrayFromCatalog[5];
            a_objArray[table.Columns.IndexOf(ColumnNames.FkTableName)]    = a_objArrayFromCatalog[6];
            a_objArray[table.Columns.IndexOf(ColumnNames.FkColumnName)]   = a_objArrayFromCatalog[7];
            a_objArray[table.Columns.IndexOf(ColumnNames.Ordinal)]        = a_objArrayFromCatalog[8];
            a_objArray[table.Columns.IndexOf(ColumnNames.UpdateRule)]     = a_objArrayFromCatalog[9];
            a_objArray[table.Columns.IndexOf(ColumnNames.DeleteRule)]     = a_objArrayFromCatalog[10];
            a_objArray[table.Columns.IndexOf(ColumnNames.PrimaryKeyName)] = a_objArrayFromCatalog[12];
            a_objArray[table.Columns.IndexOf(ColumnNames.ForeignKeyName)] = a_objArrayFromCatalog[11];
        }
    
    }
    //================================================================= ViewsCollection ==================================================================
    internal class ViewsCollection : SchemaCommandBase
    {
        /// <summary>
        /// Reads sysobjects rows of type V, joined to sysusers for the owner name. CHECK_OPTION is
        /// CASCADE when any syscomments text row of the view contains WITH CHECK OPTION after
        /// upper-casing, otherwise NONE. IS_UPDATABLE is the literal NO for every view,
        /// DATE_CREATED is sysobjects.crdate, and {0} and {1} filter schema and view name.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "SELECT [Catalog] as [TABLE_CATALOG] , [Schema] AS [TABLE_SCHEMA] , [Name] AS [TABLE_NAME] , " +
                                                          "[CheckOption] AS [CHECK_OPTION] , [IsUpdatable] AS [IS_UPDATABLE] , [DateCreated] AS [DATE_CREATED] " +
                                                          "FROM (SELECT db_name() AS [Catalog], u.name AS [Schema], o.name AS [Name] " +
                                                          ",CASE WHEN EXISTS (select * FROM syscomments c where c.id = o.id AND CHARINDEX('WITH CHECK OPTION', upper(c.text)) > 0) then 'CASCADE' else 'NONE' end AS [CheckOption] " +
                                                          ",'NO' AS [IsUpdatable] " +
                                                          ",o.crdate AS [DateCreated] " +
                                                          "FROM dbo.sysobjects AS o " +
                                                          "INNER JOIN sysusers AS u " +
                                                          "ON u.uid = o.uid " +
                                                          "WHERE o.type = 'V') " +
                                                          "AS Views " +
                                                          "WHERE [Schema] = {0} AND [Name] = {1} " +
                                                          "ORDER BY [Catalog] ASC,[Schema] ASC,[Name] ASC";

        /// <summary>
        /// VIEW_DEFINITION is a scalar subquery over syscomments. When a view's text is stored in
        /// more than one syscomments row, the rows are joined in colid order into one value.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION_WITH_DEFINITION = "SELECT [Catalog] as [TABLE_CATALOG] , [Schema] AS [TABLE_SCHEMA] , [Name] AS [TABLE_NAME] , " +
                  "[CheckOption] AS [CHECK_OPTION] , [IsUpdatable] AS [IS_UPDATABLE] , [DateCreated] AS [DATE_CREATED] " +
                  ", [ViewDefinition] AS [VIEW_DEFINITION] " +
                  "FROM (SELECT db_name() AS [Catalog], u.name AS [Schema], o.name AS [Name] " +
                  ",CASE WHEN EXISTS (select * FROM syscomments c where c.id = o.id AND CHARINDEX('WITH CHECK OPTION', upper(c.text)) > 0) then 'CASCADE' else 'NONE' end AS [CheckOption] " +
                  ",'NO' AS [IsUpdatable] " +
                  ",o.crdate AS [DateCreated] " +
                  ",(select c.text AS [text()] FROM syscomments c where c.id = o.id ORDER BY c.colid FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)') as [ViewDefinition] " +
                  "FROM dbo.sysobjects AS o " +
                  "INNER JOIN sysusers AS u " +
                  "ON u.uid = o.uid " +
                  "WHERE o.type = 'V') " +
                  "AS Views " +
                  "WHERE [Schema] = {0} AND [Name] = {1} " +
                  "ORDER BY [Catalog] ASC,[Schema] ASC,[Name] ASC";
    }

    //================================================================= TablesCollection ==================================================================
    internal class TablesCollection : SchemaCommandBase
    {
        /// <summary>
        /// sp_tables takes table name, owner, qualifier and type, so {0} is the table name, {1} the
        /// owner, the qualifier is NULL and {2} is the table type list.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "sp_tables {0}, {1}, NULL, {2}";

        /// <summary>
        /// Declares the first four sp_tables result columns; the REMARKS column that sp_tables also
        /// returns is not declared.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ColumnNames.TableCatalog,  typeof(System.String));
            table.Columns.Add(ColumnNames.TableSchema,   typeof(System.String));
            table.Columns.Add(ColumnNames.TableName,     typeof(System.String));
            table.Columns.Add(ColumnNames.TableType,     typeof(System.String));
       }
    }
    
    //================================================================= ColumnsCollection ==================================================================
    internal class ColumnsCollection : SchemaCommandBase
    {
        /// <summary>
        /// Filters INFORMATION_SCHEMA.COLUMNS on schema {0}, table {1} and column {2}. It orders by
        /// COLUMN_NAME, so the columns of one table come back alphabetically rather than by
        /// ORDINAL_POSITION. The embedded tab characters act only as whitespace in the SQL.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "select TABLE_CATALOG , TABLE_SCHEMA , TABLE_NAME , COLUMN_NAME " +
                                                            ", ORDINAL_POSITION , COLUMN_DEFAULT , IS_NULLABLE , CHARACTER_MAXIMUM_LENGTH " +
                                                            ", CHARACTER_OCTET_LENGTH , NUMERIC_PRECISION , NUMERIC_PRECISION_RADIX " +
                                                            ", NUMERIC_SCALE , DATETIME_PRECISION , DATA_TYPE " +
                                                            "from \t" +                                                                                 
                                                            "INFORMATION_SCHEMA.COLUMNS " +
                                                            "where TABLE_SCHEMA = {0} and TABLE_NAME = {1} and COLUMN_NAME = {2} order by \t" +                                                                                 
                                                            "TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME ";

        /// <summary>
        /// Seventeen columns are declared but the query selects fourteen: DefaultValue, AdoType and
        /// SqlType have no counterpart in its select list. IsNullable is declared Boolean, while
        /// INFORMATION_SCHEMA reports nullability as text.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ColumnNames.TableCatalog, typeof(System.String));
            table.Columns.Add(ColumnNames.TableSchema,  typeof(System.String));
            table.Columns.Add(ColumnNames.TableName,    typeof(System.String));
            table.Columns.Add(ColumnNames.ColumnName,   typeof(System.String));
            table.Columns.Add(ColumnNames.OrdinalPosition, typeof(System.Int32));
            table.Columns.Add(ColumnNames.ColumnDefault,   typeof(System.String));
            table.Columns.Add(ColumnNames.IsNullable,      typeof(System.Boolean));
            table.Columns.Add(ColumnNames.CharacterMaximumLength, typeof(System.Int32));
            table.Columns.Add(ColumnNames.CharacterOctetLength,   typeof(System.Int32));
            table.Columns.Add(ColumnNames.NumericPrecision,       typeof(System.Int32));
            table.Columns.Add(ColumnNames.NumericPrecisionRadix,  typeof(System.Int32));
            table.Columns.Add(ColumnNames.NumericScale,           typeof(System.Int32));
            table.Columns.Add(ColumnNames.DatetimePrecision,      typeof(System.Int32));
            table.Columns.Add(ColumnNames.DefaultValue,           typeof(System.Object));
            table.Columns.Add(ColumnNames.AdoType,                typeof(System.Int32));
            table.Columns.Add(ColumnNames.SqlType,                typeof(System.Int32));
            table.Columns.Add(ColumnNames.DataType,               typeof(System.String));
        }
    }
    
    //================================================================= SchemataCollection ==================================================================
    internal class SchemataCollection : SchemaCommandBase
    {
        /// <summary>
        /// An empty table name and qualifier with owner '%' is the ODBC catalog request for the
        /// list of owners, so each result row names a schema at position 1. This text has no
        /// placeholders, which leaves all filtering to AcceptRow.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "sp_tables '', '%', '', null";
    
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ColumnNames.SchemaName, typeof(System.String));
        }

        /// <summary>
        /// With no first restriction every row is kept. Otherwise the owner at position 1 must
        /// equal the restriction, ignoring case under the invariant culture, so a restriction of
        /// dbo keeps a row whose owner is DBO and drops one whose owner is sales.
        /// </summary>
        protected override bool AcceptRow(object[] a_objArray, RowContext a_rowContext)
        {
            // SQLTables is not actually filterring all rows correctly.
            // so check if we got a matching table schema, else skip
            if (GetRestriction(0) == null ||
                (string.Compare((string)a_objArray[1], GetRestriction(0), /*ignoreCase*/true, 
                                System.Globalization.CultureInfo.InvariantCulture)) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the owner at position 1 is copied, into the single SchemaName column.
        /// </summary>
        protected override void MapRow(object[] a_objArrayFromCatalog, object[] a_objArray, RowContext a_rowContext)
        {
            a_objArray[table.Columns.IndexOf(ColumnNames.SchemaName)] = a_objArrayFromCatalog[1];
        }
    }

    //================================================================= VsColumnsCollection ==================================================================
    internal class VsColumnsCollection : SchemaCommandBase
    {
        /// <summary>
        /// Same filter as the ColumnsCollection query but with ten columns, ordered by
        /// ORDINAL_POSITION, so each table's columns come back in declaration order.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "select TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME,  "  +
                                                            "ORDINAL_POSITION, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, " +
                                                            "NUMERIC_SCALE " +
                                                            "from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = {0} and TABLE_NAME = {1} and COLUMN_NAME " +
                                                            "= {2} order by TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";

        /// <summary>
        /// Names come from ParameterColumnNames, not ColumnNames. The query supplies ten values;
        /// NativeDataType, ProviderDbType, FrameworkDbType and FrameworkTypeName have no source
        /// column in it.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ParameterColumnNames.Catalog, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Schema, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Table, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Name, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Ordinal, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.IsNullable, typeof(System.Boolean));
            table.Columns.Add(ParameterColumnNames.DataType, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Length, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.Precision, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.Scale, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.NativeDataType, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.ProviderDbType, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.FrameworkDbType, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.FrameworkTypeName, typeof(System.String));
        }
    }

    //================================================================= ProcedureParametersCollection ==================================================================
    internal class ProcedureParametersCollection : SchemaCommandBase
    {
        /// <summary>
        /// DIRECTION is RETVAL for the row that INFORMATION_SCHEMA.PARAMETERS marks IS_RESULT =
        /// YES, a function's return value, and otherwise PARAMETER_MODE. {0}, {1} and {2} filter
        /// schema, routine and parameter name, and rows follow ORDINAL_POSITION within each
        /// routine.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "select SPECIFIC_CATALOG, SPECIFIC_SCHEMA, SPECIFIC_NAME, " +
                                                            "PARAMETER_NAME, ORDINAL_POSITION, " +
                                                            "CASE WHEN (IS_RESULT = 'YES') THEN N'RETVAL' ELSE PARAMETER_MODE END AS [DIRECTION], " +
                                                            "DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE " +
                                                            "from INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_SCHEMA = {0} and " +
                                                            "SPECIFIC_NAME = {1} and PARAMETER_NAME = {2} order by " +
                                                            "SPECIFIC_CATALOG, SPECIFIC_SCHEMA, SPECIFIC_NAME, ORDINAL_POSITION";

        /// <summary>
        /// Same layout as VsColumnsCollection except that Procedure replaces Table and Direction
        /// follows Ordinal. The last four columns again have no counterpart in the query.
        /// </summary>
        protected override void AddColumnSet()
        {
            table.Columns.Add(ParameterColumnNames.Catalog, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Schema, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Procedure, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Name, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Ordinal, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.Direction, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.DataType, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Length, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.Precision, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.Scale, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.NativeDataType, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.ProviderDbType, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.FrameworkDbType, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.FrameworkTypeName, typeof(System.String));
        }
    }
    
    //================================================================= VsForeignKeysCollection ==================================================================
    internal class VsForeignKeysCollection : SchemaCommandBase
    {
        /// <summary>
        /// Only the foreign-key side is restricted: {0} is the foreign-key table name and {1} its
        /// owner. The primary-key table arguments and the foreign-key qualifier are null, so any
        /// referenced table matches.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "sp_fkeys null, null, null, {0}, {1}, null";

        /// <summary>
        /// Seven columns describe one foreign-key column: its table, the constraint name, the
        /// column's name and position, and the column it references.
        /// </summary>
        protected override void AddColumnSet()
        {
            table.Columns.Add(ParameterColumnNames.Catalog, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Schema, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Table, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.ForeignKey, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Name, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Ordinal, typeof(System.Int32));
            table.Columns.Add(ParameterColumnNames.ReferencedTableColumn, typeof(System.String));
        }

        /// <summary>
        /// Restriction 2 takes precedence: when set, the row is kept only if FK_NAME at position 11
        /// matches it ignoring case, and restriction 3 is not consulted. Only when restriction 2 is
        /// null is restriction 3 compared with PKCOLUMN_NAME at position 3. For example,
        /// restriction 2 = FK_A with restriction 3 = Id keeps every FK_A row, whatever its
        /// referenced column.
        /// </summary>
        protected override bool AcceptRow(object[] a_objArrayFromCatalog, RowContext a_rowContext)
        {
            if (GetRestriction(2) != null)
            {
                // compare and if required skip the row
                if (string.Compare((string)a_objArrayFromCatalog[11],
                                    GetRestriction(2), 
                                    /*ignoreCase*/true, 
                                    System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (GetRestriction(3) != null)
            {
                // compare and if required skip the row
                if (string.Compare((string)a_objArrayFromCatalog[3],
                                    GetRestriction(3), 
                                    /*ignoreCase*/true, 
                                    System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }   

            // we don't want to skip any columns since no restrictions matched this columns data.
            return true;
        }

        protected override void MapRow(object[] a_objArrayFromCatalog, object[] a_objArray, RowContext a_rowContext)
        {
            // Columns are looked up by literal names, so these strings must equal the
            // ParameterColumnNames values AddColumnSet used, or IndexOf returns -1 and the
            // assignment throws. The row is described from the foreign-key side (positions 4 to 7
            // and KEY_SEQ at 8), with the referenced primary-key column taken from position 3.
            a_objArray[table.Columns.IndexOf("Catalog")]                = a_objArrayFromCatalog[4];
            a_objArray[table.Columns.IndexOf("Schema")]                 = a_objArrayFromCatalog[5];
            a_objArray[table.Columns.IndexOf("Table")]                  = a_objArrayFromCatalog[6];
            a_objArray[table.Columns.IndexOf("ForeignKey")]             = a_objArrayFromCatalog[11];
            a_objArray[table.Columns.IndexOf("Name")]                   = a_objArrayFromCatalog[7];
            a_objArray[table.Columns.IndexOf("Ordinal")]                = a_objArrayFromCatalog[8];
            a_objArray[table.Columns.IndexOf("ReferencedTableColumn")]  = a_objArrayFromCatalog[3];
        }

    }

    //================================================================= IndexesCollection ==================================================================
    internal class IndexesCollection : SchemaCommandBase
    {
        /// <summary>
        /// Joins user tables (type U) to sysindexes and sysindexkeys, keeping key rows whose keyno
        /// is at most keycnt, so only indexes with at least one such key row appear. DISTINCT
        /// collapses the one row per key column into one row per index. IsUnique tests bit value 2
        /// of x.status: status 18 gives 18 &amp; 2 = 2 and so 1, and status 16 gives 0 and so 0.
        /// {0}, {1} and {2} filter schema, table and index name.
        /// </summary>
        private const string SQL_FOR_METADATA_COLLECTION = "SELECT [Catalog], [Schema], [Table], [Name], [IsUnique] FROM " +
                                                           "(select distinct db_name() AS [Catalog] " +
                                                           ",user_name(o.uid) AS [Schema] " +
                                                           ",o.name AS [Table] " +
                                                           ",x.name AS [Name] " +
                                                           ",CAST(CASE WHEN x.status&2 != 2 THEN 0 ELSE 1 END AS bit) AS [IsUnique] " +
                                                           "from sysobjects o, sysindexes x, sysindexkeys xk where o.type in ('U') and x.id = o.id and " +
                                                           "o.id = xk.id and x.indid = xk.indid and xk.keyno <= x.keycnt) AS [Indexes] " +
                                                           "WHERE [Schema] = {0} AND [Table] = {1} AND [Name] = {2} ORDER BY " +
                                                           "[Catalog] ASC, [Schema] ASC, [Table] ASC, [Name] ASC ";

        /// <summary>
        /// Five columns; IsUnique is Boolean to receive the bit that the query casts.
        /// </summary>
        protected override void AddColumnSet() 
        {
            table.Columns.Add(ParameterColumnNames.Catalog, typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Schema,  typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Table,   typeof(System.String));
            table.Columns.Add(ParameterColumnNames.Name,    typeof(System.String));
            table.Columns.Add(ParameterColumnNames.IsUnique, typeof(System.Boolean));
        }
        /// <summary>
        /// Position 3 is the query's Name column and is cast to string, so it must not be DBNull.
        /// The prefix test ignores case under the invariant culture, so a name such as _wa_sys_x is
        /// dropped as well.
        /// </summary>
        protected override bool AcceptRow(object[] a_objArrayFromCatalog, RowContext a_rowContext)
        {
            if (((string)a_objArrayFromCatalog[3]).StartsWith("_WA_Sys_", /*ignoreCase*/ true, 
                                                            System.Globalization.CultureInfo.InvariantCulture))
            {
                // Known Limitation: Skip all the default indexes that SQL Server creates with a 
                // prefix of _WA_Sys_
                return false;
            }

            return true;
        }
    }
}
