/*
 * Produces the procedure-parameter metadata collection for SQL Server from the rows of the
 * sp_sproc_columns system procedure. InitializeCommand sets the one query from three restrictions.
 * MapRowValues reads each result row through the named column-index constants and turns the native
 * type name into provider, generic and framework types before it copies names and positions. The
 * provider type found first also decides how the numeric precision, radix and scale columns are
 * filled, so type resolution has to come before that switch.
 */
using System;
using System.Data;
using System.Data.Common;


using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal sealed class SQLServerProcedureParametersCollection : SQLServerMetaDataCollection
	{
		private const string c_sql = "sp_sproc_columns {0}, {1}, NULL, {2}";

		// Result columns.
		private const int c_procedureCatalog = 0; //PROCEDURE_QUALIFIER
		/// <summary>
		/// Each constant is a position in the reader row, not in the schema table, and the
		/// constants are not in ascending order: ordinal position and nullability sit at 17 and 18,
		/// after the buffer length at 16.
		/// </summary>
		private const int c_procedureSchema = 1; //PROCEDURE_OWNER

		private const int c_procedureName = 2; //PROCEDURE_NAME
		private const int c_parameterName = 3; //COLUMN_NAME
		private const int c_ordinalPosition = 17; //PPORDINAL
		private const int c_parameterType = 4; //COLUMN_TYPE
		private const int c_isNullable = 18; //NULLABLE
		private const int c_characterOctetLength = 16; //BUFFERLENGTH
		private const int c_nativeDataType = 6; //TYPE_NAME

		private const int c_numericPrecision = 7; //PRECISION

		private const int c_numericScale = 9; //SCALE

		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureCatalog, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterType, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(bool));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(object));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(string));
		}

		internal override void InitializeCommand()
		{
			String catalog = GetRestriction(0);
			String schema = GetRestriction(1);
			String name = GetRestriction(2);
			CommonCollectionQuery query = CreateSingleQuery();
			// The first argument takes restriction 1, the second takes restriction 0 and the
			// fourth takes restriction 2. The third stays NULL.
			query.Command.CommandText = String.Format(c_sql, FormatParameter(schema, false), FormatParameter(catalog, false), FormatParameter(name, false));
		}

		protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			// Map specifics first because they may be needed for subsequent mappings.

			// Native type
			String nativeType = (String)readerValues[c_nativeDataType];
			// The native type name from column 6 is stored as read and is the input for the
			// provider type lookup that follows.
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.NativeDataType)] = nativeType;

			// Provider defined type
			SQLServerDbType providerType = GetSQLServerTypeFromNativeTypeName(nativeType);
			// providerType is kept in a local because the numeric switch further down branches on
			// it. The generic type stored next is metaType.DbType for this same provider type.
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProviderDefinedType)] = providerType;

			SQLServerMetaType metaType = SQLServerMetaType.GetMetaTypeForType(providerType);

			// Provider generic type
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProviderGenericType)] = metaType.DbType;

			// Data type
			Type dataType = GetFrameworkTypeFromNativeType(providerType);
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.DataType)] = dataType;

			// Procedure catalog
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProcedureCatalog)] = readerValues[c_procedureCatalog];

			// Procedure schema
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProcedureSchema)] = readerValues[c_procedureSchema];

			// Procedure name
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProcedureName)] = readerValues[c_procedureName];

			// Parameter name
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ParameterName)] = readerValues[c_parameterName];

			// Parameter type
			String parameterType;
			// The cast is an unboxing conversion, so column 4 must arrive as a boxed Int16. Code 1
			// maps to INPUT, codes 2 and 4 to INPUTOUTPUT and code 5 to RETURNVALUE. Code 3 and
			// any other value become UNKNOWN.
			switch ((Int16)readerValues[c_parameterType])
			{
				case 1:
					parameterType = "INPUT";
					break;
				case 2:
				case 4:
					parameterType = "INPUTOUTPUT";
					break;
				case 5:
					parameterType = "RETURNVALUE";
					break;
				default:
					parameterType = "UNKNOWN";
					break;
			}
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ParameterType)] = parameterType;

			// Ordinal position
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.OrdinalPosition)] = readerValues[c_ordinalPosition];

			// Is nullable
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.IsNullable)] = CommonUtility.ConvertToBoolean(readerValues[c_isNullable]);

			// Character octet length
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.CharacterOctetLength)] = readerValues[c_characterOctetLength];

			// Numeric precision,
			// Numeric precision radix and
			// Numeric scale
			object numericPrecision, numericPrecisionRadix, numericScale;
			// Decimal and Numeric take precision and scale from the row, with radix 10. The
			// fixed-size types listed after them get a constant binary precision with radix 2, but
			// they still read scale from column 9.
			switch (providerType)
			{
				case (SQLServerDbType.Decimal):
				case (SQLServerDbType.Numeric):
					numericPrecision = readerValues[c_numericPrecision];
					numericPrecisionRadix = 10;
					numericScale = readerValues[c_numericScale];
					break;
				case (SQLServerDbType.Float):
					// A Float parameter, for example, always gets precision 53 and radix 2,
					// whatever column 7 reports.
					numericPrecision = 53;
					numericPrecisionRadix = 2;
					numericScale = readerValues[c_numericScale];
					break;
				case (SQLServerDbType.Real):
					numericPrecision = 24;
					numericPrecisionRadix = 2;
					numericScale = readerValues[c_numericScale];
					break;
				case (SQLServerDbType.Int):
					numericPrecision = 31;
					numericPrecisionRadix = 2;
					numericScale = readerValues[c_numericScale];
					break;
				case (SQLServerDbType.SmallInt):
					numericPrecision = 15;
					numericPrecisionRadix = 2;
					numericScale = readerValues[c_numericScale];
					break;
				case (SQLServerDbType.TinyInt):
					numericPrecision = 7;
					numericPrecisionRadix = 2;
					numericScale = readerValues[c_numericScale];
					break;
				case (SQLServerDbType.Bit):
					numericPrecision = 1;
					numericPrecisionRadix = 2;
					numericScale = readerValues[c_numericScale];
					break;
				default:
					// Any provider type not listed leaves all three numeric columns DBNull, even
					// when the row reports a precision.
					numericPrecision = numericPrecisionRadix = numericScale = DBNull.Value;
					break;
			}
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.NumericPrecision)] = numericPrecision;
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.NumericPrecisionRadix)] = numericPrecisionRadix;
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.NumericScale)] = numericScale;
		}
	} //SQLServerProcedureParametersCollection
} //JalroNia.SQLServer
