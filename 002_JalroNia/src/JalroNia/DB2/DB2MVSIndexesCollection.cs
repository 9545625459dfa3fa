/*
 * Builds the index-metadata query from SYSIBM.SYSINDEXES joined to SYSIBM.SYSKEYS, giving one row
 * per index key column. Names are cast to VARCHAR(18) to match the 18-character MaxColumnLength
 * set in the constructor. The fixed select passes through BuildWithSelect, and then the
 * restriction filter, the ordering and a read-only uncommitted-read clause are appended in that
 * order.
 */
namespace JalroNia.DB2
{
	using System.Data.Common;

	internal class DB2MVSIndexesCollection : DB2IndexesCollection
	{	  
	    internal DB2MVSIndexesCollection()
	    {
		    MaxColumnLength = 18;
	    }

		protected override string CommandText
		{
			// UNIQUE is 1 for every UNIQUERULE except 'D', so a primary key index ('P') reports
			// both PRIMARY_KEY 1 and UNIQUE 1. INTEGRATED copies CLUSTERED, and COLLATION is DESC
			// only for ORDERING 'D'. TYPE is always 'OTHER', and the statistics columns are NULL.
			get
			{				
				// !!! NOTE THAT WE CAST PK & UNI TO 1 or 0, where 1 => true !!!
				const string mvsCommandText = 					
					"SELECT cast(I.TBCREATOR AS VARCHAR(18) )        AS \"TABLE_SCHEMA\"," +
					"       cast(I.TBNAME  AS varchar(18 ) )         AS \"TABLE_NAME\"," +
					"       cast(I.CREATOR AS VARCHAR(18 ))          AS \"INDEX_SCHEMA\"," +
					"       cast(I.NAME AS VARCHAR(18 ) )            AS \"INDEX_NAME\"," +
					"       CAST(" +
					"           CASE" +
					"             WHEN I.UNIQUERULE = 'P' THEN 1" +
					"             ELSE 0" +
					"           END" +
					"             AS SMALLINT)                                     AS  \"PRIMARY_KEY\"," +
					"       CAST(" +
					"           CASE" +
					"             WHEN I.UNIQUERULE = 'D'" +
					"               THEN 0" +
					"             ELSE 1" +
					"           END" +
					"             AS SMALLINT)                                     AS  \"UNIQUE\"," +
					"       CAST(" +
					"           CASE" +
					"             WHEN I.CLUSTERED = 'Y' THEN 1" +
					"             ELSE  0" +
					"           END" +
					"            AS SMALLINT )                                     AS  \"CLUSTERED\"," +
					"       CAST('OTHER' AS VARCHAR(8) ) AS  \"TYPE\"," +
					"       CAST( NULL AS INTEGER)       AS  \"FILL_FACTOR\"," +
					"       CAST( NULL AS INTEGER)       AS  \"INITIAL_SIZE\"," +
					"       CAST( NULL AS VARCHAR(16))   AS  \"NULLS\"," +
					"       CAST( NULL AS VARCHAR(8) )   AS  \"NULL_COLLATION\"," +
					"       CAST( IC.COLSEQ AS INTEGER ) AS  \"ORDINAL_POSITION\"," +
					"       CAST( IC.COLNAME AS VARCHAR(18 ) )  AS \"COLUMN_NAME\"," +
					"       CAST(" + 
					"          CASE IC.ORDERING" + 
					"            WHEN 'D' THEN  'DESC'" + 
					"            ELSE 'ASC'" + 
					"          END" + 
					"         AS VARCHAR(8) )            AS \"COLLATION\"," +
					"       CAST( NULL AS integer)       AS  \"CARDINALITY\"," +
					"       CAST( NULL AS integer)       AS  \"PAGES\"," +
					"       CAST( NULL AS VARCHAR(8) )   AS  \"FILTER_CONDITION\"," +
					"       CAST(" +
					"           CASE" +
					"             WHEN I.CLUSTERED = 'Y' THEN 1" +
					"             ELSE  0" +
					"           END" +
					"            AS SMALLINT )                                     AS  \"INTEGRATED\" " +
					" FROM SYSIBM.SYSINDEXES I " +
					"   INNER JOIN " +
					"     SYSIBM.SYSKEYS IC ON " +
					"      I.CREATOR = IC.IXCREATOR  AND I.NAME   = IC.IXNAME ";
		
				      			 
				string schemaFilter = BuildWithSelect( mvsCommandText );
				schemaFilter += BuildWhereClause( );
				// Read as zero-based select positions, as the 0 in sibling calls implies, this
				// sorts by UNIQUE, TYPE, INDEX_SCHEMA, INDEX_NAME and then ORDINAL_POSITION.
				schemaFilter += BuildOrderBy( 5, 7, 2, 3, 12 );
				// WITH UR reads the catalog with uncommitted-read isolation, so rows from catalog
				// changes that are not yet committed can appear.
				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;
			}
		}
	}
}	
