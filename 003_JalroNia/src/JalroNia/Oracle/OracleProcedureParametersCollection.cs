/*
 * Lists parameters of standalone and packaged Oracle procedures from ALL_ARGUMENTS. The query
 * returns fourteen columns, and the schema table adds three more that only MapRowValues fills.
 * MapRowValues does this by turning each row's DATA_TYPE name into a framework Type, a provider
 * OracleDbType and its generic DbType. InitializeCommand supplies schema and name as equality
 * restrictions and the parameter name as an optional trailing clause.
 */
using System;
using System.Data;
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleProcedureParametersCollection.
	/// </summary>
	internal sealed class OracleProcedureParametersCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// Packaged members are named PACKAGE.OBJECT. Standalone members have a NULL PACKAGE_NAME,
        /// which Oracle's DECODE matches against '', so they keep OBJECT_NAME. 'IN/OUT' is renamed
        /// 'INOUT'. PARAMETER_HASDEFAULT is 0 when DEFAULT_LENGTH is NULL or 1, and 1 otherwise.
        /// Lengths are 2147483647 for LOB, LONG and BFILE types, DATA_LENGTH for character, RAW and
        /// ROWID types, and NULL for any other type. NUMBER precision falls back to 38.
        /// NVL(OVERLOAD, 1) = 1 keeps unoverloaded entries and overload 1 only, and REF CURSOR
        /// arguments are dropped.
        /// </summary>
        const string c_sql = ("SELECT * FROM " +
			"( SELECT " + 
 			" OWNER PROCEDURE_SCHEMA, " + 
			" DECODE (PACKAGE_NAME, '', OBJECT_NAME, " +
			" PACKAGE_NAME || '.' || OBJECT_NAME) PROCEDURE_NAME, " + 
			" ARGUMENT_NAME PARAMETER_NAME, " +
			" POSITION ORDINAL_POSITION, " +
			" DECODE(IN_OUT, 'IN/OUT', 'INOUT', IN_OUT) AS PARAMETER_TYPE, " +
			" DECODE (NVL(DEFAULT_LENGTH, 1), 1, 0, 1) PARAMETER_HASDEFAULT, " +
			" DEFAULT_VALUE  PARAMETER_DEFAULT, " +
			" 1 IS_NULLABLE, " + 
			" DATA_TYPE, " +
			" DECODE(DATA_TYPE, 'BFILE', 2147483647, 'BLOB', 2147483647, " +
			" 'CHAR', DATA_LENGTH, 'CLOB', 2147483647, 'LONG', 2147483647, 'LONG RAW', 2147483647, " +
			" 'NCHAR', DATA_LENGTH, 'NCLOB', 2147483647, 'NVARCHAR2', DATA_LENGTH, " +
			" 'RAW', DATA_LENGTH, 'ROWID', DATA_LENGTH, 'VARCHAR', DATA_LENGTH, 'VARCHAR2', DATA_LENGTH, NULL) " + 
			" CHARACTER_MAXIMUM_LENGTH, " + 
			" DECODE(DATA_TYPE, 'BFILE', 2147483647, 'BLOB', 2147483647, 'CHAR', DATA_LENGTH, 'CLOB', 2147483647, 'LONG', 2147483647, " + 
			" 'LONG RAW', 2147483647, 'NCHAR', DATA_LENGTH, 'NCLOB', 2147483647, 'NVARCHAR2', DATA_LENGTH, 'RAW', DATA_LENGTH, 'ROWID', DATA_LENGTH, 'VARCHAR', DATA_LENGTH, 'VARCHAR2', DATA_LENGTH, NULL) " +
			" CHARACTER_OCTET_LENGTH, " + 
			" DECODE(DATA_TYPE, 'BINARY_DOUBLE', 53, 'BINARY_FLOAT', 24, 'FLOAT', 38, 'NUMBER', NVL(DATA_PRECISION, 38), " + 
			" NULL) NUMERIC_PRECISION, " +
			" DECODE(DATA_TYPE, 'NUMBER', 10, 'FLOAT', 10, 'BINARY_DOUBLE', 2, 'BINARY_FLOAT', 2, NULL) AS NUMERIC_PRECISION_RADIX, " + 
			" DECODE(DATA_TYPE, 'NUMBER', DATA_SCALE, 'FLOAT', 127, NULL) NUMERIC_SCALE " + 
			"FROM ALL_ARGUMENTS " + 
			"WHERE " +
			" NVL(OVERLOAD, 1) = 1 AND " +
			" DATA_TYPE <> 'REF CURSOR') PROCEDURE_PARAMETERS " +
			"WHERE " +
			" PROCEDURE_SCHEMA = {0} AND " +
			" PROCEDURE_NAME = {1} "  + 
			" {2} ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME, ORDINAL_POSITION");

		/// <summary>
		/// The first fourteen columns line up with the SELECT list. DataType is typed object
		/// because MapRowValues stores a Type there, and the last three columns have no SQL source.
		/// </summary>
		protected override void AddSchemaTableColumns()
        {
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterType, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterHasDefault, typeof(bool));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterDefault, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(bool));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(object));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(int));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(string));
        }

        internal override void InitializeCommand()
        {
            string procedureSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.ProcedureSchema);
            string procedureName = GetDefaultRestriction(1, CommonMetaDataColumnNames.ProcedureName);
            // The parameter name uses the clause form because {2} follows the last condition with
            // no AND of its own. The text placed there must therefore be empty or carry its own
            // connective.
            string parameterName = GetNullableRestrctionClause(2, CommonMetaDataColumnNames.ParameterName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql,
				procedureSchema,
				procedureName,
				parameterName);
        }

        /// <summary>
        /// Copies reader values to the same positions in mappedValues, which requires the reader's
        /// columns to come first and in schema-table order. It also expands the DATA_TYPE column
        /// into four schema-table slots.
        /// </summary>
        protected override void MapRowValues(
            object[] readerValues, 
            object[] mappedValues,
            CommonCollectionQuery query)
        {
            int numReaderColumns = readerValues.Length;
            // Looked up by name so the loop can single out the one column that needs translation.
            int dataTypeOrdinal = m_dataReader.GetOrdinal(CommonMetaDataColumnNames.DataType);
            bool specialMapping = false;

            for(int i = 0; i < numReaderColumns; ++i)
            {
                if(i != dataTypeOrdinal)
                {
                    mappedValues[i] = readerValues[i];
                }
                else
                {
                    // The native name is normalized before any lookup, so the provider, meta and
                    // framework types all derive from the same name.
                    string nativeType = (string)readerValues[dataTypeOrdinal];
                    nativeType = FixNativeTypeName(nativeType);

                    mappedValues[i] = nativeType;

                    OracleDbType providerType = GetOracleTypeFromNativeType(nativeType);
                    OracleMetaType metaType = OracleMetaType.GetMetaTypeForType(providerType);
                    Type frameworkType = GetFrameworkTypeFromNativeType(providerType);
					// The DataType slot is found by its schema-table name and receives the
					// framework Type. The fixed native name is kept separately in NativeDataType.
					mappedValues[m_schemaTable.Columns.IndexOf(
						CommonMetaDataColumnNames.DataType)] = frameworkType;
                    mappedValues[m_schemaTable.Columns.IndexOf(
                    	CommonMetaDataColumnNames.ProviderDefinedType)] = providerType;
                    mappedValues[m_schemaTable.Columns.IndexOf(
                    	CommonMetaDataColumnNames.ProviderGenericType)] = metaType.DbType;
                    mappedValues[m_schemaTable.Columns.IndexOf(
                    	CommonMetaDataColumnNames.NativeDataType)] = nativeType;

                    // Only recorded here: the lengths are set after the loop so that columns
                    // copied later in the loop cannot overwrite them.
                    if(providerType == OracleDbType.TimestampWithTZ)
                    {
                        specialMapping = true;
                    }
                }
            }

            if(specialMapping)
            {
				// A TimestampWithTZ parameter reports 50 for both lengths. This replaces whatever
				// the query's DECODE produced, which is NULL for any type name outside its list.
				mappedValues[m_schemaTable.Columns.IndexOf(
					CommonMetaDataColumnNames.CharacterMaximumLength)] = 50;
                mappedValues[m_schemaTable.Columns.IndexOf(
                	CommonMetaDataColumnNames.CharacterOctetLength)] = 50;
            }
        }
    }
}
