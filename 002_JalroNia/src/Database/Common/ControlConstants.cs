/*
 * Declares three internal static classes that hold fixed name strings and contain no methods, so
 * nothing here is computed or called in any order. MetadataColumnNames holds PascalCase names,
 * SchemaCollectionNames holds PascalCase collection names, and InformationSchemaColumns holds
 * upper-case, underscore-separated names grouped by regions named after those collections. Every
 * field is static readonly, not const, so the type initializer sets each value before its first
 * use. The fields cannot serve as switch case labels, attribute arguments or default parameter
 * values. Several field names repeat across classes with different spellings, so always qualify
 * each one by its class.
 */
using System;

namespace Database.Common
{
  /// <summary>
  /// Each value spells its own field name exactly, except ReferencedTableIdn. Changing a value
  /// changes the string that any comparison in this assembly sees, because internal limits these
  /// fields to the declaring assembly.
  /// </summary>
  internal static class MetadataColumnNames
  {
    internal static readonly String ProviderDbType = "ProviderDbType";
    internal static readonly String NativeDataType = "NativeDataType";
    /// <summary>
    /// InformationSchemaColumns also has a field named Type, but its value is "TYPE". Under an
    /// ordinal, case-sensitive comparison the two strings do not match, so choose the class whose
    /// casing you need.
    /// </summary>
    internal static readonly String Type = "Type";
    internal static readonly String UserDataType = "UserDataType";
    internal static readonly String ProviderDataType = "ProviderDataType";
    internal static readonly String FrameworkDataType = "FrameworkDataType";
    internal static readonly String Table = "Table";
    internal static readonly String Schema = "Schema";
    internal static readonly String Catalog = "Catalog";
    internal static readonly String Length = "Length";
    internal static readonly String Precision = "Precision";
    internal static readonly String Scale = "Scale";
    /// <summary>
    /// Nullable is a bare word here, while the upper-case counterpart
    /// InformationSchemaColumns.IsNullable is "IS_NULLABLE". The two differ in wording, not only in
    /// case.
    /// </summary>
    internal static readonly String Nullable = "Nullable";
    internal static readonly String Default = "Default";
    internal static readonly String Name = "Name";
    /// <summary>
    /// "Ordinal" differs from InformationSchemaColumns.Ordinal ("ORDINAL") and from
    /// InformationSchemaColumns.OrdinalPosition ("ORDINAL_POSITION"). Keep these three strings
    /// apart.
    /// </summary>
    internal static readonly String Ordinal = "Ordinal";
    internal static readonly String IsPrimary = "IsPrimary";
    internal static readonly String IsUnique = "IsUnique";
    internal static readonly String ForeignKey = "ForeignKey";
    /// <summary>
    /// This is the only field in this class whose value is not its own name: the value ends in
    /// upper-case "IDN" while the field name uses "Idn". Renaming the field leaves the string
    /// unchanged, and a case-sensitive match needs the upper-case form.
    /// </summary>
    internal static readonly String ReferencedTableIdn = "ReferencedTableIDN";
    internal static readonly String Index = "Index";
    internal static readonly String ReferencedTableColumn = "ReferencedTableColumn";
    internal static readonly String ReferencedTableCatalog = "ReferencedTableCatalog";
    internal static readonly String ReferencedTableSchema = "ReferencedTableSchema";
    internal static readonly String ReferencedTableName = "ReferencedTableName";
    /// <summary>
    /// Procedure, TabularFunction, ScalarFunction and View are singular words.
    /// SchemaCollectionNames uses the plurals "Procedures" and "Views", so values from the two
    /// classes are not interchangeable.
    /// </summary>
    internal static readonly String Procedure = "Procedure";
    internal static readonly String TabularFunction = "TabularFunction";
    internal static readonly String ScalarFunction = "ScalarFunction";
    /// <summary>
    /// InformationSchemaColumns.IsUpdatable has the same field name but the value "IS_UPDATABLE".
    /// Qualify by class so the intended casing is used.
    /// </summary>
    internal static readonly String IsUpdatable = "IsUpdatable";
    internal static readonly String Direction = "Direction";
    internal static readonly String PrimaryKeyName = "PrimaryKeyName";
    internal static readonly String View = "View";
  }

  /// <summary>
  /// Each value equals its field name. The Schemas region wraps all twenty entries, and the class
  /// contains nothing outside it.
  /// </summary>
  internal static class SchemaCollectionNames
  {
    #region Schemas

    internal static readonly String Catalogs = "Catalogs";
    internal static readonly String CheckConstraints = "CheckConstraints";
    internal static readonly String ColumnPrivileges = "ColumnPrivileges";
    internal static readonly String Columns = "Columns";
    /// <summary>
    /// ConstraintColumnUsage, ConstraintTableUsage, KeyColumnUsage and TablePrivileges have no
    /// region of their own in InformationSchemaColumns, unlike most other collections named here.
    /// </summary>
    internal static readonly String ConstraintColumnUsage = "ConstraintColumnUsage";
    internal static readonly String ConstraintTableUsage = "ConstraintTableUsage";
    internal static readonly String KeyColumnUsage = "KeyColumnUsage";
    internal static readonly String ForeignKeys = "ForeignKeys";
    internal static readonly String Indexes = "Indexes";
    internal static readonly String Parameters = "Parameters";
    internal static readonly String PrimaryKeys = "PrimaryKeys";
    internal static readonly String Procedures = "Procedures";
    internal static readonly String ProcedureParameters = "ProcedureParameters";
    internal static readonly String ReferentialConstraints = "ReferentialConstraints";
    internal static readonly String Routines = "Routines";
    /// <summary>
    /// "Schemata" is kept in this spelling, and InformationSchemaColumns has a matching Schemata
    /// region. A search for "Schemas" finds only the region label above, not this value.
    /// </summary>
    internal static readonly String Schemata = "Schemata";
    internal static readonly String TableConstraints = "TableConstraints";
    internal static readonly String TablePrivileges = "TablePrivileges";
    internal static readonly String Tables = "Tables";
    internal static readonly String Views = "Views";

    #endregion
  }

  /// <summary>
  /// Because a class cannot declare two fields with one name, each upper-case name appears once. A
  /// region therefore need not list every name its collection uses. COLUMN_NAME, for example, sits
  /// only under ColumnPrivileges, and the TABLE_* names sit only under Tables.
  /// </summary>
  internal static class InformationSchemaColumns
  {
    #region Schema Fields

    #region Catalogs
    internal static readonly String CatalogName = "CATALOG_NAME";
    internal static readonly String Description = "DESCRIPTION";
    #endregion

    #region CheckConstraints
    /// <summary>
    /// The CONSTRAINT_* names live only in this region, although the ConstraintColumnUnion region's
    /// own label lists them among its columns.
    /// </summary>
    internal static readonly String ConstraintCatalog = "CONSTRAINT_CATALOG";
    internal static readonly String ConstraintSchema = "CONSTRAINT_SCHEMA";
    internal static readonly String ConstraintName = "CONSTRAINT_NAME";
    internal static readonly String CheckClause = "CHECK_CLAUSE";
    #endregion

    #region ColumnPrivileges
    internal static readonly String Grantor = "GRANTOR";
    internal static readonly String Grantee = "GRANTEE";
    /// <summary>
    /// COLUMN_NAME is declared here and nowhere else in the class, so the Columns region below
    /// starts at ORDINAL_POSITION without it.
    /// </summary>
    internal static readonly String ColumnName = "COLUMN_NAME";
    internal static readonly String PrivilegeType = "PRIVILEGE_TYPE";
    internal static readonly String IsGrantable = "IS_GRANTABLE";
    #endregion

    #region Columns
    /// <summary>
    /// The Columns region also omits TABLE_CATALOG, TABLE_SCHEMA and TABLE_NAME, which are declared
    /// under Tables.
    /// </summary>
    internal static readonly String OrdinalPosition = "ORDINAL_POSITION";
    internal static readonly String ColumnHasDefault = "COLUMN_HASDEFAULT";
    internal static readonly String ColumnDefault = "COLUMN_DEFAULT";
    internal static readonly String IsNullable = "IS_NULLABLE";
    internal static readonly String DataType = "DATA_TYPE";
    internal static readonly String CharacterMaximumLength = "CHARACTER_MAXIMUM_LENGTH";
    internal static readonly String CharacterOctetLength = "CHARACTER_OCTET_LENGTH";
    internal static readonly String NumericPrecision = "NUMERIC_PRECISION";
    internal static readonly String NumericPrecisionRadix = "NUMERIC_PRECISION_RADIX";
    internal static readonly String NumericScale = "NUMERIC_SCALE";
    internal static readonly String DatetimePrecision = "DATETIME_PRECISION";
    internal static readonly String CharacterSetCatalog = "CHARACTER_SET_CATALOG";
    internal static readonly String CharacterSetSchema = "CHARACTER_SET_SCHEMA";
    internal static readonly String CharacterSetName = "CHARACTER_SET_NAME";
    internal static readonly String CollationCatalog = "COLLATION_CATALOG";
    internal static readonly String CollationSchema = "COLLATION_SCHEMA";
    internal static readonly String CollationName = "COLLATION_NAME";
    #endregion

    #region Parameters
    internal static readonly String SpecificCatalog = "SPECIFIC_CATALOG";
    internal static readonly String SpecificSchema = "SPECIFIC_SCHEMA";
    internal static readonly String SpecificName = "SPECIFIC_NAME";
    /// <summary>
    /// PARAMETER_MODE here and PARAMETER_TYPE under ProcedureParameters are separate strings, each
    /// kept in its own region.
    /// </summary>
    internal static readonly String ParameterMode = "PARAMETER_MODE";
    internal static readonly String IsResult = "IS_RESULT";
    internal static readonly String AsLocator = "AS_LOCATOR";
    internal static readonly String ParameterName = "PARAMETER_NAME";
    #endregion

    #region ReferentialConstraints
    internal static readonly String UniqueConstraintCatalog = "UNIQUE_CONSTRAINT_CATALOG";
    internal static readonly String UniqueConstraintSchema = "UNIQUE_CONSTRAINT_SCHEMA";
    internal static readonly String UniqueConstraintName = "UNIQUE_CONSTRAINT_NAME";
    internal static readonly String MatchOption = "MATCH_OPTION";
    internal static readonly String UpdateRule = "UPDATE_RULE";
    internal static readonly String DeleteRule = "DELETE_RULE";
    #endregion

    #region Routines
    internal static readonly String RoutineCatalog = "ROUTINE_CATALOG";
    internal static readonly String RoutineSchema = "ROUTINE_SCHEMA";
    internal static readonly String RoutineName = "ROUTINE_NAME";
    internal static readonly String RoutineType = "ROUTINE_TYPE";
    internal static readonly String RoutineBody = "ROUTINE_BODY";
    internal static readonly String RoutineDefinition = "ROUTINE_DEFINITION";
    internal static readonly String IsDeterministic = "IS_DETERMINISTIC";
    internal static readonly String SqlDataAccess = "SQL_DATA_ACCESS";
    internal static readonly String IsNullCall = "IS_NULL_CALL";
    internal static readonly String SchemaLevelRoutine = "SCHEMA_LEVEL_ROUTINE";
    internal static readonly String MaxDynamicResultSets = "MAX_DYNAMIC_RESULT_SETS";
    internal static readonly String IsUserDefinedCast = "IS_USER_DEFINED_CAST";
    internal static readonly String IsImplicitlyInvocable = "IS_IMPLICITLY_INVOCABLE";
    /// <summary>
    /// CREATED and LAST_ALTERED are distinct from DATE_CREATED and DATE_MODIFIED in the Procedures
    /// region. Pick the pair that belongs to the collection at hand.
    /// </summary>
    internal static readonly String Created = "CREATED";
    internal static readonly String LastAltered = "LAST_ALTERED";
    #endregion

    #region Schemata
    /// <summary>
    /// The Schemata region holds only the DEFAULT_CHARACTER_SET_* names. SCHEMA_NAME and
    /// SCHEMA_OWNER are declared later, under Schemas and DataTypes.
    /// </summary>
    internal static readonly String DefaultCharacterSetCatalog = "DEFAULT_CHARACTER_SET_CATALOG";
    internal static readonly String DefaultCharacterSetSchema = "DEFAULT_CHARACTER_SET_SCHEMA";
    internal static readonly String DefaultCharacterSetName = "DEFAULT_CHARACTER_SET_NAME";
    #endregion

    #region TableConstraints
    internal static readonly String ConstraintType = "CONSTRAINT_TYPE";
    internal static readonly String IsDeferrable = "IS_DEFERRABLE";
    internal static readonly String InitiallyDeferred = "INITIALLY_DEFERRED";
    #endregion

    #region Tables
    /// <summary>
    /// These four TABLE_* fields are the class's only declarations of table identity names. Other
    /// regions that involve tables rely on them rather than repeating them.
    /// </summary>
    internal static readonly String TableCatalog = "TABLE_CATALOG";
    internal static readonly String TableSchema = "TABLE_SCHEMA";
    internal static readonly String TableName = "TABLE_NAME";
    internal static readonly String TableType = "TABLE_TYPE";
    #endregion

    #region Views
    internal static readonly String ViewDefinition = "VIEW_DEFINITION";
    internal static readonly String CheckOption = "CHECK_OPTION";
    /// <summary>
    /// IS_UPDATABLE is the upper-case counterpart of MetadataColumnNames.IsUpdatable.
    /// </summary>
    internal static readonly String IsUpdatable = "IS_UPDATABLE";
    #endregion

    #region ConstraintColumnUnion (COLUMN_NAME,CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME)

    // PK_TABLE_CATALOG
    internal static readonly String PkTableCatalog = "PK_TABLE_CATALOG";
    // PK_TABLE_SCHEMA
    internal static readonly String PkTableSchema = "PK_TABLE_SCHEMA";
    // PK_TABLE_NAME
    internal static readonly String PkTableName = "PK_TABLE_NAME";
    // PK_COLUMN_NAME
    internal static readonly String PkColumnName = "PK_COLUMN_NAME";
    // FK_TABLE_CATALOG
    internal static readonly String FkTableCatalog = "FK_TABLE_CATALOG";
    // FK_TABLE_SCHEMA
    internal static readonly String FkTableSchema = "FK_TABLE_SCHEMA";
    // FK_TABLE_NAME
    internal static readonly String FkTableName = "FK_TABLE_NAME";
    // FK_COLUMN_NAME
    internal static readonly String FkColumnName = "FK_COLUMN_NAME";
    #endregion

    #region PrimaryKeys

    /// <summary>
    /// ORDINAL is a different string from ORDINAL_POSITION in the Columns region, so the two are
    /// not interchangeable.
    /// </summary>
    internal static readonly String Ordinal = "ORDINAL";
    // PK_NAME
    internal static readonly String PkName = "PK_NAME";

    #endregion

    #region ForeignKeys

    // FK_NAME
    internal static readonly String FkName = "FK_NAME";
    // DEFERRABILITY
    internal static readonly String Deferrability = "DEFERRABILITY";

    #endregion

    #region Indexes
    /// <summary>
    /// The Indexes region reuses TABLE_* and COLUMN_NAME from elsewhere in the class and declares
    /// only index-specific names.
    /// </summary>
    internal static readonly String IndexCatalog = "INDEX_CATALOG";
    internal static readonly String IndexSchema = "INDEX_SCHEMA";
    internal static readonly String IndexName = "INDEX_NAME";
    internal static readonly String PrimaryKey = "PRIMARY_KEY";
    internal static readonly String Unique = "UNIQUE";
    internal static readonly String Clustered = "CLUSTERED";
    /// <summary>
    /// "TYPE" has the same field name as MetadataColumnNames.Type but differs in case.
    /// </summary>
    internal static readonly String Type = "TYPE";
    internal static readonly String FillFactor = "FILL_FACTOR";
    internal static readonly String InitialSize = "INITIAL_SIZE";
    internal static readonly String Nulls = "NULLS";
    internal static readonly String SortBookmarks = "SORT_BOOKMARKS";
    internal static readonly String AutoUpdate = "AUTO_UPDATE";
    internal static readonly String NullCollation = "NULL_COLLATION";
    internal static readonly String Collation = "COLLATION";
    internal static readonly String Cardinality = "CARDINALITY";
    internal static readonly String Pages = "PAGES";
    internal static readonly String FilterCondition = "FILTER_CONDITION";
    internal static readonly String Integrated = "INTEGRATED";
    #endregion

    #region ProcedureParameters
    internal static readonly String ProcedureCatalog = "PROCEDURE_CATALOG";
    internal static readonly String ProcedureSchema = "PROCEDURE_SCHEMA";
    internal static readonly String ProcedureName = "PROCEDURE_NAME";
    /// <summary>
    /// PARAMETER_TYPE belongs to ProcedureParameters, while the Parameters region uses
    /// PARAMETER_MODE, so the two collections do not share a direction name.
    /// </summary>
    internal static readonly String ParameterType = "PARAMETER_TYPE";
    #endregion

    #region Procedures
    internal static readonly String ProcedureType = "PROCEDURE_TYPE";
    internal static readonly String ProcedureDefinition = "PROCEDURE_DEFINITION";
    /// <summary>
    /// The PARAMETER_HASDEFAULT and PARAMETER_DEFAULT names are declared under the Procedures
    /// region, not ProcedureParameters.
    /// </summary>
    internal static readonly String ParameterHasDefault = "PARAMETER_HASDEFAULT";
    internal static readonly String ParameterDefault = "PARAMETER_DEFAULT";
    internal static readonly String DateCreated = "DATE_CREATED";
    internal static readonly String DateModified = "DATE_MODIFIED";
    #endregion

    #region Schemas and DataTypes
    /// <summary>
    /// This region combines schema names with data type names under one label. It is the only place
    /// SCHEMA_NAME and SCHEMA_OWNER are declared.
    /// </summary>
    internal static readonly String SchemaName = "SCHEMA_NAME";
    internal static readonly String SchemaOwner = "SCHEMA_OWNER";
    internal static readonly String ProviderDefinedType = "PROVIDER_DEFINED_TYPE";
    internal static readonly String ProviderGenericType = "PROVIDER_GENERIC_TYPE";
    /// <summary>
    /// "NATIVE_DATA_TYPE" is the upper-case form that pairs with MetadataColumnNames.NativeDataType
    /// ("NativeDataType"). An ordinal comparison treats the two as different strings.
    /// </summary>
    internal static readonly String NativeDataType = "NATIVE_DATA_TYPE";
    #endregion

    #endregion
  }
}
