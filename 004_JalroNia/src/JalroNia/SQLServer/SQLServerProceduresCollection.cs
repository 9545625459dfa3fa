/*
 * Lists stored routines for SQL Server by querying INFORMATION_SCHEMA.ROUTINES instead of a system
 * procedure. The session's ThrottleCollectionsData option is read both when the schema columns are
 * added and when the query is chosen. Because of this, the definition column exists in the table
 * exactly when the selected query returns it. Restrictions that are not supplied become
 * self-comparisons, so one query text serves every combination of restrictions.
 */
using System;
using System.Data.Common;


using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal sealed class SQLServerProceduresCollection : SQLServerMetaDataCollection
	{
		/// <summary>
		/// The two queries differ only in whether ROUTINE_DEFINITION is selected as
		/// PROCEDURE_DEFINITION; their filters and ordering are identical.
		/// </summary>
		private const string c_sqlThrottled = "SELECT ROUTINE_CATALOG AS [PROCEDURE_CATALOG], ROUTINE_SCHEMA AS [PROCEDURE_SCHEMA], ROUTINE_NAME AS [PROCEDURE_NAME], ROUTINE_TYPE AS [PROCEDURE_TYPE] FROM (select ROUTINE_CATALOG, ROUTINE_SCHEMA, ROUTINE_NAME, ROUTINE_TYPE from INFORMATION_SCHEMA.ROUTINES) AS [Procedures] WHERE [ROUTINE_SCHEMA] = {0} AND [ROUTINE_NAME] = {1} AND [ROUTINE_TYPE] = {2} ORDER BY [ROUTINE_CATALOG] ASC,[ROUTINE_SCHEMA] ASC,[ROUTINE_NAME] ASC";
		private const string c_sqlUnthrottled = "SELECT ROUTINE_CATALOG AS [PROCEDURE_CATALOG], ROUTINE_SCHEMA AS [PROCEDURE_SCHEMA], ROUTINE_NAME AS [PROCEDURE_NAME], ROUTINE_TYPE AS [PROCEDURE_TYPE], ROUTINE_DEFINITION AS [PROCEDURE_DEFINITION] FROM (select ROUTINE_CATALOG, ROUTINE_SCHEMA, ROUTINE_NAME, ROUTINE_TYPE, ROUTINE_DEFINITION from INFORMATION_SCHEMA.ROUTINES) AS [Procedures] WHERE [ROUTINE_SCHEMA] = {0} AND [ROUTINE_NAME] = {1} AND [ROUTINE_TYPE] = {2} ORDER BY [ROUTINE_CATALOG] ASC,[ROUTINE_SCHEMA] ASC,[ROUTINE_NAME] ASC";

		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureType, typeof(string));

			if (!m_session.Options.ThrottleCollectionsData)
			{
				m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureDefinition, typeof(string));
			}
		}

		internal override void InitializeCommand()
		{
			String schema = GetRestrictionLiteral(0, "ROUTINE_SCHEMA");
			String name = GetRestrictionLiteral(1, "ROUTINE_NAME");
			String procedureType = GetRestrictionLiteral(2, "ROUTINE_TYPE");
			CommonCollectionQuery query = CreateSingleQuery();

			String sql;
			if (m_session.Options.ThrottleCollectionsData)
			{
				sql = c_sqlThrottled;
			}
			else
			{
				sql = c_sqlUnthrottled;
			}

			query.Command.CommandText = String.Format(sql, schema, name, procedureType);
		}

		private String GetRestrictionLiteral(int index, String columnName)
		{
			String value = GetRestriction(index);
			// A null restriction yields the bare column name, so the filter becomes, for example,
			// [ROUTINE_NAME] = ROUTINE_NAME. That comparison holds for every row whose value is
			// not NULL.
			return value == null ? columnName : FormatParameter(value, false);
		}
	} //SQLServerProceduresCollection
} //JalroNia.SQLServer
