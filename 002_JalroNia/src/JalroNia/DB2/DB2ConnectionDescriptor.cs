/*
 * Holds a host, port and database name fixed at construction and exposes them only through
 * read-only properties; nothing here validates or resolves them.
 */
namespace JalroNia.DB2
{
    using System.Data.Common;
    using System.Transactions;

    using MiviTra.Common;

    class DB2ConnectionDescriptor
    {
        internal const string footprint = "$Revision:   1.1  $";
        private int     m_port;
        private string  m_host;
        private string  m_database;

        internal DB2ConnectionDescriptor(string host, int port, string database)
        {
            this.m_port = port;
            this.m_host = host;
            this.m_database = database;
        }

        internal string Database
        {
            get { return this.m_database; }
        }

        internal string Host
        {
            get { return this.m_host; }
        }

        internal int Port
        {
            get { return this.m_port; }
        }
    }

}
