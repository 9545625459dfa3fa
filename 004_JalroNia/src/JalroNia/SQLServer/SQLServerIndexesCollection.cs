/*
 * Produces the index metadata collection for SQL Server from the rows of the sp_statistics system
 * procedure. InitializeCommand builds the one query from the restrictions, and IncludeRow drops
 * rows that name no index. MapRowValues rewrites the remaining columns into schema-table form,
 * turning numeric flags into booleans and codes into text. Several schema columns come from the
 * same reader column, so a change to one conversion must keep the others reading their own source
 * value.
 */
using System;
using System.Data.Common;


using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal class SQLServerIndexesCollection : SQLServerMetaDataCollection
	{
		private const string c_sql = "sp_statistics {0}, {1}, NULL, {2}";

		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Unique, typeof(bool));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Clustered, typeof(bool));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Type, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Collation, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Cardinality, typeof(Int64));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Pages, typeof(int));
		}

		internal override void InitializeCommand()
		{
			String catalog = GetRestriction(0);
			String name = GetRestriction(1);
			String schema = GetRestriction(2);
			CommonCollectionQuery query = CreateSingleQuery();
			// Restriction 2 fills {0}, restriction 0 fills {1} and restriction 1 fills {2}. When
			// restriction 1 is null, the literal N'%' is used instead of calling FormatParameter;
			// it is a pattern that matches any index name.
			query.Command.CommandText = String.Format(c_sql, FormatParameter(schema, false), FormatParameter(catalog, false), name == null ? "N'%'" : FormatParameter(name, false));
		}

		protected override bool IncludeRow(object[] dataValues, CommonCollectionQuery query)
		{
			// Reader column 5 is the source of IndexName. A row with DBNull there names no index
			// and is left out of the collection.
			if (dataValues[5] == DBNull.Value)
			{
				return false;
			}
			return true;
		}

		protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.TableCatalog)] = readerValues[0];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.TableSchema)] = readerValues[1];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.TableName)] = readerValues[2];
			// The result has no separate index schema column, so IndexSchema takes the table's
			// schema from reader column 1.
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.IndexSchema)] = readerValues[1];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.IndexName)] = readerValues[5];
			
			// Reader column 3 holds a non-unique flag, so its sense is inverted: 0 becomes Unique
			// = true, and 1, for example, becomes false. DBNull passes through unchanged.
			object value1 = readerValues[3];
			if (value1 != DBNull.Value)
			{
				if (CommonUtility.ConvertToInt32(value1) == 0)
				{
					value1 = true;
				}
				else
				{
					value1 = false;
				}
			}
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Unique)] = value1;

			// Type and Clustered are both derived from reader column 6. value1 is reloaded from
			// the reader before each test, so the previous string or boolean result never reaches
			// the next comparison.
			value1 = readerValues[6];
			if (value1 != DBNull.Value)
			{
				if (CommonUtility.ConvertToInt32(value1) == ((int)Native.DDSqlIndexType.SQL_INDEX_HASHED))
				{
					value1 = "HASH";
				}
				else
				{
					value1 = "OTHER";
				}
			}
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Type)] = value1;

			value1 = readerValues[6];
			if (value1 != DBNull.Value)
			{
				if (CommonUtility.ConvertToInt32(value1) == ((int)Native.DDSqlIndexType.SQL_INDEX_CLUSTERED))
				{
					value1 = true;
				}
				else
				{
					value1 = false;
				}
			}
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Clustered)] = value1;

			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.OrdinalPosition)] = readerValues[7];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ColumnName)] = readerValues[8];

			value1 = readerValues[9];
			if (value1 != DBNull.Value)
			{
				// Only the codes A and D, compared without regard to case, are rewritten to ASC
				// and DESC. Any other string, or a value that is not a string, is stored as read.
				string sortOrder = value1 as string;
				if (sortOrder != null)
				{
					if (StringComparer.InvariantCultureIgnoreCase.Equals(sortOrder, "A"))
					{
						value1 = "ASC";
					}
					else if (StringComparer.InvariantCultureIgnoreCase.Equals(sortOrder, "D"))
					{
						value1 = "DESC";
					}
				}
			}
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Collation)] = value1;

			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Cardinality)] = readerValues[10];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.Pages)] = readerValues[11];
		}

	} //SQLServerIndexesCollection
} //JalroNia.SQLServer
