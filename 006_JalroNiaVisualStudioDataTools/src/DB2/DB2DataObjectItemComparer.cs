/*
 * Compares parts of DB2 object identifiers against a lookup value for the Visual Studio data
 * designer and returns a String.Compare style result: negative, zero or positive. Compare picks
 * the case rule by position. Part 0 of a non-User identifier uses the connection-wide
 * IsCaseSensitive flag. Every other part uses IsCaseSensitiveIn, keyed by the database held in
 * part 0, or by the connection's DefaultCatalog for User identifiers. Both rules are cached lazily
 * on the instance and resolve to case-sensitive, so "T1" and "t1" compare unequal.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2DataObjectItemComparer : DataObjectItemComparer
    {
        private DataConnection m_connection;
        /// <summary>
        /// Case rule per database name, filled on first lookup in IsCaseSensitiveIn; entries are
        /// only ever set to true.
        /// </summary>
        private Dictionary<string, bool> m_caseSensitivities = new Dictionary<string, bool>();
        private bool m_isCaseSensitive;
        private bool m_gotCaseSensitive;

        public DB2DataObjectItemComparer(DataConnection connection)
        {
            m_connection = connection;
        }

        public override int Compare(string typeName, object[] identifier, int identifierPart, object value)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            string strValue = value as string;
            int result;
            // Example: Compare("Table", {"DB","SCH","T1"}, 2, "t1") skips this branch because the
            // part is 2. It then takes database "DB", gets ignoreCase false, and
            // String.Compare("T1","t1") returns nonzero.
            if (!"User".Equals(typeName, StringComparison.InvariantCultureIgnoreCase)
                && 0 == identifierPart)
            {
                result = String.Compare(identifier[0] as string, strValue, !IsCaseSensitive, System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                string database = null;
                // if value is not a user, then the first index in the tuple is a database
                if (!"User".Equals(typeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    database = identifier[0] as string;
                }
                bool ignoreCase = !IsCaseSensitiveIn(database);
                result = String.Compare(identifier[identifierPart] as string, strValue, ignoreCase, System.Globalization.CultureInfo.CurrentCulture);
            }
            
            // Logged only at trace levels above 3.
            if (3 < Common.CommonTrace.Level)
            {
                Common.CommonTrace.TraceInformation("{0} = Compare(type:{1}, identifier: {2}, identifierPart: {3} value: {4})", result, typeName, Common.CommonTrace.GetList(identifier), identifierPart, value);
            }
            
            return result;
        }
        
        private bool IsCaseSensitive
        {
            get
            {
                if (!m_gotCaseSensitive)
                {
                    m_isCaseSensitive = true;
                    m_gotCaseSensitive = true;
                }
        
                return m_isCaseSensitive;
            }
        }

        private bool IsCaseSensitiveIn(string database)
        {
            string dbName = null;
            if (null == database)
            {
                dbName = m_connection.SourceInformation["DefaultCatalog"] as string;
            }
            else
            {
                dbName = database;
            }
            if (!m_caseSensitivities.ContainsKey(dbName))
            {
                m_caseSensitivities[dbName] = true;
            }
      
            return m_caseSensitivities[dbName];
        }
    }
}
