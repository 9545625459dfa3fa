/*
 * Holds read-only PascalCase names for a further set of metadata columns, such as "Table",
 * "Ordinal" and "IsPrimary", kept apart from the upper-case names in CommonMetaDataColumnNames.
 * Each field's value is identical to its own identifier.
 */
namespace MiviTra.Common {
	using System;

	/// <summary>
	/// The fields are static readonly rather than const, so callers read their values at run time
	/// instead of copying them in. They can't serve as switch case labels or attribute arguments.
	/// </summary>
	internal static class CommonVSMetaDataColumnNames {
//{{{ VS_METADATA column names 
		internal static readonly string Catalog = "Catalog";
		internal static readonly string Schema = "Schema";
		internal static readonly string Table = "Table";
		internal static readonly string Index = "Index";
		internal static readonly string Name = "Name";
		internal static readonly string ForeignKey = "ForeignKey";
		internal static readonly string Procedure = "Procedure";
		internal static readonly string Ordinal = "Ordinal";
		internal static readonly string View = "View";
		internal static readonly string Type = "Type";
		internal static readonly string UserDataType = "UserDataType";
		internal static readonly string NativeDataType = "NativeDataType";
		internal static readonly string PrimaryKeyName = "PrimaryKeyName";
	    internal static readonly string ProviderDataType = "ProviderDataType";
	    internal static readonly string ProviderDbType = "ProviderDbType";
        internal static readonly string FrameworkDataType = "FrameworkDataType";
		internal static readonly string Length = "Length";
		internal static readonly string Precision = "Precision";
		internal static readonly string Scale = "Scale";
		internal static readonly string Nullable = "Nullable";
		internal static readonly string Default = "Default";
		internal static readonly string IsPrimary = "IsPrimary";
		internal static readonly string IsUnique = "IsUnique";
		internal static readonly string ReferencedTableIDN = "ReferencedTableIDN";
		internal static readonly string ReferencedTableColumn = "ReferencedTableColumn";
		internal static readonly string IsUpdatable = "IsUpdatable";
		internal static readonly string Direction = "Direction";
		internal static readonly string ReferencedTableCatalog = "ReferencedTableCatalog";
		internal static readonly string ReferencedTableSchema = "ReferencedTableSchema";
		internal static readonly string ReferencedTableName = "ReferencedTableName";
		internal static readonly string TabularFunction = "TabularFunction";
		internal static readonly string ScalarFunction = "ScalarFunction";
//}}}
	}
}
