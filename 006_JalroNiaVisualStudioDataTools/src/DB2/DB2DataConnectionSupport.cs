using System;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    /// <summary>
    /// Connection support for the "JalroNia.DB2" provider; each designer service is created lazily
    /// on first request and cached for this connection's lifetime.
    /// </summary>
    public class DB2DataConnectionSupport : AdoDotNetConnectionSupport
    {
        // The DB2DataObjectSupport
        private DB2DataObjectSupport    m_dataObjectSupport;
        
        // The DB2DataViewSupport
        private DB2DataViewSupport      m_dataViewSupport;

        // The DB2DataObjectIdentifierConverter
        private DB2DataObjectIdentifierConverter m_identifierConverter;

        // The DB2DataObjectIdentifierResolver
        private DB2DataObjectIdentifierResolver m_identifierResolver;

        // The DB2DataObjectItemComparer
        private DB2DataObjectItemComparer m_itemComparer;

        // The DB2DataSourceInformation
        private DB2DataSourceInformation m_dataSourceInformation;

        /// <summary>
        /// The DB2DataConnectionSupport constructor.
        /// </summary>
        public DB2DataConnectionSupport() : base("JalroNia.DB2")
        {
        }

        /// <summary>
        /// Opens the connection to the database. If a DbException is thrown from the client during
        /// an initial open (with prompt), DataConnectionDialog requests a dialog to collect a new
        /// password by returning false.
        /// </summary>
        /// <param name="doPromptCheck">true if a prompt check should occur; otherwise, false</param>
        /// <returns>true if the connection was opened; otherwise, false</returns>
        public override bool Open(bool doPromptCheck)
        {
            // already opened
            if(State == DataConnectionState.Open)
            {
                // Opening is idempotent; a second call leaves the existing connection untouched.
                return true;
            }

            // The stored connection string is parsed and rewritten in full before any open, so the
            // provider always receives the expanded form even when the open is abandoned below.
            DB2ConnectionProperties db2ConnProps = new DB2ConnectionProperties(ConnectionString);
            Connection.ConnectionString = db2ConnProps.ToFullString();

            // password check
            if(doPromptCheck && !db2ConnProps.IsComplete)
            {
                // Returning false instead of attempting the open lets the dialog prompt for the
                // missing password without a round trip to the server.
                return false;
            }

            bool openResult;
            try
            {
                openResult = base.Open(doPromptCheck);
            }
            catch(DbException dbEx)
            {
                if(doPromptCheck)
                {
                    string sqlState = Common.CommonUtility.GetSQLState(dbEx);
                    // SQLSTATE 28000 is an authorization failure; only in the prompting case is it
                    // turned into a request for a new password.
                    if(sqlState == "28000")
                    {
                        // request that the dialog to collect a new password
                        return false;
                    }
                }
                // Any other DbException, or any failure when no prompt is possible, propagates
                // unchanged to the caller.
                throw;
            }

            return openResult;
        }

        /// <summary>
        /// Retrieves a service for the Site.
        /// </summary>
        /// <param name="serviceType">The type of service to retrieve.</param>
        /// <returns>
        /// An object for the serviceType; or null, if no service exists for this serviceType, or if 
        /// this object is not sited.
        /// </returns>
        protected override object GetServiceImpl(Type serviceType)
        {
            if(serviceType == typeof(DataViewSupport))
            {
                if(m_dataViewSupport == null)
                {
                    m_dataViewSupport = new DB2DataViewSupport();
                }
                return m_dataViewSupport;
            }
            else if(serviceType == typeof(DataObjectSupport))
            {
                if(m_dataObjectSupport == null)
                {
                    m_dataObjectSupport = new DB2DataObjectSupport();
                }
                return m_dataObjectSupport;
            }
            else if(serviceType == typeof(DataSourceInformation))
            {
                if(m_dataSourceInformation == null)
                {
                    // Site is cast with "as", so an unsited or differently typed site passes null
                    // to the constructor; the resulting instance is still cached.
                    m_dataSourceInformation = new DB2DataSourceInformation(Site as DataConnection);
                }
                return m_dataSourceInformation;
            }
            else if(serviceType == typeof(DataObjectIdentifierConverter))
            {
                if(m_identifierConverter == null)
                {
                    m_identifierConverter = new DB2DataObjectIdentifierConverter(Site as DataConnection);
                }
                return m_identifierConverter;
            }
            else if(serviceType == typeof(DataObjectIdentifierResolver))
            {
                if(m_identifierResolver == null)
                {
                    m_identifierResolver = new DB2DataObjectIdentifierResolver(Site as DataConnection);
                }
                return m_identifierResolver;
            }
            else if(serviceType == typeof(DataObjectItemComparer))
            {
                if(m_itemComparer == null)
                {
                    m_itemComparer = new DB2DataObjectItemComparer(Site as DataConnection);
                }
                return m_itemComparer;
            }

            // Unhandled service types fall through to the base implementation, which may return
            // null.
            return base.GetServiceImpl(serviceType);
        }
    }
}
