/*
 * Builds the iSeries foreign-key query over SYSIBM.SQLFOREIGNKEYS, giving one row per foreign key
 * with the table and primary key it references.
 */
namespace JalroNia.DB2
{
	using System;
    using System.Data.Common;

	/// <summary>
	/// Retrieves foreign key information for the iSeries vendor.
	/// </summary>
	internal class DB2AS400VSForeignKeysCollection : DB2VSForeignKeysCollection
	{
        protected override string GetRestrictionColumnName(int restrictionIndex)
        {
            switch (restrictionIndex)
            {
                case 0: return "FKTABLE_SCHEM";
                case 1: return "FKTABLE_NAME";
                case 2: return "FK_NAME";
                default: return base.GetRestrictionColumnName(restrictionIndex);

            }
        }

		protected override string CommandText
		{
			get
			{
			   // KEY_SEQ=1 keeps only the first column of each key, so a three-column key yields
			   // one row instead of three.
			   String query = 
					"SELECT " +
					"   FKTABLE_SCHEM as \"Schema\", " +
					"   FKTABLE_NAME as \"Table\", " +
					"   FK_NAME as \"Name\", " +
					"   PKTABLE_CAT as \"ReferencedTableCat\", " +
					"   PKTABLE_SCHEM as \"ReferencedTableSch\", " +
					"   PKTABLE_NAME as \"ReferencedTableNam\", " + 
					"   PK_NAME as \"PrimaryKeyName\" " +
					"FROM " +
					"   SYSIBM.SQLFOREIGNKEYS " +
                    "WHERE " +
                    "   (KEY_SEQ=1) "  ;

				query += BuildWhereClause( false );		
				// Sorts by schema, table and key name; the restriction text before it has to end
				// in whitespace because ORDER BY has no leading space.
				query += "ORDER BY 1, 2, 3";
				return query;
			}
		}
	}
}
