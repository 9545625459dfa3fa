/*
 * Lists the tables visible in ALL_OBJECTS with their owner, name, a derived type, and creation and
 * last DDL times. The DECODE marks each owner in its fixed list as SYSTEM and every other owner as
 * USER. Because the type is computed in the inner select, the third restriction can filter on it
 * in the outer WHERE.
 */
using System;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	// Tables shown by design tools, with system owners reported as SYSTEM tables
	internal sealed class OracleVSTablesCollection : OracleMetaDataCollection
	{
		private const string c_sql =
			"SELECT * FROM ( SELECT " +
			" OWNER TABLE_SCHEMA, " +
			" OBJECT_NAME TABLE_NAME, " +
			" DECODE(OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'USER') TABLE_TYPE, " +
			" CREATED DATE_CREATED, " +
			" LAST_DDL_TIME DATE_MODIFIED" +
			" FROM " +
			" ALL_OBJECTS" +
			" WHERE " +
			" OBJECT_TYPE = 'TABLE') TABLES" +
			" WHERE " +
			" TABLE_SCHEMA = {0} AND " +
			" TABLE_NAME = {1} AND " +
			" TABLE_TYPE = {2}" +
			" ORDER BY TABLE_SCHEMA, TABLE_NAME";

		/// <summary>
		/// The order matches the SELECT list: CREATED fills Created and LAST_DDL_TIME fills
		/// Modified.
		/// </summary>
		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type, typeof(string));
			m_schemaTable.Columns.Add("Created", typeof(DateTime));
			m_schemaTable.Columns.Add("Modified", typeof(DateTime));
		}

		internal override void InitializeCommand()
		{
			string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			string tableType = GetDefaultRestriction(2, CommonMetaDataColumnNames.TableType);

			CommonCollectionQuery query = CreateSingleQuery();
			// The restrictions are inserted as SQL text in the order schema, name, type.
			query.Command.CommandText = String.Format(c_sql, tableSchema, tableName, tableType);
		}
	}
}
