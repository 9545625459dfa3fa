/*
 * Lists the triggers of each table from SYSCAT.TRIGGERS, turning the one-letter codes for time,
 * event and granularity into words. CommandText builds the query through the shared helpers. After
 * the base mapping, MapRowValues trims the trigger schema.
 */
using System;
using MiviTra.Common;

namespace JalroNia.DB2
{
    class DB2VSTriggersCollection : DB2VSMetaDataCollection
    {
        internal DB2VSTriggersCollection()
         : base()
        {
        }
        #region Protected methods
        protected override void AddSchemaTableColumns()
        {
            AddVSTriggersColumns();
        }
        protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
        {
            base.MapRowValues(readerValues, mappedValues, query);

            // Index 2 is TriggerSchema. Only string values are trimmed, so null passes through
            // unchanged.
            if (mappedValues.Length > 0 && mappedValues[2] != null && mappedValues[2] is string)
                mappedValues[2] = ((string)mappedValues[2]).Trim();
        }
        protected override string CommandText
        {
            get
            {
                // None of the three CASE expressions has an ELSE, so a code outside its list comes
                // back as NULL; a TRIGEVENT other than I, D or U is one example. As a worked case,
                // TRIGTIME 'B', TRIGEVENT 'U' and GRANULARITY 'R' read as BEFORE, UPDATE and ROW.
                string query = "SELECT "+
                                "DISTINCT "+
                                "TR.TABSCHEMA AS \"Schema\", "+
                                "TR.TABNAME AS \"Table\", "+
                                "TR.TRIGSCHEMA AS \"TriggerSchema\", "+
                                "TR.TRIGNAME AS \"Name\", "+
                                "CAST( "+
                                  "CASE TR.TRIGTIME "+
                                    "WHEN 'A' THEN 'AFTER' "+
                                    "WHEN 'B' THEN 'BEFORE' "+
                                    "WHEN 'I' THEN 'INSTEAD' "+
                                  "END "+
                                "AS VARCHAR(128)) AS \"TriggerTime\", "+
                                "CAST( "+
                                  "CASE TR.TRIGEVENT "+
                                    "WHEN 'I' THEN 'INSERT' "+
                                    "WHEN 'D' THEN 'DELETE' "+
                                    "WHEN 'U' THEN 'UPDATE' "+
                                  "END "+
                                "AS VARCHAR(128)) AS \"TriggerEvent\", "+
                                "CAST( "+
                                  "CASE TR.GRANULARITY "+
                                    "WHEN 'S' THEN 'STATEMENT' "+
                                    "WHEN 'R' THEN 'ROW' "+
                                  "END "+
                                "AS VARCHAR(128)) AS \"Granularity\" "+
                              "FROM "+
                                "SYSCAT.TRIGGERS TR";

                query = BuildWithSelect(query);
                query += BuildWhereClause();
                // Positions 0, 1 and 3 line up with Schema, Table and Name.
                query += BuildOrderBy(0, 1, 3);
                query += "FOR READ ONLY WITH UR ";

                return query;
            }
        }
        #endregion
    }
}
