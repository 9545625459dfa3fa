/*
 * Reports table privileges as rows of grantor, grantee, table schema, table name, privilege type
 * and grantability. CommandText unions five SELECTs over SYSCAT.TABAUTH, one each for SELECT,
 * DELETE, INSERT, UPDATE and REFERENCES, so one TABAUTH row can yield up to five result rows.
 * MapRowValues then trims the grantor, grantee and schema of each row after the base mapping.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
  internal class DB2TablePrivilegesCollection : DB2MetaDataCollection
  {
    internal DB2TablePrivilegesCollection ()
    {
    }

    protected override void AddSchemaTableColumns ()
    {
      // The column order must match the select list, since MapRowValues trims slots 0 to 2 by
      // position.
      if ( this.SchemaTable.Columns.Count == 0 )
      {
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.Grantor, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.Grantee, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableSchema, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableName, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.PrivilegeType, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.IsGrantable, typeof (bool));
      }
    }

    protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
    {
      base.MapRowValues (readerValues, mappedValues, query);

      // Slots 0, 1 and 2 are grantor, grantee and schema; non-string values such as DBNull are
      // left as they are.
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

      if ( mappedValues[2] != null
           && mappedValues[2] is string )
      {
        mappedValues[2] =
          ((string) mappedValues[2]).Trim ();
      }
    }

    protected override string   CommandText
    {
      get
      {
        string    s;

        // SELECT
        s =
          "SELECT" +
          "    TA.GRANTOR                       AS \"GRANTOR\"," +
          "    TA.GRANTEE                       AS \"GRANTEE\"," +
          "    TA.TABSCHEMA                     AS \"TABLE_SCHEMA\"," +
          "    TA.TABNAME                       AS \"TABLE_NAME\",";

        // Each branch reports a constant privilege name, and its IS_GRANTABLE maps the matching
        // TABAUTH flag so that 'Y' gives 0 and 'G' gives 1.
        s +=
          "    CAST ('SELECT' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\",";

        s +=
          "    CAST (" +
          "       CASE" +
          "          WHEN TA.SELECTAUTH ='Y' THEN 0" +
          "          WHEN TA.SELECTAUTH ='G' THEN 1" +
          "       END" +
          "          AS SMALLINT )              AS \"IS_GRANTABLE\"";
        // The filter keeps a row when the current SQLID holds DBADM as a user grantee, or the
        // grant goes to it as a user or to PUBLIC, or comes from it; the condition outside the
        // parentheses then requires the flag to be 'Y' or 'G' in every case, so even a DBADM sees
        // only privileges actually held.
        s += " FROM" +
          "    SYSCAT.TABAUTH TA";

        // WHERE clause
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    ( TA.GRANTEE   = CURRENT SQLID AND TA.GRANTEETYPE = 'U' )" +
            "                OR ( TA.GRANTEE   = 'PUBLIC'       )" +
            "                OR ( TA.GRANTOR   = CURRENT SQLID ) )" +
            "           AND  TA.SELECTAUTH IN ('Y', 'G') ) ) AND TA.SELECTAUTH IN ('Y', 'G')";

        // UNION, not UNION ALL, drops duplicate rows. Example: a TABAUTH row with SELECTAUTH 'G',
        // DELETEAUTH 'N' and the other flags 'Y' gives SELECT with IS_GRANTABLE 1, INSERT, UPDATE
        // and REFERENCES with 0, and no DELETE row.
        s += " UNION " +
        // delete privilege
          "SELECT" +
          "    TA.GRANTOR                       AS \"GRANTOR\"," +
          "    TA.GRANTEE                       AS \"GRANTEE\"," +
          "    TA.TABSCHEMA                     AS \"TABLE_SCHEMA\"," +
          "    TA.TABNAME                       AS \"TABLE_NAME\",";

        s +=
          "    CAST ('DELETE' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\",";

        s +=
          "    CAST (" +
          "       CASE" +
          "          WHEN TA.DELETEAUTH ='Y' THEN 0" +
          "          WHEN TA.DELETEAUTH ='G' THEN 1" +
          "       END" +
          "          AS SMALLINT )              AS \"IS_GRANTABLE\"";
        // Same filter as the SELECT branch, checked on DELETEAUTH.
        s += " FROM" +
          "    SYSCAT.TABAUTH TA";

        // WHERE clause
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    ( TA.GRANTEE   = CURRENT SQLID AND TA.GRANTEETYPE = 'U' )" +
            "                OR ( TA.GRANTEE   = 'PUBLIC'       )" +
            "                OR ( TA.GRANTOR   = CURRENT SQLID ) )" +
            "           AND  TA.DELETEAUTH IN ('Y', 'G') ) ) AND TA.DELETEAUTH IN ('Y', 'G')";

        s += " UNION " +
        // insert privilege
          "SELECT" +
          "    TA.GRANTOR                       AS \"GRANTOR\"," +
          "    TA.GRANTEE                       AS \"GRANTEE\"," +
          "    TA.TABSCHEMA                     AS \"TABLE_SCHEMA\"," +
          "    TA.TABNAME                       AS \"TABLE_NAME\",";

        s +=
          "    CAST ('INSERT' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\",";

        s +=
          "    CAST (" +
          "       CASE" +
          "          WHEN TA.INSERTAUTH ='Y' THEN 0" +
          "          WHEN TA.INSERTAUTH ='G' THEN 1" +
          "       END" +
          "          AS SMALLINT )              AS \"IS_GRANTABLE\"";
        // Same filter, checked on INSERTAUTH.
        s += " FROM" +
          "    SYSCAT.TABAUTH TA";

        // WHERE clause
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    ( TA.GRANTEE   = CURRENT SQLID AND TA.GRANTEETYPE = 'U' )" +
            "                OR ( TA.GRANTEE   = 'PUBLIC'       )" +
            "                OR ( TA.GRANTOR   = CURRENT SQLID ) )" +
            "           AND  TA.INSERTAUTH IN ('Y', 'G') ) ) AND TA.INSERTAUTH IN ('Y', 'G')";

        s += " UNION " +
        // update privilege
          "SELECT" +
          "    TA.GRANTOR                       AS \"GRANTOR\"," +
          "    TA.GRANTEE                       AS \"GRANTEE\"," +
          "    TA.TABSCHEMA                     AS \"TABLE_SCHEMA\"," +
          "    TA.TABNAME                       AS \"TABLE_NAME\",";

        s +=
          "    CAST ('UPDATE' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\",";

        s +=
          "    CAST (" +
          "       CASE" +
          "          WHEN TA.UPDATEAUTH ='Y' THEN 0" +
          "          WHEN TA.UPDATEAUTH ='G' THEN 1" +
          "       END" +
          "          AS SMALLINT )              AS \"IS_GRANTABLE\"";
        // Same filter, checked on UPDATEAUTH.
        s += " FROM" +
          "    SYSCAT.TABAUTH TA";

        // WHERE clause
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    ( TA.GRANTEE   = CURRENT SQLID AND TA.GRANTEETYPE = 'U' )" +
            "                OR ( TA.GRANTEE   = 'PUBLIC'       )" +
            "                OR ( TA.GRANTOR   = CURRENT SQLID ) )" +
            "           AND  TA.UPDATEAUTH IN ('Y', 'G') ) ) AND TA.UPDATEAUTH IN ('Y', 'G')";

        s += " UNION " +
        // references privilege
          "SELECT" +
          "    TA.GRANTOR                       AS \"GRANTOR\"," +
          "    TA.GRANTEE                       AS \"GRANTEE\"," +
          "    TA.TABSCHEMA                     AS \"TABLE_SCHEMA\"," +
          "    TA.TABNAME                       AS \"TABLE_NAME\",";

        s +=
          "    CAST ('REFERENCES' AS VARCHAR(18) )  AS \"PRIVILEGE_TYPE\",";

        s +=
          "    CAST (" +
          "       CASE" +
          "          WHEN TA.REFAUTH ='Y' THEN 0" +
          "          WHEN TA.REFAUTH ='G' THEN 1" +
          "       END" +
          "          AS SMALLINT )              AS \"IS_GRANTABLE\"";
        // Same filter, checked on REFAUTH.
        s += " FROM" +
          "    SYSCAT.TABAUTH TA";

        // WHERE clause
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    ( TA.GRANTEE   = CURRENT SQLID AND TA.GRANTEETYPE = 'U' )" +
            "                OR ( TA.GRANTEE   = 'PUBLIC'       )" +
            "                OR ( TA.GRANTOR   = CURRENT SQLID ) )" +
            "           AND  TA.REFAUTH IN ('Y', 'G') ) ) AND TA.REFAUTH IN ('Y', 'G') ";
        // Counted from zero in the select list, positions 2, 3 and 4 are table schema, table name
        // and privilege type.
        s = BuildWithSelect (s);
        s += BuildWhereClause ();
        s += BuildOrderBy (new int[] { 2, 3, 4 });
        s += "FOR READ ONLY WITH UR";

        return s;
      }
    }
  }
}
