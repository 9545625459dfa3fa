/*
 * Builds the Oracle dictionary query that lists foreign keys one column pair per row. Each
 * referencing constraint in ALL_CONSTRAINTS is joined to the primary or unique key it points at,
 * and their columns in ALL_CONS_COLUMNS are matched by position. Prepare fills the select list
 * into BaseQuery, wraps the result in OuterQuery (whose WHERE clause takes the filter strings),
 * and stores the text on the command from the binding. The row layout comes from the base class
 * through AddTableColumns.
 */
namespace JalroNia.Oracle
{
	#region Class ForeignKeysLoader
	internal sealed class ForeignKeysLoader : OracleSchemaCollectionBase
	{
		#region Constants
		/// <summary>
		/// Placeholders 0 and 2 each appear twice so DECODE can turn the PUBLIC owner into NULL and
		/// keep any other owner. UPDATE_RULE is the literal 'NO ACTION' on every row, while
		/// DELETE_RULE is read from the referencing constraint.
		/// </summary>
		private const string SelectColumns = "  DECODE ({0}, 'PUBLIC', NULL, {0}) PK_TABLE_SCHEMA,  {1} PK_TABLE_NAME,  PC.COLUMN_NAME PK_COLUMN_NAME,  DECODE ({2}, 'PUBLIC', NULL, {2}) FK_TABLE_SCHEMA,  {3} FK_TABLE_NAME,  FC.COLUMN_NAME FK_COLUMN_NAME,  PC.POSITION ORDINAL,  'NO ACTION' UPDATE_RULE,  FK.DELETE_RULE DELETE_RULE,  PK.CONSTRAINT_NAME PK_NAME,  FK.CONSTRAINT_NAME   FK_NAME,  FK.DEFERRABLE DEFERRABILITY";

		private const string OuterQuery = "SELECT * FROM ({4}) FOREIGN_KEYS WHERE  PK_TABLE_NAME = {1} AND  FK_TABLE_NAME = {3} {0} {2} ORDER BY FK_TABLE_SCHEMA, FK_TABLE_NAME";

		/// <summary>
		/// PC.POSITION = FC.POSITION pairs the Nth key column with the Nth referencing column. A
		/// two-column key therefore yields two rows, with ORDINAL 1 and 2.
		/// </summary>
		private const string BaseQuery = " SELECT  {0} FROM  ALL_CONSTRAINTS PK,  ALL_CONS_COLUMNS PC,  ALL_CONSTRAINTS FK,  ALL_CONS_COLUMNS FC  {1} WHERE PK.OWNER = PC.OWNER  AND PK.CONSTRAINT_NAME = PC.CONSTRAINT_NAME  AND FK.OWNER = FC.OWNER  AND FK.CONSTRAINT_NAME = FC.CONSTRAINT_NAME  AND PK.CONSTRAINT_TYPE IN ('P', 'U')  AND FK.CONSTRAINT_TYPE = 'R'  AND PK.CONSTRAINT_NAME = FK.R_CONSTRAINT_NAME  AND PK.OWNER = FK.R_OWNER  AND PC.POSITION = FC.POSITION  {2}";

		private const string SynonymTables = ", ALL_SYNONYMS PK_ASY, ALL_SYNONYMS FK_ASY";

		private const string SynonymJoin = "AND PK.TABLE_NAME = PK_ASY.TABLE_NAME AND PK.OWNER = PK_ASY.TABLE_OWNER AND FK.TABLE_NAME = FK_ASY.TABLE_NAME AND FK.OWNER = FK_ASY.TABLE_OWNER";
		#endregion

		#region Methods

		protected override void AddTableColumns() => AddPaymentTermColumns();

		internal override void Prepare()
		{
			// Slots 0 and 2 of OuterQuery follow the two equality tests with no AND of their own.
			// These condition strings must therefore be empty or begin with AND for the SQL to
			// parse.
			string pkSchemaCondition = this.BuildAndCondition(0, MiviTra.Common.ColumnNames.string_70);
			string pkTableName = this.QuoteOrDefault(1, MiviTra.Common.ColumnNames.string_71);
			string fkSchemaCondition = this.BuildAndCondition(2, MiviTra.Common.ColumnNames.string_74);
			string fkTableName = this.QuoteOrDefault(3, MiviTra.Common.ColumnNames.string_75);
			MiviTra.Common.CommandFactory commandFactory = this.CreateBinding();
			string columnsFormat = SelectColumns;
			object pkOwner = "PK.OWNER";
			object pkTable = "PK.TABLE_NAME";
			object fkOwner = "FK.OWNER";
			object fkTable = "FK.TABLE_NAME";
			string columns = string.Format( columnsFormat, pkOwner, pkTable, fkOwner, fkTable );
			// Both trailing slots of BaseQuery are empty strings, so this query reads only the
			// dictionary tables themselves and adds no synonym rows.
			string innerQuery = string.Format( BaseQuery, ( object )columns, ( object )string.Empty, ( object )string.Empty );
			System.Data.Common.DbCommand dbCommand = commandFactory.method_0();
			string queryFormat = OuterQuery;
			// The array order must match OuterQuery's placeholder numbers: 0 and 2 are the schema
			// conditions, 1 and 3 the table-name operands, and 4 the inner query.
			int argCount = 5;
			object[] args = new object[ argCount ];
			int pkSchemaIndex = 0;
			string pkSchemaArg = pkSchemaCondition;
			args[ pkSchemaIndex ] = ( object )pkSchemaArg;
			int pkTableIndex = 1;
			string pkTableArg = pkTableName;
			args[ pkTableIndex ] = ( object )pkTableArg;
			int fkSchemaIndex = 2;
			string fkSchemaArg = fkSchemaCondition;
			args[ fkSchemaIndex ] = ( object )fkSchemaArg;
			int fkTableIndex = 3;
			string fkTableArg = fkTableName;
			args[ fkTableIndex ] = ( object )fkTableArg;
			int innerQueryIndex = 4;
			string innerQueryArg = innerQuery;
			args[ innerQueryIndex ] = ( object )innerQueryArg;
			string commandText = string.Format( queryFormat, args );
			dbCommand.CommandText = commandText;
		}
		#endregion
	}
	#endregion
}
