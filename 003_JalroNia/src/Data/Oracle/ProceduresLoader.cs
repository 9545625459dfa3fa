namespace JalroNia.Oracle
{
	#region Class ProceduresLoader
	internal sealed class ProceduresLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// In the package branch, a routine whose lowest argument POSITION is 0 has a return value
		/// and is reported as FUNCTION; otherwise it is reported as PROCEDURE. DESCRIPTION is
		/// 'OVERLOAD' when the OVERLOAD column is set. Dates take the earliest CREATED and latest
		/// LAST_DDL_TIME in the group.
		/// </summary>
		private const string Query = "SELECT * FROM ( SELECT  OWNER PROCEDURE_SCHEMA,  OBJECT_NAME PROCEDURE_NAME,  OBJECT_TYPE PROCEDURE_TYPE,  NULL PROCEDURE_DEFINITION,  NULL DESCRIPTION,  CREATED DATE_CREATED,  LAST_DDL_TIME DATE_MODIFIED FROM  ALL_OBJECTS WHERE  OBJECT_TYPE IN ('PROCEDURE','FUNCTION') UNION ALL SELECT  ARG.OWNER PROCEDURE_SCHEMA,  ARG.PACKAGE_NAME||'.'|| ARG.OBJECT_NAME PROCEDURE_NAME,  DECODE(MIN(ARG.POSITION), 0, 'FUNCTION', 'PROCEDURE') PROCEDURE_TYPE,  NULL PROCEDURE_DEFINITION,  DECODE(ARG.OVERLOAD, '', '', 'OVERLOAD') DESCRIPTION,  MIN(OBJ.CREATED) DATE_CREATED,  MAX(OBJ.LAST_DDL_TIME) DATE_MODIFIED FROM  ALL_OBJECTS OBJ,  ALL_ARGUMENTS ARG WHERE  ARG.PACKAGE_NAME IS NOT NULL AND  ARG.OWNER = OBJ.OWNER AND  ARG.OBJECT_ID = OBJ.OBJECT_ID GROUP BY ARG.OWNER, ARG.PACKAGE_NAME, ARG.OBJECT_NAME, ARG.OVERLOAD) PROCEDURES WHERE  PROCEDURE_SCHEMA = {0} AND  PROCEDURE_NAME = {1} AND  PROCEDURE_TYPE = {2} ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME";

		/// <summary>
		/// ORDER BY LINE makes the concatenated text follow the source's line order.
		/// </summary>
		private const string SourceQuery = "SELECT TEXT FROM ALL_SOURCE WHERE OWNER = '{0}' AND NAME = '{1}' ORDER BY LINE";
		#endregion

		#region Methods

		protected override void AddTableColumns() => AddCustomerColumns();

		protected override void MapRow( object[] values, object[] row, MiviTra.Common.CommandFactory commandFactory )
		{
			int count = values.Length;
			string procedureName = null;
			// int.MaxValue never equals a loop index, so unless it is replaced below, every column
			// is copied unchanged.
			int definitionIndex = int.MaxValue;
			if( this.GetConnection().method_54().method_41( MiviTra.Common.CommonSchemaOptions.ShowProcedureDefinitions ) )
			{
				procedureName = values[ 1 ] as string;
				// Only names without a dot get a definition. Packaged names like PKG.PROC from the
				// package branch keep the query's NULL definition.
				if( ( object )procedureName != null && procedureName.IndexOf( '.' ) == -1 )
					definitionIndex = 3;
			}
			for( int i = 0 ; i < count ; ++i )
			{
				if( i != definitionIndex )
					row[ i ] = values[ i ];
				else
				{
					// Column 0 is the schema and column 3 the definition, following Query's
					// select-list order.
					string owner = values[ 0 ] as string;
					// The second command is created on the connection of the command from
					// commandFactory and is disposed, with its reader, once the text has been
					// gathered.
					using( System.Data.Common.DbCommand dbCommand = commandFactory.method_0().Connection.CreateCommand() )
					{
						dbCommand.CommandText = string.Format( SourceQuery, ( object )EscapeLiteral( owner ), ( object )EscapeLiteral( procedureName ) );
						using( System.Data.Common.DbDataReader dbDataReader = dbCommand.ExecuteReader() )
						{
							System.Text.StringBuilder definition = new System.Text.StringBuilder();
							while( dbDataReader.Read() )
								definition.Append( dbDataReader.GetString( 0 ) );
							row[ i ] = ( object )definition.ToString();
						}
					}
				}
			}
		}

		private static string EscapeLiteral( string value )
		{
			// Doubling single quotes keeps a name inside SourceQuery's quoted literals, so O'NEIL
			// becomes O''NEIL. Null is returned as null.
			return value == null ? null : value.Replace( "'", "''" );
		}

		internal override void Prepare()
		{
			string procedureSchema = this.QuoteOrDefault(0, MiviTra.Common.ColumnNames.string_100);
			string procedureName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_101);
			// All three values are placed after '=' in Query's outer WHERE clause, joined by AND,
			// so each must be a complete SQL operand.
			string procedureType = this.QuoteOrDefault(2, MiviTra.Common.ColumnNames.string_103);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = Query;
			int argCount = 3;
			object[] args = new object[ argCount ];
			int schemaIndex = 0;
			string schemaArg = procedureSchema;
			args[ schemaIndex ] = ( object )schemaArg;
			int nameIndex = 1;
			string nameArg = procedureName;
			args[ nameIndex ] = ( object )nameArg;
			int typeIndex = 2;
			string typeArg = procedureType;
			args[ typeIndex ] = ( object )typeArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
