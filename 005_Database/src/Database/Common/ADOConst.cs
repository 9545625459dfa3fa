/*
 * Holds shared constants and a small carrier type for the database code. MetaDataNames supplies
 * fixed string keys for metadata fields such as catalog, table, column type, key and foreign-key
 * references. CommandHolder bundles a DbCommand with an int array so that one object can carry
 * both back to a caller.
 */
using System;
using System.Data.Common;

namespace Database.Common
{
    /// <summary>
    /// Every field's value matches its own name, except ReferencedTableIdn, so code that matches
    /// keys exactly should use these fields instead of retyping the strings.
    /// </summary>
    internal static class MetaDataNames {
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
        /// <summary>
        /// The value ends in upper-case "IDN" while the field name ends in "Idn"; a case-sensitive
        /// match against this key needs the value exactly as written here.
        /// </summary>
        internal static readonly string ReferencedTableIdn = "ReferencedTableIDN";
        internal static readonly string ReferencedTableColumn = "ReferencedTableColumn";
        internal static readonly string IsUpdatable = "IsUpdatable";
        internal static readonly string Direction = "Direction";
        internal static readonly string ReferencedTableCatalog = "ReferencedTableCatalog";
        internal static readonly string ReferencedTableSchema = "ReferencedTableSchema";
        internal static readonly string ReferencedTableName = "ReferencedTableName";
        internal static readonly string TabularFunction = "TabularFunction";
        internal static readonly string ScalarFunction = "ScalarFunction";

    }

    


    /// <summary>
    /// Used to return a Command as an out argument
    /// </summary>
    internal sealed class CommandHolder {

        /// <summary>
        /// Both fields start null until a caller sets them, and nothing here ties the length or
        /// meaning of the kinds array to the command.
        /// </summary>
        DbCommand _command;
        int[] _kinds;

        /// <summary>
        /// Plain get and set with no checks; the holder is mutable so that a callee can fill it in
        /// and the caller can read the result afterwards.
        /// </summary>
        internal DbCommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        internal int[] Kinds
        {
            get { return _kinds; }
            set { _kinds = value; }
        }
    }

}
