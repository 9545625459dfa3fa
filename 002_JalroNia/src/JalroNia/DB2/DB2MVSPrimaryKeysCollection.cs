/*
 * Builds the primary key column query from SYSIBM.SYSTABCONST joined to SYSIBM.SYSKEYCOLUSE. The
 * result passes through BuildWithSelect, and then the restriction filter, the ordering by schema
 * and table, and the read-only uncommitted-read clause are appended.
 */
namespace JalroNia.DB2
{
	internal class DB2MVSPrimaryKeysCollection : DB2PrimaryKeysCollection
	{
		internal DB2MVSPrimaryKeysCollection( ) : base( )
		{
			MaxColumnLength = 18;
		}

		protected override string CommandText
		{
			get
			{				
				// TYPE 'P' keeps only primary key constraints. The join on creator, table and
				// constraint name yields one row per key column, with COLSEQ as ORDINAL.
				const string mvsCommandText = 

					" SELECT PK.TBCREATOR   AS    \"TABLE_SCHEMA\"," +
					"        PK.TBNAME      AS    \"TABLE_NAME\"," +
	                "        PC.COLNAME     AS    \"COLUMN_NAME\"," +
					"        CAST (PC.COLSEQ AS INTEGER)  as \"ORDINAL\"," +
					"        PK.CONSTNAME   AS    \"PK_NAME\"" +
					" FROM SYSIBM.SYSTABCONST PK " +
					"   inner join " +
					"     SYSIBM.SYSKEYCOLUSE PC" +
					"   ON " +
					"     PK.TBCREATOR = PC.TBCREATOR" +
					"   AND PK.TBNAME    = PC.TBNAME" +
					"   AND PK.CONSTNAME = PC.CONSTNAME" +
					" WHERE " +
					"   PK.TYPE = 'P' ";

				string schemaFilter = BuildWithSelect( mvsCommandText );				
				schemaFilter += BuildWhereClause( );
				schemaFilter += BuildOrderBy(						
						0, 1 	);

				schemaFilter += "FOR READ ONLY WITH UR";
				return schemaFilter;			
			}
		}
	}
}	
