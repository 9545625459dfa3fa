/*
 * Builds the routine list from SYSIBM.SYSROUTINES, with a left join to SYSIBM.SYSROUTINES_SRC for
 * the creation statement. It then adds the restriction filter, an ordering by schema and name, and
 * the read-only uncommitted-read clause.
 */
namespace JalroNia.DB2
{
	using System.Data.Common;

	internal class DB2MVSProceduresCollection : DB2ProceduresCollection
	{
		internal DB2MVSProceduresCollection()
		{
			MaxColumnLength = 18;
		}
		
		protected override string CommandText
		{
			get
			{

				// The left join keeps routines that have no source row, and their
				// PROCEDURE_DEFINITI is then NULL. Routine types other than 'P' and 'F' get a NULL
				// PROCEDURE_TYPE.
				const string mvsCommandText= 
					"SELECT " +
					"  R.SCHEMA           AS \"PROCEDURE_SCHEMA\"," +
					"  R.NAME             AS \"PROCEDURE_NAME\"," +
					"  CAST(" + 
					"      CASE" +
					"        WHEN R.ROUTINETYPE = 'P'" +
					"          THEN 'PROCEDURE'" +
					"        WHEN R.ROUTINETYPE = 'F'" +
					"          THEN 'FUNCTION'" +
					"      END" + 	
					"   AS VARCHAR(18) )  AS \"PROCEDURE_TYPE\"," +
					"  SRC.CREATESTMT     AS \"PROCEDURE_DEFINITI\"," +
					"  R.REMARKS          AS \"DESCRIPTION\"" +
					" FROM " +
					"  SYSIBM.SYSROUTINES R" +
					"  LEFT JOIN " +
					"     SYSIBM.SYSROUTINES_SRC SRC" +
					"  ON " +
					"     R.SCHEMA = SRC.SCHEMA" +
					"  AND R.NAME   = SRC.ROUTINENAME ";
				
				string schemaFilter = BuildWithSelect( mvsCommandText, false );				
				schemaFilter += BuildWhereClause( );
				schemaFilter += BuildOrderBy( 0, 1 );
				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;			
			}
		}
	}	
}
