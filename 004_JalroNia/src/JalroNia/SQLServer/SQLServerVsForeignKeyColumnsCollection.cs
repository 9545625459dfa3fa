/*
 * Lists the columns of foreign keys defined on one table, in the VS naming, by calling sp_fkeys
 * with that table on the foreign-key side. InitializeCommand passes restrictions 0 and 1 to the
 * procedure, IncludeRow applies restrictions 2 and 3 to each returned row, and MapRowValues keeps
 * the foreign-key side of the row plus the referenced column name.
 */
using System;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerVsForeignKeyColumnsCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerVsForeignKeyColumnsCollection : SQLServerMetaDataCollection
	{
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Catalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Schema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Table, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ForeignKey, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Name, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Ordinal, typeof (Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ReferencedTableColumn, typeof (String));
		}



		/// <summary>
		/// Only fktable_name and fktable_owner are given, so the primary-key side and both
		/// qualifiers stay unrestricted.
		/// </summary>
		private const String c_sql = "sp_fkeys null, null, null, {0}, {1}, null";

		internal override void InitializeCommand ()
		{
			String tableSchema = GetRestriction (0);
			String tableName = GetRestriction (1);
			CommonCollectionQuery query = CreateSingleQuery ();
			// The table name fills the first placeholder and the schema the second, matching the
			// procedure's name-then-owner order.
			query.Command.CommandText = String.Format (c_sql, FormatParameter (tableName, false), FormatParameter (tableSchema, false));
		}

		/// <summary>
		/// Restriction 2, the key name, decides alone when set, so restriction 3 is then ignored:
		/// with 2 = 'FK_A' and 3 = 'Id', every column of FK_A is kept whatever it references.
		/// </summary>
		protected override bool IncludeRow (object[] dataValues, CommonCollectionQuery query)
		{
			// test for exact match to the foreign key name
			if (GetRestriction (2) != null)
			{
				// Ordinal 11 is FK_NAME; the comparison ignores case.
				if (String.Compare ((String)dataValues[11], GetRestriction (2), true, CultureInfo.InvariantCulture) == 0)
				{
					return true;
				}
				return false;
			}

			// test for exact match to the referenced column
			if (GetRestriction (3) != null)
			{
				// Ordinal 3 is PKCOLUMN_NAME, the referenced column.
				if (String.Compare ((String)dataValues[3], GetRestriction (3), true, CultureInfo.InvariantCulture) == 0)
				{
					return true;
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Ordinals 4 to 7 are the foreign-key qualifier, owner, table and column, and 8 is
		/// KEY_SEQ, the column's position within the key.
		/// </summary>
		protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			// direct mapping of the values requested
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Catalog)] = readerValues[4];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Schema)] = readerValues[5];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Table)] = readerValues[6];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.ForeignKey)] = readerValues[11];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Name)] = readerValues[7];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Ordinal)] = readerValues[8];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.ReferencedTableColumn)] = readerValues[3];
		}
	}
}
