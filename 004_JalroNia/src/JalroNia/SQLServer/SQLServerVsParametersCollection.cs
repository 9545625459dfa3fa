/*
 * Lists stored procedure parameters in the VS naming from INFORMATION_SCHEMA.PARAMETERS.
 * InitializeCommand fills the WHERE clause from three restrictions. MapRowValues derives the
 * provider and framework types from DATA_TYPE, copies the direct fields, sets a length chosen by
 * type, and passes precision and scale through with null turned into 0. MapRowValues reads the
 * select list by position, so its ordinals and c_sql change together.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerVsParametersCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerVsParametersCollection : SQLServerMetaDataCollection
	{
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Catalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Schema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Procedure, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Name, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Ordinal, typeof (System.Int32));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Direction, typeof (String));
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
		/// A row flagged IS_RESULT = 'YES' is a function's return value and gets direction RETVAL;
		/// every other row reports its PARAMETER_MODE.
		/// </summary>
		private const String c_sql =
			"select SPECIFIC_CATALOG, SPECIFIC_SCHEMA, SPECIFIC_NAME, PARAMETER_NAME, " +
			"ORDINAL_POSITION, CASE WHEN (IS_RESULT = 'YES') THEN N'RETVAL' ELSE PARAMETER_MODE END AS [DIRECTION], " +
			"DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE " +
			"from INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_SCHEMA = {0} and SPECIFIC_NAME = {1} and PARAMETER_NAME = {2} " +
			"order by SPECIFIC_CATALOG, SPECIFIC_SCHEMA, SPECIFIC_NAME, ORDINAL_POSITION";

		internal override void InitializeCommand ()
		{
			// Each restriction is paired with the name of the column it filters; the results go
			// into the WHERE clause as returned, with no further formatting here.
			String schemaName = GetDefaultRestriction (0, "SPECIFIC_SCHEMA");
			String procedureName = GetDefaultRestriction (1, "SPECIFIC_NAME");
			String parameterName = GetDefaultRestriction (2, "PARAMETER_NAME");

			CommonCollectionQuery query = CreateSingleQuery ();
			query.Command.CommandText = String.Format (c_sql, schemaName, procedureName, parameterName);
		}

		protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			// get the native data type name and type used to calculate appropriate value for length
			String nativeType = (String)readerValues[6];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.NativeDataType)] = nativeType;
			// UserDataType repeats the DATA_TYPE string stored as NativeDataType.
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.UserDataType)] = nativeType;


			// The parsed type drives the provider and framework type slots and the length switch
			// below.
			SQLServerDbType SQLServerTypeInfo = GetSQLServerTypeFromNativeTypeName (nativeType);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.ProviderDataType)] = SQLServerTypeInfo;

			SQLServerMetaType metaTypeInfo = SQLServerMetaType.GetMetaTypeForType (SQLServerTypeInfo);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.ProviderDbType)] = metaTypeInfo.DbType;

			Type dataType = GetFrameworkTypeFromNativeType (SQLServerTypeInfo);
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.FrameworkDataType)] = dataType;

			// copy over the direct mappings - reordering to match VS requirements
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Catalog)] = readerValues[0];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Schema)] = readerValues[1];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Procedure)] = readerValues[2];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Name)] = readerValues[3];
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Ordinal)] = readerValues[4];
			// Direction is copied as text, so RETVAL and the PARAMETER_MODE values reach the
			// String column unchanged.
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Direction)] = readerValues[5];

			// calculate the length based on native data type
			Object length = 0;

			// calculate length
			switch (SQLServerTypeInfo)
			{
			// Character and binary types take CHARACTER_MAXIMUM_LENGTH from ordinal 7; types not
			// listed here, such as BigInt, NText, DateTime or Money, keep the starting 0, so a
			// bigint parameter reports length 0.
			case SQLServerDbType.Binary:
			case SQLServerDbType.Char:
			case SQLServerDbType.Image:
			case SQLServerDbType.NChar:
			case SQLServerDbType.NVarChar:
			case SQLServerDbType.Text:
			case SQLServerDbType.VarBinary:
			case SQLServerDbType.VarChar:
			{
				length = readerValues[7];
			}
			break;
			case SQLServerDbType.Decimal:
			case SQLServerDbType.Numeric:
			{
				// Decimal and Numeric get 17 whatever their declared precision.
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
			// TinyInt and Bit share the one-byte length.
			case SQLServerDbType.TinyInt:
			case SQLServerDbType.Bit:
			{
				length = 1;
			}
			break;
			};

			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Length)] = length;

			// calculate precision
			Object precision = readerValues[8];
			// Precision has no per-type override here: a null NUMERIC_PRECISION becomes 0 and any
			// other value, such as a float's, is stored as reported.
			if (precision == DBNull.Value)
			{
				precision = 0;
			}
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Precision)] = precision;

			// calculate scale
			Object scale = readerValues[9];
			// A null NUMERIC_SCALE is stored as 0 in the same way.
			if (scale == DBNull.Value)
			{
				scale = 0;
			}
			mappedValues[m_schemaTable.Columns.IndexOf (CommonVSMetaDataColumnNames.Scale)] = scale;

		}
	}
}
