namespace JalroNia.Oracle
{
	#region Class TablesLoader
	internal sealed class TablesLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// Slot 3 is either empty or a leading comma plus the description column. This lets the
		/// same format serve both column sets.
		/// </summary>
		private const string SelectColumns = "  DECODE ({0}, 'PUBLIC', NULL, {0}) TABLE_SCHEMA,  {1} TABLE_NAME,  {2} TABLE_TYPE,  AO.CREATED DATE_CREATED,  AO.LAST_DDL_TIME DATE_MODIFIED  {3}";

		/// <summary>
		/// Owners whose last three letters are SYS, and the SYSTEM owner, turn TABLE into SYSTEM
		/// TABLE and VIEW into SYSTEM VIEW. Any other owner keeps OBJECT_TYPE. So a TABLE owned by
		/// MDSYS gives SYSTEM TABLE, and a VIEW owned by APP gives VIEW.
		/// </summary>
		private const string ObjectTableType = "DECODE(SUBSTR(AO.OWNER, -3, 3), 'SYS', DECODE(AO.OBJECT_TYPE,'TABLE','SYSTEM TABLE', 'VIEW', 'SYSTEM VIEW', AO.OBJECT_TYPE), DECODE(AO.OWNER, 'SYSTEM', DECODE(AO.OBJECT_TYPE, 'TABLE','SYSTEM TABLE', 'VIEW', 'SYSTEM VIEW', AO.OBJECT_TYPE), AO.OBJECT_TYPE) )";

		/// <summary>
		/// Synonym rows follow the same owner rule, giving SYSTEM SYNONYM or SYNONYM.
		/// </summary>
		private const string SynonymTableType = "DECODE(SUBSTR(ASY.OWNER, -3, 3), 'SYS', 'SYSTEM SYNONYM', DECODE(ASY.OWNER, 'SYSTEM', 'SYSTEM SYNONYM', 'SYNONYM'))";

		private const string DescriptionColumn = ",ATC.COMMENTS DESCRIPTION";

		private const string CommentsTable = ", ALL_TAB_COMMENTS ATC";

		/// <summary>
		/// The (+) marks make this an outer join, so objects with no comment row still appear, with
		/// a NULL DESCRIPTION.
		/// </summary>
		private const string CommentsJoin = " AND AO.OWNER = ATC.OWNER (+) AND AO.OBJECT_NAME = ATC.TABLE_NAME (+)";

		private const string SynonymTable = ", ALL_SYNONYMS ASY";

		private const string SynonymJoin = "AND AO.OBJECT_NAME = ASY.TABLE_NAME AND AO.OWNER = ASY.TABLE_OWNER";

		/// <summary>
		/// The schema condition in slot 2 follows TABLE_TYPE = {1} with no AND, so it must be empty
		/// or begin with AND. TABLE_TYPE is the derived label, so filtering on SYSTEM VIEW works.
		/// </summary>
		private const string OuterQuery = "SELECT * FROM ({3}) TABLES WHERE  TABLE_NAME = {0} AND  TABLE_TYPE = {1}  {2} ORDER BY TABLE_TYPE, TABLE_SCHEMA, TABLE_NAME";

		private const string BaseQuery = " SELECT  {0} FROM ALL_OBJECTS AO {1} WHERE  AO.OBJECT_TYPE IN ('TABLE', 'VIEW') AND  AO.OBJECT_NAME NOT LIKE 'BIN$%' AND  INSTR(AO.OBJECT_NAME, '/') = 0 {2}";
		#endregion

		#region Methods

		protected override void AddTableColumns()
		{
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_66, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_67, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_68, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_107, typeof( System.DateTime ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_108, typeof( System.DateTime ) );
			// This must test the same option as Prepare; otherwise the query would return a column
			// the table lacks, or the reverse.
			if( this.GetConnection().method_54().method_41( MiviTra.Common.CommonSchemaOptions.ShowDescriptions ) )
				this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_1, typeof( string ) );
		}

		internal override void Prepare()
		{
			string schemaCondition = this.BuildAndCondition(0, MiviTra.Common.ColumnNames.string_66);
			string tableName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_67);
			string tableType = this.QuoteOrDefault(2, MiviTra.Common.ColumnNames.string_68);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			string descriptionSelect = "";
			string commentsWhere = "";
			string commentsFrom = "";
			if( this.GetConnection().method_54().method_41( MiviTra.Common.CommonSchemaOptions.ShowDescriptions ) )
			{
				descriptionSelect = DescriptionColumn;
				commentsFrom = CommentsTable;
				commentsWhere = CommentsJoin;
			}
			string columnsFormat = SelectColumns;
			object owner = "AO.OWNER";
			object objectName = "AO.OBJECT_NAME";
			object objectType = ObjectTableType;
			object description = descriptionSelect;
			// The three description strings start empty, so without ShowDescriptions the select
			// list ends at DATE_MODIFIED and no comments table is joined.
			string columns = string.Format( columnsFormat, owner, objectName, objectType, description );
			string innerQuery = string.Format( BaseQuery, ( object )columns, ( object )commentsFrom, ( object )commentsWhere );
			if( this.GetConnection().method_54().method_41( MiviTra.Common.CommonSchemaOptions.IncludeSynonyms ) )
			{
				string synonymColumnsFormat = SelectColumns;
				object synonymOwner = "ASY.OWNER";
				object synonymName = "ASY.SYNONYM_NAME";
				object synonymType = SynonymTableType;
				object synonymDescription = descriptionSelect;
				string synonymColumns = string.Format( synonymColumnsFormat, synonymOwner, synonymName, synonymType, synonymDescription );
				// The synonym branch keeps the comments join and adds ALL_SYNONYMS. It still reads
				// ALL_OBJECTS, so a synonym appears only when its target is a table or view that
				// passes BaseQuery's filters.
				string synonymQuery = string.Format( BaseQuery, ( object )synonymColumns, ( object )( commentsFrom + SynonymTable ), ( object )( commentsWhere + SynonymJoin ) );
				// UNION removes rows that repeat between the object branch and the synonym branch.
				innerQuery = string.Format( "{0} UNION {1}", ( object )innerQuery, ( object )synonymQuery );
			}
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = OuterQuery;
			int argCount = 4;
			// Slot 0 is the name operand, slot 1 the type operand, slot 2 the schema condition and
			// slot 3 the inner query, matching OuterQuery's placeholders.
			object[] args = new object[ argCount ];
			int tableNameIndex = 0;
			string tableNameArg = tableName;
			args[ tableNameIndex ] = ( object )tableNameArg;
			int tableTypeIndex = 1;
			string tableTypeArg = tableType;
			args[ tableTypeIndex ] = ( object )tableTypeArg;
			int schemaIndex = 2;
			string schemaArg = schemaCondition;
			args[ schemaIndex ] = ( object )schemaArg;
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
