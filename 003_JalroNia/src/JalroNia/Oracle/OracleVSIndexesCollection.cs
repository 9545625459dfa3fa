/*
 * Lists Oracle indexes from ALL_INDEXES with a uniqueness flag, filtered by three restrictions
 * placed into the query text. The result columns follow the select-list order.
 */
using System;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSIndexesCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// TABLE_SCHEMA is the table's owner and INDEX_SCHEMA is the index's owner, and the two can
		/// differ. IS_UNIQUE is 1 only when UNIQUENESS is 'UNIQUE'.
		/// </summary>
		private const string c_sql = "SELECT * FROM ( SELECT " +
			" TABLE_OWNER TABLE_SCHEMA," +
			" TABLE_NAME," +
			" INDEX_NAME," +
			" OWNER INDEX_SCHEMA," +
			" DECODE(UNIQUENESS, 'UNIQUE', 1, 0) IS_UNIQUE" +
			" FROM " +
			" ALL_INDEXES) INDEXES" +
			" WHERE " +
			" TABLE_SCHEMA = {0} AND" +
			" TABLE_NAME = {1} AND" +
			" INDEX_NAME = {2}" +
			" ORDER BY TABLE_SCHEMA, TABLE_NAME, INDEX_NAME";	

		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add("IndexSchema", typeof(string));
			m_schemaTable.Columns.Add("IsUnique", typeof(Boolean));
		}

		/// <summary>
		/// Restrictions 0 to 2 fill schema, table and index name, in that order.
		/// </summary>
		internal override void InitializeCommand()
		{
			string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			string indexName = GetDefaultRestriction(2, CommonMetaDataColumnNames.IndexName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, tableSchema, tableName, indexName);
		}
	}
} // End of DDTek.Oracle namespace
