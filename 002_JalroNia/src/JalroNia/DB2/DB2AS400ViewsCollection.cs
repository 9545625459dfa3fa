/*
 * Builds the SQL for the AS400 views collection from QSYS2.SYSVIEWS, turning the text flags
 * CHECK_OPTION and IS_UPDATABLE into 0/1 SMALLINT values and returning NULL for the description
 * and both date columns.
 */
using MiviTra.Common;

namespace JalroNia.DB2
{
	internal class DB2AS400ViewsCollection : DB2ViewsCollection
	{
		internal DB2AS400ViewsCollection() {}

		protected override string CommandText
		{
			get
			{
				// Only CHECK_OPTION 'LOCAL' gives 0, and only IS_UPDATABLE 'NO' gives 0. Any other
				// value, including NULL, gives 1.
				string SQL = "SELECT "
                  +  "  TABLE_SCHEMA,"
                  +  "  TABLE_NAME,"
                  +  "  VIEW_DEFINITION,"
                  +  "  CAST ("
                  +  "    CASE"
                  +  "      WHEN CHECK_OPTION = 'LOCAL' THEN 0"
                  +  "      ELSE 1"
                  +  "    END"
                  +  "  AS SMALLINT) as \"CHECK_OPTION\","
                  +  "  CAST ("
                  +  "    CASE"
                  +  "      WHEN IS_UPDATABLE = 'NO' THEN 0"
                  +  "      ELSE 1"
                  +  "    END"
                  +  "  AS SMALLINT) as \"IS_UPDATABLE\","
                  +  "  CAST (NULL as VARCHAR(128)) as \"DESCRIPTION\","
                  +  "  CAST (NULL as VARCHAR(128)) as \"DATE_CREATED\","
                  +  "  CAST (NULL as VARCHAR(128)) as \"DATE_MODIFIED\" "
                  +  "FROM "
                  +  "  QSYS2.SYSVIEWS ";

				// Restrictions come from the base builder, and the result is ordered by position
				// on schema and then view name.
				SQL += BuildWhereClause();
                SQL += "ORDER BY 1, 2";

				return SQL;
			}
		}
	}
}
