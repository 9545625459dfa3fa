using System.Resources;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
    /// <summary>
    /// These public names are aliases of the shared CollectionCommand names. Callers can therefore
    /// pass them wherever a collection name is expected.
    /// </summary>
    public static class SQLServerMetaDataCollectionNames 
    {
        internal const string RevisionTag = "$Revision:   1.7.5.0  $";
        public static readonly string Columns                        = CollectionCommand.Columns;
        public static readonly string ForeignKeys                    = CollectionCommand.ForeignKeys;
        public static readonly string Indexes                        = CollectionCommand.Indexes;
        public static readonly string PrimaryKeys                    = CollectionCommand.PrimaryKeys;
        public static readonly string Procedures                     = CollectionCommand.Procedures;
        public static readonly string ProcedureParameters            = CollectionCommand.ProcedureParameters;
        public static readonly string Tables                         = CollectionCommand.Tables;
        public static readonly string TablePrivileges                = CollectionCommand.TablePrivileges;
        public static readonly string Views                          = CollectionCommand.Views;
        public static readonly string Schemata                       = CollectionCommand.Schemata;

        /// <summary>
        /// The VS.* names are internal and separate from CollectionCommand. Each one must match a
        /// collection entry in the embedded metadata XML.
        /// </summary>
        internal static readonly string VsColumnsName               = "VS.Columns";
        internal static readonly string VsParametersName            = "VS.Parameters";
        internal static readonly string VsForeignKeyColumnsName     = "VS.ForeignKeyColumns";
        internal static readonly string VsIndexesName               = "VS.Indexes";
    }

    //================================================================= SqlServerMetaDataLoader ==================================================================
    internal class SqlServerMetaDataLoader : MetaDataSchema
    {
        /// <summary>
        /// The string names an embedded resource. It must match the XML file's namespace-qualified
        /// resource name, or the metadata will not load.
        /// </summary>
        internal SqlServerMetaDataLoader() : base("JalroNia.SQLServer.SQLServerMetaData.xml") { }
    }
}
