/*
 * Lists non-system views, each with Type 'USER'. The query joins SYSCAT.TABAUTH so the result can
 * be narrowed to views the caller may select from. The Type restriction is handled by
 * GetRestrictionColumnName and WantsEmptyTable rather than by a column filter. Whether the
 * privilege filter applies depends on HasDBADMPrivileges.
 */
using System;

namespace JalroNia.DB2
{
    class DB2VSViewsCollection : DB2VSMetaDataCollection
    {
        internal DB2VSViewsCollection()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSViewsColumns();
        }
        protected override string  GetRestrictionColumnName(int restrictionIndex)
        {
            switch (restrictionIndex)
            {
                case 2:
                    return null; // For views, this column is always USER.
                default:
                    return base.GetRestrictionColumnName(restrictionIndex);
            }
        
        }
        protected override bool WantsEmptyTable
        {
            get
            {
                // True only when a type restriction is given and differs from "USER" in an ordinal
                // comparison. No view could match in that case.
                return HasRestriction(2) && GetRestriction(2) != "USER";
            }
        }
        protected override string CommandText
        {
            get
            {
                // DISTINCT is needed because a view can have several TABAUTH rows, one per grant,
                // and each would otherwise repeat the view.
                string query = "SELECT DISTINCT " +
                                  " T.TABSCHEMA as \"Schema\", " +
                                  " T.TABNAME   as \"Name\", "+
                            " CAST ('USER' AS VARCHAR(18) ) AS \"Type\" " +
                                 "FROM " +
                                  "SYSCAT.TABLES T  " +
                                 "JOIN " +
                                  "SYSCAT.TABAUTH TA " +
                                 "ON " +
                                  "TA.TABSCHEMA = T.TABSCHEMA " +
                                  "AND " +
                                  "TA.TABNAME   = T.TABNAME " +
                                 "WHERE " +
                                  "SUBSTR(T.TABSCHEMA, 1, 3) != 'SYS' " +
                                  "AND T.TYPE IN ('V') \r\n";
                
                // Without DBADM privileges, the extra AND terms continue the same WHERE. They keep
                // only views granted to the current SQLID as a user, or to PUBLIC, where
                // SELECTAUTH is 'Y' or 'G'.
                if (!HasDBADMPrivileges)
                {
                    query += " AND ((TA.GRANTEE = CURRENT SQLID AND TA.GRANTEETYPE = 'U') " +
                                "OR (TA.GRANTEE = 'PUBLIC')) " +
                                  "AND TA.SELECTAUTH IN ('Y', 'G')";
                }
                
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
