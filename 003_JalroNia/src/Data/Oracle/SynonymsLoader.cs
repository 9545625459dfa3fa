namespace JalroNia.Oracle
{
	#region Class SynonymsLoader
	internal sealed class SynonymsLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// Names containing '/' are excluded before filtering. TABLE_TYPE is 'SYSTEM' when the
		/// target owner is in the DECODE list and 'USER' otherwise; a synonym to a SYS table thus
		/// gets SYSTEM.
		/// </summary>
		private const string Query = "SELECT * FROM ( SELECT  DECODE (OWNER, 'PUBLIC', NULL, OWNER) SYNONYM_SCHEMA,  SYNONYM_NAME,  TABLE_OWNER TABLE_SCHEMA,  TABLE_NAME,  DB_LINK,  DECODE(TABLE_OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER') TABLE_TYPE FROM ALL_SYNONYMS WHERE  INSTR(SYNONYM_NAME, '/') = 0) SYNONYMS WHERE  SYNONYM_NAME = {0} AND  TABLE_TYPE = {1}  {2} ORDER BY SYNONYM_SCHEMA, SYNONYM_NAME";
		#endregion

		#region Methods

		protected override void AddTableColumns()
		{
		}

		internal override void Prepare()
		{
			// The schema condition is placed last in the query, after TABLE_TYPE = {1} with no
			// AND, so it must be empty or begin with AND.
			string schemaCondition = this.BuildAndCondition(0, "SYNONYM_SCHEMA");
			string synonymName = this.QuoteOrDefault(1, "SYNONYM_NAME");
			string tableType = this.QuoteOrDefault(2, "TABLE_TYPE");
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = Query;
			int argCount = 3;
			// The slot order differs from the restriction order: the name is 0, the type is 1 and
			// the schema condition is 2, matching Query's placeholders.
			object[] args = new object[ argCount ];
			int nameIndex = 0;
			string nameArg = synonymName;
			args[ nameIndex ] = ( object )nameArg;
			int typeIndex = 1;
			string typeArg = tableType;
			args[ typeIndex ] = ( object )typeArg;
			int schemaIndex = 2;
			string schemaArg = schemaCondition;
			args[ schemaIndex ] = ( object )schemaArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
