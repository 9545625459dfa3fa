// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetDataSourceInformation:
// values not added by the subclass come from the provider's "DataSourceInformation" schema row
// (DataSourceProduct and DataSourceVersion from its product name and version columns).
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	public class AdoDotNetDataSourceInformation : DataSourceInformation
	{
		private readonly DataConnection m_connection;
		private DataTable m_dataSourceInformation;

		public AdoDotNetDataSourceInformation(DataConnection connection)
		{
			m_connection = connection;
			AddProperty("DataSourceProduct");
			AddProperty("DataSourceVersion");
			AddProperty("ReservedWords");
		}

		protected object ProviderObject
		{
			get { return m_connection.ConnectionSupport.ProviderObject; }
		}

		protected DataTable DataSourceInformation
		{
			get
			{
				if (m_dataSourceInformation == null)
				{
					DbConnection connection = (DbConnection)m_connection.GetLockedProviderObject(-1);
					try
					{
						m_dataSourceInformation = connection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);
					}
					finally
					{
						m_connection.UnlockProviderObject();
					}
				}
				return m_dataSourceInformation;
			}
		}

		protected override object RetrieveValue(string propertyName)
		{
			if (propertyName.Equals("ReservedWords", StringComparison.OrdinalIgnoreCase))
			{
				DbConnection connection = (DbConnection)m_connection.GetLockedProviderObject(-1);
				try
				{
					DataTable words = connection.GetSchema(DbMetaDataCollectionNames.ReservedWords);
					string[] list = new string[words.Rows.Count];
					for (int i = 0; i < list.Length; i++)
					{
						list[i] = Convert.ToString(words.Rows[i][0]);
					}
					return String.Join(",", list);
				}
				finally
				{
					m_connection.UnlockProviderObject();
				}
			}
			string column = propertyName;
			if (propertyName.Equals("DataSourceProduct", StringComparison.OrdinalIgnoreCase))
			{
				column = DbMetaDataColumnNames.DataSourceProductName;
			}
			else if (propertyName.Equals("DataSourceVersion", StringComparison.OrdinalIgnoreCase))
			{
				column = DbMetaDataColumnNames.DataSourceProductVersion;
			}
			DataTable table = DataSourceInformation;
			if (table.Columns.Contains(column) && table.Rows.Count > 0)
			{
				object value = table.Rows[0][column];
				return value == DBNull.Value ? null : value;
			}
			return null;
		}
	}
}
