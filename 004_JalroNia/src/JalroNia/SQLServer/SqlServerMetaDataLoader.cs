using MiviTra.Common;

namespace JalroNia.SQLServer
{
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
