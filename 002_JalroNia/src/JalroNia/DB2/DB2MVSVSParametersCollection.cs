/// Data Provider For IBM DB2
///
/// DB2MVSVSParametersCollection - Retrieves Parameters For Procedures and Functions
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSParametersCollection : DB2VSParametersCollection
   {
       internal DB2MVSVSParametersCollection()
       {
	   // Set once at construction, before any query text is built.
	   MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {

		// The WHERE keeps only ROWTYPE P, O, B, R and C, so the Direction CASE, which has no ELSE,
		// always finds a match: P gives IN, O gives OUT, B gives IN/OUT, and both C and R give
		// RETVAL. Rows with CAST_FUNCTION other than 'N' are left out. SUBTYPE 'B' or 'M' appends
		// a suffix to the trimmed TYPENAME, and SUBTYPE 'B' also sets ProviderDataType to 0. A
		// DECIMAL with LENGTH 9 and SCALE 3 gives Length 9/2 + 1 = 5, Precision 9 and Scale 3.
		string commandText =

"SELECT" +
    "    RP.SCHEMA                   AS \"Schema\"," +
    "    RP.NAME                     AS \"Procedure\"," +
    "    RP.PARMNAME                 AS \"Name\"," +
    "    RP.ORDINAL                  AS \"Ordinal\"," +
    "    CAST (" +
    "	    CASE" +
    "	      WHEN RP.ROWTYPE ='P'     THEN  'IN'" +
    "	      WHEN RP.ROWTYPE ='O'     THEN  'OUT'" +
    "	      WHEN RP.ROWTYPE ='B'     THEN  'IN/OUT'" +
    "	      WHEN RP.ROWTYPE ='C' OR RP.ROWTYPE ='R'     THEN  'RETVAL'" +
    "       END" +
    "       AS VARCHAR(18) )             AS \"Direction\"," +
    "    CAST (" +
    "	    CASE" +
    "	      WHEN RP.SUBTYPE = 'B'                       THEN RTRIM(RP.TYPENAME) || 'FOR BIT DATA'" +
    "	      WHEN RP.SUBTYPE = 'M'                       THEN RTRIM(RP.TYPENAME) || 'FOR MIXED DATA'" +
    "	      ELSE RP.TYPENAME" +
    "       END" +
    "       AS CHAR(128) )               AS \"NativeDataType\"," +
    "    CAST (" +
    "	    CASE" +
    "	      WHEN RP.TYPENAME ='DECIMAL'     THEN  LENGTH/2 + 1" +
    "	      ELSE LENGTH" +
    "	    END" +
    "       AS INTEGER )                 AS \"Length\"," +
    "    CAST (" +
    "	    CASE" +
    "	      WHEN RP.TYPENAME ='SMALLINT'    THEN   5" +
    "	      WHEN RP.TYPENAME ='INTEGER'     THEN  10" +
    "	      WHEN RP.TYPENAME ='DOUBLE'      THEN  15" +
    "	      WHEN RP.TYPENAME ='REAL'        THEN   7" +
    "	      WHEN RP.TYPENAME ='DECIMAL'     THEN   LENGTH" +
    "	      ELSE 0" +
    "	    END" +
    "       AS INTEGER )                 AS \"Precision\"," +
    "    CAST (" +
    "	    CASE" +
    "	      WHEN RP.TYPENAME ='TIMESTAMP'   THEN   6" +
    "	      WHEN RP.TYPENAME ='DECIMAL'     THEN   SCALE" +
    "	      ELSE 0" +
    "	    END" +
    "       AS INTEGER )                 AS \"Scale\"," +
    "    CAST (" +
    "	    CASE" +
    "	      WHEN RP.SUBTYPE = 'B'                       THEN RTRIM(RP.TYPENAME) || 'FOR BIT DATA'" +
    "	      WHEN RP.SUBTYPE = 'M'                       THEN RTRIM(RP.TYPENAME) || 'FOR MIXED DATA'" +
    "	      ELSE RP.TYPENAME" +
    "       END" +
    "       AS CHAR(128) )               AS \"UserDataType\"," +
    "    CAST (CASE WHEN RP.SUBTYPE = 'B' THEN 0 ELSE 1 END AS SMALLINT) AS \"ProviderDataType\"," +
    "    CAST ( 0  AS INTEGER )             AS \"ProviderDbType\"," +
    "    CAST ( 'FrameworkDataType' AS VARCHAR(128) ) AS \"FrameworkDataType\" "+
    "FROM" +
    "    SYSIBM.SYSPARMS RP" +
    " WHERE  RP.ROWTYPE IN ('P', 'O', 'B', 'R', 'C')" +
    "     AND RP.CAST_FUNCTION = 'N' ";

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Positions 0, 1, 3 sort by Schema, Procedure and Ordinal, so the parameters of each
		// routine come out in ORDINAL order.
		commandText += BuildOrderBy(new int[] { 0, 1, 3 });
		commandText += "FOR READ ONLY WITH UR";

		return commandText;
	   }
	}
    }
}
