using System;
using System.Data;
using System.Data.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Lists the net service names of the tnsnames file (the file the registry names), one row
	/// each in the standard data source columns.
	/// </summary>
	public sealed class OracleDataSourceEnumerator : DbDataSourceEnumerator
	{
		public static readonly OracleDataSourceEnumerator Instance = new OracleDataSourceEnumerator();

		private OracleDataSourceEnumerator()
		{
		}

		public override DataTable GetDataSources()
		{
			DataTable table = new DataTable("DataSources");
			table.Locale = System.Globalization.CultureInfo.InvariantCulture;
			table.Columns.Add("ServerName", typeof(string));
			table.Columns.Add("InstanceName", typeof(string));
			table.Columns.Add("IsClustered", typeof(bool));
			table.Columns.Add("Version", typeof(string));
			string tnsNames = TNS.TnsFile.GetTNSNamesPathFromRegistry();
			if (tnsNames != null && tnsNames.Length > 0 && System.IO.File.Exists(tnsNames))
			{
				foreach (string name in TNS.TnsFile.CreateNetServiceNameList(tnsNames))
					table.Rows.Add(new object[] { name, String.Empty, false, String.Empty });
			}
			return table;
		}
	}
}
