/*
 * Lists the columns of Oracle indexes from ALL_IND_COLUMNS, one row per indexed column.
 * InitializeCommand fills the query with four restrictions, and AddSchemaTableColumns defines the
 * result columns in select-list order.
 */
using System;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSIndexColumnsCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// DESCEND is turned into a flag, with 'DESC' giving 1 and every other value giving 0. The
		/// four placeholders map in order to schema, table, index and column restrictions.
		/// </summary>
		private const string c_sql = "SELECT * FROM ( SELECT " +
			" TABLE_OWNER TABLE_SCHEMA," +
			" TABLE_NAME," +
			" INDEX_NAME," +
			" COLUMN_NAME," +
			" COLUMN_POSITION ORDINAL_POSITION," +
			" DECODE(DESCEND, 'DESC', 1, 0) IS_DESCENDING" +
			" FROM " +
			" ALL_IND_COLUMNS) INDEXES" +
			" WHERE " +
			" TABLE_SCHEMA = {0} AND" +
			" TABLE_NAME = {1} AND" +
			" INDEX_NAME = {2} AND" +
			" COLUMN_NAME = {3}" +
			" ORDER BY TABLE_SCHEMA, TABLE_NAME, INDEX_NAME, ORDINAL_POSITION";	

		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Index, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			// Ordinal is COLUMN_POSITION within the index, and the query sorts on it last. An
			// index on (A, B DESC) therefore returns A at 1, then B at 2 with IsDescending 1.
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal, typeof(int));
			m_schemaTable.Columns.Add("IsDescending", typeof(Boolean));
		}

		/// <summary>
		/// The order of the restrictions here must match the placeholder order in the query.
		/// string.Format inserts each value into the SQL text unchanged.
		/// </summary>
		internal override void InitializeCommand()
		{
			string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			string indexName = GetDefaultRestriction(2, CommonMetaDataColumnNames.IndexName);
			string columnName = GetDefaultRestriction(3, CommonMetaDataColumnNames.ColumnName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, tableSchema, tableName, indexName, columnName);
		}
	}
} // End of DDTek.Oracle namespace
