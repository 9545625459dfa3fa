// The schema collection and column names, moved out of ADOConst.cs: MiviTra.Common's
// CommonMetaDataCollectionNames and CommonMetaDataColumnNames hold the same names and are the
// copy built, so this one stays out of the build.
using System;

namespace Database.Common
{
    /// <summary>
    /// Identifies the names of all of the schema collections which 
    /// are supported by the provider.
    /// </summary>
    internal static class SchemaCollectionNames {

        internal static readonly string Catalogs = "Catalogs";
        internal static readonly string CheckConstraints = "CheckConstraints";
        internal static readonly string ColumnPrivileges = "ColumnPrivileges";
        internal static readonly string Columns = "Columns";
        internal static readonly string ConstraintColumnUsage = "ConstraintColumnUsage";
        internal static readonly string ConstraintTableUsage = "ConstraintTableUsage";
        internal static readonly string KeyColumnUsage = "KeyColumnUsage";
        internal static readonly string ForeignKeys = "ForeignKeys";
        internal static readonly string Indexes = "Indexes";
        internal static readonly string Parameters = "Parameters";
        internal static readonly string PrimaryKeys = "PrimaryKeys";
        internal static readonly string Procedures = "Procedures";
        internal static readonly string ProcedureParameters = "ProcedureParameters";
        internal static readonly string ReferentialConstraints = "ReferentialConstraints";
        internal static readonly string Routines = "Routines";
        /// <summary>
        /// Spelled "Schemata", not "Schemas". Callers must pass this exact string.
        /// </summary>
        internal static readonly string Schemata = "Schemata";
        internal static readonly string TableConstraints = "TableConstraints";
        internal static readonly string TablePrivileges = "TablePrivileges";
        internal static readonly string Tables = "Tables";
        internal static readonly string Views = "Views";
    }



    /// <summary>
    /// Identifies the column names of the schema rowsets which we return.
    /// </summary>
    internal static class InformationSchemaColumns {

        internal static readonly string CatalogName = "CATALOG_NAME";
        internal static readonly string Description = "DESCRIPTION";
        internal static readonly string ConstraintCatalog = "CONSTRAINT_CATALOG";
        internal static readonly string ConstraintSchema = "CONSTRAINT_SCHEMA";
        internal static readonly string ConstraintName = "CONSTRAINT_NAME";
        internal static readonly string CheckClause = "CHECK_CLAUSE";
        internal static readonly string Grantor = "GRANTOR";
        internal static readonly string Grantee = "GRANTEE";
        internal static readonly string ColumnName = "COLUMN_NAME";
        internal static readonly string PrivilegeType = "PRIVILEGE_TYPE";
        internal static readonly string IsGrantable = "IS_GRANTABLE";
        internal static readonly string OrdinalPosition = "ORDINAL_POSITION";
        /// <summary>
        /// COLUMN_HASDEFAULT and COLUMN_DEFAULT are separate columns. The first flags that a
        /// default exists, the second holds it.
        /// </summary>
        internal static readonly string ColumnHasDefault = "COLUMN_HASDEFAULT";
        internal static readonly string ColumnDefault = "COLUMN_DEFAULT";
        internal static readonly string IsNullable = "IS_NULLABLE";
        internal static readonly string DataType = "DATA_TYPE";
        internal static readonly string CharacterMaximumLength = "CHARACTER_MAXIMUM_LENGTH";
        internal static readonly string CharacterOctetLength = "CHARACTER_OCTET_LENGTH";
        internal static readonly string NumericPrecision = "NUMERIC_PRECISION";
        internal static readonly string NumericPrecisionRadix = "NUMERIC_PRECISION_RADIX";
        internal static readonly string NumericScale = "NUMERIC_SCALE";
        internal static readonly string DatetimePrecision = "DATETIME_PRECISION";
        internal static readonly string CharacterSetCatalog = "CHARACTER_SET_CATALOG";
        internal static readonly string CharacterSetSchema = "CHARACTER_SET_SCHEMA";
        internal static readonly string CharacterSetName = "CHARACTER_SET_NAME";
        internal static readonly string CollationCatalog = "COLLATION_CATALOG";
        internal static readonly string CollationSchema = "COLLATION_SCHEMA";
        internal static readonly string CollationName = "COLLATION_NAME";
        internal static readonly string SpecificCatalog = "SPECIFIC_CATALOG";
        internal static readonly string SpecificSchema = "SPECIFIC_SCHEMA";
        internal static readonly string SpecificName = "SPECIFIC_NAME";
        internal static readonly string ParameterMode = "PARAMETER_MODE";
        internal static readonly string IsResult = "IS_RESULT";
        internal static readonly string AsLocator = "AS_LOCATOR";
        internal static readonly string ParameterName = "PARAMETER_NAME";
        /// <summary>
        /// Names the unique constraint that a referential constraint points to, alongside
        /// MATCH_OPTION and the update and delete rules.
        /// </summary>
        internal static readonly string UniqueConstraintCatalog = "UNIQUE_CONSTRAINT_CATALOG";
        internal static readonly string UniqueConstraintSchema = "UNIQUE_CONSTRAINT_SCHEMA";
        internal static readonly string UniqueConstraintName = "UNIQUE_CONSTRAINT_NAME";
        internal static readonly string MatchOption = "MATCH_OPTION";
        internal static readonly string UpdateRule = "UPDATE_RULE";
        internal static readonly string DeleteRule = "DELETE_RULE";
        internal static readonly string RoutineCatalog = "ROUTINE_CATALOG";
        internal static readonly string RoutineSchema = "ROUTINE_SCHEMA";
        internal static readonly string RoutineName = "ROUTINE_NAME";
        internal static readonly string RoutineType = "ROUTINE_TYPE";
        internal static readonly string RoutineBody = "ROUTINE_BODY";
        internal static readonly string RoutineDefinition = "ROUTINE_DEFINITION";
        internal static readonly string IsDeterministic = "IS_DETERMINISTIC";
        internal static readonly string SqlDataAccess = "SQL_DATA_ACCESS";
        internal static readonly string IsNullCall = "IS_NULL_CALL";
        internal static readonly string SchemaLevelRoutine = "SCHEMA_LEVEL_ROUTINE";
        internal static readonly string MaxDynamicResultSets = "MAX_DYNAMIC_RESULT_SETS";
        internal static readonly string IsUserDefinedCast = "IS_USER_DEFINED_CAST";
        internal static readonly string IsImplicitlyInvocable = "IS_IMPLICITLY_INVOCABLE";
        internal static readonly string Created = "CREATED";
        internal static readonly string LastAltered = "LAST_ALTERED";
        internal static readonly string DefaultCharacterSetCatalog = "DEFAULT_CHARACTER_SET_CATALOG";
        internal static readonly string DefaultCharacterSetSchema = "DEFAULT_CHARACTER_SET_SCHEMA";
        internal static readonly string DefaultCharacterSetName = "DEFAULT_CHARACTER_SET_NAME";
        internal static readonly string ConstraintType = "CONSTRAINT_TYPE";
        internal static readonly string IsDeferrable = "IS_DEFERRABLE";
        internal static readonly string InitiallyDeferred = "INITIALLY_DEFERRED";
        internal static readonly string ViewDefinition = "VIEW_DEFINITION";
        internal static readonly string CheckOption = "CHECK_OPTION";
        /// <summary>
        /// The member name differs from the string: IsUpdatableView holds "IS_UPDATABLE".
        /// </summary>
        internal static readonly string IsUpdatableView = "IS_UPDATABLE";
        internal static readonly string TableCatalog = "TABLE_CATALOG";
        internal static readonly string TableSchema = "TABLE_SCHEMA";
        internal static readonly string TableName = "TABLE_NAME";
        internal static readonly string TableType = "TABLE_TYPE";
        /// <summary>
        /// PK_ and FK_ columns come in matched groups of catalog, schema, table and column,
        /// describing the two ends of one foreign key.
        /// </summary>
        internal static readonly string PkTableCatalog = "PK_TABLE_CATALOG";
        internal static readonly string PkTableSchema = "PK_TABLE_SCHEMA";
        internal static readonly string PkTableName = "PK_TABLE_NAME";
        internal static readonly string PkColumnName = "PK_COLUMN_NAME";
        internal static readonly string FkTableCatalog = "FK_TABLE_CATALOG";
        internal static readonly string FkTableSchema = "FK_TABLE_SCHEMA";
        internal static readonly string FkTableName = "FK_TABLE_NAME";
        internal static readonly string FkColumnName = "FK_COLUMN_NAME";
        /// <summary>
        /// "ORDINAL" and "ORDINAL_POSITION" are two separate columns and must not be used in place
        /// of each other.
        /// </summary>
        internal static readonly string Ordinal = "ORDINAL";
        internal static readonly string PkName = "PK_NAME";
        internal static readonly string FkName = "FK_NAME";
        internal static readonly string Deferrability = "DEFERRABILITY";
        internal static readonly string IndexCatalog = "INDEX_CATALOG";
        internal static readonly string IndexSchema = "INDEX_SCHEMA";
        internal static readonly string IndexName = "INDEX_NAME";
        internal static readonly string PrimaryKey = "PRIMARY_KEY";
        internal static readonly string Unique = "UNIQUE";
        internal static readonly string Clustered = "CLUSTERED";
        /// <summary>
        /// "TYPE" is a general column name, distinct from TABLE_TYPE, PARAMETER_TYPE and the other
        /// typed columns below.
        /// </summary>
        internal static readonly string Type = "TYPE";
        internal static readonly string FillFactor = "FILL_FACTOR";
        internal static readonly string InitialSize = "INITIAL_SIZE";
        internal static readonly string Nulls = "NULLS";
        internal static readonly string SortBookmarks = "SORT_BOOKMARKS";
        internal static readonly string AutoUpdate = "AUTO_UPDATE";
        internal static readonly string NullCollation = "NULL_COLLATION";
        internal static readonly string Collation = "COLLATION";
        internal static readonly string Cardinality = "CARDINALITY";
        internal static readonly string Pages = "PAGES";
        internal static readonly string FilterCondition = "FILTER_CONDITION";
        internal static readonly string Integrated = "INTEGRATED";
        internal static readonly string ProcedureCatalog = "PROCEDURE_CATALOG";
        internal static readonly string ProcedureSchema = "PROCEDURE_SCHEMA";
        internal static readonly string ProcedureName = "PROCEDURE_NAME";
        internal static readonly string ParameterType = "PARAMETER_TYPE";
        internal static readonly string ProcedureType = "PROCEDURE_TYPE";
        internal static readonly string ProcedureDefinition = "PROCEDURE_DEFINITION";
        /// <summary>
        /// Parameter defaults follow the same two-column pattern as column defaults.
        /// </summary>
        internal static readonly string ParameterHasDefault = "PARAMETER_HASDEFAULT";
        internal static readonly string ParameterDefault = "PARAMETER_DEFAULT";
        internal static readonly string DateCreated = "DATE_CREATED";
        internal static readonly string DateModified = "DATE_MODIFIED";
        internal static readonly string SchemaName = "SCHEMA_NAME";
        internal static readonly string SchemaOwner = "SCHEMA_OWNER";
        internal static readonly string ProviderDefinedType = "PROVIDER_DEFINED_TYPE";
        internal static readonly string ProviderGenericType = "PROVIDER_GENERIC_TYPE";
        /// <summary>
        /// The member is NativeDataTypeName but the value is "NATIVE_DATA_TYPE".
        /// </summary>
        internal static readonly string NativeDataTypeName = "NATIVE_DATA_TYPE";
    }
}
