/*
 * Lists Oracle views with their type, check option and updatability flags, and their dates. The
 * query joins ALL_VIEWS to ALL_OBJECTS for the dates and outer-joins ALL_CONSTRAINTS for the
 * flags. InitializeCommand fills three restrictions, and AddSchemaTableColumns defines seven
 * columns in select-list order.
 */
using System;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSViewsCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// The (+) outer joins keep views that have no constraint. For those, CON.CONSTRAINT_TYPE
		/// is NULL, so CHECK_OPTION is 0 and IS_UPDATABLE is 1. A 'V' constraint sets CHECK_OPTION
		/// to 1, and an 'O' constraint sets IS_UPDATABLE to 0. There is no grouping, so a view with
		/// several constraint rows appears once for each.
		/// </summary>
		private const string c_sql = "SELECT * FROM (SELECT " +
			"VIW.OWNER TABLE_SCHEMA," +
			"VIW.VIEW_NAME TABLE_NAME," +
			"DECODE(VIW.OWNER, " +
			"'SYS', 'SYSTEM', " +
			"'SYSTEM', 'SYSTEM', " +
			"'SYSMAN', 'SYSTEM', " +
			"'CTXSYS', 'SYSTEM', " +
			"'MDSYS', 'SYSTEM', " +
			"'OLAPSYS', 'SYSTEM', " +
			"'ORDSYS', 'SYSTEM', " +
			"'OUTLN', 'SYSTEM', " +
			"'WKSYS', 'SYSTEM', " +
			"'WMSYS', 'SYSTEM', " +
			"'XDB', 'SYSTEM', " +
			"'ORDPLUGINS', 'SYSTEM', " +
			"'DBSNMP', 'SYSTEM', " +
			"'EXFSYS', 'SYSTEM', " +
			"'TSMSYS', 'SYSTEM', " +
			"'USER') TABLE_TYPE," +
			"DECODE(CON.CONSTRAINT_TYPE, 'V', 1, 0) CHECK_OPTION," +
			"DECODE(CON.CONSTRAINT_TYPE, 'O', 0, 1) IS_UPDATABLE," +
			"OBJ.CREATED DATE_CREATED," +
			"OBJ.LAST_DDL_TIME DATE_MODIFIED " +
			"FROM " +
			"ALL_OBJECTS OBJ," +
			"ALL_VIEWS VIW," +
			"ALL_CONSTRAINTS CON " +
			"WHERE " +
			"VIW.OWNER = CON.OWNER(+) " +
			"AND " +
			"VIW.OWNER = OBJ.OWNER " +
			"AND " +
			"VIW.VIEW_NAME = CON.TABLE_NAME(+) " +
			"AND " +
			"VIW.VIEW_NAME = OBJ.OBJECT_NAME " +
			"AND " +
			"OBJ.OBJECT_TYPE = 'VIEW' " +
			") VIEWS " +
			"WHERE " +
			"TABLE_SCHEMA = {0} " +
			"AND " +
			"TABLE_NAME = {1} " +
			"AND " +
			"TABLE_TYPE = {2} " +
			"ORDER BY TABLE_SCHEMA, TABLE_NAME";

		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type, typeof(string));
			m_schemaTable.Columns.Add("CheckOption", typeof(Boolean));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.IsUpdatable, typeof(Boolean));
			m_schemaTable.Columns.Add("Created", typeof(DateTime));
			m_schemaTable.Columns.Add("Modified", typeof(DateTime));
		}

		/// <summary>
		/// Restrictions 0 to 2 fill schema, view name and the SYSTEM or USER type.
		/// </summary>
		internal override void InitializeCommand()
		{
			string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			string tableType = GetDefaultRestriction(2, CommonMetaDataColumnNames.TableType);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, tableSchema, tableName, tableType);
		}
	}
} // End of DDTek.Oracle namespace
