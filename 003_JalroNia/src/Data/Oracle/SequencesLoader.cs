namespace JalroNia.Oracle
{
	#region Class SequencesLoader
	internal sealed class SequencesLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// CYCLE_FLAG and ORDER_FLAG become 1 for 'Y' and 0 otherwise. SEQUENCE_TYPE is 'SYSTEM'
		/// for owners in the DECODE list and 'USER' for any other owner, so a SYS sequence gives
		/// SYSTEM and one owned by APP gives USER. The outer WHERE compares against this derived
		/// label, not a stored column.
		/// </summary>
		private const string Query = "SELECT * FROM ( SELECT  SEQUENCE_OWNER SEQUENCE_SCHEMA,  SEQUENCE_NAME,  MIN_VALUE,  MAX_VALUE,  INCREMENT_BY,  DECODE(CYCLE_FLAG, 'Y', 1, 0) CYCLE_FLAG,  DECODE(ORDER_FLAG, 'Y', 1, 0) ORDER_FLAG,  CACHE_SIZE,  LAST_NUMBER,  DECODE(SEQUENCE_OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER') SEQUENCE_TYPE FROM ALL_SEQUENCES) SEQUENCES WHERE  SEQUENCE_SCHEMA = {0} AND  SEQUENCE_NAME = {1} AND  SEQUENCE_TYPE = {2} ORDER BY SEQUENCE_SCHEMA, SEQUENCE_NAME";
		#endregion

		#region Methods

		protected override void AddTableColumns()
		{
			// Column names are the query aliases written out literally, in select-list order.
			this.Table.Columns.Add( "SEQUENCE_SCHEMA", typeof( string ) );
			this.Table.Columns.Add( "SEQUENCE_NAME", typeof( string ) );
			// MIN_VALUE, MAX_VALUE, INCREMENT_BY and LAST_NUMBER use decimal because Oracle
			// sequence bounds can exceed the range of long.
			this.Table.Columns.Add( "MIN_VALUE", typeof( decimal ) );
			this.Table.Columns.Add( "MAX_VALUE", typeof( decimal ) );
			this.Table.Columns.Add( "INCREMENT_BY", typeof( decimal ) );
			// The two flags arrive as the numbers 0 or 1 from DECODE and are held in bool columns.
			this.Table.Columns.Add( "CYCLE_FLAG", typeof( bool ) );
			this.Table.Columns.Add( "ORDER_FLAG", typeof( bool ) );
			this.Table.Columns.Add( "CACHE_SIZE", typeof( int ) );
			this.Table.Columns.Add( "LAST_NUMBER", typeof( decimal ) );
			this.Table.Columns.Add( "SEQUENCE_TYPE", typeof( string ) );
		}

		internal override void Prepare()
		{
			// Each value goes on the right of an equality in the outer WHERE clause, joined by
			// AND, so it must be a complete SQL operand.
			string sequenceSchema = this.QuoteOrDefault(0, "SEQUENCE_SCHEMA");
			string sequenceName = this.QuoteOrDefault(1, "SEQUENCE_NAME");
			string sequenceType = this.QuoteOrDefault(2, "SEQUENCE_TYPE");
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = Query;
			int argCount = 3;
			object[] args = new object[ argCount ];
			int schemaIndex = 0;
			string schemaArg = sequenceSchema;
			args[ schemaIndex ] = ( object )schemaArg;
			int nameIndex = 1;
			string nameArg = sequenceName;
			args[ nameIndex ] = ( object )nameArg;
			int typeIndex = 2;
			string typeArg = sequenceType;
			args[ typeIndex ] = ( object )typeArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
