/*
 * Builds the SQL that lists the columns of tables and views from SYSIBM.SYSCOLUMNS joined to
 * SYSIBM.SYSTABLES. The constructor sets the inherited MaxColumnLength, and each read of
 * CommandText builds the statement again. The fixed SELECT goes through the inherited
 * BuildWithSelect, and then the BuildWhereClause output, the BuildOrderBy output and a read-only
 * suffix are appended in that order. Length, precision and scale are worked out inside the SQL
 * from the catalog type code, not in C#.
 */
using System;

/// Data Provider For IBM DB2
///
/// DB2MVSVSColumnsCollection - The columns schema
///

namespace JalroNia.DB2
{
   internal class DB2MVSVSColumnsCollection : DB2VSColumnsCollection
   {
       internal DB2MVSVSColumnsCollection()
       {
	   // Set before CommandText is first read; each MVS collection in this namespace sets the same
	   // value in its constructor.
	   MaxColumnLength = 18;
       }

       protected override string CommandText
       {
	   get
	   {

		// Only columns of tables and views are listed (TYPE 'T' or 'V'). A FLOAT with LENGTH 4 is
		// reported as REAL with precision 7, and a FLOAT with LENGTH 8 gets precision 15. For
		// DECIMAL, Length is LENGTH/2 + 1 using integer division, Precision is LENGTH and Scale is
		// SCALE: LENGTH 7 and SCALE 2 give Length 4, Precision 7 and Scale 2. BLOB, CLOB and
		// DBCLOB take LENGTH2 instead of LENGTH, and TIMESTMP gets scale 6.
		string commandText =

		       "SELECT" +
		           "    C.TBCREATOR                   AS \"Schema\"," +
		           "    C.TBNAME                      AS \"Table\"," +
		           "    C.NAME                        AS \"Name\"," +
		           "    C.COLNO                       AS \"Ordinal\"," +
		           "    CAST (" +
		           "	    CASE" +
		           "	      WHEN C.NULLS ='Y' THEN	1" +
		           "	      ELSE 0" +
		           "	    END" +
		           "       AS SMALLINT )            AS \"Nullable\"," +
		           "    CAST (" +
		           "	    CASE" +
		           "	      WHEN C.COLTYPE ='FLOAT' AND C.LENGTH = 4 THEN 'REAL'" +
		           "	      ELSE C.COLTYPE" +
		           "	    END" +
		           "       AS CHAR(8) )            AS \"NativeDataType\"," +
		           "    CAST (" +
		           "	    CASE" +
		           "	      WHEN C.COLTYPE ='DECIMAL'     THEN  LENGTH/2 + 1" +
		           "	      WHEN C.COLTYPE ='BLOB'        THEN  LENGTH2" +
		           "	      WHEN C.COLTYPE ='CLOB'        THEN  LENGTH2" +
		           "	      WHEN C.COLTYPE ='DBCLOB'      THEN  LENGTH2" +
		           "	      ELSE LENGTH" +
		           "	    END" +
		           "       AS INTEGER )            AS \"Length\"," +
		           "    CAST (" +
		           "	    CASE" +
		           "	      WHEN C.COLTYPE ='SMALLINT'               THEN   5" +
		           "	      WHEN C.COLTYPE ='INTEGER'                THEN  10" +
		           "	      WHEN C.COLTYPE ='FLOAT' AND C.LENGTH = 8 THEN  15" +
		           "	      WHEN C.COLTYPE ='FLOAT' AND C.LENGTH = 4 THEN   7" +
		           "	      WHEN C.COLTYPE ='DECIMAL'                THEN   LENGTH" +
		           "	      ELSE 0" +
		           "	    END" +
		           "       AS INTEGER )            AS \"Precision\"," +
		           "    CAST (" +
		           "	    CASE" +
		           "	      WHEN C.COLTYPE ='TIMESTMP'    THEN   6" +
		           "	      WHEN C.COLTYPE ='DECIMAL'     THEN   SCALE" +
		           "	      ELSE 0" +
		           "	    END" +
		           "       AS INTEGER )            AS \"Scale\"," +
		           "    CAST (" +
		           "	    CASE" +
		           "	      WHEN C.COLTYPE ='FLOAT' AND C.LENGTH = 4 THEN 'REAL'" +
		           "	      ELSE C.COLTYPE" +
		           "	    END" +
		           "       AS CHAR(8) )            AS \"UserDataType\"," +
		           "    CAST ( CASE WHEN C.FOREIGNKEY = 'B' THEN 0 ELSE 1 END AS INTEGER) AS \"ProviderDataType\"," +
		           "    CAST ( 0  AS INTEGER )        AS \"ProviderDbType\"," +
		           "    CAST ( 'FrameworkDataType' AS VARCHAR(128) )                                  AS \"FrameworkDataType\" " +
		           "FROM" +
		           "    SYSIBM.SYSCOLUMNS C" +
		           "      JOIN" +
		           "    SYSIBM.SYSTABLES T" +
		           "      ON" +
		           "              C.TBCREATOR = T.CREATOR" +
		           "         AND  C.TBNAME   = T.NAME" +
                           "  WHERE  T.TYPE IN ('T', 'V')";

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// The numbers match zero-based positions in the select list, so 0, 1, 3 sorts by Schema,
		// Table and Ordinal.
		commandText += BuildOrderBy(new int[] { 0, 1, 3 });
		// Makes the statement a read-only cursor under uncommitted read, so the catalog scan does
		// not wait on locks held by other work.
		commandText += "FOR READ ONLY WITH UR";

		return commandText;

	   }
       }
   }
}
