/*
 * Provides column names for metadata tables as shared string fields, one per column, each spelled
 * exactly like its field name. Keeping them in one static class lets code that fills a table and
 * code that reads it agree on the spelling.
 */
using System;

namespace MiviTra.Common
{
    /// <summary>
    /// The fields are static readonly, so their values are fixed when the type initializes and
    /// cannot be reassigned.
    /// </summary>
    internal static class CommonVSMetaDataColumnNames
    {
        /// <summary>
        /// The first entries name the catalog, schema, table, index and object name columns.
        /// </summary>
        internal static readonly string  Catalog                        = "Catalog";
        internal static readonly string  Schema                         = "Schema";
        internal static readonly string  Table                          = "Table";
        internal static readonly string  Index                          = "Index";
        internal static readonly string  Name                           = "Name";
        internal static readonly string  ForeignKey                     = "ForeignKey";
        internal static readonly string  Procedure                      = "Procedure";
        internal static readonly string  Ordinal                        = "Ordinal";
        internal static readonly string  View                           = "View";
        internal static readonly string  Type                           = "Type";
        /// <summary>
        /// Five entries end in DataType or DbType; each is its own column name.
        /// </summary>
        internal static readonly string  UserDataType                   = "UserDataType";
        internal static readonly string  NativeDataType                 = "NativeDataType";
        internal static readonly string  PrimaryKeyName                 = "PrimaryKeyName";
        internal static readonly string  ProviderDataType               = "ProviderDataType";
        internal static readonly string  ProviderDbType                 = "ProviderDbType";
        internal static readonly string  FrameworkDataType              = "FrameworkDataType";
        /// <summary>
        /// Length, Precision and Scale come next, followed by Nullable, Default and the IsPrimary
        /// and IsUnique flags.
        /// </summary>
        internal static readonly string  Length                         = "Length";
        internal static readonly string  Precision                      = "Precision";
        internal static readonly string  Scale                          = "Scale";
        internal static readonly string  Nullable                       = "Nullable";
        internal static readonly string  Default                        = "Default";
        internal static readonly string  IsPrimary                      = "IsPrimary";
        internal static readonly string  IsUnique                       = "IsUnique";
        /// <summary>
        /// ReferencedTableIDN, ReferencedTableColumn and the three ReferencedTable entries below
        /// share a prefix, but each is a complete string, not composed from it.
        /// </summary>
        internal static readonly string  ReferencedTableIDN             = "ReferencedTableIDN";
        internal static readonly string  ReferencedTableColumn          = "ReferencedTableColumn";
        internal static readonly string  IsUpdatable                    = "IsUpdatable";
        internal static readonly string  Direction                      = "Direction";
        internal static readonly string  ReferencedTableCatalog         = "ReferencedTableCatalog";
        internal static readonly string  ReferencedTableSchema          = "ReferencedTableSchema";
        internal static readonly string  ReferencedTableName            = "ReferencedTableName";
        /// <summary>
        /// The last two entries end in Function, unlike the other object-kind names such as
        /// Procedure and View.
        /// </summary>
        internal static readonly string  TabularFunction                = "TabularFunction";
        internal static readonly string  ScalarFunction                 = "ScalarFunction";
    }
}
