/*
 * Answers a request for the root object by building a one-row table of the connection's default
 * schema, host and default catalog, and returns it through a data reader. It refuses every other
 * object type.
 */
using System;
using System.Data;
using System.Globalization;
using System.Security.Permissions;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.Sybase
{
	internal class SybaseRootObjectEnumerator : DataObjectEnumerator
	{
		public SybaseRootObjectEnumerator()
		{
		}

		public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
		{
			if(typeName == null)
				throw new ArgumentNullException("typeName");
			// Only the empty type name is served. Any other name throws NotSupportedException.
			if(typeName.Length > 0)
				throw new NotSupportedException();

			DataTable table = new DataTable();
			table.Locale = CultureInfo.CurrentCulture;
			table.Columns.Add("DefaultSchema", typeof(string));
			table.Columns.Add("Host", typeof(string));
			table.Columns.Add("Database", typeof(string));

			DataSourceInformation si = Connection.SourceInformation;
			object defaultSchema = si["DefaultSchema"];
			object host = si["Host"];
			// The catalog is read from DefaultCatalog but is exposed under the Database column.
			object db = si["DefaultCatalog"];
			
			if (CommonTrace.Level > 0)
			{
				CommonTrace.TraceInformation("RootObjectEnumerator - DefaultSchema:{0}, Host:{1}, Database:{2}", defaultSchema, host, db);
				CommonTrace.TraceDataSourceInformationProperties(si);
			}
			
			// The row is positional, so these values must keep the order in which the columns were
			// added above.
			object[] row = { defaultSchema, host, db };

			table.Rows.Add(row);

			return new AdoDotNetDataTableReader(table);
		}
	}
}
