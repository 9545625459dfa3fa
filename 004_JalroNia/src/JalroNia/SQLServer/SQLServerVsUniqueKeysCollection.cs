using System;
using System.Collections.Generic;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerVsUniqueKeysCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerVsUniqueKeysCollection : SQLServerMetaDataCollection
	{
		private readonly HashSet<String> m_keys = new HashSet<String> (StringComparer.InvariantCultureIgnoreCase);

		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Catalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Schema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Table, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Name, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.IsPrimary, typeof (Boolean));
		}

		/// <summary>
		/// The table's primary key (sp_pkeys) first, then its unique indexes (sp_statistics with
		/// 'Y'); both give the key's name in field 5, one row a column of the key.
		/// </summary>
		internal override void InitializeCommand ()
		{
			CreateTableQueries (new int[] { 0, 1, 2, 5, -1 }, "sp_pkeys {0}, {1}, null", "sp_statistics {0}, {1}, null, N'%', 'Y'");
		}

		/// <summary>
		/// One row a key: its first column's row. The primary key's own index is not listed again
		/// as a unique key, and the table-statistics row (no index name) is dropped.
		/// </summary>
		protected override bool IncludeRow (object[] dataValues, CommonCollectionQuery query)
		{
			return dataValues[5] != DBNull.Value && m_keys.Add (dataValues[2] + "." + dataValues[5]);
		}

		protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			base.MapRowValues (readerValues, mappedValues, query);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.IsPrimary)] = query == m_queries[0];
		}
	}
}
