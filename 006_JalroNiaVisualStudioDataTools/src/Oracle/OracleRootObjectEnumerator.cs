using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;
using System.Data;
using System.Globalization;


namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// @doc INTERNAL
    // Special object enumerator that is registered to enumerate child objects from the "root" object.
    internal class OracleRootObjectEnumerator : DataObjectEnumerator 
    {
        public OracleRootObjectEnumerator()
        {
        }

        // @doc EXTERNAL
        // @mfunc DataReader | OracleRootObjectEnumerator | EnumerateObjects | Enumerate a child object | Enumerates 
        // objects of the specified type that are children of the specified parent DataObject. The parameters are: 
        // The <c>typeName</c> parameter specifies the type of objects to enumerate. The <c>items</c> parameter 
        // specifies the object items to serve as the parent from which to enumerate the children. The <c>restrictions</c>
        // parameter specifies the restrictions to apply during the enumeration. The <c>sort</c> parameter specifies 
        // the item that the enumeration result set must be sorted on. The <c>parameters</c> parameter specifies 
        // parameters that affect the enumeration operation. The @rvalue is the enumeration result.
        public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");
            // Only the root type "" is enumerated. Any other type is unsupported.
            if (typeName.Length > 0)
                throw new NotSupportedException();

            DataTable results = new DataTable();
            results.Locale = CultureInfo.CurrentCulture;
            results.Columns.Add("DataSourceName", typeof(string));
            results.Columns.Add("DefaultSchema", typeof(string));
            results.Columns.Add("Host", typeof(string));
            // The column order must match the row array built below.
            results.Columns.Add("SID", typeof(string));
            results.Columns.Add("ServiceName", typeof(string));

            // Get data source information for the Root node.
            DataSourceInformation si = Connection.SourceInformation;
            string dataSourceName = (string)si["DataSourceName"];
            object defaultSchema = si["DefaultSchema"];
            object host = si["Host"];
            object sid = si["SID"];
            object serviceName = si["ServiceName"];

            if (CommonTrace.Level > 0)
            {
                CommonTrace.TraceInformation("RootObjectEnumerator - DataSourceName:{0}, DefaultSchema:{1}, Host:{2}, " +
                    "SID:{3}, ServiceName:{4}",
                    dataSourceName, defaultSchema, host, sid, serviceName);
                CommonTrace.TraceDataSourceInformationProperties(si);
            }

            // An empty data-source name is reported as null, so the root node sees no name at all.
            if (string.IsNullOrEmpty(dataSourceName))
                dataSourceName = null;

            object[] row = new object[5] { dataSourceName, defaultSchema, host , sid , serviceName };
            results.Rows.Add(row);
            return new Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetDataTableReader(results);
        }
    }
}
