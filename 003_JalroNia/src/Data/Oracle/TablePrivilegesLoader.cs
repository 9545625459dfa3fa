namespace JalroNia.Oracle
{
	#region Class TablePrivilegesLoader
	internal sealed class TablePrivilegesLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// IS_GRANTABLE is 1 when GRANTABLE is 'YES' and 0 otherwise. PUBLIC as schema becomes NULL
		/// through DECODE.
		/// </summary>
		private const string SelectColumns = "  ATP.GRANTOR,  ATP.GRANTEE,  DECODE ({0}, 'PUBLIC', NULL, {0}) TABLE_SCHEMA,  {1} TABLE_NAME,  ATP.PRIVILEGE PRIVILEGE_TYPE,  DECODE(ATP.GRANTABLE, 'YES', 1, 0) IS_GRANTABLE";

		private const string OuterQuery = "SELECT * FROM ({2}) TABLE_PRIVELEGES WHERE  TABLE_NAME = {1}  {0} ORDER BY TABLE_SCHEMA, TABLE_NAME";

		/// <summary>
		/// Names starting with BIN$ and names containing '/' are excluded from both branches, since
		/// the synonym branch reuses this same text.
		/// </summary>
		private const string BaseQuery = " SELECT  {0} FROM ALL_TAB_PRIVS  ATP  {1} WHERE  ATP.TABLE_NAME NOT LIKE 'BIN$%' AND  INSTR(ATP.TABLE_NAME, '/') = 0  {2}";

		private const string SynonymTable = ", ALL_SYNONYMS ASY";

		private const string SynonymJoin = "AND ATP.TABLE_NAME = ASY.TABLE_NAME AND ATP.TABLE_SCHEMA = ASY.TABLE_OWNER";
		#endregion

		#region Methods

		protected override void AddTableColumns() => AddProductColumns();

		internal override void Prepare()
		{
			// The schema condition sits after TABLE_NAME = {1} with no AND, so it must be empty or
			// start with AND.
			string schemaCondition = this.BuildAndCondition(0, MiviTra.Common.ColumnNames.string_66);
			string tableName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_67);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			string columnsFormat = SelectColumns;
			object tableSchema = "ATP.TABLE_SCHEMA";
			object tableNameColumn = "ATP.TABLE_NAME";
			string columns = string.Format( columnsFormat, tableSchema, tableNameColumn );
			string innerQuery = string.Format( BaseQuery, ( object )columns, ( object )string.Empty, ( object )string.Empty );
			// With IncludeSynonyms set, each grant on an object is repeated under every synonym
			// that targets it. UNION removes rows that match between the branches.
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
			// query.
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
