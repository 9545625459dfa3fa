/*
 * Lists the primary key and unique constraints of Oracle tables from ALL_CONSTRAINTS, filtered by
 * three restrictions placed into the query text.
 */
using System;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSUniqueKeysCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// Only constraint types 'P' and 'U' are read. The constraint name is exposed as
		/// INDEX_NAME, and IS_PRIMARY is 1 for 'P' and 0 for 'U'.
		/// </summary>
		private const string c_sql = "SELECT * FROM ( SELECT " +
			" OWNER TABLE_SCHEMA," +
			" TABLE_NAME," +
			" CONSTRAINT_NAME INDEX_NAME," +
			" DECODE(CONSTRAINT_TYPE, 'P', 1, 0) IS_PRIMARY" +
			" FROM " +
			" ALL_CONSTRAINTS" +
			" WHERE " +
			" CONSTRAINT_TYPE IN ('P', 'U')) UNIQUE_INDEXES " +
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
			m_schemaTable.Columns.Add("IsPrimary", typeof(Boolean));
		}

		/// <summary>
		/// Restriction 2 is requested under the IndexName name, but it is compared with the
		/// constraint name aliased as INDEX_NAME.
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
