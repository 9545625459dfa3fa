/*
 * Builds the primary-key metadata collection for SQL Server by running the sp_pkeys system
 * procedure. AddSchemaTableColumns declares six output columns and InitializeCommand sets the
 * single query's text; this class does not override row mapping.
 */
using System;
using System.Data.Common;


using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal sealed class SQLServerPrimaryKeysCollection : SQLServerMetaDataCollection
	{
		private const string c_sql = "sp_pkeys {0}, {1}, NULL";
		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Ordinal, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkName, typeof(string));
		}

		internal override void InitializeCommand()
		{
			String catalog = GetRestriction(0);
			String name = GetRestriction(1);
			CommonCollectionQuery query = CreateSingleQuery();
			// Restriction 1 fills the first argument and restriction 0 the second. The third
			// argument is always NULL.
			query.Command.CommandText = String.Format(c_sql, FormatParameter(name, false), FormatParameter(catalog, false));
		}
	} //SQLServerPrimaryKeysCollection
} //JalroNia.SQLServer
