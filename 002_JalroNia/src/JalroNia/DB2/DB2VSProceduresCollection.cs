/*
 * Lists user procedures and user functions together as one routine list, each with Type 'USER'.
 * Because Type is a constant, a Type restriction cannot become a SQL filter.
 * GetRestrictionColumnName drops it, and WantsEmptyTable reports that nothing can match when
 * another type is asked for.
 */
using System;

namespace JalroNia.DB2
{
    class DB2VSProceduresCollection : DB2VSMetaDataCollection
    {
        internal DB2VSProceduresCollection()
        : base()
        {
        }
        #region Protected methods
        protected override bool WantsEmptyTable
        {
            get
            {
                // The comparison is ordinal, so a lowercase "user" also asks for an empty table.
                // When restriction 2 is absent, the query runs as normal.
                return HasRestriction(2) && GetRestriction(2) != "USER";
            }
        }
        protected override void AddSchemaTableColumns()
        {
            AddVSProceduresColumns();
        }
        protected override string GetRestrictionColumnName(int restrictionIndex)
        {
            switch (restrictionIndex)
            {
                // Returning null means restriction 2 has no column name to filter on.
                case 2:
                    return null;
                default:
                    return base.GetRestrictionColumnName(restrictionIndex);
            }

        }
        protected override string CommandText
        {
            get
            {
                // Uses UNION ALL, and each half skips schemas beginning with SYS. A procedure and
                // a function with the same schema and name therefore both appear.
                string query =  "SELECT "+
                                  "P.PROCSCHEMA   AS \"Schema\", "+
                                  "P.PROCNAME     AS \"Name\", "+
                            "CAST ( 'USER' AS VARCHAR(18) ) AS \"Type\" " +
                                 "FROM SYSCAT.PROCEDURES P " +
                                 "WHERE " +
                                  "SUBSTR(P.PROCSCHEMA, 1, 3) <> 'SYS' " +

                                 "UNION ALL " +
                                 
                                 "SELECT " +
                                  "F.FUNCSCHEMA      AS \"Schema\", "+
                                  "F.FUNCNAME        AS \"Name\", "+
                            "CAST ( 'USER' AS VARCHAR(18) ) AS \"Type\" " +
                                 "FROM SYSCAT.FUNCTIONS F  " +
                                 "WHERE " +
                                  "SUBSTR(F.FUNCSCHEMA, 1, 3) <> 'SYS'" + "\r\n";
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
