/*
 * Lists the views the current SQLID may read, with their definition text, check-option and
 * updatability flags, remarks and creation time. CommandText joins SYSCAT.TABLES with SYSCAT.VIEWS
 * and picks the form of the definition column by server type, and MapRowValues trims the schema of
 * each row after the base mapping.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
  internal class DB2ViewsCollection : DB2MetaDataCollection
  {
    internal DB2ViewsCollection ()
    {
    }

    protected override void AddSchemaTableColumns ()
    {
      // Columns are added once, into an empty table, in select-list order; DATE_CREATED and
      // DATE_MODIFIED are strings because the query casts both to VARCHAR(26).
      if ( this.SchemaTable.Columns.Count == 0 )
      {
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableSchema, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableName, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.ViewDefinition, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.CheckOption, typeof (bool));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.IsUpdatable, typeof (bool));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.Description, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.DateCreated, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.DateModified, typeof (string));
      }
    }

    protected override void MapRowValues (object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
    {
      base.MapRowValues (readerValues, mappedValues, query);

      // Only the schema is trimmed; a non-string value such as DBNull is left as it is.
      if ( mappedValues[0] != null
           && mappedValues[0] is string )
      {
        mappedValues[0] =
          ((string) mappedValues[0]).Trim ();
      }
    }

    protected override string   CommandText
    {
      get
      {


      string    s;

      // SELECT
      s =
        "SELECT" + "    V.VIEWSCHEMA                  AS \"TABLE_SCHEMA\"," +
        "    V.VIEWNAME                    AS \"TABLE_NAME\", ";
       // Either form stays in the same select-list position, so the column order is the same for
       // old and newer servers.
       if (Session.Communication.ServerIsOldUDB)
        {
            s += "   CAST(V.TEXT AS LONG VARCHAR) AS \"VIEW_DEFINITION\", ";
        }
        else
        {
            s += "   V.TEXT                        AS \"VIEW_DEFINITION\", ";
        }
        // The flags are mapped from the catalog: VIEWCHECK 'L' or 'C' (a local or cascaded check
        // option) gives CHECK_OPTION 1, 'N' 0, and
        // READONLY 'Y' gives IS_UPDATABLE 0. DATE_MODIFIED is always the literal text 'DBNULL'.
        s += "   CAST (       CASE          WHEN V.VIEWCHECK IN ('L', 'C') THEN 1          WHEN V.VIEWCHECK ='N' THEN 0       END          AS SMALLINT )           AS \"CHECK_OPTION\",    CAST (       CASE          WHEN V.READONLY ='Y' THEN 0          WHEN V.READONLY ='N' THEN 1       END          AS SMALLINT )           AS \"IS_UPDATABLE\",    T.REMARKS                     AS \"DESCRIPTION\",    CAST (T.CREATE_TIME AS VARCHAR(26))                                  AS \"DATE_CREATED\",    CAST ('DBNULL'      AS VARCHAR(26))                                  AS \"DATE_MODIFIED\"";

        // Access is tested with EXISTS on TABAUTH rather than a join, so several matching grants
        // do not multiply a view's rows: a view is kept when the current SQLID holds DBADM as a
        // user grantee, or SELECT ('Y' or 'G') is granted on it to that SQLID as a user or to
        // PUBLIC.
        s += "  FROM" +
          "    SYSCAT.TABLES T" +
          "      JOIN" +
          "    SYSCAT.VIEWS V";

        // Pairing each view with its TABLES entry supplies REMARKS and CREATE_TIME, and T.TYPE =
        // 'V' below limits the rows to views.
        s += "      ON" +
          "              T.TABSCHEMA = V.VIEWSCHEMA" +
          "         AND  T.TABNAME   = V.VIEWNAME";

        // WHERE
        s += "  WHERE" +
            "      (   EXISTS (" +
            "             SELECT *" +
            "             FROM   SYSCAT.DBAUTH DB" +
            "             WHERE" +
            "                 DB.GRANTEE   = CURRENT SQLID" +
            "             AND DB.GRANTEETYPE = 'U'" +
            "             AND DB.DBADMAUTH = 'Y')" +
            "        OR" +
            "        (   EXISTS (" +
            "               SELECT *" +
            "               FROM   SYSCAT.TABAUTH TA" +
            "               WHERE" +
            "                   (    ( TA.GRANTEE   = CURRENT SQLID AND TA.GRANTEETYPE = 'U' )" +
            "                     OR ( TA.GRANTEE   = 'PUBLIC'       )" +
            "                   )" +
            "                AND  TA.SELECTAUTH IN ('Y', 'G')" +
            "                AND  TA.TABSCHEMA = T.TABSCHEMA" +
            "                AND  TA.TABNAME   = T.TABNAME )" +
            "         )" +
            "      )" +
            "      AND T.TYPE = 'V' ";


        // BuildWithSelect gets a second argument of false here, unlike in the other collections;
        // then come the filter, the ordering on positions 0 and 1 (schema and view name) and the
        // read-only uncommitted-read clause.
        s = BuildWithSelect (s, false);
        s += BuildWhereClause ();
        s += BuildOrderBy (new int[] { 0, 1 });
        s += "FOR READ ONLY WITH UR";

        return s;
      }
    }
  }
}
