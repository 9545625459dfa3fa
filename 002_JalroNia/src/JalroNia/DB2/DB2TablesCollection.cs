/*
 * Lists the tables, views and aliases the current SQLID may read, with schema, name, a type label
 * and remarks. CommandText unions three catalog SELECTs that differ in how TYPE is labelled and
 * which rows they take, and MapRowValues trims the schema of each row after the base mapping.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
  internal class DB2TablesCollection : DB2MetaDataCollection
  {
    internal DB2TablesCollection ()
    {
    }

    protected override void AddSchemaTableColumns ()
    {
      // Columns are added only to an empty table; their order must match the select list and the
      // trim of slot 0.
      if ( this.SchemaTable.Columns.Count == 0 )
      {
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableSchema, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableName, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.TableType, typeof (string));
        SchemaTable.Columns.Add (CommonMetaDataColumnNames.Description, typeof (string));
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
        // First branch: ordinary tables and views, labelled TABLE or VIEW, from schemas whose
        // first three letters are not SYS.
        string s;

        // normal tables
        s =
          "SELECT" +
          "    T.TABSCHEMA AS \"TABLE_SCHEMA\"," +
          "    T.TABNAME   AS \"TABLE_NAME\","
          // TABLE_TYPE
          + "    CAST (" +
            "       CASE" +
            "          WHEN T.TYPE ='T' THEN 'TABLE'" +
            "          WHEN T.TYPE ='V' THEN 'VIEW'" +
            "       END" +
            "          AS VARCHAR(18) ) AS \"TABLE_TYPE\","
          + "    T.REMARKS AS \"DESCRIPTION\"";

        // Every branch joins SYSCAT.TABAUTH and keeps a row when the current SQLID holds DBADM as
        // a user grantee or has SELECT ('Y' or 'G') granted to it as a user or to PUBLIC.
        s += " FROM" +
          "    SYSCAT.TABLES T" +
          "      JOIN" +
          "    SYSCAT.TABAUTH TA";

        s += "      ON" +
          "              TA.TABSCHEMA = T.TABSCHEMA" +
          "         AND  TA.TABNAME   = T.TABNAME";

        // WHERE
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    (" +
            "     TA.GRANTEE   = CURRENT SQLID" +
            "                     AND TA.GRANTEETYPE = 'U'" +
            "          )" +
            "                OR (" +
            "     TA.GRANTEE   = 'PUBLIC'" +
            "       ) )" +
            "           AND  TA.SELECTAUTH IN ('Y', 'G') ) )";

        // This SYS prefix test and the opposite one in the next branch split tables and views
        // between the two labels, so each gets only one of them.
        s+= "      AND T.TYPE IN ('T', 'V')" +
            "      AND SUBSTR(T.TABSCHEMA, 1, 3) != 'SYS'";

        // UNION removes the duplicates the TABAUTH join yields when several grants match the same
        // table. Second branch: schemas starting with SYS, labelled SYSTEM TABLE or SYSTEM VIEW.
        s += " UNION " +
          "SELECT" +
          "    T.TABSCHEMA AS \"TABLE_SCHEMA\"," +
          "    T.TABNAME   AS \"TABLE_NAME\","
          // TABLE_TYPE
          + "    CAST (" +
            "       CASE" +
            "          WHEN T.TYPE ='T' THEN 'SYSTEM TABLE'" +
            "          WHEN T.TYPE ='V' THEN 'SYSTEM VIEW'" +
            "       END" +
            "          AS VARCHAR(18) ) AS \"TABLE_TYPE\","
          + "    T.REMARKS AS \"DESCRIPTION\"";

        s += " FROM" +
          "    SYSCAT.TABLES T" +
          "      JOIN" +
          "    SYSCAT.TABAUTH TA";

        s += "      ON" +
          "              TA.TABSCHEMA = T.TABSCHEMA" +
          "         AND  TA.TABNAME   = T.TABNAME";

        // WHERE
        s += " WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    (" +
            "     TA.GRANTEE   = CURRENT SQLID" +
            "                     AND TA.GRANTEETYPE = 'U'" +
            "          )" +
            "                OR (" +
            "     TA.GRANTEE   = 'PUBLIC'" +
            "       ) )" +
            "           AND  TA.SELECTAUTH IN ('Y', 'G') ) )";

        s+= "      AND T.TYPE IN ('T', 'V')" +
            "      AND SUBSTR(T.TABSCHEMA, 1, 3)  = 'SYS'";

        // Third branch: aliases (TYPE 'A'), labelled ALIAS whatever their schema.
        s += " UNION " +
          "SELECT" +
          "    T.TABSCHEMA AS \"TABLE_SCHEMA\"," +
          "    T.TABNAME   AS \"TABLE_NAME\","
          // TABLE_TYPE
          + "    CAST ( 'ALIAS' AS VARCHAR(18) ) AS \"TABLE_TYPE\","
          + "    T.REMARKS AS \"DESCRIPTION\"";

        s += " FROM" +
          "    SYSCAT.TABLES T" +
          "      JOIN" +
          "    SYSCAT.TABAUTH TA";

        // For aliases the grants are looked up on the base object through BASE_TABSCHEMA and
        // BASE_TABNAME, so an alias is listed when the caller may read what it points to.
        s += "      ON" +
          "              TA.TABSCHEMA = T.BASE_TABSCHEMA" +
          "         AND  TA.TABNAME   = T.BASE_TABNAME";

        // WHERE
        s += "  WHERE" +
            "    ( EXISTS (" +
            "         SELECT *" +
            "         FROM   SYSCAT.DBAUTH DB" +
            "         WHERE" +
            "             DB.GRANTEE   = CURRENT SQLID" +
            "         AND DB.GRANTEETYPE = 'U'" +
            "         AND DB.DBADMAUTH = 'Y')" +
            "      OR (    (    (" +
            "     TA.GRANTEE   = CURRENT SQLID" +
            "                     AND TA.GRANTEETYPE = 'U'" +
            "          )" +
            "                OR (" +
            "     TA.GRANTEE   = 'PUBLIC'" +
            "       ) )" +
            "           AND  TA.SELECTAUTH IN ('Y', 'G') ) )";

        s+= "      AND T.TYPE = 'A' ";


        s = BuildWithSelect (s);
        s += BuildWhereClause ();
        // Counted from zero, positions 2, 0 and 1 are type, schema and name, so rows group by type
        // label first.
        s += BuildOrderBy (new int[] { 2, 0, 1 });
        s += "FOR READ ONLY WITH UR";

        return s;
      }
    }
  }
}
