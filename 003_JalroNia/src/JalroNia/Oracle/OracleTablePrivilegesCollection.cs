/*
 * Lists table privileges from ALL_TAB_PRIVS using the shared table-privilege column layout,
 * filtered by schema and table name.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleTablePrivilegesCollection.
	/// </summary>
	internal sealed class OracleTablePrivilegesCollection : OracleMetaDataCollection
	{
        /// <summary>
        /// GRANTABLE 'YES' becomes 1 and anything else 0, and tables whose names contain '/' are
        /// left out. ALL_TAB_PRIVS already names its owner column TABLE_SCHEMA, so the outer WHERE
        /// filters on it directly.
        /// </summary>
        const string c_sql =("SELECT * FROM " +
			"( SELECT " +
			" GRANTOR, " +
			" GRANTEE, " +
			" TABLE_SCHEMA, " +
			" TABLE_NAME, " +
			" PRIVILEGE PRIVILEGE_TYPE, " +
			" DECODE(GRANTABLE, 'YES', 1, 0) IS_GRANTABLE " +
			"FROM " +
			" ALL_TAB_PRIVS " +
			"WHERE " +
			" INSTR(TABLE_NAME, '/') = 0) TABLE_PRIVELEGES " +
			"WHERE " +
			" TABLE_SCHEMA = {0} AND " +
			" TABLE_NAME = {1} " + 
			"ORDER BY TABLE_SCHEMA, TABLE_NAME");

		protected override void AddSchemaTableColumns()
        {
            AddTablePrivilegesColumns();
        }

        internal override void InitializeCommand()
        {
            string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
            string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, tableSchema, tableName);
        }
    }
}
