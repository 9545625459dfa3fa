/*
 * Builds the catalog query that lists tables visible to the current SQLID from the SYSIBM catalog,
 * with a fixed Type of 'USER' for each; only CommandText is overridden, so columns and row mapping
 * come from DB2VSTablesCollection.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
  internal class DB2MVSVSTablesCollection : DB2VSTablesCollection
  {
    internal DB2MVSVSTablesCollection ()
    {
    }

    protected override string   CommandText
    {
      get
      {
        string    s;

        // DISTINCT is needed because the join to SYSTABAUTH yields one row per grant, so a table
        // with several matching grants would otherwise repeat.
        s =
          "SELECT DISTINCT" +
          "    T.CREATOR AS \"Schema\"," +
          "    T.NAME    AS \"Name\","
          // TABLE_TYPE
          + "    CAST ('USER' AS VARCHAR(18) ) AS \"Type\"";
          // A table qualifies if the current SQLID holds SYSADM, or DBADM on the table's database,
          // or SELECT granted to it or to PUBLIC, with 'G' counting like 'Y'; creators starting
          // with SYS and any TYPE other than 'T' are dropped.
          s+=" FROM" +
          "    SYSIBM.SYSTABLES T" +
          "      JOIN" +
          "    SYSIBM.SYSTABAUTH TA" +
          "      ON" +
          "              TA.TCREATOR = T.CREATOR" +
          "         AND  TA.TTNAME   = T.NAME" +
          " WHERE" +
          "   ( EXISTS (" +
          "         SELECT *" +
          "         FROM   SYSIBM.SYSUSERAUTH UA" +
          "         WHERE" +
          "             UA.GRANTEE   = CURRENT SQLID" +
          "         AND UA.SYSADMAUTH IN ('Y', 'G') )" +
          "     OR" +
          "     EXISTS (" +
          "         SELECT *" +
          "         FROM   SYSIBM.SYSDBAUTH DB" +
          "         WHERE" +
          "             DB.GRANTEE   = CURRENT SQLID" +
          "         AND DB.DBADMAUTH IN ('Y', 'G')" +
          "         AND DB.NAME = T.DBNAME )" +
          "     OR ( (    ( TA.GRANTEE   = CURRENT SQLID )" +
          "          OR  ( TA.GRANTEE   IN ('PUBLIC', 'PUBLIC*') ) )" +
          "       AND  TA.SELECTAUTH IN ('Y', 'G') ) )" +
          "    AND  SUBSTR(T.CREATOR, 1, 3) != 'SYS'" +
          "    AND  T.TYPE IN ('T')";

        s = BuildWithSelect (s);
        s += BuildWhereClause ();
        s += BuildOrderBy (new int[] { 0, 1 });
        s += "FOR READ ONLY WITH UR";

        return s;
      }
    }
  }
}
