/*
 * Lists Oracle foreign key constraints together with the primary key that each one references.
 * InitializeCommand puts three restrictions into the query, and AddSchemaTableColumns gives the
 * six result columns in select-list order.
 */
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSForeignKeysCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// Each referential ('R') constraint is joined to the primary key named by its
		/// R_CONSTRAINT_NAME and R_OWNER, which gives one row per foreign key. A key that
		/// references a unique constraint finds no match and is left out. The filters use aliases,
		/// so they sit outside the subquery.
		/// </summary>
		private const string c_sql = "SELECT * FROM ( SELECT " +
			" FK.OWNER FK_TABLE_SCHEMA," +
			" FK.TABLE_NAME FK_TABLE_NAME," +
			" FK.CONSTRAINT_NAME FK_NAME," +
			" PK.OWNER PK_TABLE_SCHEMA," +
			" PK.TABLE_NAME PK_TABLE_NAME," +
			" PK.CONSTRAINT_NAME PK_NAME" +
			" FROM " +
			" ALL_CONSTRAINTS PK," +
			" ALL_CONSTRAINTS FK" +
			" WHERE " +
			" PK.CONSTRAINT_TYPE = 'P' " +
			" AND FK.CONSTRAINT_TYPE = 'R' " +
			" AND PK.CONSTRAINT_NAME = FK.R_CONSTRAINT_NAME " +
			" AND PK.OWNER = FK.R_OWNER) FOREIGN_KEYS " +
			" WHERE " +
			" FK_TABLE_SCHEMA = {0} AND" +
			" FK_TABLE_NAME = {1} AND" +
			" FK_NAME = {2}" +
			" ORDER BY FK_TABLE_SCHEMA, FK_TABLE_NAME, FK_NAME";	

		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ReferencedTableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ReferencedTableName, typeof(string));
			m_schemaTable.Columns.Add("PrimaryKeyName", typeof(string));
		}

		/// <summary>
		/// Restrictions 0, 1 and 2 fill schema, table and constraint name, in that order.
		/// </summary>
		internal override void InitializeCommand()
		{
			string fkTableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.FkTableSchema);
			string fkTableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.FkTableName);
			string fkName = GetDefaultRestriction(2, CommonMetaDataColumnNames.FkName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, fkTableSchema, fkTableName, fkName);
		}
	}
} // End of DDTek.Oracle namespace
