/*
 * Defines the names shared by the metadata collections. CommonMetaDataCollectionNames lists the
 * collection names that AddSchemaTableColumns recognises. CommonMetaDataColumnNames lists the
 * column names that the Add methods give to the DataTable. Several names are reused across
 * collections with different meanings or types, so a change to one value renames that column in
 * every collection that uses it.
 */
namespace MiviTra.Common {
	using System;

	/// <summary>
	/// Static readonly strings. AddSchemaTableColumns compares the requested name with these using
	/// ==, which is ordinal and case-sensitive, so "Tables" matches but "TABLES" does not.
	/// </summary>
	internal static class CommonMetaDataCollectionNames {
//{{{ Collection names (COLLECTION_NAME)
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
		internal static readonly string Schemata = "Schemata";
		internal static readonly string TableConstraints = "TableConstraints";
		internal static readonly string TablePrivileges = "TablePrivileges";
		internal static readonly string Tables = "Tables";
		internal static readonly string Views = "Views";
//}}}
	}		

	/// <summary>
	/// Constants, so their values are copied into each place that uses them. Each value becomes a
	/// DataColumn name, which callers use to look up fields.
	/// </summary>
	internal static class CommonMetaDataColumnNames {
//{{{ ODBC metadata column names
		internal const string CatalogName = "CATALOG_NAME";
		/// <summary>
		/// Used by Catalogs, Procedures, ProcedureParameters, Tables and Views.
		/// </summary>
		internal const string Description = "DESCRIPTION";
		internal const string ConstraintCatalog = "CONSTRAINT_CATALOG";
		internal const string ConstraintSchema = "CONSTRAINT_SCHEMA";
		internal const string ConstraintName = "CONSTRAINT_NAME";
		internal const string CheckClause = "CHECK_CLAUSE";
		internal const string Grantor = "GRANTOR";
		internal const string Grantee = "GRANTEE";
		/// <summary>
		/// Shared by ColumnPrivileges, Columns, ConstraintColumnUsage, Indexes, KeyColumnUsage and
		/// PrimaryKeys.
		/// </summary>
		internal const string ColumnName = "COLUMN_NAME";
		internal const string PrivilegeType = "PRIVILEGE_TYPE";
		internal const string IsGrantable = "IS_GRANTABLE";
		/// <summary>
		/// ORDINAL_POSITION is used by most collections, while ForeignKeys and PrimaryKeys use
		/// ORDINAL instead; both are int columns.
		/// </summary>
		internal const string OrdinalPosition = "ORDINAL_POSITION";
		internal const string ColumnHasDefault = "COLUMN_HASDEFAULT";
		internal const string ColumnDefault = "COLUMN_DEFAULT";
		internal const string IsNullable = "IS_NULLABLE";
		/// <summary>
		/// Typed as object in Columns and ProcedureParameters but as string in Parameters and
		/// Routines.
		/// </summary>
		internal const string DataType = "DATA_TYPE";
		internal const string CharacterMaximumLength = "CHARACTER_MAXIMUM_LENGTH";
		internal const string CharacterOctetLength = "CHARACTER_OCTET_LENGTH";
		internal const string NumericPrecision = "NUMERIC_PRECISION";
		internal const string NumericPrecisionRadix = "NUMERIC_PRECISION_RADIX";
		internal const string NumericScale = "NUMERIC_SCALE";
		internal const string DatetimePrecision = "DATETIME_PRECISION";
		internal const string CharacterSetCatalog = "CHARACTER_SET_CATALOG";
		internal const string CharacterSetSchema = "CHARACTER_SET_SCHEMA";
		internal const string CharacterSetName = "CHARACTER_SET_NAME";
		internal const string CollationCatalog = "COLLATION_CATALOG";
		internal const string CollationSchema = "COLLATION_SCHEMA";
		internal const string CollationName = "COLLATION_NAME";
		internal const string SpecificCatalog = "SPECIFIC_CATALOG";
		internal const string SpecificSchema = "SPECIFIC_SCHEMA";
		internal const string SpecificName = "SPECIFIC_NAME";
		internal const string ParameterMode = "PARAMETER_MODE";
		internal const string IsResult = "IS_RESULT";
		internal const string AsLocator = "AS_LOCATOR";
		internal const string ParameterName = "PARAMETER_NAME";
		internal const string UniqueConstraintCatalog = "UNIQUE_CONSTRAINT_CATALOG"; 
		internal const string UniqueConstraintSchema = "UNIQUE_CONSTRAINT_SCHEMA";
		internal const string UniqueConstraintName = "UNIQUE_CONSTRAINT_NAME";
		internal const string MatchOption = "MATCH_OPTION";
		internal const string UpdateRule = "UPDATE_RULE";
		internal const string DeleteRule = "DELETE_RULE";
		internal const string RoutineCatalog = "ROUTINE_CATALOG";
		internal const string RoutineSchema = "ROUTINE_SCHEMA";
		internal const string RoutineName = "ROUTINE_NAME";
		internal const string RoutineType = "ROUTINE_TYPE";
		internal const string RoutineBody = "ROUTINE_BODY";
		internal const string RoutineDefinition = "ROUTINE_DEFINITION";
		internal const string IsDeterministic = "IS_DETERMINISTIC";
		internal const string SqlDataAccess = "SQL_DATA_ACCESS";
		internal const string IsNullCall = "IS_NULL_CALL";
		internal const string SchemaLevelRoutine = "SCHEMA_LEVEL_ROUTINE";
		internal const string MaxDynamicResultSets = "MAX_DYNAMIC_RESULT_SETS";
		internal const string IsUserDefinedCast = "IS_USER_DEFINED_CAST";
		internal const string IsImplicitlyInvocable = "IS_IMPLICITLY_INVOCABLE";
		internal const string Created = "CREATED";
		internal const string LastAltered = "LAST_ALTERED";
		internal const string DefaultCharacterSetCatalog = "DEFAULT_CHARACTER_SET_CATALOG";
		internal const string DefaultCharacterSetSchema = "DEFAULT_CHARACTER_SET_SCHEMA";
		internal const string DefaultCharacterSetName = "DEFAULT_CHARACTER_SET_NAME";
		internal const string ConstraintType = "CONSTRAINT_TYPE";
		internal const string IsDeferrable = "IS_DEFERRABLE";
		internal const string InitiallyDeferred = "INITIALLY_DEFERRED";
		internal const string ViewDefinition = "VIEW_DEFINITION";
		internal const string CheckOption = "CHECK_OPTION";
		internal const string IsUpdatable = "IS_UPDATABLE";
		/// <summary>
		/// Catalog-level names such as this one are added only when m_supportsCatalog is true,
		/// which changes the column positions that follow.
		/// </summary>
		internal const string TableCatalog = "TABLE_CATALOG";
		internal const string TableSchema = "TABLE_SCHEMA";
		internal const string TableName = "TABLE_NAME";
		internal const string TableType = "TABLE_TYPE";
		/// <summary>
		/// ForeignKeys uses every PK_ and FK_ name; PrimaryKeys shares only PK_NAME.
		/// </summary>
		internal const string PkTableCatalog = "PK_TABLE_CATALOG";
		internal const string PkTableSchema = "PK_TABLE_SCHEMA";
		internal const string PkTableName = "PK_TABLE_NAME";
		internal const string PkColumnName = "PK_COLUMN_NAME";
		internal const string FkTableCatalog = "FK_TABLE_CATALOG";
		internal const string FkTableSchema = "FK_TABLE_SCHEMA";
		internal const string FkTableName = "FK_TABLE_NAME";
		internal const string FkColumnName = "FK_COLUMN_NAME";
		internal const string Ordinal = "ORDINAL";
		internal const string PkName = "PK_NAME";
		internal const string FkName = "FK_NAME";
		internal const string Deferrability = "DEFERRABILITY";
		internal const string IndexCatalog = "INDEX_CATALOG";
		internal const string IndexSchema = "INDEX_SCHEMA";
		internal const string IndexName = "INDEX_NAME";
		/// <summary>
		/// PRIMARY_KEY through INTEGRATED are used only by the Indexes collection.
		/// </summary>
		internal const string PrimaryKey = "PRIMARY_KEY";
		internal const string Unique = "UNIQUE";
		internal const string Clustered = "CLUSTERED";
		/// <summary>
		/// A string column in Indexes, separate from DATA_TYPE.
		/// </summary>
		internal const string Type = "TYPE";
		internal const string FillFactor = "FILL_FACTOR";
		internal const string InitialSize = "INITIAL_SIZE";
		internal const string Nulls = "NULLS";
		internal const string SortBookmarks = "SORT_BOOKMARKS";
		internal const string AutoUpdate = "AUTO_UPDATE";
		internal const string NullCollation = "NULL_COLLATION";
		/// <summary>
		/// Indexes uses COLLATION, while the other collections use COLLATION_NAME.
		/// </summary>
		internal const string Collation = "COLLATION";
		internal const string Cardinality = "CARDINALITY";
		internal const string Pages = "PAGES";
		internal const string FilterCondition = "FILTER_CONDITION";
		internal const string Integrated = "INTEGRATED";
		internal const string ProcedureCatalog = "PROCEDURE_CATALOG";
		internal const string ProcedureSchema = "PROCEDURE_SCHEMA";
		internal const string ProcedureName = "PROCEDURE_NAME";
		internal const string ParameterType = "PARAMETER_TYPE"; 
		internal const string ProcedureType = "PROCEDURE_TYPE";
		internal const string ProcedureDefinition = "PROCEDURE_DEFINITION";
		internal const string ParameterHasDefault = "PARAMETER_HASDEFAULT";
		internal const string ParameterDefault = "PARAMETER_DEFAULT";
		/// <summary>
		/// DateTime columns in Procedures, Tables and Views; Routines uses CREATED and LAST_ALTERED
		/// instead.
		/// </summary>
		internal const string DateCreated = "DATE_CREATED";
		internal const string DateModified = "DATE_MODIFIED";
		internal const string SchemaName = "SCHEMA_NAME";
		internal const string SchemaOwner = "SCHEMA_OWNER";
//}}}

//{{{ ADO.NET metadata column names
		internal const string ProviderDefinedType = "PROVIDER_DEFINED_TYPE";
 		/// <summary>
 		/// Together with PROVIDER_DEFINED_TYPE and NATIVE_DATA_TYPE, these end the column lists of
 		/// Columns and ProcedureParameters. The two type codes are int columns, and the native type
 		/// is a string.
 		/// </summary>
 		internal const string ProviderGenericType = "PROVIDER_GENERIC_TYPE";
 		internal const string NativeDataType = "NATIVE_DATA_TYPE";
//}}}
	}



}
