/*
 * Abstract base for builders that turn one metadata collection request into a DataTable.
 * Initialize stores the collection name, restriction values, client connection and ConnectionBase.
 * BuildTable then runs PrepareSchema, CreateTable, AddColumnSet, BuildSchemaInfo and PostProcess
 * in that order and returns the table. AddColumnSet picks one fixed column layout by collection
 * name, and includeOptionalColumns decides whether the catalog-level columns of that layout are
 * added. Subclasses supply PrepareSchema, may override the hooks, read restrictions through
 * GetRestriction and create commands through CreateCommandHolder; Dispose closes any open reader
 * and drops the references.
 */
namespace MiviTra.Common
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;

    /// <summary>
    /// Base class for schema table builders.
    /// </summary>
    internal abstract partial class SchemaTableBuilder : IDisposable
    {
        internal const string BuilderRevisionTag = @"$Revision:   1.14.4.0  $";

        /// <summary>
        /// Collection's name.
        /// </summary>
        protected string tableName;

        /// <summary>
        /// Collection's input restrictions.
        /// </summary>
        protected string[] restrictionValues;

        /// <summary>
        /// Client connection.
        /// </summary>
        protected DbConnection connection;

        /// <summary>
        /// Internal connection.
        /// </summary>
        protected ConnectionBase options;

        /// <summary>
        /// Commands created.
        /// </summary>
        protected CommandHolder[] commandHolders;

        /// <summary>
        /// Schema table in progress.
        /// </summary>
        protected DataTable table;

        /// <summary>
        /// Open reader, if any. Dispose2 closes it and sets it to null, so a second Dispose skips
        /// it.
        /// </summary>
        protected DbDataReader reader;

        /// <summary>
        /// First step of BuildTable, run before the table exists; subclasses put their per-request
        /// setup here.
        /// </summary>
        internal abstract void PrepareSchema();

        /// <summary>
        /// When false, the layout methods leave out every column they guard, all of them
        /// catalog-level columns such as TableCatalog or CollationCatalog; the Catalogs layout
        /// guards none. Set it before BuildTable, because AddColumnSet reads it.
        /// </summary>
        protected bool includeOptionalColumns = true;

        /// <summary>
        /// Only stores the arguments and checks none of them; restrictions may be null because
        /// GetRestriction handles that. Must run before BuildTable, since CreateTable names the
        /// table from tableName and CreateCommandHolder uses connection.
        /// </summary>
        internal virtual void Initialize(string name, string[] restrictions, DbConnection cnn, ConnectionBase manager)
        {
            this.tableName = name;
            this.restrictionValues = restrictions;
            this.connection = cnn;
            this.options = manager;
        }

        internal virtual DataTable BuildTable()
        {
            // Order matters: PrepareSchema runs before the table exists, and CreateTable must
            // precede AddColumnSet, which adds to table. The column layout is complete before
            // BuildSchemaInfo and PostProcess run.
            PrepareSchema();
            CreateTable();
            AddColumnSet();
            BuildSchemaInfo();
            PostProcess();
            // Returns the field's current table. Dispose later sets the field to null but leaves
            // the returned table untouched.
            return table;
        }

        public void Dispose()
        {
            this.Dispose2(true);
        }

        protected virtual void Dispose2(bool disposing)
        {
            if (disposing)
            {
                // The null check plus the reset below make a repeated Dispose skip the reader.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                commandHolders = null;
                connection = null;
                table = null;
            }
        }

        /// <summary>
        /// Default filter hook: returns true for any row and command unless a subclass overrides
        /// it.
        /// </summary>
        protected virtual bool AcceptRow(object[] cnnRow, CommandHolder cmd)
        {
            return true;
        }

        /// <summary>
        /// Last step of BuildTable; it does nothing by default.
        /// </summary>
        protected virtual void PostProcess()
        {
        }

        protected virtual void CreateTable()
        {
            // The table is named after the collection. The invariant locale keeps its comparisons
            // culture-neutral.
            table = new DataTable(tableName);
            table.Locale = CultureInfo.InvariantCulture;
        }

        protected virtual void AddColumnSet()
        {
            // Each name is compared with == (ordinal, case-sensitive) against the
            // CollectionCommand names. A name matching none adds no columns, and BuildTable then
            // returns a table without columns. Each branch fixes the column order and types for
            // its collection, so any code that fills rows by position depends on that order.
            if (tableName == CollectionCommand.Catalogs)
            {
                AddNameColumns();
            } else if (tableName == CollectionCommand.CheckConstraints)
            {
                AddTypeColumns();
            } else if (tableName == CollectionCommand.ColumnPrivileges)
            {
                AddConnectionColumns();
            } else if (tableName == CollectionCommand.Columns)
            {
                AddOptionColumns();
            } else if (tableName == CollectionCommand.ConstraintColumnUsage)
            {
                AddSimpleColumns();
            } else if (tableName == CollectionCommand.ConstraintTableUsage)
            {
                AddShortColumns();
            } else if (tableName == CollectionCommand.ForeignKeys)
            {
                AddColumnDetailColumns();
            } else if (tableName == CollectionCommand.Indexes)
            {
                AddDataTypeColumns();
            } else if (tableName == CollectionCommand.KeyColumnUsage)
            {
                AddKeyColumns();
            } else if (tableName == CollectionCommand.Parameters)
            {
                AddIndexColumns();
            } else if (tableName == CollectionCommand.PrimaryKeys)
            {
                AddRestrictionColumns();
            } else if (tableName == CollectionCommand.Procedures)
            {
                AddTimestampColumns();
            } else if (tableName == CollectionCommand.ProcedureParameters)
            {
                AddFullColumns();
            } else if (tableName == CollectionCommand.ReferentialConstraints)
            {
                AddAliasColumns();
            } else if (tableName == CollectionCommand.Routines)
            {
                AddCatalogColumns();
            } else if (tableName == CollectionCommand.Schemas)
            {
                AddTableColumns();
            } else if (tableName == CollectionCommand.TableConstraints)
            {
                AddUserColumns();
            } else if (tableName == CollectionCommand.TablePrivileges)
            {
                AddNameFlagColumns();
            } else if (tableName == CollectionCommand.Tables)
            {
                AddDateStampColumns();
            } else if (tableName == CollectionCommand.Views)
            {
                AddSchemaColumns();
            }
        }

        /// <summary>
        /// Catalogs layout: two string columns and no guarded ones, so includeOptionalColumns has
        /// no effect here.
        /// </summary>
        protected void AddNameColumns()
        {
            table.Columns.Add(ColumnNames.CatalogName,	typeof(string));
            table.Columns.Add(ColumnNames.Description,	typeof(string));
        }

        /// <summary>
        /// CheckConstraints layout: four string columns, or three without the optional
        /// ConstraintCatalog.
        /// </summary>
        protected void AddTypeColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintName,	typeof(string));
            table.Columns.Add(ColumnNames.CheckClause,	typeof(string));
        }

        /// <summary>
        /// ColumnPrivileges layout: eight columns, or seven without TableCatalog. Grantor and
        /// Grantee come first, and IsGrantable is the only bool.
        /// </summary>
        protected void AddConnectionColumns()
        {
            table.Columns.Add(ColumnNames.Grantor,	typeof(string));
            table.Columns.Add(ColumnNames.Grantee,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ColumnName,	typeof(string));
            table.Columns.Add(ColumnNames.PrivilegeType,	typeof(string));
            table.Columns.Add(ColumnNames.IsGrantable,	typeof(bool));
        }

        /// <summary>
        /// Columns layout: 23 columns, or 20 without TableCatalog, CharacterSetCatalog and
        /// CollationCatalog. DataType is typed object, while the position, length, precision,
        /// scale, ProviderType and ColumnSize columns are int.
        /// </summary>
        protected void AddOptionColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ColumnName,	typeof(string));
            table.Columns.Add(ColumnNames.OrdinalPosition,	typeof(int));
            table.Columns.Add(ColumnNames.ColumnDefault,	typeof(string));
            table.Columns.Add(ColumnNames.IsNullable,	typeof(bool));
            table.Columns.Add(ColumnNames.DataType,	typeof(object));
            table.Columns.Add(ColumnNames.CharacterMaximumLength,	typeof(int));
            table.Columns.Add(ColumnNames.CharacterOctetLength,	typeof(int));
            table.Columns.Add(ColumnNames.NumericPrecision,	typeof(int));
            table.Columns.Add(ColumnNames.NumericPrecisionRadix,	typeof(int));
            table.Columns.Add(ColumnNames.NumericScale,	typeof(int));
            table.Columns.Add(ColumnNames.DatetimePrecision,	typeof(int));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CharacterSetCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.CharacterSetSchema,	typeof(string));
            table.Columns.Add(ColumnNames.CharacterSetName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CollationCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.CollationSchema,	typeof(string));
            table.Columns.Add(ColumnNames.CollationName,	typeof(string));
            table.Columns.Add(ColumnNames.ProviderType,	typeof(int));
            table.Columns.Add(ColumnNames.ColumnSize,	typeof(int));
            table.Columns.Add(ColumnNames.TypeName,	typeof(string));
        }

        /// <summary>
        /// ConstraintColumnUsage layout: table and column names, then the constraint names. Seven
        /// columns, or five without TableCatalog and ConstraintCatalog.
        /// </summary>
        protected void AddSimpleColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ColumnName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintName,	typeof(string));
        }

        /// <summary>
        /// ConstraintTableUsage layout: the ConstraintColumnUsage layout minus ColumnName. Six
        /// columns, or four without the two catalog columns.
        /// </summary>
        protected void AddShortColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintName,	typeof(string));
        }

        /// <summary>
        /// ForeignKeys layout: the primary-key side, then the foreign-key side, then Ordinal, the
        /// two rules, both key names and Deferrability. 14 columns, or 12 without PkTableCatalog
        /// and FkTableCatalog.
        /// </summary>
        protected void AddColumnDetailColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.PkTableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.PkTableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.PkTableName,	typeof(string));
            table.Columns.Add(ColumnNames.PkColumnName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.FkTableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.FkTableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.FkTableName,	typeof(string));
            table.Columns.Add(ColumnNames.FkColumnName,	typeof(string));
            table.Columns.Add(ColumnNames.Ordinal,	typeof(int));
            table.Columns.Add(ColumnNames.UpdateRule,	typeof(string));
            table.Columns.Add(ColumnNames.DeleteRule,	typeof(string));
            table.Columns.Add(ColumnNames.PkName,	typeof(string));
            table.Columns.Add(ColumnNames.FkName,	typeof(string));
            table.Columns.Add(ColumnNames.Deferrability,	typeof(string));
        }

        /// <summary>
        /// Indexes layout: 23 columns, or 21 without TableCatalog and IndexCatalog. Cardinality is
        /// the only long column, and flags such as PrimaryKey, Unique, Clustered and Integrated are
        /// bool.
        /// </summary>
        protected void AddDataTypeColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.IndexCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.IndexSchema,	typeof(string));
            table.Columns.Add(ColumnNames.IndexName,	typeof(string));
            table.Columns.Add(ColumnNames.PrimaryKey,	typeof(bool));
            table.Columns.Add(ColumnNames.Unique,	typeof(bool));
            table.Columns.Add(ColumnNames.Clustered,	typeof(bool));
            table.Columns.Add(ColumnNames.IndexType,	typeof(string));
            table.Columns.Add(ColumnNames.FillFactor,	typeof(int));
            table.Columns.Add(ColumnNames.InitialSize,	typeof(int));
            table.Columns.Add(ColumnNames.Nulls,	typeof(string));
            table.Columns.Add(ColumnNames.SortBookmarks,	typeof(bool));
            table.Columns.Add(ColumnNames.AutoUpdate,	typeof(bool));
            table.Columns.Add(ColumnNames.NullCollation,	typeof(string));
            table.Columns.Add(ColumnNames.OrdinalPosition,	typeof(int));
            table.Columns.Add(ColumnNames.ColumnName,	typeof(string));
            table.Columns.Add(ColumnNames.Collation,	typeof(string));
            table.Columns.Add(ColumnNames.Cardinality,	typeof(long));
            table.Columns.Add(ColumnNames.Pages,	typeof(int));
            table.Columns.Add(ColumnNames.FilterCondition,	typeof(string));
            table.Columns.Add(ColumnNames.Integrated,	typeof(bool));
        }

        /// <summary>
        /// KeyColumnUsage layout: constraint names first, then table and column names and
        /// OrdinalPosition. Eight columns, or six without ConstraintCatalog and TableCatalog.
        /// </summary>
        protected void AddKeyColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ColumnName,	typeof(string));
            table.Columns.Add(ColumnNames.OrdinalPosition,	typeof(int));
        }

        /// <summary>
        /// Parameters layout: 21 columns, or 18 without SpecificCatalog, CollationCatalog and
        /// CharacterSetCatalog. DataType is a string here, unlike the object-typed DataType of the
        /// Columns and ProcedureParameters layouts.
        /// </summary>
        protected void AddIndexColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.SpecificCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.SpecificSchema,	typeof(string));
            table.Columns.Add(ColumnNames.SpecificName,	typeof(string));
            table.Columns.Add(ColumnNames.OrdinalPosition,	typeof(int));
            table.Columns.Add(ColumnNames.ParameterMode,	typeof(string));
            table.Columns.Add(ColumnNames.IsResult,	typeof(bool));
            table.Columns.Add(ColumnNames.AsLocator,	typeof(bool));
            table.Columns.Add(ColumnNames.ParameterName,	typeof(string));
            table.Columns.Add(ColumnNames.DataType,	typeof(string));
            table.Columns.Add(ColumnNames.CharacterMaximumLength,	typeof(int));
            table.Columns.Add(ColumnNames.CharacterOctetLength,	typeof(int));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CollationCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.CollationSchema,	typeof(string));
            table.Columns.Add(ColumnNames.CollationName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CharacterSetCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.CharacterSetSchema,	typeof(string));
            table.Columns.Add(ColumnNames.CharacterSetName,	typeof(string));
            table.Columns.Add(ColumnNames.NumericPrecision,	typeof(int));
            table.Columns.Add(ColumnNames.NumericPrecisionRadix,	typeof(int));
            table.Columns.Add(ColumnNames.NumericScale,	typeof(int));
            table.Columns.Add(ColumnNames.DatetimePrecision,	typeof(int));
        }

        /// <summary>
        /// PrimaryKeys layout: six columns, or five without TableCatalog. Ordinal is int and the
        /// rest are strings.
        /// </summary>
        protected void AddRestrictionColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ColumnName,	typeof(string));
            table.Columns.Add(ColumnNames.Ordinal,	typeof(int));
            table.Columns.Add(ColumnNames.PkName,	typeof(string));
        }

        /// <summary>
        /// Procedures layout: eight columns, or seven without ProcedureCatalog. DateCreated and
        /// DateModified are DateTime.
        /// </summary>
        protected void AddTimestampColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ProcedureCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ProcedureSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ProcedureName,	typeof(string));
            table.Columns.Add(ColumnNames.ProcedureType,	typeof(string));
            table.Columns.Add(ColumnNames.ProcedureDefinition,	typeof(string));
            table.Columns.Add(ColumnNames.Description,	typeof(string));
            table.Columns.Add(ColumnNames.DateCreated,	typeof(DateTime));
            table.Columns.Add(ColumnNames.DateModified,	typeof(DateTime));
        }

        /// <summary>
        /// ProcedureParameters layout: 19 columns, or 18 without ProcedureCatalog.
        /// ParameterHasDefault and IsNullable are bool, and DataType is object.
        /// </summary>
        protected void AddFullColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ProcedureCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ProcedureSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ProcedureName,	typeof(string));
            table.Columns.Add(ColumnNames.ParameterName,	typeof(string));
            table.Columns.Add(ColumnNames.OrdinalPosition,	typeof(int));
            table.Columns.Add(ColumnNames.ParameterType,	typeof(string));
            table.Columns.Add(ColumnNames.ParameterHasDefault,	typeof(bool));
            table.Columns.Add(ColumnNames.ParameterDefault,	typeof(string));
            table.Columns.Add(ColumnNames.IsNullable,	typeof(bool));
            table.Columns.Add(ColumnNames.DataType,	typeof(object));
            table.Columns.Add(ColumnNames.CharacterMaximumLength,	typeof(int));
            table.Columns.Add(ColumnNames.CharacterOctetLength,	typeof(int));
            table.Columns.Add(ColumnNames.NumericPrecision,	typeof(int));
            table.Columns.Add(ColumnNames.NumericPrecisionRadix,	typeof(int));
            table.Columns.Add(ColumnNames.NumericScale,	typeof(int));
            table.Columns.Add(ColumnNames.Description,	typeof(string));
            table.Columns.Add(ColumnNames.ProviderType,	typeof(int));
            table.Columns.Add(ColumnNames.ColumnSize,	typeof(int));
            table.Columns.Add(ColumnNames.TypeName,	typeof(string));
        }

        /// <summary>
        /// ReferentialConstraints layout: the constraint names, the unique-constraint names, then
        /// MatchOption and the update and delete rules. Nine columns, or seven without
        /// ConstraintCatalog and UniqueConstraintCatalog.
        /// </summary>
        protected void AddAliasColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.UniqueConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.UniqueConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.UniqueConstraintName,	typeof(string));
            table.Columns.Add(ColumnNames.MatchOption,	typeof(string));
            table.Columns.Add(ColumnNames.UpdateRule,	typeof(string));
            table.Columns.Add(ColumnNames.DeleteRule,	typeof(string));
        }

        /// <summary>
        /// Routines layout, the widest of these: 31 columns, or 27 without SpecificCatalog,
        /// RoutineCatalog, CollationCatalog and CharacterSetCatalog. Created and LastAltered are
        /// DateTime, and the Is flags and SchemaLevelRoutine are bool.
        /// </summary>
        protected void AddCatalogColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.SpecificCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.SpecificSchema,	typeof(string));
            table.Columns.Add(ColumnNames.SpecificName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.RoutineCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.RoutineSchema,	typeof(string));
            table.Columns.Add(ColumnNames.RoutineName,	typeof(string));
            table.Columns.Add(ColumnNames.RoutineType,	typeof(string));
            table.Columns.Add(ColumnNames.DataType,	typeof(string));
            table.Columns.Add(ColumnNames.CharacterMaximumLength,	typeof(int));
            table.Columns.Add(ColumnNames.CharacterOctetLength,	typeof(int));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CollationCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.CollationSchema,	typeof(string));
            table.Columns.Add(ColumnNames.CollationName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CharacterSetCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.CharacterSetSchema,	typeof(string));
            table.Columns.Add(ColumnNames.CharacterSetName,	typeof(string));
            table.Columns.Add(ColumnNames.NumericPrecision,	typeof(int));
            table.Columns.Add(ColumnNames.NumericPrecisionRadix,	typeof(int));
            table.Columns.Add(ColumnNames.NumericScale,	typeof(int));
            table.Columns.Add(ColumnNames.DatetimePrecision,	typeof(int));
            table.Columns.Add(ColumnNames.RoutineBody,	typeof(string));
            table.Columns.Add(ColumnNames.RoutineDefinition,	typeof(string));
            table.Columns.Add(ColumnNames.IsDeterministic,	typeof(bool));
            table.Columns.Add(ColumnNames.SqlDataAccess,	typeof(string));
            table.Columns.Add(ColumnNames.IsNullCall,	typeof(bool));
            table.Columns.Add(ColumnNames.SchemaLevelRoutine,	typeof(bool));
            table.Columns.Add(ColumnNames.MaxDynamicResultSets,	typeof(int));
            table.Columns.Add(ColumnNames.IsUserDefinedCast,	typeof(bool));
            table.Columns.Add(ColumnNames.IsImplicitlyInvocable,	typeof(bool));
            table.Columns.Add(ColumnNames.Created,	typeof(DateTime));
            table.Columns.Add(ColumnNames.LastAltered,	typeof(DateTime));
        }

        /// <summary>
        /// Schemas layout: six columns, or four without CatalogName and DefaultCharacterSetCatalog.
        /// </summary>
        protected void AddTableColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.CatalogName,	typeof(string));
            }
            table.Columns.Add(ColumnNames.SchemaName,	typeof(string));
            table.Columns.Add(ColumnNames.SchemaOwner,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.DefaultCharacterSetCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.DefaultCharacterSetSchema,	typeof(string));
            table.Columns.Add(ColumnNames.DefaultCharacterSetName,	typeof(string));
        }

        /// <summary>
        /// TableConstraints layout: nine columns, or seven without ConstraintCatalog and
        /// TableCatalog. IsDeferrable and InitiallyDeferred are bool.
        /// </summary>
        protected void AddUserColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.ConstraintCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.ConstraintSchema,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintName,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ConstraintType,	typeof(string));
            table.Columns.Add(ColumnNames.IsDeferrable,	typeof(bool));
            table.Columns.Add(ColumnNames.InitiallyDeferred,	typeof(bool));
        }

        /// <summary>
        /// TablePrivileges layout: the ColumnPrivileges layout without ColumnName. Seven columns,
        /// or six without TableCatalog.
        /// </summary>
        protected void AddNameFlagColumns()
        {
            table.Columns.Add(ColumnNames.Grantor,	typeof(string));
            table.Columns.Add(ColumnNames.Grantee,	typeof(string));
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.PrivilegeType,	typeof(string));
            table.Columns.Add(ColumnNames.IsGrantable,	typeof(bool));
        }

        /// <summary>
        /// Tables layout: seven columns, or six without TableCatalog. DateCreated and DateModified
        /// are DateTime.
        /// </summary>
        protected void AddDateStampColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.TableType,	typeof(string));
            table.Columns.Add(ColumnNames.Description,	typeof(string));
            table.Columns.Add(ColumnNames.DateCreated,	typeof(DateTime));
            table.Columns.Add(ColumnNames.DateModified,	typeof(DateTime));
        }

        /// <summary>
        /// Views layout: nine columns, or eight without TableCatalog. CheckOption and IsUpdatable
        /// are bool.
        /// </summary>
        protected void AddSchemaColumns()
        {
            if (includeOptionalColumns)
            {
                table.Columns.Add(ColumnNames.TableCatalog,	typeof(string));
            }
            table.Columns.Add(ColumnNames.TableSchema,	typeof(string));
            table.Columns.Add(ColumnNames.TableName,	typeof(string));
            table.Columns.Add(ColumnNames.ViewDefinition,	typeof(string));
            table.Columns.Add(ColumnNames.CheckOption,	typeof(bool));
            table.Columns.Add(ColumnNames.IsUpdatable,	typeof(bool));
            table.Columns.Add(ColumnNames.Description,	typeof(string));
            table.Columns.Add(ColumnNames.DateCreated,	typeof(DateTime));
            table.Columns.Add(ColumnNames.DateModified,	typeof(DateTime));
        }

        /// <summary>
        /// Each call replaces commandHolders with a new one-element array, so only the latest
        /// holder is kept there. connection must already be set by Initialize, because the command
        /// comes from connection.CreateCommand.
        /// </summary>
        protected CommandHolder CreateCommandHolder()
        {
            commandHolders = new CommandHolder[1];
            CommandHolder holder = new CommandHolder();
            commandHolders[0] = holder;
            holder.Command = connection.CreateCommand();
            return holder;
        }

        protected string GetRestriction(int ix)
        {
            // Callers cannot tell an absent restriction from a null one. With {"db", null}, index
            // 1 and index 5 both give null, while index 0 gives "db".
            if (restrictionValues == null || ix >= restrictionValues.Length)
            {
                return null;
            }
            else
            {
                return restrictionValues[ix];
            }
        }
    }
}
