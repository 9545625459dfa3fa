using Microsoft.VisualStudio.Data;
using System.IO;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
    /// <summary>
    /// Class that specifies how to setup data sources inside of the data sources window and views, which 
    /// are XML resource files that the IDE loads to populate the data source window UI.
    /// </summary>
    internal class OracleDataViewSupport : DataViewSupport
    {
        public OracleDataViewSupport() : base("JalroNia.VisualStudio.DataTools.Oracle.OracleDataViewSupport",
            typeof(OracleDataObjectSupport).Assembly)
        {
        }

        // @doc INTERNAL
        // @mfunc Stream | OracleDataViewSupport | GetDataViews |
        // Called by the internal MS code to get the list of the DataViews in a stream.
        public override Stream GetDataViews()
        {
            // The view XML is passed through FixUpDataView before the IDE gets it, and not read
            // raw.
            return Common.Constants.FixUpDataView("JalroNia.VisualStudio.DataTools.Oracle.OracleDataViewSupport.xml");
        }
    }
}
