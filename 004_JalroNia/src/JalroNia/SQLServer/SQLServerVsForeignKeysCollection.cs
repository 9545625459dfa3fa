using System;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerVsForeignKeysCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerVsForeignKeysCollection : SQLServerMetaDataCollection
	{
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Catalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Schema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Table, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Name, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ReferencedTableCatalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ReferencedTableSchema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ReferencedTableName, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.PrimaryKeyName, typeof (String));
		}

		/// <summary>
		/// The keys defined on the table (sp_fkeys given only the foreign-key side): its catalog,
		/// schema and table, the key's name (field 11), the referenced table and its key's name
		/// (field 12).
		/// </summary>
		internal override void InitializeCommand ()
		{
			CreateTableQueries (new int[] { 4, 5, 6, 11, 0, 1, 2, 12 }, "sp_fkeys null, null, null, {0}, {1}, null");
		}

		/// <summary>
		/// One row a key: that of its first column (KEY_SEQ 1), of the name restriction 2 gives,
		/// if any (case ignored).
		/// </summary>
		protected override bool IncludeRow (object[] dataValues, CommonCollectionQuery query)
		{
			return CommonUtility.ConvertToInt32 (dataValues[8]) == 1
				&& (GetRestriction (2) == null || String.Compare (dataValues[11] as String, GetRestriction (2), true, CultureInfo.InvariantCulture) == 0);
		}
	}
}
