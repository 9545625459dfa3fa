/*
 * Enumerates the root object of a SQL Server connection as a single row. Only the root type, an
 * empty type name, is accepted, and the row's values come from the connection's SourceInformation.
 * The items, restrictions, sort and parameters arguments are not used.
 */
using System;
using System.Data;
using System.Globalization;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    //  This class is used for DataObjectSupport itself.
    class SQLServerRootObjectEnumerator : DataObjectEnumerator
    {
        public SQLServerRootObjectEnumerator()
        {
        }

        public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            // Null was rejected just above, so any type name other than the empty one ends here.
            if (typeName.Length > 0)
                throw new NotSupportedException();

            DataTable table = new DataTable();
            table.Locale = CultureInfo.CurrentCulture;
            table.Columns.Add("DefaultSchema", typeof(string));
            table.Columns.Add("Host", typeof(string));
            table.Columns.Add("InstanceName", typeof(string));
            table.Columns.Add("Database", typeof(string));

            DataSourceInformation info = Connection.SourceInformation;
            object _DefaultSchema = info["DefaultSchema"];
            object _Host = info["Host"];
            object _InstanceName = info["InstanceName"];
            // The Database column is filled from DefaultCatalog, not from a property named
            // Database.
            object _Database = info["DefaultCatalog"];
            if (CommonTrace.Level > 0)
            {
                CommonTrace.TraceInformation("RootObjectEnumerator - DefaultSchema:{0}, Host:{1}, InstanceName:{2}, Database:{3}", _DefaultSchema, _Host, _InstanceName, _Database);
                CommonTrace.TraceDataSourceInformationProperties(info);
            }

            object[] values;
            // Values go in the same order the columns were added above. Changing one order without
            // the other puts data in the wrong column.
            values = new object[4];
            values[0] = _DefaultSchema;
            values[1] = _Host;
            values[2] = _InstanceName;
            values[3] = _Database;

            table.Rows.Add(values);
            return new AdoDotNetDataTableReader(table);
        }
    }
}
