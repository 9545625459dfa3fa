/*
 * Builds SQL Server column metadata by running the sp_columns system procedure and reshaping each
 * of its rows into a fixed set of common columns. AddSchemaTableColumns defines that set,
 * InitializeCommand composes the procedure call from up to three restrictions, and MapRowValues
 * fills one output row from one reader row. MapRowValues finds every output slot by name through
 * m_schemaTable, so the names it uses must match those added in AddSchemaTableColumns. The SQL
 * Server type parsed from the native type name is resolved once per row and decides which length,
 * precision and date-time fields get values and which get DBNull.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerColumnsCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerColumnsCollection : SQLServerMetaDataCollection
	{
		/// <summary>
		/// The names added here are the ones MapRowValues looks up with IndexOf; a name missing
		/// from this list makes IndexOf return -1, and the write into mappedValues then throws.
		/// </summary>
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.TableCatalog, typeof (String));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.TableSchema, typeof (String));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.TableName, typeof (String));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.ColumnName, typeof (String));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.OrdinalPosition, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.ColumnDefault, typeof (String));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.IsNullable, typeof (Boolean));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.CharacterMaximumLength, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.CharacterOctetLength, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.NumericPrecision, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.NumericPrecisionRadix, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.NumericScale, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.DatetimePrecision, typeof (Int32));
			// DataType is typed Object because MapRowValues stores a System.Type in it.
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.DataType, typeof (Object));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.ProviderGenericType, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.ProviderDefinedType, typeof (Int32));
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.NativeDataType, typeof (String));
		}



		/// <summary>
		/// sp_columns takes the table name before the owner, then the qualifier, passed here as
		/// NULL, then the column name, so the placeholders are table, schema and column in that
		/// order.
		/// </summary>
		private const String c_sql = "sp_columns {0}, {1}, NULL, {2}";

		internal override void InitializeCommand ()
		{
			// Restriction 0 is the schema, 1 the table and 2 the column; the schema ends up in the
			// second slot of the call.
			String tableSchema = GetRestriction (0);
			String tableName = GetRestriction (1);
			String columnName = GetRestriction (2);

			CommonCollectionQuery query = CreateSingleQuery ();
			// Table name and schema are formatted with true and the column name with false as
			// FormatParameter's second argument, so keep each flag with its value if the arguments
			// are reordered.
			query.Command.CommandText = String.Format (c_sql,
				FormatParameter (tableName, true), FormatParameter (tableSchema, true), FormatParameter (columnName, false));
		}



		/// <summary>
		/// These are ordinals into the sp_columns result set. Several share one source: maximum
		/// length reuses the precision column, and datetime precision reuses the scale column.
		/// </summary>
		private const int c_tableCatalog = 0;
		private const int c_tableSchema = 1;
		private const int c_tableName = 2;
		private const int c_columnName = 3;
		/// <summary>
		/// Ordinal position and nullability sit at 16 and 17, beyond the octet length at 15, so the
		/// reader row must carry at least 18 values.
		/// </summary>
		private const int c_ordinalPosition = 16;
		private const int c_columnDefault = 12;
		private const int c_isNullable = 17;
		/// <summary>
		/// The native type name at ordinal 5 is cast straight to String, so it must be a string and
		/// not DBNull.
		/// </summary>
		private const int c_nativeDataType = 5;
		private const int c_characterMaximumLength = 6;
		private const int c_characterOctetLength = 15;
		private const int c_numericPrecision = 6;
		private const int c_numericScale = 8;
		private const int c_datetimePrecision = 8;

		protected override void MapRowValues (Object[] readerValues, Object[] mappedValues, CommonCollectionQuery query)
		{
			// get the native data type name
			String nativeType = (String)readerValues[c_nativeDataType];
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.NativeDataType)] = nativeType;
			// The parsed type feeds the provider-defined, provider-generic and framework type
			// slots and every branch below.
			SQLServerDbType SQLServerTypeInfo = GetSQLServerTypeFromNativeTypeName(nativeType);
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProviderDefinedType)] = SQLServerTypeInfo;
			SQLServerMetaType metaTypeInfo = SQLServerMetaType.GetMetaTypeForType(SQLServerTypeInfo);
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProviderGenericType)] = metaTypeInfo.DbType;
			Type dataType = GetFrameworkTypeFromNativeType (SQLServerTypeInfo);
			mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.DataType)] = dataType;

			// copy over the direct mappings
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.TableCatalog)] = readerValues[c_tableCatalog];
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.TableSchema)] = readerValues[c_tableSchema];
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.TableName)] = readerValues[c_tableName];
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.ColumnName)] = readerValues[c_columnName];
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.OrdinalPosition)] = readerValues[c_ordinalPosition];
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.ColumnDefault)] = readerValues[c_columnDefault];
			// IsNullable is the only direct copy that goes through a conversion, because its
			// output column is Boolean.
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.IsNullable)] = CommonUtility.ConvertToBoolean (readerValues[c_isNullable]);

			// calculate character octet length
			if (SQLServerTypeInfo == SQLServerDbType.Binary || SQLServerTypeInfo == SQLServerDbType.Bit || SQLServerTypeInfo == SQLServerDbType.Char || SQLServerTypeInfo == SQLServerDbType.Image ||
				SQLServerTypeInfo == SQLServerDbType.NChar || SQLServerTypeInfo == SQLServerDbType.NText || SQLServerTypeInfo == SQLServerDbType.NVarChar || SQLServerTypeInfo == SQLServerDbType.Text || SQLServerTypeInfo == SQLServerDbType.VarBinary || SQLServerTypeInfo == SQLServerDbType.VarChar)
			{
				// For these types the maximum length is taken from the precision column and the
				// octet length from the octet length column.
				mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.CharacterMaximumLength)] = readerValues[c_characterMaximumLength];
				mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.CharacterOctetLength)] = readerValues[c_characterOctetLength];
			}
			else
			{
				// Numeric and date-time types land here and get DBNull for both lengths; Bit is in
				// the list above and also in the precision switch, so a bit column gets both a
				// length and precision 1.
				mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.CharacterMaximumLength)] = DBNull.Value;
				mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.CharacterOctetLength)] = DBNull.Value;
			}

			// calculate precision
			Object precision;
			Object radix;
			Object scale;
			// Decimal and Numeric keep the precision the procedure reports, with radix 10; the
			// float and integer types get fixed binary-digit counts with radix 2, e.g. an Int
			// column yields precision 31, radix 2 and the scale read from ordinal 8.
			switch (SQLServerTypeInfo)
			{
			case SQLServerDbType.Decimal:
			case SQLServerDbType.Numeric:
				precision = readerValues [c_numericPrecision];
				radix = 10;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.Float:
				precision = 53;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.Real:
				precision = 24;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.BigInt:
				precision = 63;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.Int:
				precision = 31;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.SmallInt:
				precision = 15;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.TinyInt:
				precision = 7;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			case SQLServerDbType.Bit:
				precision = 1;
				radix = 2;
				scale = readerValues[c_numericScale];
				break;
			// Character, binary, date-time and any other type not listed get DBNull for precision,
			// radix and scale.
			default:
				precision = DBNull.Value;
				radix = DBNull.Value;
				scale = DBNull.Value;
				break;
			}
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.NumericPrecision)] = precision;
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.NumericPrecisionRadix)] = radix;
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.NumericScale)] = scale;

			// Only DateTime and SmallDateTime get a date-time precision, read from ordinal 8, the
			// same ordinal numeric scale uses; every other type gets DBNull.
			if (SQLServerTypeInfo == SQLServerDbType.SmallDateTime || SQLServerTypeInfo == SQLServerDbType.DateTime)
			{
				mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.DatetimePrecision)] = readerValues[c_datetimePrecision];
			}
			else
			{
				mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.DatetimePrecision)] = DBNull.Value;
			}


			return;
		}
	}
}
