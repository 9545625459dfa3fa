/*
 * Lists triggers from ALL_TRIGGERS, keyed by the owner and name of the table they sit on and by
 * trigger name. The trigger's own owner has a separate column, since it can differ from the
 * table's owner. Restrictions 0, 1 and 2 fill the three placeholders in that order.
 */
using System;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	// Triggers shown by design tools
	internal class OracleVSTriggersCollection : OracleMetaDataCollection
	{
		private const string c_sql =
			"SELECT * FROM ( SELECT " +
			" TABLE_OWNER TABLE_SCHEMA, " +
			" TABLE_NAME, " +
			" TRIGGER_NAME, " +
			" OWNER TRIGGER_SCHEMA, " +
			" TRIGGER_TYPE, " +
			" TRIGGERING_EVENT, " +
			" STATUS, " +
			" ACTION_TYPE" +
			" FROM " +
			" ALL_TRIGGERS) TRIGGERS" +
			" WHERE " +
			" TABLE_SCHEMA = {0} AND " +
			" TABLE_NAME = {1} AND " +
			" TRIGGER_NAME = {2}" +
			" ORDER BY TABLE_SCHEMA, TABLE_NAME, TRIGGER_NAME";

		protected override void AddSchemaTableColumns()
		{
			// Schema holds the table owner (TABLE_OWNER) and TriggerSchema holds the trigger
			// owner, following the SELECT list's column order.
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add("TriggerSchema", typeof(string));
			m_schemaTable.Columns.Add("TriggerType", typeof(string));
			m_schemaTable.Columns.Add("TriggeringEvent", typeof(string));
			m_schemaTable.Columns.Add("Status", typeof(string));
			m_schemaTable.Columns.Add("ActionType", typeof(string));
		}

		internal override void InitializeCommand()
		{
			string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			string triggerName = GetDefaultRestriction(2, "TRIGGER_NAME");

			CommonCollectionQuery query = CreateSingleQuery();
			// The values go in as SQL text, not as bound parameters, so each must already be a
			// valid SQL expression.
			query.Command.CommandText = String.Format(c_sql, tableSchema, tableName, triggerName);
		}
	}
}
