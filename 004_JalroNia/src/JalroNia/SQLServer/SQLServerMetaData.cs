/*
 * Supplies the SQL Server provider's metadata collection names. The public names are taken from
 * CommonMetaDataCollectionNames, so both classes yield the same strings, while the internal VS.*
 * names are literals held only here.
 */
using System.Resources;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
    public static class SQLServerMetaDataCollectionNames 
    {
        internal const string RevisionTag = "$Revision:   1.7.5.0  $";
        /// <summary>
        /// These are static readonly rather than const, so each is read from
        /// CommonMetaDataCollectionNames when this type initializes instead of being copied into
        /// callers at compile time; a change there reaches consumers of this class without
        /// rebuilding them.
        /// </summary>
        public static readonly string Columns                        = CommonMetaDataCollectionNames.Columns;
        public static readonly string ForeignKeys                    = CommonMetaDataCollectionNames.ForeignKeys;
        public static readonly string Indexes                        = CommonMetaDataCollectionNames.Indexes;
        public static readonly string PrimaryKeys                    = CommonMetaDataCollectionNames.PrimaryKeys;
        public static readonly string Procedures                     = CommonMetaDataCollectionNames.Procedures;
        public static readonly string ProcedureParameters            = CommonMetaDataCollectionNames.ProcedureParameters;
        public static readonly string Tables                         = CommonMetaDataCollectionNames.Tables;
        public static readonly string TablePrivileges                = CommonMetaDataCollectionNames.TablePrivileges;
        public static readonly string Views                          = CommonMetaDataCollectionNames.Views;
        public static readonly string Schemata                       = CommonMetaDataCollectionNames.Schemata;

        /// <summary>
        /// The VS.* names are internal and separate from CommonMetaDataCollectionNames. Each one must match a
        /// collection entry in the embedded metadata XML.
        /// </summary>
        internal static readonly string VsColumnsName               = "VS.Columns";
        /// <summary>
        /// Like VsColumnsName, each remaining VS.* literal must be changed together with the XML
        /// collection entry it names, since nothing here derives it from another source.
        /// </summary>
        internal static readonly string VsParametersName            = "VS.Parameters";
        internal static readonly string VsForeignKeyColumnsName     = "VS.ForeignKeyColumns";
        internal static readonly string VsIndexesName               = "VS.Indexes";
        internal static readonly string VsUniqueKeysName            = "VS.UniqueKeys";
        internal static readonly string VsForeignKeysName           = "VS.ForeignKeys";
    }
}
