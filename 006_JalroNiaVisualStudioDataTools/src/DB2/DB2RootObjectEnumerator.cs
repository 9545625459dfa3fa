/*
 * Produces the single root object of a DB2 connection for the designer. It returns a one-row table
 * of DefaultSchema, Host and Database, read from the connection's source information, through an
 * ADO.NET table reader. Only the empty type name denotes the root; items, restrictions, sort and
 * parameters are ignored.
 */
using System;
using System.Data;
using System.Globalization;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2RootObjectEnumerator : DataObjectEnumerator
    {
        public DB2RootObjectEnumerator()
        {   
        }

        public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");
            
            // Only one root object per connection
            if (typeName.Length > 0)
                throw new NotSupportedException();

            DataTable dataTable = new DataTable();

            dataTable.Locale = CultureInfo.CurrentCulture;

            dataTable.Columns.Add("DefaultSchema", typeof(string));
            dataTable.Columns.Add("Host", typeof(string));
            dataTable.Columns.Add("Database", typeof(string));

            DataSourceInformation sourceInfo = Connection.SourceInformation;

            object defaultschema = sourceInfo["DefaultSchema"];
            object host = sourceInfo["Host"];
            object database = sourceInfo["Database"];

            // Any trace level above zero logs the three values and dumps the source information
            // properties.
            if (Common.CommonTrace.Level > 0)
            {
                Common.CommonTrace.TraceInformation("RootObjectEnumerator - DefaultSchema:{0}, Host:{1}, Database:{2}", defaultschema, host, database);
                Common.CommonTrace.TraceDataSourceInformationProperties(sourceInfo);
            }

            dataTable.Rows.Add(new object[] { defaultschema, host, database });

            return new Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetDataTableReader(dataTable);
        }
    }
}
