namespace JalroNia.Oracle
{
	#region Class SchemataLoader
	internal sealed class SchemataLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// NLS_CHARSET_ID('CHAR_CS') refers to the database character set, so
		/// DEFAULT_CHARACTER_SET_NAME is the same value on every row.
		/// </summary>
		private const string Query = "SELECT * FROM ( SELECT  USERNAME SCHEMA_NAME,  NLS_CHARSET_NAME(NLS_CHARSET_ID('CHAR_CS')) DEFAULT_CHARACTER_SET_NAME,  USER_ID,  CREATED DATE_CREATED FROM ALL_USERS) SCHEMATA WHERE SCHEMA_NAME = {0} ORDER BY SCHEMA_NAME";
		#endregion

		#region Methods

		protected override void AddTableColumns()
		{
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_109, typeof( string ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_58, typeof( string ) );
			// USER_ID has a literal column name matching the query's unaliased USER_ID column.
			this.Table.Columns.Add( "USER_ID", typeof( int ) );
			this.Table.Columns.Add( MiviTra.Common.ColumnNames.string_107, typeof( string ) );
		}

		internal override void Prepare()
		{
			// The value fills the only placeholder, on the right of SCHEMA_NAME =, so it must be a
			// complete SQL operand.
			string schemaName = this.QuoteOrDefault(0, MiviTra.Common.ColumnNames.string_109);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = Query;
			int argCount = 1;
			object[] args = new object[ argCount ];
			int schemaIndex = 0;
			string schemaArg = schemaName;
			args[ schemaIndex ] = ( object )schemaArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
