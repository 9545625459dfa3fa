namespace JalroNia.Oracle
{
	#region Class IndexesLoader
	internal sealed class IndexesLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// UNIQUE_ is 1 when UNIQUENESS is 'UNIQUE' and 0 otherwise, so a 'NONUNIQUE' index gives
		/// 0. AUTO_UPDATE, NULL_COLLATION and COLLATION are constants, identical on every row.
		/// </summary>
		private const string SelectColumns = "  DECODE ({0}, 'PUBLIC', NULL, {0}) TABLE_SCHEMA,  {1} TABLE_NAME,  IDX.OWNER INDEX_SCHEMA,  IDX.INDEX_NAME INDEX_NAME,  DECODE(IDX.UNIQUENESS, 'UNIQUE', 1, 0) UNIQUE_,  IDX.INITIAL_EXTENT INITIAL_SIZE,  1 AUTO_UPDATE,  'HIGH' NULL_COLLATION,  COL.COLUMN_POSITION ORDINAL_POSITION,  COL.COLUMN_NAME COLUMN_NAME,  'ASC' COLLATION";

		private const string SynonymTable = ", ALL_SYNONYMS ASY";

		private const string SynonymJoin = "AND IDX.TABLE_NAME = ASY.TABLE_NAME AND IDX.TABLE_OWNER = ASY.TABLE_OWNER";

		/// <summary>
		/// Sorting by ORDINAL_POSITION last keeps the columns of one index together and in key
		/// order. For example, an index on (A, B) gives A at position 1 and then B at position 2.
		/// </summary>
		private const string OuterQuery = "SELECT * FROM ({3}) INDEXES WHERE   INDEX_NAME = {1} AND  TABLE_NAME = {2}  {0} ORDER BY TABLE_SCHEMA, INDEX_NAME, TABLE_NAME, ORDINAL_POSITION";

		/// <summary>
		/// Owner and name are both matched for the index and for its table. Without the owner
		/// tests, same-named indexes in different schemas would cross-join.
		/// </summary>
		private const string BaseQuery = " SELECT {0} FROM  ALL_INDEXES IDX,  ALL_IND_COLUMNS COL {1} WHERE  IDX.OWNER = COL.INDEX_OWNER AND  IDX.INDEX_NAME  = COL.INDEX_NAME AND  IDX.TABLE_OWNER = COL.TABLE_OWNER AND  IDX.TABLE_NAME  = COL.TABLE_NAME {2}";
		#endregion

		#region Methods

		protected override void AddTableColumns()
		{
			// The eleven columns follow the eleven select-list entries in the same order. UNIQUE_
			// and AUTO_UPDATE arrive as the numbers 0 or 1 and land in the two bool columns.
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_66, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_67, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_82, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_83, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_85, typeof( bool ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_89, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_92, typeof( bool ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_93, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_11, typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_8, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_94, typeof( string ) );
		}

		internal override void Prepare()
		{
			string schemaCondition = this.BuildAndCondition(0, MiviTra.Common.ColumnNames.string_66);
			string indexName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_83);
			string tableName = this.QuoteOrDefault(2, MiviTra.Common.ColumnNames.string_67);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			string columnsFormat = SelectColumns;
			object tableOwner = "IDX.TABLE_OWNER";
			object tableNameColumn = "IDX.TABLE_NAME";
			string columns = string.Format( columnsFormat, tableOwner, tableNameColumn );
			// With both trailing slots empty, this first branch reads the indexes under their real
			// table owner and table name.
			string innerQuery = string.Format( BaseQuery, ( object )columns, ( object )string.Empty, ( object )string.Empty );
			// When the IncludeSynonyms option is set, a second SELECT reports the same indexes
			// under each synonym's owner and name. A PUBLIC synonym EMP thus adds a row with
			// TABLE_SCHEMA NULL (via DECODE) and TABLE_NAME EMP. UNION, not UNION ALL, drops rows
			// duplicated between the branches.
			if( this.GetConnection().method_54().method_41( MiviTra.Common.CommonSchemaOptions.IncludeSynonyms ) )
			{
				string synonymColumnsFormat = SelectColumns;
				object synonymOwner = "ASY.OWNER";
				object synonymName = "ASY.SYNONYM_NAME";
				string synonymColumns = string.Format( synonymColumnsFormat, synonymOwner, synonymName );
				string synonymQuery = string.Format( BaseQuery, ( object )synonymColumns, ( object )SynonymTable, ( object )SynonymJoin );
				innerQuery = string.Format( "{0} UNION {1}", ( object )innerQuery, ( object )synonymQuery );
			}
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = OuterQuery;
			// Slot 0 is the schema condition, which follows TABLE_NAME = {2} without an AND and so
			// must be empty or begin with AND. Slots 1 and 2 are the index and table operands, and
			// slot 3 is the inner query.
			int argCount = 4;
			object[] args = new object[ argCount ];
			int schemaIndex = 0;
			string schemaArg = schemaCondition;
			args[ schemaIndex ] = ( object )schemaArg;
			int indexNameIndex = 1;
			string indexNameArg = indexName;
			args[ indexNameIndex ] = ( object )indexNameArg;
			int tableNameIndex = 2;
			string tableNameArg = tableName;
			args[ tableNameIndex ] = ( object )tableNameArg;
			int innerQueryIndex = 3;
			string innerQueryArg = innerQuery;
			args[ innerQueryIndex ] = ( object )innerQueryArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
