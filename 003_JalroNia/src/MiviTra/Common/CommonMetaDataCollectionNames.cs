/*
 * Holds the names of metadata collections as shared string fields, so code that builds or matches
 * a collection name uses one spelling. Each value equals its field name.
 */
namespace MiviTra.Common
{
    /// <summary>
    /// A static class cannot be instantiated. The fields are static readonly rather than const, so
    /// their values are read at run time and cannot be reassigned.
    /// </summary>
    internal static class CommonMetaDataCollectionNames
    {
        /// <summary>
        /// Catalogs and Schemata come first; the other entries name collections for tables, views,
        /// constraints, routines and their parts.
        /// </summary>
        internal static readonly string  Catalogs                       = "Catalogs";
        internal static readonly string  CheckConstraints               = "CheckConstraints";
        internal static readonly string  ColumnPrivileges               = "ColumnPrivileges";
        internal static readonly string  Columns                        = "Columns";
        internal static readonly string  ConstraintColumnUsage          = "ConstraintColumnUsage";
        internal static readonly string  ConstraintTableUsage           = "ConstraintTableUsage";
        internal static readonly string  KeyColumnUsage                 = "KeyColumnUsage";
        internal static readonly string  ForeignKeys                    = "ForeignKeys";
        internal static readonly string  Indexes                        = "Indexes";
        internal static readonly string  Parameters                     = "Parameters";
        internal static readonly string  PrimaryKeys                    = "PrimaryKeys";
        internal static readonly string  Procedures                     = "Procedures";
        internal static readonly string  ProcedureParameters            = "ProcedureParameters";
        internal static readonly string  ReferentialConstraints         = "ReferentialConstraints";
        /// <summary>
        /// Routines, Procedures and ProcedureParameters are separate strings; none is built from
        /// another.
        /// </summary>
        internal static readonly string  Routines                       = "Routines";
        internal static readonly string  Schemata                       = "Schemata";
        internal static readonly string  TableConstraints               = "TableConstraints";
        internal static readonly string  TablePrivileges                = "TablePrivileges";
        internal static readonly string  Tables                         = "Tables";
        internal static readonly string  Views                          = "Views";
    }
}
