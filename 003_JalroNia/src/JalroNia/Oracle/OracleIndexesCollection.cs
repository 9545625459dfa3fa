/*
 * Lists index columns of Oracle tables, one row per column of each index, by joining ALL_INDEXES
 * to ALL_IND_COLUMNS. AddSchemaTableColumns declares the result columns in the same order as the
 * SELECT list. InitializeCommand places the schema, index-name and table-name restrictions into
 * the query.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleIndexesCollection.
	/// </summary>
	internal sealed class OracleIndexesCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// UNIQUENESS 'UNIQUE' becomes 1 and anything else 0, which feeds the bool Unique column.
        /// AUTO_UPDATE, NULL_COLLATION and COLLATION are constants, so every row reports 1, 'HIGH'
        /// and 'ASC' whatever the index. The join matches both the index owner and name and the
        /// table owner and name.
        /// </summary>
        const string c_sql = ("SELECT * FROM " +
			"( SELECT " +
			" IDX.TABLE_OWNER TABLE_SCHEMA, " +
			" IDX.TABLE_NAME TABLE_NAME, " +
			" IDX.OWNER INDEX_SCHEMA, " +
			" IDX.INDEX_NAME INDEX_NAME, " +
			" DECODE(IDX.UNIQUENESS, 'UNIQUE', 1, 0) UNIQUE_, " +
			" IDX.INITIAL_EXTENT INITIAL_SIZE, " +
			" 1 AUTO_UPDATE, " +
			" 'HIGH' NULL_COLLATION, " +
			" COL.COLUMN_POSITION ORDINAL_POSITION, " +
			" COL.COLUMN_NAME COLUMN_NAME, " +
			" 'ASC' COLLATION " +
			"FROM " +
			" ALL_INDEXES IDX, " +
			" ALL_IND_COLUMNS COL " +
			"WHERE " +
			" IDX.OWNER = COL.INDEX_OWNER AND " +
			" IDX.INDEX_NAME  = COL.INDEX_NAME AND  " +
			" IDX.TABLE_OWNER = COL.TABLE_OWNER AND " +
			" IDX.TABLE_NAME  = COL.TABLE_NAME) INDEXES " +
			"WHERE " + 
			" TABLE_SCHEMA = {0} AND " +
			" INDEX_NAME = {1} AND " + 
			" TABLE_NAME = {2} " +
			"ORDER BY TABLE_SCHEMA, INDEX_NAME, TABLE_NAME");

		/// <summary>
		/// Eleven columns, matching the eleven SELECT items by position. INITIAL_SIZE and
		/// ORDINAL_POSITION are typed int and the flags are typed bool.
		/// </summary>
		protected override void AddSchemaTableColumns()
        {
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexSchema, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Unique, typeof(bool));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.InitialSize, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.AutoUpdate, typeof(bool));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NullCollation, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Collation, typeof(string));
        }    

        internal override void InitializeCommand()
        {
            // The restriction positions are 0 for schema, 1 for index name and 2 for table name,
            // which is also the order of {0}, {1} and {2} in the query. Reordering one side means
            // changing c_sql to match.
            string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
            string indexName = GetDefaultRestriction(1, CommonMetaDataColumnNames.IndexName);
            string tableName = GetDefaultRestriction(2, CommonMetaDataColumnNames.TableName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql, 
				tableSchema,
				indexName,
				tableName);
        }    
    }
}
