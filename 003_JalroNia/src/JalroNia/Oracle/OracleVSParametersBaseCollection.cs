/*
 * Turns each row of a procedure-argument query into a schema-table row and adds four type columns
 * derived from the native type. InitializeCommand fills the derived class's m_sql with three
 * restriction values and uses it as the single query's text. MapRowValues then copies each reader
 * row by index, except for DATA_TYPE, which also yields the user, provider, DbType and framework
 * types.
 */
using System;
using System.Data;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	// Base for the procedure parameter collections shown by design tools. Derived classes
	// supply the query text in m_sql.
	internal class OracleVSParametersBaseCollection : OracleMetaDataCollection
	{
		// Query with placeholders for schema, procedure name and parameter name
		protected string m_sql;

		/// <summary>
		/// MapRowValues copies the query's nine columns into the first nine by index, so their
		/// order must match the SELECT list. The last four have no query column and are filled only
		/// from DATA_TYPE.
		/// </summary>
		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Procedure, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Ordinal, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Direction, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.NativeDataType, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Length, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Precision, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Scale, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.UserDataType, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDataType, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.ProviderDbType, typeof(int));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.FrameworkDataType, typeof(string));
		}

		internal override void InitializeCommand()
		{
			string procedureSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.ProcedureSchema);
			string procedureName = GetDefaultRestriction(1, CommonMetaDataColumnNames.ProcedureName);
			string parameterName = GetDefaultRestriction(2, CommonMetaDataColumnNames.ParameterName);

			CommonCollectionQuery query = CreateSingleQuery();
			// The values are spliced in as SQL text rather than bound, so each must already be a
			// valid SQL expression. Restriction 0 fills {0} (schema), 1 fills {1} (procedure) and
			// 2 fills {2} (parameter).
			query.Command.CommandText = String.Format(m_sql, procedureSchema, procedureName, parameterName);
		}

		protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			int dataTypeOrdinal = m_dataReader.GetOrdinal("DATA_TYPE");
			bool hasTimestampWithTZ = false;

			for (int index = 0; index < readerValues.Length; index++)
			{
				if (index != dataTypeOrdinal)
				{
					mappedValues[index] = readerValues[index];
					continue;
				}

				// Translate the native type into the user, provider and framework types
				string nativeType = OracleMetaDataCollection.FixNativeTypeName((string) readerValues[dataTypeOrdinal]);
				mappedValues[index] = nativeType;

				OracleDbType providerType = OracleMetaDataCollection.GetOracleTypeFromNativeType(nativeType);
				OracleMetaType metaType = OracleMetaType.GetMetaTypeForType(providerType);
				string frameworkType = OracleMetaDataCollection.GetFrameworkTypeFromNativeType(providerType).ToString();

				mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.UserDataType)] = nativeType;
				mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.ProviderDataType)] = providerType;
				mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.ProviderDbType)] = metaType.DbType;
				mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.FrameworkDataType)] = frameworkType;

				// Only a flag is set here. DATA_LENGTH comes after DATA_TYPE in the row, so a
				// length written now would be overwritten when the loop copies that later column.
				if (providerType == OracleDbType.TimestampWithTZ)
					hasTimestampWithTZ = true;
			}

			// Timestamps with time zone are reported with a fixed length
			if (hasTimestampWithTZ)
				mappedValues[m_schemaTable.Columns.IndexOf(CommonVSMetaDataColumnNames.Length)] = 50;
		}
	}
}
