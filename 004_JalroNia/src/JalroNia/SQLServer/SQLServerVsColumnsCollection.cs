/*
 * Builds column metadata in the VS naming by querying INFORMATION_SCHEMA.COLUMNS and turning each
 * row into length, precision and scale values chosen by type. InitializeCommand places one value
 * per restriction into the WHERE clause. MapRowValues first derives the provider and framework
 * types from the DATA_TYPE string, then copies the direct fields and fills length, precision and
 * scale from that type. The reader ordinals used in MapRowValues follow the select list in c_sql,
 * so the two must change together.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerVsColumnsCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerVsColumnsCollection : SQLServerMetaDataCollection
	{
		/// <summary>
		/// MapRowValues looks each of these names up with IndexOf, so adding, renaming or dropping
		/// one here must be matched there.
		/// </summary>
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Catalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Schema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Table, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Name, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Ordinal, typeof (System.Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Nullable, typeof (System.Boolean));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.NativeDataType, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Length, typeof (Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Precision, typeof (Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Scale, typeof (Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.UserDataType, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ProviderDataType, typeof (Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.ProviderDbType, typeof (Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.FrameworkDataType, typeof (String));
		}



		/// <summary>
		/// MapRowValues reads the select list by position, 0 to 9, so reordering or adding columns
		/// here shifts those ordinals; ordering by ORDINAL_POSITION keeps each table's columns in
		/// definition order.
		/// </summary>
		private const String c_sql =
			"select TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, " +
			" ORDINAL_POSITION, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE " +
			"from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = {0} and TABLE_NAME = {1} and COLUMN_NAME = {2} " +
			"order by TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";

		internal override void InitializeCommand ()
		{
			// Each restriction is paired with the name of the column it filters, and the three
			// results are placed into the WHERE clause as they come back, with no further
			// formatting here.
			String schemaName = GetDefaultRestriction (0, "TABLE_SCHEMA");
			String tableName = GetDefaultRestriction (1, "TABLE_NAME");
			String columnName = GetDefaultRestriction (2, "COLUMN_NAME");
			CommonCollectionQuery query = CreateSingleQuery ();
			query.Command.CommandText = String.Format (c_sql, schemaName, tableName, columnName);
		}

		protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			// get the native data type name and type used to calculate appropriate value for length
			String nativeType = (String)readerValues[6];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.NativeDataType)] = nativeType;
			// UserDataType receives the same DATA_TYPE string as NativeDataType.
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.UserDataType)] = nativeType;

			// The parsed type feeds the provider and framework type slots and both switches below.
			SQLServerDbType SQLServerTypeInfo = GetSQLServerTypeFromNativeTypeName (nativeType);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.ProviderDataType)] = SQLServerTypeInfo;

			SQLServerMetaType metaTypeInfo = SQLServerMetaType.GetMetaTypeForType (SQLServerTypeInfo);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.ProviderDbType)] = metaTypeInfo.DbType;

			Type dataType = GetFrameworkTypeFromNativeType (SQLServerTypeInfo);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.FrameworkDataType)] = dataType;

			// copy over the direct mappings - reordering to match VS requirements
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Catalog)] = readerValues[0];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Schema)] = readerValues[1];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Table)] = readerValues[2];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Name)] = readerValues[3];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Ordinal)] = readerValues[4];
			// IS_NULLABLE is text in INFORMATION_SCHEMA, so it is converted for the Boolean output
			// column.
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Nullable)] = CommonUtility.ConvertToBoolean (readerValues[5]);

			// calculate the length based on native data type
			Object length = 0;

			// calculate length
			switch (SQLServerTypeInfo)
			{
			// Character and binary types take CHARACTER_MAXIMUM_LENGTH from ordinal 7, which is -1
			// for (max) columns; the rest are fixed byte sizes, e.g. Int 4, BigInt 8,
			// UniqueIdentifier 16. Any type not listed keeps the starting value 0.
			case SQLServerDbType.Binary:
			case SQLServerDbType.Char:
			case SQLServerDbType.Image:
			case SQLServerDbType.NChar:
			case SQLServerDbType.NText:
			case SQLServerDbType.NVarChar:
			case SQLServerDbType.Text:
			case SQLServerDbType.VarBinary:
			case SQLServerDbType.VarChar:
			{
				length = readerValues[7];
			}
			break;
			// Decimal and Numeric get 17 whatever precision they were declared with.
			case SQLServerDbType.Decimal:
			case SQLServerDbType.Numeric:
			{
				length = 17;
			}
			break;
			case SQLServerDbType.Float:
			{
				length = 8;
			}
			break;
			case SQLServerDbType.Real:
			{
				length = 4;
			}
			break;
			case SQLServerDbType.BigInt:
			{
				length = 8;
			}
			break;
			case SQLServerDbType.Int:
			{
				length = 4;
			}
			break;
			case SQLServerDbType.SmallInt:
			{
				length = 2;
			}
			break;
			case SQLServerDbType.TinyInt:
			{
				length = 1;
			}
			break;
			case SQLServerDbType.Bit:
			{
				length = 1;
			}
			break;
			case SQLServerDbType.DateTime:
			{
				length = 8;
			}
			break;
			case SQLServerDbType.SmallDateTime:
			{
				length = 4;
			}
			break;
			case SQLServerDbType.Money:
			{
				length = 8;
			}
			break;
			case SQLServerDbType.SmallMoney:
			{
				length = 4;
			}
			break;
			case SQLServerDbType.Timestamp:
			{
				length = 8;
			}
			break;
			case SQLServerDbType.UniqueIdentifier:
			{
				length = 16;
			}
			break;
			};

			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Length)] = length;

			// calculate precision; null precision from the source returns 0
			Object precision = readerValues[8];
			// A null NUMERIC_PRECISION, as character and binary columns report, becomes 0 and
			// skips the switch.
			if (precision == DBNull.Value)
			{
				precision = 0;
			}
			else
			{
				// Only non-null precisions reach here: Real and Float become the decimal-digit
				// counts 7 and 15, DateTime 23 and SmallDateTime 16, and the character, binary,
				// Bit, Timestamp and UniqueIdentifier types 0; Decimal, Numeric and the integer
				// types keep the reported value.
				switch (SQLServerTypeInfo)
				{
				case SQLServerDbType.Real:
				{
					precision = 7;
				}
				break;
				case SQLServerDbType.Float:
				{
					precision = 15;
				}
				break;
				case SQLServerDbType.DateTime:
				{
					precision = 23;
				}
				break;
				case SQLServerDbType.SmallDateTime:
				{
					precision = 16;
				}
				break;
				case SQLServerDbType.Binary:
				case SQLServerDbType.Bit:
				case SQLServerDbType.Char:
				case SQLServerDbType.Image:
				case SQLServerDbType.NChar:
				case SQLServerDbType.NText:
				case SQLServerDbType.NVarChar:
				case SQLServerDbType.Text:
				case SQLServerDbType.Timestamp:
				case SQLServerDbType.UniqueIdentifier:
				case SQLServerDbType.VarBinary:
				case SQLServerDbType.VarChar:
				{
					precision = 0;
				}
				break;
				};
			}

			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Precision)] = precision;

			// calculate scale
			Object scale = readerValues[9];
			// A null NUMERIC_SCALE is stored as 0 rather than DBNull.
			if (scale == DBNull.Value)
			{
				scale = 0;
			}
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Scale)] = scale;

		}
	}
}
