/*
 * Lists primary-key columns per table by joining ALL_CONSTRAINTS of type 'P' to ALL_CONS_COLUMNS
 * on owner, table and constraint name. The shared primary-key column layout is used, and
 * InitializeCommand fills the schema and table restrictions.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OraclePrimaryKeysCollection.
	/// </summary>
	internal sealed class OraclePrimaryKeysCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// Produces one row per key column. ORDINAL is the column's POSITION within the key, so a
        /// key on (A, B) gives rows with ORDINAL 1 and 2, both carrying the constraint name as
        /// PKNAME.
        /// </summary>
        const string c_sql = ("SELECT * FROM " + 
			"( SELECT " + 
			" AC.OWNER TABLE_SCHEMA, " +
			" AC.TABLE_NAME TABLE_NAME, " +
			" ACC.COLUMN_NAME COLUMN_NAME, " +
			" ACC.POSITION ORDINAL, " +
			" ACC.CONSTRAINT_NAME PKNAME " +
			"FROM " +
			" ALL_CONSTRAINTS AC, " +
			" ALL_CONS_COLUMNS ACC " +
			"WHERE " +
			" AC.OWNER = ACC.OWNER AND " +
			" AC.TABLE_NAME = ACC.TABLE_NAME AND " +
			" AC.CONSTRAINT_TYPE = 'P' AND " +
			" AC.CONSTRAINT_NAME = ACC.CONSTRAINT_NAME) PRIMARY_KEYS " +
			"WHERE " +
			" TABLE_SCHEMA = {0} AND " +
			" TABLE_NAME = {1} " + 
			"ORDER BY TABLE_SCHEMA, TABLE_NAME");

		protected override void AddSchemaTableColumns()
        {
            AddPrimaryKeysColumns();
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
