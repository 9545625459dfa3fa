/*
 * Lists foreign key columns for Oracle, each paired with the primary key column it refers to.
 * InitializeCommand places four restrictions into the query text. AddSchemaTableColumns defines
 * six result columns in the same order as the query's select list.
 */
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSForeignKeyColumnsCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// FKCOLS is joined to FKCON on constraint name and owner, and the rows are paired by
		/// POSITION. Each foreign key column therefore meets the primary key column at the same
		/// position. ORDINAL comes from FKCOLS.POSITION.
		/// </summary>
		private const string c_sql = "SELECT * FROM ( SELECT " +
			" FKCOLS.OWNER FK_TABLE_SCHEMA," +
			" FKCOLS.TABLE_NAME FK_TABLE_NAME," +
			" FKCOLS.CONSTRAINT_NAME FK_NAME," +
			" FKCOLS.COLUMN_NAME FK_COLUMN_NAME," +
			" FKCOLS.POSITION ORDINAL," +
			" PKCOLS.COLUMN_NAME PK_COLUMN_NAME" +
			" FROM " +
			" ALL_CONS_COLUMNS FKCOLS," +
			" ALL_CONSTRAINTS FKCON," +
			" ALL_CONS_COLUMNS PKCOLS," +
			" ALL_CONSTRAINTS PKCON" +
			" WHERE " +
			" FKCOLS.CONSTRAINT_NAME = FKCON.CONSTRAINT_NAME" +
			" AND FKCOLS.OWNER = FKCON.OWNER" +
			" AND FKCON.CONSTRAINT_TYPE = 'R'" +
			" AND PKCON.CONSTRAINT_TYPE = 'P'" +
			" AND PKCON.CONSTRAINT_NAME = FKCON.R_CONSTRAINT_NAME" +
			" AND PKCON.OWNER = FKCON.R_OWNER" +
			" AND PKCOLS.CONSTRAINT_NAME = PKCON.CONSTRAINT_NAME" +
			" AND PKCOLS.POSITION = FKCOLS.POSITION" +
			" AND PKCOLS.OWNER = PKCON.OWNER) FOREIGN_KEY_COLUMNS " +
			" WHERE " +
			" FK_TABLE_SCHEMA = {0} AND" +
			" FK_TABLE_NAME = {1} AND" +
			" FK_NAME = {2} AND" +
			" FK_COLUMN_NAME = {3}" +
			" ORDER BY FK_TABLE_SCHEMA, FK_TABLE_NAME, FK_NAME, ORDINAL";	

		/// <summary>
		/// The column order follows the select list: FK_TABLE_SCHEMA, FK_TABLE_NAME, FK_NAME,
		/// FK_COLUMN_NAME, ORDINAL, PK_COLUMN_NAME. Only constraints whose referenced constraint
		/// has type 'P' are returned, so a foreign key that refers to a unique key yields no rows.
		/// </summary>
		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ForeignKey, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ReferencedTableColumn, typeof(string));
		}

		/// <summary>
		/// Restrictions 0 to 3 fill {0} to {3} in that order. string.Format inserts each returned
		/// string into the SQL text as it is, so it must already be a valid expression for the
		/// comparison.
		/// </summary>
		internal override void InitializeCommand()
		{
			string fkTableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.FkTableSchema);
			string fkTableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.FkTableName);
			string fkName = GetDefaultRestriction(2, CommonMetaDataColumnNames.FkName);
			string fkColumnName = GetDefaultRestriction(3, CommonMetaDataColumnNames.FkColumnName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, fkTableSchema, fkTableName, fkName, fkColumnName);
		}
	}
} // End of DDTek.Oracle namespace
