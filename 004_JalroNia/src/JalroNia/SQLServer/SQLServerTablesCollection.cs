/*
 * Builds the table metadata collection for SQL Server by running the sp_tables system procedure,
 * declaring four output columns and setting the single query's text from three restrictions.
 */
using System;
using System.Data.Common;


using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal class SQLServerTablesCollection : SQLServerMetaDataCollection
	{
		private const string c_sql = "sp_tables {0}, {1}, NULL, {2}";

		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableType, typeof(string));
		}

		internal override void InitializeCommand()
		{
			String catalog = GetRestriction(0);
			String schema = GetRestriction(1);
			String tableType = GetRestriction(2);
			if (null != tableType)
			{
				// A supplied table type is upper-cased and wrapped in single quotes before
				// formatting, so view becomes 'VIEW'. Schema and catalog are passed to
				// FormatParameter with true, the type with false; the first argument gets
				// restriction 1 and the second gets restriction 0.
				tableType = "'" + tableType.ToUpperInvariant() + "'";
			}
			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = String.Format(c_sql, FormatParameter(schema, true), FormatParameter(catalog, true), FormatParameter(tableType, false));
		}
	} //SQLServerTablesCollection
} //JalroNia.SQLServer
