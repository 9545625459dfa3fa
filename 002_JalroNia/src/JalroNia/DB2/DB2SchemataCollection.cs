/*
 * Lists the schemas the current SQLID may see, as a two-column table of schema name and owner.
 * CommandText builds the catalog query from three constant fragments, and MapRowValues trims both
 * values of each row after the base mapping.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
  internal class DB2SchemataCollection : DB2MetaDataCollection
  {
    internal DB2SchemataCollection ()
    {
    }

    protected override void AddSchemaTableColumns ()
    {
      // Columns are added only while the table is empty, so repeated calls keep exactly two.
      if ( this.SchemaTable.Columns.Count == 0 )
      {
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.SchemaName, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.SchemaOwner, typeof (string));
      }
    }

    protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
    {
      base.MapRowValues (readerValues, mappedValues, query);

      // Both columns are trimmed, so 'ABC   ' comes back as 'ABC'; non-string values such as
      // DBNull fail the type test and pass through unchanged.
      if ( mappedValues[0] != null
           && mappedValues[0] is string )
      {
        mappedValues[0] =
          ((string) mappedValues[0]).Trim ();
      }

      if ( mappedValues[1] != null
           && mappedValues[1] is string )
      {
        mappedValues[1] =
          ((string) mappedValues[1]).Trim ();
      }
    }

    protected override string   CommandText
    {
      get
      {
        // DISTINCT collapses repeated schema and owner pairs.
        const string    SELECT_SCHEMA_COLS = "DISTINCT    S.SCHEMANAME                   " +
                                             "AS \"SCHEMA_NAME\"," +
                                             "    S.OWNER                        AS \"SCHEMA_OWNER\"";
        const string    SCHEMA_JOIN =       "   SYSCAT.SCHEMATA S";

        // A schema is visible when the current SQLID holds DBADM as a user grantee, when it
        // defined the schema and SYSIBM owns it, or when it owns the schema.
        const string    WHERE_SCHEMA_COLS = "   ( EXISTS (" +
                                   "         SELECT *" +
                                   "         FROM   SYSCAT.DBAUTH DB" +
                                   "         WHERE" +
                                        "             DB.GRANTEE   = CURRENT SQLID" +
                                   "         AND DB.GRANTEETYPE = 'U'" +
                                   "         AND DB.DBADMAUTH = 'Y')"+
                                 "      OR ( S.DEFINER = CURRENT SQLID AND S.OWNER = 'SYSIBM')" +
                                 "      OR ( S.OWNER = CURRENT SQLID ) ) ";

        string              SELECT_COLUMNS = SELECT_SCHEMA_COLS;
        string              SELECT_JOINS   = SCHEMA_JOIN;
        string              WHERE_COLUMNS  = WHERE_SCHEMA_COLS;
        string              s;

        s = "SELECT " +
            SELECT_COLUMNS +
            " FROM " +
            SELECT_JOINS +
            " WHERE " +
            WHERE_COLUMNS;

        // The assembled SELECT is wrapped by BuildWithSelect, then the filter, the ordering on
        // positions 0 and 1 and the read-only uncommitted-read clause are appended in that order.
        s = BuildWithSelect (s);
        s += BuildWhereClause ();
        s += BuildOrderBy (new int[] { 0, 1 });
        s += "FOR READ ONLY WITH UR";

        return s;
      }
    }
  }
}
