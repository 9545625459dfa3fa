namespace JalroNia.Oracle
{
	#region Class ProcedureParametersLoader
	internal sealed class ProcedureParametersLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// The trailing AND lets this text sit directly before the DATA_LEVEL test in Query slot 3.
		/// When the text is left out, slot 3 is empty and DATA_LEVEL = 0 becomes the first
		/// condition.
		/// </summary>
		private const string RefCursorFilter = "DATA_TYPE <> 'REF CURSOR' AND";

		/// <summary>
		/// PACKAGE_NAME '' is NULL in Oracle, so standalone routines keep OBJECT_NAME and packaged
		/// ones become PKG.NAME. PARAMETER_HASDEFAULT is 0 when DEFAULT_LENGTH is NULL (NVL gives
		/// 1) and 1 for a length such as 5. DATA_LEVEL = 0 keeps only top-level arguments.
		/// NVL(OVERLOAD, 1) = 1 keeps non-overloaded routines and overload 1 only. LOB and LONG
		/// types report a fixed maximum length, and character types report DATA_LENGTH.
		/// </summary>
		private const string Query = "SELECT * FROM ( SELECT   OWNER PROCEDURE_SCHEMA,  DECODE (PACKAGE_NAME, '', OBJECT_NAME, PACKAGE_NAME || '.' || OBJECT_NAME) PROCEDURE_NAME,  ARGUMENT_NAME PARAMETER_NAME,  POSITION ORDINAL_POSITION,  DECODE(IN_OUT, 'IN/OUT', 'INOUT', IN_OUT) AS PARAMETER_TYPE,  DECODE (NVL(DEFAULT_LENGTH, 1), 1, 0, 1) PARAMETER_HASDEFAULT,  DEFAULT_VALUE  PARAMETER_DEFAULT,  1 IS_NULLABLE,  DATA_TYPE,  DECODE(DATA_TYPE, 'BFILE', 2147483647, 'BLOB', 2147483647, 'CHAR', DATA_LENGTH, 'CLOB', 2147483647, 'LONG', 2147483647, 'LONG RAW', 2147483647, 'NCHAR', DATA_LENGTH, 'NCLOB', 2147483647, 'NVARCHAR2', DATA_LENGTH, 'RAW', DATA_LENGTH, 'ROWID', DATA_LENGTH, 'VARCHAR', DATA_LENGTH, 'VARCHAR2', DATA_LENGTH, NULL) CHARACTER_MAXIMUM_LENGTH,  DECODE(DATA_TYPE, 'BFILE', 2147483647, 'BLOB', 2147483647, 'CHAR', DATA_LENGTH, 'CLOB', 2147483647, 'LONG', 2147483647,  'LONG RAW', 2147483647, 'NCHAR', DATA_LENGTH, 'NCLOB', 2147483647, 'NVARCHAR2', DATA_LENGTH, 'RAW', DATA_LENGTH, 'ROWID', DATA_LENGTH, 'VARCHAR', DATA_LENGTH, 'VARCHAR2', DATA_LENGTH, NULL) CHARACTER_OCTET_LENGTH,  DECODE(DATA_TYPE, 'BINARY_DOUBLE', 53, 'BINARY_FLOAT', 24, 'FLOAT', 38, 'NUMBER', NVL(DATA_PRECISION, 38), NULL) NUMERIC_PRECISION,  DECODE(DATA_TYPE, 'NUMBER', 10, 'FLOAT', 10, 'BINARY_DOUBLE', 2, 'BINARY_FLOAT', 2, NULL) AS NUMERIC_PRECISION_RADIX,  DECODE(DATA_TYPE, 'NUMBER', DATA_SCALE, 'FLOAT', 127, NULL) NUMERIC_SCALE FROM ALL_ARGUMENTS WHERE  {3}  DATA_LEVEL = 0 AND  NVL(OVERLOAD, 1) = 1) PROCEDURE_PARAMETERS WHERE  PROCEDURE_SCHEMA = {0} AND  PROCEDURE_NAME = {1}  {2} ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME, ORDINAL_POSITION";
		#endregion

		#region Methods

		protected override void AddTableColumns()
		{
			// The first fourteen columns match the select list in order. The last three
			// (string_111, string_112, string_113) have no query column and are filled by MapRow.
			// The string_15 column is typed object because MapRow stores a System.Type in it.
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_100, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_101, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_34, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_11, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_102, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_105, typeof( bool ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_106, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_14, typeof( bool ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_15, typeof( object ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_16, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_17, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_18, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_19, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_20, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_111, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_112, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_113, typeof( string ) );
		}

		internal override void Prepare()
		{
			string procedureSchema = this.QuoteOrDefault(0, MiviTra.Common.ColumnNames.string_100);
			string procedureName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_101);
			// The parameter condition goes into slot 2, after PROCEDURE_NAME = {1} with no AND, so
			// it must be empty or begin with AND.
			string parameterCondition = this.BuildAndCondition(2, MiviTra.Common.ColumnNames.string_34);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			// Ref-cursor arguments are filtered out only when method_73() gives 0. Any other value
			// leaves slot 3 empty and keeps those rows.
			string refCursorFilter = ( int )this.GetConnection().method_54().method_73() == 0 ? RefCursorFilter : string.Empty;
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = Query;
			// Slots 0 and 1 are the schema and name operands, slot 2 the parameter condition and
			// slot 3 the ref-cursor filter, in Query's placeholder order.
			int argCount = 4;
			object[] args = new object[ argCount ];
			int schemaIndex = 0;
			string schemaArg = procedureSchema;
			args[ schemaIndex ] = ( object )schemaArg;
			int nameIndex = 1;
			string nameArg = procedureName;
			args[ nameIndex ] = ( object )nameArg;
			int parameterIndex = 2;
			string parameterArg = parameterCondition;
			args[ parameterIndex ] = ( object )parameterArg;
			int filterIndex = 3;
			string filterArg = refCursorFilter;
			args[ filterIndex ] = ( object )filterArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}

		/// <summary>
		/// Reader values are copied to the row by position. The DATA_TYPE value alone is
		/// transformed, and it drives writes to the three extra columns looked up by name in the
		/// table.
		/// </summary>
		protected override void MapRow( object[] values, object[] row, MiviTra.Common.CommandFactory commandFactory )
		{
			int count = values.Length;
			// The DATA_TYPE ordinal is read from the reader by column name, so the loop does not
			// depend on where DATA_TYPE sits in the select list.
			int dataTypeOrdinal = this.Reader.GetOrdinal( MiviTra.Common.ColumnNames.string_15 );
			bool isTimestampWithTimeZone = false;
			for( int i = 0 ; i < count ; ++i )
			{
				// A NULL DATA_TYPE is copied unchanged and skips the type lookup, so the extra
				// type columns stay unset for that row.
				if( i != dataTypeOrdinal || values[ i ] is System.DBNull )
					row[ i ] = values[ i ];
				else
				{
					// The cast assumes DATA_TYPE is a string; DBNull values are copied as they are above.
					string typeName = ( string )values[ dataTypeOrdinal ];
					// The normalized name is written here and also kept in the string_113 column.
					// When the reader ordinal equals the table index of string_15, the next write
					// replaces it in this slot with the CLR type.
					typeName = OracleSchemaCollectionBase.NormalizeTypeName( typeName );
					row[ i ] = ( object )typeName;
					OracleDbType oracleDbType = OracleTypeInfo.smethod_4( typeName );
					OracleTypeInfo typeInfo = OracleTypeInfo.smethod_2( oracleDbType );
					System.Type clrType = OracleSchemaCollectionBase.GetClrType( oracleDbType );
					// The OracleDbType is derived once from the normalized name and then feeds
					// both the CLR type and the OracleTypeInfo lookup.
					row[ this.Table.Columns.IndexOf( MiviTra.Common.ColumnNames.string_15 ) ] = ( object )clrType;
					row[ this.Table.Columns.IndexOf( MiviTra.Common.ColumnNames.string_111 ) ] = ( object )oracleDbType;
					row[ this.Table.Columns.IndexOf( MiviTra.Common.ColumnNames.string_112 ) ] = ( object )typeInfo.method_1();
					row[ this.Table.Columns.IndexOf( MiviTra.Common.ColumnNames.string_113 ) ] = ( object )typeName;
					// This only sets a flag; the lengths are written after the loop. Later loop
					// iterations copy query values position by position and would otherwise
					// overwrite lengths set here.
					if( oracleDbType == OracleDbType.TimestampWithTZ )
						isTimestampWithTimeZone = true;
				}
			}
			if( isTimestampWithTimeZone )
			{
				// For timestamp-with-time-zone parameters, both length columns are forced to 50,
				// replacing whatever the query's DECODE produced (NULL for that type).
				row[ this.Table.Columns.IndexOf( MiviTra.Common.ColumnNames.string_16 ) ] = ( object )50;
				row[ this.Table.Columns.IndexOf( MiviTra.Common.ColumnNames.string_17 ) ] = ( object )50;
			}
		}
		#endregion
	}
	#endregion
}
