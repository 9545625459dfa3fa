/*
 * Builds Oracle column metadata. InitializeCommand fills one query over ALL_TAB_COLUMNS with three
 * restrictions, AddSchemaTableColumns defines the result table in m_schemaTable, and MapRowValues
 * turns each reader row into a result row. The first nine result columns take the query's nine
 * values by position. The last four are derived from DATA_TYPE alone.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{

	internal sealed class OracleVSColumnsCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// The outer WHERE filters on aliases from the inner select, which Oracle allows only
		/// outside the subquery that defines them. Precision and scale are fixed per type.
		/// NUMBER(10,2) gives 10 and 2, and a NUMBER with no declared precision gives precision 38.
		/// FLOAT gives 38 and 127, and any type not named gives 0 for both. IS_NULLABLE is 0 only
		/// for 'N'.
		/// </summary>
		private const string c_sql = "SELECT * FROM ( SELECT " +
			" OWNER TABLE_SCHEMA," +
			" TABLE_NAME," +
			" COLUMN_NAME," +
			" COLUMN_ID ORDINAL_POSITION," +
			" DECODE(NULLABLE, 'N', 0, 1) IS_NULLABLE," +
			" DATA_TYPE," +
			" DATA_LENGTH," +
			" DECODE(DATA_TYPE, 'BINARY_DOUBLE', 15, 'BINARY_FLOAT', 7, 'FLOAT', 38, 'NUMBER', NVL(DATA_PRECISION, 38), 0) NUMERIC_PRECISION," +
			" DECODE(DATA_TYPE, 'NUMBER', DATA_SCALE, 'FLOAT', 127, 0) NUMERIC_SCALE" +
			" FROM ALL_TAB_COLUMNS) COLUMNS " +
			" WHERE " +
			" TABLE_SCHEMA = {0} AND" +
			" TABLE_NAME = {1} AND" +
			" COLUMN_NAME = {2} " +
			" ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";

		/// <summary>
		/// The first nine columns must stay in select-list order, because MapRowValues copies
		/// reader value i into slot i. The last four have no query column and are written by name.
		/// </summary>
		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Table, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Nullable, typeof(Boolean));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.NativeDataType, typeof(String));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Length, typeof(Int32));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Precision, typeof(Int32));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Scale, typeof(Int32));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.UserDataType, typeof(String));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDataType, typeof(Int32));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDbType, typeof(Int32));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.FrameworkDataType, typeof(String));
		}

		/// <summary>
		/// Restrictions 0, 1 and 2 fill {0}, {1} and {2} in that order. string.Format inserts each
		/// value into the SQL text unchanged.
		/// </summary>
		internal override void InitializeCommand()
		{
			string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			string columnName = GetDefaultRestriction(2, CommonMetaDataColumnNames.ColumnName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, tableSchema, tableName, columnName);
		}

		override protected void MapRowValues(object[] readerValues, 
			object[] mappedValues, 
			CommonCollectionQuery query) 
		{
			int length = readerValues.Length;
			// The ordinal is looked up by name, so it follows the select list if that list is
			// reordered.
			int indexDataType = m_dataReader.GetOrdinal("DATA_TYPE");
			bool hasTimeStampWithTz = false;

			for(int i = 0; i < length; i++)
			{
				if(i == indexDataType)
				{
					string dataType = (string)readerValues[indexDataType];
					// The normalized name is written to the native type column here and to
					// UserDataType below. It is also the input for the provider, DbType and
					// framework type lookups.
					dataType = FixNativeTypeName(dataType);
					mappedValues[i] = dataType;

					OracleDbType providerDataType = GetOracleTypeFromNativeType(dataType);
					OracleMetaType metaType = OracleMetaType.GetMetaTypeForType(providerDataType);
					string frameworkDataType = (GetFrameworkTypeFromNativeType(providerDataType)).ToString();

					mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.UserDataType)] = dataType;
					mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.ProviderDataType)] = providerDataType;
					mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.ProviderDbType)] = metaType.DbType;
					mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.FrameworkDataType)] = frameworkDataType;

					if(providerDataType == OracleDbType.TimestampWithTZ)
					{
						hasTimeStampWithTz = true;
					}
				 }
				else
				{
					mappedValues[i] = readerValues[i];
				}
			}

			// This is set after the loop because DATA_LENGTH follows DATA_TYPE in the select list,
			// so a length set inside the branch would be overwritten when the loop copied
			// DATA_LENGTH. A time stamp with time zone column therefore always reports 50.
			if(hasTimeStampWithTz)
			{
				mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.Length)] = 50;
			}
		}
	}
} // End of DDTek.Oracle namespace
