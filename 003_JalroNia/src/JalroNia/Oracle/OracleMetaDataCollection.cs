/*
 * Supplies Oracle schema metadata collections. The abstract base normalises Oracle type names and
 * maps them to OracleDbType and .NET types. It also turns restriction values into quoted SQL
 * literals or optional AND clauses, and it reports no catalog support. OracleColumnsCollection
 * declares the schema table's columns, and InitializeCommand formats one query over
 * ALL_TAB_COLUMNS using the table, column and optional schema restrictions. For each reader row,
 * MapRowValues copies values by position, replaces the data type name with a .NET Type, and fills
 * in the provider, generic and native type columns.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using MiviTra.Common;
namespace JalroNia.Oracle
{
	//---------------------------------------------------------------------
	// OracleMetaDataCollection
	//---------------------------------------------------------------------
	//
	internal abstract class OracleMetaDataCollection : CommonMetaDataCollection
	{
		internal const string footprint = "$Revision:   1.20  $";

		/// <summary>
		/// Pairs each listed owner with 'SYSTEM' and ends with 'USER' as the default, so the text
		/// reads as the tail of a DECODE(owner, ...) argument list.
		/// </summary>
		protected const string c_userTypeDecodeList =
			"'SYS', 'SYSTEM', " //SYS
			+ "'SYSTEM', 'SYSTEM', " //SYSTEM
			+ "'SYSMAN', 'SYSTEM',"
			+ "'CTXSYS', 'SYSTEM'," //CTXSYS
			+ "'MDSYS', 'SYSTEM'," //MDSYS
			+ "'OLAPSYS', 'SYSTEM', " //OLAPSYS
			+ "'ORDSYS', 'SYSTEM'," //ORDSYS
			+ "'OUTLN', 'SYSTEM', " //OUTLN
			+ "'WKSYS', 'SYSTEM'," //WKSYS
			+ "'WMSYS', 'SYSTEM'," //WMSYS
			+ "'XDB', 'SYSTEM'," //XDB
			+ "'ORDPLUGINS', 'SYSTEM', " //ORDPLUGINS
			+ "'DBSNMP', 'SYSTEM', " //DBSNMP
			+ "'EXFSYS', 'SYSTEM', " //EXFSYS
			+ "'TSMSYS', 'SYSTEM', " //TSMSYS
			+ "'USER'"; //anything else is USER

		private static Regex m_RegexTypeAbbreviationParser = null;

		internal OracleMetaDataCollection() : base()
		{
			m_supportsCatalog = false;
		}

		/// <summary>
		/// Built on first use; the pattern matches a parenthesised run of digits such as "(6)".
		/// </summary>
		protected static Regex TypeAbbreviationParser
		{
			get
			{
				if ( m_RegexTypeAbbreviationParser == null ) {
					m_RegexTypeAbbreviationParser = new Regex( @"\([0-9]+\)", RegexOptions.IgnoreCase );
				}
				return m_RegexTypeAbbreviationParser;
			}
		}

		private static string GetNativeTypeAbbreviation( string nativeType )
		{
			return TypeAbbreviationParser.Replace( nativeType, string.Empty );
		}

		/// <summary>
		/// Only names that start with TIMESTAMP, compared case-insensitively, and are longer than
		/// that word lose their "(n)" groups. For example, "TIMESTAMP(6) WITH TIME ZONE" becomes
		/// "TIMESTAMP WITH TIME ZONE", while "TIMESTAMP" and "NUMBER(10)" are returned unchanged.
		/// </summary>
		internal static string FixNativeTypeName( string nativeType )
		{
			if ( String.Compare( nativeType, 0, "TIMESTAMP", 0, "TIMESTAMP".Length, true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				if ( nativeType.Length > "TIMESTAMP".Length ) {
					return GetNativeTypeAbbreviation( nativeType );
				}
			}
			return nativeType;
		}

		/// <summary>
		/// Names that do not match an enum member as spelled are mapped first. "LONG RAW" contains
		/// a space, FLOAT maps to Number rather than Float, and XMLTYPE maps to Clob. The rest are
		/// parsed case-insensitively as OracleDbType names.
		/// </summary>
		internal static OracleDbType GetOracleTypeFromNativeType( string nativeType )
		{
			if ( String.Compare( nativeType, "VARCHAR2", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.VarChar;
			}
			if ( String.Compare( nativeType, "NVARCHAR2", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.NVarChar;
			}
			if ( String.Compare( nativeType, "LONG RAW", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.LongRaw;
			}
			if ( String.Compare( nativeType, "FLOAT", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.Number;
			}
			if ( String.Compare( nativeType, "BINARY_DOUBLE", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.Double;
			}
			if ( String.Compare( nativeType, "BINARY_FLOAT", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.Float;
			}
			if ( String.Compare( nativeType, "TIMESTAMP WITH LOCAL TIME ZONE", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.TimestampLocal;
			}
			if ( String.Compare( nativeType, "TIMESTAMP WITH TIME ZONE", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.TimestampWithTZ;
			}
			if ( String.Compare( nativeType, "XMLTYPE", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 ) {
				return OracleDbType.Clob;
			}
			try {
				return (OracleDbType)Enum.Parse(typeof(OracleDbType), nativeType, true);
			}
			catch ( ArgumentException ) {
				return OracleDbType.VarChar;
			}
		}

		internal static Type GetFrameworkTypeFromNativeType( OracleDbType oracleType )
		{
			// TimestampWithTZ maps to string while Timestamp and TimestampLocal map to DateTime;
			// any type not listed maps to object.
			switch (oracleType){
				case OracleDbType.Bfile:
				case OracleDbType.Blob:
				case OracleDbType.LongRaw:
				case OracleDbType.Raw:
					return typeof(byte[]);

				case OracleDbType.Char:
				case OracleDbType.Clob:
				case OracleDbType.Long:
				case OracleDbType.NChar:
				case OracleDbType.NClob:
				case OracleDbType.NVarChar:
				case OracleDbType.RowId:
				case OracleDbType.TimestampWithTZ:
				case OracleDbType.VarChar:
					return typeof(string);

				case OracleDbType.Date:
				case OracleDbType.Timestamp:
				case OracleDbType.TimestampLocal:
					return typeof(DateTime);

				case OracleDbType.Number:
					return typeof(decimal);

				case OracleDbType.Float:
					return typeof(float);

				case OracleDbType.Double:
					return typeof(double);

				default:
					return typeof(object);
			}
		}

		protected string GetDefaultRestriction( int restrictionNumber, string restrictionDefault )
		{
			// A supplied value becomes a quoted literal with embedded quotes doubled, so O'Brien
			// gives 'O''Brien'. Without one, the default text is returned unquoted, so a caller
			// passing a column name gets a condition that compares the column with itself.
			string restriction = GetRestriction( restrictionNumber );
			if ( restriction != null )
				return "'" + restriction.Replace( "'", "''" ) + "'";
			return restrictionDefault;
		}

		protected string GetNullableRestrctionClause( int restrictionNumber, string restrictionName )
		{
			string clause = "";
			string restrictionValue = GetDefaultRestriction( restrictionNumber, restrictionName );
			// No restriction returns the name unchanged, which yields an empty clause. A value
			// such as HR for TableSchema yields "AND <name> = 'HR'".
			if ( restrictionValue != restrictionName )
				clause = string.Format( "AND {0} = {1}", restrictionName, restrictionValue );
			return clause;
		}

		protected void GetDefaultProcNameRestriction( int restrictionNumber, string packageDefault, string procedureDefault, out string packageRestriction, out string procedureRestriction )
		{
			packageRestriction = packageDefault;
			procedureRestriction = procedureDefault;
			string restriction = GetRestriction( restrictionNumber );
			if ( restriction != null ) {
				// Exactly one dot splits the value into package and procedure, as in "PKG.PROC".
				// Any other count, for example "A.B.C" or no dot, makes the whole value the
				// procedure and keeps the package default. Unlike GetDefaultRestriction, nothing
				// is quoted here.
				string[] restrictions = restriction.Split( new char[]{'.'} );
				if ( restrictions.Length == 2 ) {
					packageRestriction = restrictions[0];
					procedureRestriction = restrictions[1];
				} else {
					procedureRestriction = restriction;
				}
			}
		}
	}

	//---------------------------------------------------------------------
	// OracleColumnsCollection
	//---------------------------------------------------------------------
	//
	internal sealed class OracleColumnsCollection : OracleMetaDataCollection
	{
		/// <summary>
		/// The inner SELECT renames ALL_TAB_COLUMNS fields to the schema names so the outer WHERE
		/// and ORDER BY can use them, and a PUBLIC owner shows up as a null schema. {0} and {1}
		/// receive quoted literals or bare column names, and {2} receives an optional schema
		/// clause. The 14 selected columns must stay in the same order as the first 14 schema table
		/// columns, because MapRowValues copies values by position.
		/// </summary>
		private const string c_sql =
			"SELECT * " +
			"FROM ( " +
			"SELECT " + 
			" DECODE(OWNER, 'PUBLIC', NULL, OWNER) TABLE_SCHEMA, " + 
			" TABLE_NAME, " + 
			" COLUMN_NAME, " + 
			" COLUMN_ID ORDINAL_POSITION, " + 
			" DECODE(NVL(DEFAULT_LENGTH, 0), 0, 0, 1) COLUMN_HASDEFAULT, " + 
			" DECODE(NULLABLE, 'N', 0, 1) IS_NULLABLE, " + 
			" DATA_TYPE," + 
			"DECODE(" + 
			"DATA_TYPE, " +
			"'BFILE', " +	     "2147483647, " +
			"'BLOB', " +	     "2147483647, " +
			"'CHAR', " +		 "CHAR_COL_DECL_LENGTH, " +
			"'CLOB', " +       "2147483647, " +
			"'LONG', " +       "2147483647, " +
			"'LONG RAW', " +   "2147483647, " +
			"'NCHAR', " +	     "CHAR_COL_DECL_LENGTH," +
			"'NCLOB', " +      "2147483647," +
			"'NVARCHAR2', " +  "CHAR_COL_DECL_LENGTH," +
			"'RAW', " +   	 "DATA_LENGTH, "+
			"'ROWID', " +      "DATA_LENGTH, " +
			"'VARCHAR', " +    "CHAR_COL_DECL_LENGTH, " +
			"'VARCHAR2', " +   "CHAR_COL_DECL_LENGTH, " +
			"NULL) CHARACTER_MAXIMUM_LENGTH," +
			"DECODE(" +
			"DATA_TYPE, " +
			"'BFILE', " +	    "2147483647, " +
			"'BLOB', " +      "2147483647, " +
			"'CHAR', " +      "DATA_LENGTH, " +
			"'CLOB', " +      "2147483647, " +
			"'LONG', " +      "2147483647, " +
			"'LONG RAW', " +  "2147483647, " +
			"'NCHAR', " +     "DATA_LENGTH," +
			"'NCLOB', " +     "2147483647, " +
			"'NVARCHAR2', " + "DATA_LENGTH, " +
			"'RAW', " +       "DATA_LENGTH, "+
			"'ROWID', " +     "DATA_LENGTH, " +
			"'VARCHAR', " +   "DATA_LENGTH, " +
			"'VARCHAR2', " +  "DATA_LENGTH, " +
			"NULL) CHARACTER_OCTET_LENGTH, " + 
			" DECODE(" +
			"DATA_TYPE, " +
			"'BINARY_DOUBLE', " + "53, " +
			"'BINARY_FLOAT', " +  "24, " +
			"'FLOAT', " +         "38, " +
			"'NUMBER', " +        "NVL(DATA_PRECISION, 38), " +
			"NULL) NUMERIC_PRECISION, " +
			" DECODE(" +
			"DATA_TYPE, " +
			"'NUMBER', " +        "10, " +
			"'FLOAT', " +         "10, " +
			"'BINARY_DOUBLE', " + "2, " +
			"'BINARY_FLOAT', " +  "2, " +
			"NULL) AS NUMERIC_PRECISION_RADIX, " +
			" DECODE(" +
			"DATA_TYPE, " +
			"'NUMBER', " +        "DATA_SCALE, " +
			"'FLOAT', " +         "127, " +
			"NULL) NUMERIC_SCALE, " +
			" DECODE(" +
			"SUBSTR(DATA_TYPE,1,9), " +
			"'TIMESTAMP', " +     "DATA_SCALE, " +
			"'DATE', " +          "0, " +
			"NULL) AS DATETIME_PRECISION, " +
			" NLS_CHARSET_NAME(NLS_CHARSET_ID(CHARACTER_SET_NAME)) AS CHARACTER_SET_NAME " +
			"FROM ALL_TAB_COLUMNS) COLUMNS " +
			"WHERE " + 
			"  TABLE_NAME = {0} AND " +
			"  COLUMN_NAME = {1} " +
			" {2} " +
			"ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION"; 

		/// <summary>
		/// The first 14 columns line up with the SELECT list. The last three have no query column
		/// and are filled only from the data type mapping. DataType is typed object so that it can
		/// hold a Type.
		/// </summary>
		protected override void AddSchemaTableColumns()
		{
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnHasDefault, typeof(bool));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(bool));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(object));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DatetimePrecision, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(int));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(string));
		}

		internal override void InitializeCommand()
		{
			// Restriction 0 is the schema, 1 the table and 2 the column. For example, restrictions
			// (null, "EMP", null) give TABLE_NAME = 'EMP', the column-name constant left unquoted,
			// and no schema clause.
			string nullableTableSchema = GetNullableRestrctionClause(0, CommonMetaDataColumnNames.TableSchema );
			string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName );
			string columnName = GetDefaultRestriction(2, CommonMetaDataColumnNames.ColumnName );
			CommonCollectionQuery q = CreateSingleQuery();
			q.Command.CommandText = string.Format( c_sql, tableName, columnName, nullableTableSchema );	
		}

        protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query) {
			int columnCount = readerValues.Length;
			// The data type column is found by name in the reader, while every other value is
			// copied to the same index in mappedValues.
			int ndx = m_dataReader.GetOrdinal( CommonMetaDataColumnNames.DataType );
			bool setTimeStampWithTZAttributes = false;
            for (int i = 0; i < columnCount; i++) {
                if(i != ndx) {
                    mappedValues[i] = readerValues[i];
                }
                else {
					String nativeType = (string)readerValues[ndx];
					// "TIMESTAMP(3) WITH LOCAL TIME ZONE" becomes "TIMESTAMP WITH LOCAL TIME
					// ZONE", which maps to TimestampLocal and DateTime.
					nativeType = OracleMetaDataCollection.FixNativeTypeName(nativeType);

					mappedValues[i] = nativeType;
					OracleDbType providerType = OracleMetaDataCollection.GetOracleTypeFromNativeType(nativeType);
					OracleMetaType metaType = OracleMetaType.GetMetaTypeForType(providerType);
					Type frameworkType = OracleMetaDataCollection.GetFrameworkTypeFromNativeType(providerType);

					// If the schema table's DataType index equals the reader's index, this
					// overwrites the name just stored, leaving the Type in DataType and the name
					// in NativeDataType.
					mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.DataType)] = frameworkType;
					mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProviderDefinedType )] = providerType;
					// The generic column receives the DbType of the meta type looked up for the
					// provider type.
					mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.ProviderGenericType)] = metaType.DbType;
					mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.NativeDataType)] = nativeType;

					if ( providerType == OracleDbType.TimestampWithTZ )
						setTimeStampWithTZAttributes = true;
				}
			}
			// This runs after the loop so the fixed lengths overwrite the NULLs that the query's
			// DECODE lists give for timestamp types.
			if ( setTimeStampWithTZAttributes ) {
				mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.CharacterMaximumLength)] = 50;
				mappedValues[m_schemaTable.Columns.IndexOf(CommonMetaDataColumnNames.CharacterOctetLength)] = 50;
			}
		}

    };
}
