/*
 * Lists tables, views and synonyms from ALL_OBJECTS as one table collection, marking those with
 * built-in owners as system objects. InitializeCommand fills table name and type as equalities and
 * the schema as a trailing clause.
 */
using System;
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleTablesCollection.
	/// </summary>
	internal sealed class OracleTablesCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// For owners ending in SYS or equal to SYSTEM, TABLE becomes 'SYSTEM TABLE' and VIEW
        /// becomes 'SYSTEM VIEW'. Synonyms, and objects of all other owners, keep OBJECT_TYPE. So
        /// MDSYS's tables read 'SYSTEM TABLE' while APP's views read 'VIEW'. A PUBLIC owner becomes
        /// a NULL schema.
        /// </summary>
        const string c_sql = ("SELECT * FROM " + 
			"( SELECT " +
			" DECODE (OWNER, 'PUBLIC', NULL, OWNER) TABLE_SCHEMA, " +
			" OBJECT_NAME TABLE_NAME, " +
			" DECODE(SUBSTR(OWNER, -3, 3), 'SYS', DECODE(OBJECT_TYPE,'TABLE','SYSTEM TABLE', 'VIEW', 'SYSTEM VIEW', OBJECT_TYPE), " +
			"DECODE(OWNER, 'SYSTEM', DECODE(OBJECT_TYPE, 'TABLE','SYSTEM TABLE', 'VIEW', 'SYSTEM VIEW', OBJECT_TYPE), OBJECT_TYPE) ) TABLE_TYPE, " + 
			" CREATED DATE_CREATED, " +
			" LAST_DDL_TIME DATE_MODIFIED " +
			"FROM ALL_OBJECTS " +
			"WHERE " +
			" OBJECT_TYPE IN ('SYNONYM', 'TABLE', 'VIEW') AND " +
			" INSTR(OBJECT_NAME, '/') = 0) TABLES WHERE " +
			" TABLE_NAME = {0} AND " +
			" TABLE_TYPE = {1} " + 
			" {2} ORDER BY TABLE_TYPE, TABLE_SCHEMA, TABLE_NAME");

		protected override void AddSchemaTableColumns()
        {
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableType, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateCreated, typeof(DateTime));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateModified, typeof(DateTime));
        }

        internal override void InitializeCommand()
        {
            // The schema uses the clause form since PUBLIC rows have a NULL schema. It fills {2},
            // so the Format arguments run name, type, schema.
            string tableSchema = GetNullableRestrctionClause(0, CommonMetaDataColumnNames.TableSchema);
            string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
            string tableType = GetDefaultRestriction(2, CommonMetaDataColumnNames.TableType);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql, 
				tableName,
				tableType,
				tableSchema);
        }
    }
}
