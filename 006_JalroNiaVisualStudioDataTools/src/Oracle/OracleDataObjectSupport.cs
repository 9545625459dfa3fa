using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// Class that defines the features of a specific data object provider.
    internal class OracleDataObjectSupport : DataObjectSupport
    {
        /// <summary>
        /// The base type loads the object-support XML resource with this name from this assembly.
        /// </summary>
        public OracleDataObjectSupport() : base("JalroNia.VisualStudio.DataTools.Oracle.OracleDataObjectSupport",
            typeof(OracleDataObjectSupport).Assembly)
        {
        }
    }
}
