namespace JalroNia.Oracle
{
	#region Class PrimaryKeysLoader
	internal sealed class PrimaryKeysLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// PUBLIC as owner becomes NULL through DECODE. ORDINAL gives a column's place in a
		/// composite key, for example 1 and 2 for a key on (ID, LINE).
		/// </summary>
		private const string SelectColumns = "  DECODE ({0}, 'PUBLIC', NULL, {0}) TABLE_SCHEMA,  {1} TABLE_NAME,  ACC.COLUMN_NAME COLUMN_NAME,  ACC.POSITION ORDINAL,  ACC.CONSTRAINT_NAME PKNAME";

		private const string OuterQuery = "SELECT * FROM ({2}) PRIMARY_KEYS WHERE  TABLE_NAME = {1}  {0} ORDER BY TABLE_SCHEMA, TABLE_NAME";

		/// <summary>
		/// Only type 'P' is accepted here, unlike the foreign-key query, which also takes unique
		/// keys ('U').
		/// </summary>
		private const string BaseQuery = " SELECT {0} FROM  ALL_CONSTRAINTS AC,  ALL_CONS_COLUMNS ACC  {1} WHERE  AC.OWNER = ACC.OWNER AND  AC.TABLE_NAME = ACC.TABLE_NAME AND  AC.CONSTRAINT_TYPE = 'P' AND  AC.CONSTRAINT_NAME = ACC.CONSTRAINT_NAME {2}";

		private const string SynonymTable = ", ALL_SYNONYMS ASY";

		private const string SynonymJoin = "AND AC.TABLE_NAME = ASY.TABLE_NAME AND AC.OWNER = ASY.TABLE_OWNER";
		#endregion

		#region Methods

		protected override void AddTableColumns() => AddItemColumns();

		internal override void Prepare()
		{
			// The schema condition lands in OuterQuery slot 0, after TABLE_NAME = {1} with no AND,
			// so it must be empty or start with AND.
			string schemaCondition = this.BuildAndCondition(0, MiviTra.Common.ColumnNames.string_66);
			string tableName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_67);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			string columnsFormat = SelectColumns;
			object owner = "AC.OWNER";
			object tableNameColumn = "AC.TABLE_NAME";
			string columns = string.Format( columnsFormat, owner, tableNameColumn );
			string innerQuery = string.Format( BaseQuery, ( object )columns, ( object )string.Empty, ( object )string.Empty );
			// With IncludeSynonyms set, each synonym pointing at a table adds a copy of that
			// table's key rows under the synonym's owner and name. UNION then removes rows
			// repeated between the two branches.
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
			// Slot 0 is the schema condition, slot 1 the table-name operand and slot 2 the inner
			// query, matching OuterQuery's placeholders.
			int argCount = 3;
			object[] args = new object[ argCount ];
			int schemaIndex = 0;
			string schemaArg = schemaCondition;
			args[ schemaIndex ] = ( object )schemaArg;
			int tableNameIndex = 1;
			string tableNameArg = tableName;
			args[ tableNameIndex ] = ( object )tableNameArg;
			int innerQueryIndex = 2;
			string innerQueryArg = innerQuery;
			args[ innerQueryIndex ] = ( object )innerQueryArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
