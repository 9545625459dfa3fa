/*
 * Builds the foreign-key metadata collection for SQL Server by running the sp_fkeys system
 * procedure and copying its rows into a fixed schema table. AddSchemaTableColumns defines the
 * thirteen output columns, InitializeCommand fills the single query's text from the caller's
 * restrictions, and MapRowValues moves each result row into those columns by position. All three
 * overrides share m_schemaTable. The mapping finds every target slot by column name, so it depends
 * on the names added there and not on their order.
 */
using System;
using System.Data.Common;


using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal class SQLServerForeignKeysCollection : SQLServerMetaDataCollection
	{
		/// <summary>
		/// String.Format fills the placeholders by position. The two NULL arguments are part of the
		/// literal text and never come from restrictions.
		/// </summary>
		private const string c_sql = "sp_fkeys {0}, {1}, NULL, {2}, {3}, NULL";

		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkTableCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkTableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkTableName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkColumnName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkTableCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkTableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkTableName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkColumnName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Ordinal, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.UpdateRule, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DeleteRule, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkName, typeof(string));
		}

		internal override void InitializeCommand()
		{
			String pkCatalog = GetRestriction(0);
			String pkSchema = GetRestriction(1);
			String pkName = GetRestriction(2);
			String fkName = GetRestriction(3);
			CommonCollectionQuery query = CreateSingleQuery();
			// Restrictions are read by index 0 to 3 but placed out of that order: {0} receives
			// restriction 1, {1} restriction 0, {2} restriction 3 and {3} restriction 2, each
			// passed through FormatParameter with false.
			query.Command.CommandText = String.Format(c_sql, FormatParameter(pkSchema, false), FormatParameter(pkCatalog, false), FormatParameter(fkName, false), FormatParameter(pkName, false));
		}

		protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			// Reader columns 0 to 10 map straight across in schema order. If a name were missing
			// from m_schemaTable, IndexOf would return -1 and the assignment would throw.
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.PkTableCatalog)] = readerValues[0];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.PkTableSchema)] = readerValues[1];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.PkTableName)] = readerValues[2];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.PkColumnName)] = readerValues[3];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.FkTableCatalog)] = readerValues[4];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.FkTableSchema)] = readerValues[5];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.FkTableName)] = readerValues[6];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.FkColumnName)] = readerValues[7];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Ordinal)] = readerValues[8];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.UpdateRule)] = readerValues[9];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.DeleteRule)] = readerValues[10];
			// The last two names are read crosswise: PkName takes reader column 12 and FkName
			// takes column 11, because the result row carries the foreign key name before the
			// primary key name.
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.PkName)] = readerValues[12];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.FkName)] = readerValues[11];
		}

	} //SQLServerForeignKeysCollection
} //JalroNia.SQLServer
