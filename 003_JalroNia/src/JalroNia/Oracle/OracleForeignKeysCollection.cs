/*
 * Lists foreign-key column pairs from the Oracle data dictionary as a metadata collection. The
 * result columns come from the shared foreign-key layout. InitializeCommand fills the four
 * restriction slots of the query in this order: primary schema, primary table, foreign schema,
 * foreign table.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
    /// <summary>
    /// Summary description for OracleForeignKeysCollection.
    /// </summary>
    internal sealed class OracleForeignKeysCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// Pairs each referential constraint ('R') with the primary key ('P') it names through
        /// R_OWNER and R_CONSTRAINT_NAME, then matches their columns by POSITION, so a two-column
        /// key yields two rows with ORDINAL 1 and 2. UPDATE_RULE is the constant 'NO ACTION' for
        /// every row, while DELETE_RULE and DEFERRABILITY come from the foreign constraint.
        /// </summary>
        const string c_sql = ("SELECT * FROM " + 
			"( SELECT " + 
			" PK.OWNER PK_TABLE_SCHEMA, " +
			" PK.TABLE_NAME PK_TABLE_NAME, " +
			" PC.COLUMN_NAME PK_COLUMN_NAME, " +
			" FK.OWNER FK_TABLE_SCHEMA, " + 
			" FK.TABLE_NAME FK_TABLE_NAME, " +
			" FC.COLUMN_NAME FK_COLUMN_NAME, " +
			" PC.POSITION ORDINAL, " +
			" 'NO ACTION' UPDATE_RULE, " +
			" FK.DELETE_RULE DELETE_RULE, " +
			" PK.CONSTRAINT_NAME PK_NAME, " +
			" FK.CONSTRAINT_NAME   FK_NAME, " +
			" FK.DEFERRABLE DEFERRABILITY " +
			"FROM " +
			" ALL_CONSTRAINTS PK, " +
			" ALL_CONS_COLUMNS PC, " +
			" ALL_CONSTRAINTS FK, " +
			" ALL_CONS_COLUMNS FC " +
			"WHERE PK.OWNER = PC.OWNER " +
			" AND PK.CONSTRAINT_NAME = PC.CONSTRAINT_NAME " +
			" AND FK.OWNER = FC.OWNER " +
			" AND FK.CONSTRAINT_NAME = FC.CONSTRAINT_NAME " +
			" AND PK.CONSTRAINT_TYPE = 'P' " +
			" AND FK.CONSTRAINT_TYPE = 'R' " +
			" AND PK.CONSTRAINT_NAME = FK.R_CONSTRAINT_NAME " +
			" AND PK.OWNER = FK.R_OWNER " +
			" AND PC.POSITION = FC.POSITION) FOREIGN_KEYS WHERE " +
			" PK_TABLE_SCHEMA = {0} AND " +
			" PK_TABLE_NAME = {1} AND " +
			" FK_TABLE_SCHEMA = {2} AND " +
			" FK_TABLE_NAME = {3} " + 
			"ORDER BY FK_TABLE_SCHEMA, FK_TABLE_NAME");

		protected override void AddSchemaTableColumns()
        {
            AddForeignKeysColumns();
        }

        internal override void InitializeCommand()
        {
            string pkTableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.PkTableSchema);
            string pkTableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.PkTableName);
            string fkTableSchema = GetDefaultRestriction(2, CommonMetaDataColumnNames.FkTableSchema);
            string fkTableName = GetDefaultRestriction(3, CommonMetaDataColumnNames.FkTableName);

			CommonCollectionQuery query = CreateSingleQuery();
			// Each restriction string replaces its placeholder exactly as written, so it forms the
			// whole right-hand side of its comparison in the outer WHERE.
			query.Command.CommandText = string.Format(
				c_sql, 
				pkTableSchema,
				pkTableName,
				fkTableSchema,
				fkTableName);
		}    
	}
}
