/*
 * Builds the iSeries column-metadata query from QSYS2.SYSCOLUMNS and tells the base class which
 * catalog column each restriction filters on. The fixed WHERE drops schemas starting with Q other
 * than QGPL, a list of system schemas, and tables whose names start with SYS. The restriction
 * filter from BuildWhereClause is appended after those conditions, and the ORDER BY comes last.
 */
namespace JalroNia.DB2
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// Retrieves column information for the iSeries vendor.
    /// </summary>
    internal class DB2AS400VSColumnsCollection : DB2VSColumnsCollection
    {
        /// <summary>
        /// Restriction 0 filters on schema, 1 on table and 2 on column name; any other index is
        /// resolved by the base class.
        /// </summary>
        protected override string GetRestrictionColumnName(int restrictionIndex)
        {
            switch (restrictionIndex)
            {
                case 0: return "TABLE_SCHEMA";
                case 1: return "TABLE_NAME";
                case 2: return "COLUMN_NAME";
                default: return base.GetRestrictionColumnName(restrictionIndex);
            }
        }

        protected override string CommandText
        {
            get
            {
                // Nullable is 1 only when IS_NULLABLE is 'Y', and any other value gives 0. A NULL
                // precision or scale becomes 0 rather than NULL. UserDataType repeats DATA_TYPE,
                // while ProviderDbType and FrameworkDataType are constants for every row.
                String query = 
                    "SELECT " +
                    "  TABLE_SCHEMA as \"Schema\", " +
                    "  TABLE_NAME as \"Table\", " +
                    "  COLUMN_NAME as \"Name\", " +
                    "  ORDINAL_POSITION as \"Ordinal\", " +
                    "  CAST( " +
                    "    CASE " +
                    "      WHEN IS_NULLABLE = 'Y' THEN 1 " +
                    "      ELSE 0 " +
                    "    END " +
                    "  AS SMALLINT) as \"Nullable\", " +
                    "  DATA_TYPE as \"NativeDataType\", " +
                    "  LENGTH as \"Length\", " +
                    "  CAST( " +
                    "    CASE " +
                    "      WHEN NUMERIC_PRECISION IS NULL THEN 0 " +
                    "      ELSE NUMERIC_PRECISION " +
                    "    END " +
                    "  AS INTEGER) as \"Precision\", " +
                    "  CAST( " +
                    "    CASE " +
                    "      WHEN NUMERIC_SCALE IS NULL THEN 0 " +
                    "      ELSE NUMERIC_SCALE " +
                    "    END " +
                    "  AS INTEGER) as \"Scale\", " +
                    "  DATA_TYPE as \"UserDataType\", " +
                    "  CCSID as \"ProviderDataType\", " +
                    "  0 as \"ProviderDbType\", " +                    
                    "  'FrameworkDataType' as \"FrameworkDataType\" " +
                    "FROM " +
                    "  QSYS2.SYSCOLUMNS " +                 
                    " WHERE " +
                    " ((LEFT(TABLE_SCHEMA,1) !=  'Q') OR (TABLE_SCHEMA = 'QGPL'))  " +
                    " AND  " +
                    " (TABLE_SCHEMA NOT IN ('SYSCAT','SYSFUN', 'SYSIBM', 'SYSPROC', 'SYSSTAT', 'SYSTEM', 'SESSION'))  " +
                    " AND " +
                    " (LEFT(TABLE_NAME,3)!='SYS') ";
		      			 
                query += BuildWhereClause(false);
                // There is no space before ORDER BY, so the text before it must end in whitespace,
                // as the fixed conditions do. Position 4 (Ordinal) sorts ahead of 3 (Name), so
                // columns come in definition order within each table.
                query += "ORDER BY 1, 2, 4, 3";
                return query;
            }
        }
    }
}
