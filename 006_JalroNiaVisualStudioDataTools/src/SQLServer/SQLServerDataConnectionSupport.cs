using System;
using System.Data.Common;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    /// <summary>
    /// SQLServerDataConnectionSupport provides functionality for creating 
    /// and connecting to SQLServer data.
    /// </summary>
    public class SQLServerDataConnectionSupport : AdoDotNetConnectionSupport
    {
        /// <summary>
        /// Lazily created service instances, each filled by GetServiceImpl on first request for its
        /// type.
        /// </summary>
        SQLServerDataObjectSupport m_dataObjectSupport;
        SQLServerDataViewSupport m_dataViewSupport;
        SQLServerDataObjectIdentifierConverter m_identifierConverter;
        SQLServerDataObjectIdentifierResolver m_identifierResolver;
        SQLServerDataObjectItemComparer m_itemComparer;
        SQLServerDataSourceInformation m_dataSourceInformation;

        /// <summary>
        /// Constructor
        /// </summary>
        public SQLServerDataConnectionSupport() : base("JalroNia.SQLServer"){}

        /// <summary>
        /// Opens a connection to the DataConnection.
        /// </summary>
        /// <param name="doPromptCheck">Whether to display a prompt if no password is given.</param>
        /// <returns>True if connection was successful, otherwise false.</returns>
        public override bool Open(bool doPromptCheck) 
        {
            // An already open connection is reported as success without rebuilding the connection
            // string or reopening.
            if (State == DataConnectionState.Open) 
            {
                return true;
            }

            //get and update connection string
            SQLServerConnectionProperties properties = new SQLServerConnectionProperties(ConnectionString);
            // The stored connection string is replaced by the expanded form from the properties
            // before any open attempt, so base.Open always sees the full string even when the
            // prompt check below returns early.
            Connection.ConnectionString = properties.ToFullString();

            // Returning false here, rather than throwing, is what lets the caller prompt the user
            // for the missing values and retry.
            if (doPromptCheck && !properties.IsComplete)
            {
                //prompt the user
                return false;
            }

            bool doOpen;
            try 
            {
                doOpen = base.Open(doPromptCheck);
            } 
            catch (DbException ex) 
            {
                //if doPromptCheck is true and we get a State 28000 error, 
                //converts it to a false return
                if (doPromptCheck)
                {
                    string state = CommonUtility.GetSQLState(ex);
                    // SQLSTATE 28000 is the standard class for an invalid authorization
                    // specification, so rejected credentials become a false return that leads to a
                    // prompt instead of an error.
                    if (state == "28000")
                    {
                        return false;
                    }
                }
                // Every other failure, and a 28000 failure when no prompt check was asked for,
                // propagates unchanged with its original stack trace.
                throw;
            }

            return doOpen;
        }

        /// <summary>
        /// Gets a service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object 
        /// to get.</param>
        /// <returns>A service object of type serviceType or null if there is no service 
        /// object of type serviceType.</returns>
        protected override object GetServiceImpl(Type serviceType)
        {
            // Each service is created on first request and cached, so repeated requests for the
            // same type return the same instance for the life of this connection support.
            if (serviceType == typeof(DataViewSupport))
            {
                if (m_dataViewSupport == null)
                {
                    m_dataViewSupport = new SQLServerDataViewSupport(); // create a DataViewSupport
                }
                return m_dataViewSupport;
            }
            else if (serviceType == typeof(DataObjectSupport))
            {
                if (m_dataObjectSupport == null)
                {
                    m_dataObjectSupport = new SQLServerDataObjectSupport();
                }
                return m_dataObjectSupport;
            }
            else if (serviceType == typeof(DataSourceInformation))
            {
                if (m_dataSourceInformation == null)
                {
                    // Site may not be a DataConnection, in which case the cast yields null and the
                    // service is constructed with a null connection.
                    m_dataSourceInformation = new SQLServerDataSourceInformation(Site as DataConnection);
                }
                return m_dataSourceInformation;
            }
            else if (serviceType == typeof(DataObjectIdentifierConverter))
            {
                if (m_identifierConverter == null)
                {
                    m_identifierConverter = new SQLServerDataObjectIdentifierConverter(Site as DataConnection);
                }
                return m_identifierConverter;
            }
            else if (serviceType == typeof(DataObjectIdentifierResolver))
            {
                if (m_identifierResolver == null)
                {
                    m_identifierResolver = new SQLServerDataObjectIdentifierResolver(Site as DataConnection);
                }
                return m_identifierResolver;
            }
            else if (serviceType == typeof(DataObjectItemComparer))
            {
                if (m_itemComparer == null)
                {
                    m_itemComparer = new SQLServerDataObjectItemComparer(Site as DataConnection);
                }
                return m_itemComparer;
            }
            
            //all other services defer to base class and base factory
            // returns null if base.GetService(serviceType) is null.
            return base.GetServiceImpl(serviceType);
        }

    }
}
