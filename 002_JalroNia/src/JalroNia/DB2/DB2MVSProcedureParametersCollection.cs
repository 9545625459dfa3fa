/*
 * Builds the procedure-parameter query from SYSIBM.SYSPARMS joined to SYSIBM.SYSROUTINES on
 * schema, name and specific name, giving one row per parameter. Routine type 'T' and row types 'X'
 * and 'S' are skipped. Type codes are turned into direction names, lengths, precision and type
 * text inside the SQL, and the result then goes through BuildWithSelect, the restriction filter
 * and an ordering.
 */
namespace JalroNia.DB2
{
	using System.Data.Common;

	/// <summary>
	/// Retrieves procedure parameters information.
	/// </summary>
	internal class DB2MVSProcedureParametersCollection : DB2ProcedureParametersCollection
	{	  
	    /// <summary>
	    /// Several aliases are cut to exactly 18 characters to stay within this limit, for example
	    /// CHARACTER_MAXIMUM_ and PARAMETER_HASDEFAU.
	    /// </summary>
	    internal DB2MVSProcedureParametersCollection()
	    {
		    MaxColumnLength = 18;
	    }

		/// <summary>
		/// PARAMETER_TYPE maps ROWTYPE 'P', 'O' and 'B' to INPUT, OUTPUT and INPUTOUTPUT, and 'C'
		/// or 'R' to RETURNVALUE; any other code leaves it NULL. IS_NULLABLE is 0 only when the
		/// routine's PARAMETER_STYLE is 'G', and PARAMETER_HASDEFAU is always 0.
		/// </summary>
		protected override string CommandText
		{
			get
			{				
				// CHARACTER_MAXIMUM_ is LENGTH for the six character and graphic types and 0
				// otherwise. CHARACTER_OCTET_LE doubles that value for graphic types, so a
				// VARGRAPHIC of length 10 gives 10 and 20. NUMERIC_PRECISION is fixed per integer
				// and floating type, LENGTH for DECIMAL and NULL otherwise, and NUMERIC_SCALE is 6
				// for TIMESTAMP and SCALE for DECIMAL. A CHAR or VARCHAR with SUBTYPE 'B' gets
				// type text such as 'VARCHAR () FOR BIT DATA', and any SUBTYPE 'B' gets
				// PROVIDER_GENERIC_T 0.
				const string mvsCommandText= 					
					"SELECT " + 
					"   RP.SCHEMA                          AS \"PROCEDURE_SCHEMA\"," +
					"   RP.NAME                            AS \"PROCEDURE_NAME\"," +
					"   RP.PARMNAME                        AS \"PARAMETER_NAME\"," +
					"   CAST(RP.ORDINAL AS INTEGER)        AS \"ORDINAL_POSITION\"," +
					"   CAST (" +
					"     CASE" +
					"      WHEN RP.ROWTYPE ='P'" +
					"      	THEN  'INPUT'" +
					"	  WHEN RP.ROWTYPE ='O'" +
					"      	THEN  'OUTPUT'" +
					"	  WHEN RP.ROWTYPE ='B'" +
					"      	THEN  'INPUTOUTPUT'" +
					"	  WHEN RP.ROWTYPE ='C' OR RP.ROWTYPE ='R'" +
					"      	THEN  'RETURNVALUE'" +
					"     END" +
					"      AS VARCHAR(18) )              AS \"PARAMETER_TYPE\"," +
					"   CAST ( 0 AS SMALLINT )             AS \"PARAMETER_HASDEFAU\"," +
					"   CAST(" +
					"	 CASE" +
					" 	   WHEN  R.PARAMETER_STYLE = 'G'" +
					"         THEN 0 " +
					"       ELSE 1 " +
					"     END        	    AS SMALLINT )         AS \"IS_NULLABLE\"," +
					"   CAST(" +
					"     CASE" +
					"        WHEN RP.TYPENAME = 'CHAR'" +
					"          OR RP.TYPENAME = 'VARCHAR'" +
					"          OR RP.TYPENAME = 'CLOB'" +
					"          OR RP.TYPENAME = 'GRAPHIC'" +
					"          OR RP.TYPENAME = 'VARGRAPHIC'" +
					"          OR RP.TYPENAME = 'DBCLOB'" +
					"	     THEN LENGTH" +
					"        ELSE 0" +
					"      END  	    AS INTEGER) 	    AS \"CHARACTER_MAXIMUM_\"," +
					"   CAST(" +
					"	CASE" +
					"	   WHEN RP.TYPENAME = 'CHAR'" +
					"	     OR RP.TYPENAME = 'VARCHAR'" +
					"	     OR RP.TYPENAME = 'CLOB' " +
					"          THEN LENGTH" +
					"	   WHEN RP.TYPENAME = 'GRAPHIC'" +
					"	     OR RP.TYPENAME = 'VARGRAPHIC'" +
					"	     OR RP.TYPENAME = 'DBCLOB'  " +
					"          THEN LENGTH * 2" +
					"	   ELSE 0" +
					"	END   	    AS INTEGER )    	    AS \"CHARACTER_OCTET_LE\"," +
					"   CAST(" +
					"     CASE" +
					"        WHEN RP.TYPENAME ='SMALLINT'    THEN   5" +
					"        WHEN RP.TYPENAME ='INTEGER'     THEN  10" +
					"        WHEN RP.TYPENAME ='BIGINT'      THEN  19" +
					"        WHEN RP.TYPENAME ='DOUBLE'      THEN  15" +
					"        WHEN RP.TYPENAME ='REAL'        THEN   7" +
					"        WHEN RP.TYPENAME ='DECIMAL'     THEN   LENGTH" +
					"     	ELSE NULL" +
					"	  END   	    AS INTEGER )            AS \"NUMERIC_PRECISION\"," +
					"   CAST(" +
					"	CASE" +
					"	   WHEN RP.TYPENAME ='TIMESTAMP'   THEN   6" +
					"	   WHEN RP.TYPENAME ='DECIMAL'     THEN   SCALE" +
					"	   ELSE NULL" +
				 	"	END  	    AS INTEGER )   	            AS \"NUMERIC_SCALE\"," +
					"   CAST (NULL AS VARCHAR(8))        AS \"DESCRIPTION\"," +
					"   CAST (" +
					"     CASE" +
					"	   WHEN RP.TYPENAME = 'CHAR'    AND RP.SUBTYPE = 'B' THEN  'CHAR () ' || 'FOR BIT DATA'" +
					"	   WHEN RP.TYPENAME = 'VARCHAR' AND RP.SUBTYPE = 'B' THEN 'VARCHAR () ' || 'FOR BIT DATA'" +
					"     ELSE RP.TYPENAME" +
					"	 END" +
					"    AS CHAR(128) )   AS \"DATA_TYPE\"," +
					"   CAST ( CASE WHEN RP.SUBTYPE = 'B' THEN 0 ELSE 1 END AS SMALLINT)        AS \"PROVIDER_GENERIC_T\"," +
					"   CAST ( 0  AS INTEGER )        AS \"PROVIDER_DEFINED_T\"," +
					"   CAST (" +
					"     CASE" +
					"       WHEN RP.TYPENAME ='CHAR'    AND RP.SUBTYPE = 'B' THEN  'CHAR () ' || 'FOR BIT DATA'" +
					"       WHEN RP.TYPENAME ='VARCHAR' AND RP.SUBTYPE = 'B' THEN  'VARCHAR () ' || 'FOR BIT DATA'" +
					"       ELSE RP.TYPENAME" +
					"     END" +
					"    AS CHAR(128) )   AS \"NATIVE_DATA_TYPE\"" +
					" FROM " +
					"   SYSIBM.SYSPARMS RP" +
					"     inner join" +
					"   SYSIBM.SYSROUTINES R" +
					" ON" +
					"   RP.SCHEMA       = R.SCHEMA" +
					" AND RP.NAME         = R.NAME" +
					" AND RP.SPECIFICNAME = R.SPECIFICNAME" +
					" WHERE" +
					"   RP.ROUTINETYPE != 'T'" +
					"   AND RP.ROWTYPE NOT IN ( 'X', 'S' ) ";
		      			 
				string schemaFilter = BuildWithSelect( mvsCommandText );
				schemaFilter += BuildWhereClause( );
				// Zero-based positions 0, 1 and 3 sort by schema, procedure name and then
				// ORDINAL_POSITION.
				schemaFilter += BuildOrderBy( 0, 1, 3 );
				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;
			}
		}
	}
}
