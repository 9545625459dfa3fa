using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;
using System.Globalization;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    // Compares user object item to ADO.NET object item
    class SQLServerDataObjectItemComparer : DataObjectItemComparer
    {
        private DataConnection m_connection;

        // collation
        private Dictionary<string, bool> m_caseSensitivities = new Dictionary<string, bool>();
        /// <summary>
        /// Server collation sensitivity is queried once; m_gotCaseSensitive records that it has
        /// been read.
        /// </summary>
        private bool m_isCaseSensitive;
        private bool m_gotCaseSensitive;

        public SQLServerDataObjectItemComparer(DataConnection connection)
        {
            m_connection = connection;
        }

        /// <summary>
        /// Part 0 of a non-User identifier is a database name and follows the server collation.
        /// Other parts follow the collation of the database in part 0, or of the default catalog
        /// when that is null or the type is User. Returns the String.Compare sign.
        /// </summary>
        public override int Compare(string typeName, object[] identifier, int identifierPart, object value)
        {
            /* 
                - Collation in SQL Server.

                SSIS
                    Names are collated as sensitive or insensitive depending on what the disk collation of the computer is. SSIS 
                    objects are always stored as Unicode. If the underlying disk collation of the computer is sensitive, the SSIS object 
                    names will be case sensitive, if disk collation of the computer is insensitive, the SSIS object names will be 
                    case insensitive.
                Database objects
                    Database level objects are collated as sensitive or insensitive depending on the sensitivity of the collation of the 
                    current database they are in. This collation matters in aspects such as table and column names.
                Server level objects
                    Server level objects such as views and stored procedures are collated depending on whether the current database 
                    has a sensitive collation.
                File names
                    File names are compared depending on how the underlying file system implements the comparison.
                Variables in expressions
                    Package variable names in expressions are case insensitive, but specific columns in joins, or lookups are 
                    collated to be sensitive or insensitive depending on the disk collation of the machine.

                See Also: http://msdn.microsoft.com/en-us/library/ms143726.aspx
            */
            
            if (typeName == null)
                throw new System.ArgumentNullException("typeName");

            int result;

            // treat only database as Case-sensitive (common for both database and ssis objects)
            string part = value as string;
            // A User identifier has a single part, a user name, so its part 0 is not a database.
            if (!typeName.Equals("User", StringComparison.InvariantCultureIgnoreCase) && identifierPart == 0)
            {
                // '0'th part is the DATABASE!
                result = String.Compare(identifier[0] as string, part, !IsCaseSensitive, CultureInfo.CurrentCulture);
            }
            else
            {
                // all other types are server level objects
                string database = null;
                if (!typeName.Equals("User", StringComparison.InvariantCultureIgnoreCase))
                {
                    database = identifier[0] as string;
                }

                bool isCaseInsensitive = !IsCaseSensitiveIn(database);

                result = String.Compare(identifier[identifierPart] as string, part, isCaseInsensitive, CultureInfo.CurrentCulture);
            }

            if (CommonTrace.Level > 3)
                CommonTrace.TraceInformation("{0} = Compare(type:{1}, identifier: {2}, identifierPart: {3} value: {4})", result, typeName, CommonTrace.GetList(identifier), identifierPart, value);

            return result;
        }

        /// <summary>
        /// True only if the server collation name contains "_CS_". If the provider object is not a
        /// DbConnection, the answer stays false and is not asked again.
        /// </summary>
        private bool IsCaseSensitive
        {
            get
            {
                // determine the case-sensitiveness of this RDBMS
                // value is only true if the SERVERPROPERTY('Collation') contains the text '_CS_' anywhere  
                if (!m_gotCaseSensitive)
                {
                    DbConnection conn = m_connection.ConnectionSupport.ProviderObject as DbConnection;
                    if (conn != null)
                    {
                        // a database object's case sensitiveness is decided by the server settings
                        if (conn.State != ConnectionState.Open)
                            m_connection.Open();

                        // The query needs an open connection, so it is opened first when closed.
                        DbCommand cmd = conn.CreateCommand();
                        cmd.CommandText = "SELECT CONVERT(bit, CHARINDEX(N'_CS_', CAST(SERVERPROPERTY('Collation') AS nvarchar(255))))";
                        // CHARINDEX gives 0 when "_CS_" is absent and its position otherwise;
                        // converting to bit maps 0 to false and any position, such as 18, to true.
                        m_isCaseSensitive = (bool)cmd.ExecuteScalar();
                    }
                    m_gotCaseSensitive = true;
                }

                return m_isCaseSensitive;
            }
        }

        /// <summary>
        /// Sensitivity per database, cached by name so each one is queried at most once per
        /// comparer. A null database means the default catalog.
        /// </summary>
        private bool IsCaseSensitiveIn(string database)
        {
            string name = null;
            if (database == null)
                name = m_connection.SourceInformation["DefaultCatalog"] as string;
            else
                name = database;

            // Single quotes are doubled because the name goes inside an N'...' literal, e.g.
            // O'Brien becomes O''Brien.
            string sqlName = name.Replace("'", "''");

            // The cache key is the unescaped name, compared ordinally, so names differing only in
            // case are cached separately.
            if (!m_caseSensitivities.ContainsKey(name))
            {
                DbConnection conn = m_connection.ConnectionSupport.ProviderObject as DbConnection;
                if (conn != null)
                {
                    // a database object's case sensitiveness is decided by the database settings
                    if (conn.State != ConnectionState.Open)
                        m_connection.Open();

                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT CONVERT(bit, CHARINDEX(N'_CS_', CAST(DATABASEPROPERTYEX(N'" + sqlName + "', 'Collation') AS nvarchar(255))))";
                    object scalar = cmd.ExecuteScalar();
                    m_caseSensitivities[name] = scalar is bool && (bool)scalar;
                }
                else
                {
                    // Without a DbConnection the database counts as case-insensitive.
                    m_caseSensitivities[name] = false;
                }
            }

            return m_caseSensitivities[name];
        }
    }
}
