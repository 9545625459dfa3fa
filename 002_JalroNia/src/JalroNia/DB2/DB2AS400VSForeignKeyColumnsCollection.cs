/*
 * Builds the iSeries query that lists foreign key columns from SYSIBM.SQLFOREIGNKEYS. It returns
 * one row per column, with its KEY_SEQ position and the referenced primary key column, filtered by
 * the restrictions and sorted.
 */
namespace JalroNia.DB2
{
	using System;
    using System.Data.Common;

	/// <summary>
	/// Retrieves foreign key information for the iSeries vendor.
	/// </summary>
	internal class DB2AS400VSForeignKeyColumnsCollection : DB2VSForeignKeyColumnsCollection
	{
        /// <summary>
        /// Restriction 3 filters on the referenced PKCOLUMN_NAME, not on the foreign key's own
        /// column.
        /// </summary>
        protected override string GetRestrictionColumnName(int restrictionIndex)
        {
            switch (restrictionIndex)
            {
                case 0: return "FKTABLE_SCHEM";
                case 1: return "FKTABLE_NAME";
                case 2: return "FK_NAME";
                case 3: return "PKCOLUMN_NAME";
                default: return base.GetRestrictionColumnName(restrictionIndex);

            }
        }

		protected override string CommandText
		{
			get
			{
		        String query = 
					"SELECT " +
					"   FKTABLE_SCHEM as \"Schema\", " +
					"   FKTABLE_NAME as \"Table\", " +
					"   FK_NAME as \"ForeignKey\", " +
					"   FKCOLUMN_NAME as \"Name\", " +
					"   KEY_SEQ as \"Ordinal\", " +
					"   PKCOLUMN_NAME as \"ReferencedTableCol\" " +
					"FROM " +
					"   SYSIBM.SQLFOREIGNKEYS" ;

				query += BuildWhereClause( );		
				// Sorts by schema, table, key name and then KEY_SEQ, so the columns of one key
				// come in key order.
				query += " ORDER BY 1, 2, 3, 5";
				return query;
			}
		}
	}
}
