/*
 * Lists user scalar functions: rows of SYSCAT.FUNCTIONS with TYPE 'S' outside schemas that begin
 * with SYS. Type is the constant 'USER', so restriction 2 is handled by WantsEmptyTable and
 * GetRestrictionColumnName rather than by a column filter.
 */
using System;

namespace JalroNia.DB2
{
    class DB2VSScalarFunctionsCollection : DB2VSMetaDataCollection
    {
        internal DB2VSScalarFunctionsCollection()
        : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSScalarFunctionsColumns();
        }
        protected override bool WantsEmptyTable
        {
            get
            {
                // True only when a type restriction is given and it is not exactly "USER" in an
                // ordinal comparison. In that case no row could match.
                return HasRestriction(2) && GetRestriction(2) != "USER";
            }
        }
        protected override string GetRestrictionColumnName(int restrictionIndex)
        {
            switch (restrictionIndex)
            {
                case 2:
                    // Returning null leaves restriction 2 with no column to filter on.
                    return null;
                default:
                    return base.GetRestrictionColumnName(restrictionIndex);
            }

        }
        protected override string CommandText
        {
            get
            {
                string query =  "SELECT " +
                                   "F.FUNCSCHEMA AS \"Schema\", " +
                                   "F.FUNCNAME AS \"Name\", " +
                                   "CAST ('USER' AS VARCHAR(128)) AS \"Type\" " +
                                "FROM " +
                                  "SYSCAT.FUNCTIONS F " +
                                "WHERE " +
                                  "F.TYPE = 'S' AND "+
                                  "SUBSTR(F.FUNCSCHEMA, 1, 3) != 'SYS' " + "\r\n";
                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Sorted by Schema, then Name.
                query += BuildOrderBy(0, 1);
                query += "FOR READ ONLY WITH UR";

                return query;
            }
        }
        #endregion
    }
}
