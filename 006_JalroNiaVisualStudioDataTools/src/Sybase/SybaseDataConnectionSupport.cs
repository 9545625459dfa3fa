/*
 * Adapts an ADO.NET connection to a Sybase provider for the Visual Studio data tools. Open expands
 * the connection string through SybaseConnectionProperties before opening. When the caller allows
 * prompting, incomplete properties or a rejected login come back as false so the caller can ask
 * the user again. GetServiceImpl answers service requests with Sybase-specific helpers, each
 * created on first request and cached in a field, and passes unrecognized types to the base class.
 */
namespace JalroNia.VisualStudio.DataTools.Sybase {
    using System.Data.Common;
    using Microsoft.VisualStudio.Data;
    using Microsoft.VisualStudio.Data.AdoDotNet;
    using JalroNia.VisualStudio.DataTools.Common;

    public class SybaseDataConnectionSupport : AdoDotNetConnectionSupport {
        /// <summary>
        /// Cached service instances: each stays null until GetServiceImpl is first asked for its
        /// type, and the same object is returned on every later request.
        /// </summary>
        private SybaseDataObjectSupport m_dataObjectSupport;
        private SybaseDataViewSupport m_dataViewSupport;
        private SybaseDataObjectIdentifierConverter m_identifierConverter;
        private SybaseDataObjectIdentifierResolver m_identifierResolver;
        private SybaseDataObjectItemComparer m_itemComparer;
        private SybaseDataSourceInformation m_dataSourceInformation;

        public SybaseDataConnectionSupport() 
            : base("JalroNia.Sybase") {
        }

        public override bool Open(bool doPromptCheck) {
            // Nothing to do if the connection is already open.
            if (this.State == DataConnectionState.Open) {
                return true;
            }
            // Make sure we are calling with complete properties.
            SybaseConnectionProperties properties = new SybaseConnectionProperties(this.ConnectionString);
            // The connection string is replaced with the full form before the completeness check,
            // so it stays rewritten even when the method returns false.
            this.Connection.ConnectionString = properties.ToFullString();
            // When doPromptCheck is false, an incomplete connection string still goes on to
            // base.Open.
            if (doPromptCheck && !properties.IsComplete) {
                return false;
            }
            try {
                return base.Open(doPromptCheck);
            }
            catch (DbException ex) {
                // A login failure becomes false only when prompting is allowed. Every other
                // DbException, and any DbException when doPromptCheck is false, is rethrown
                // unchanged.
                if (doPromptCheck) {
                    string sqlState = CommonUtility.GetSQLState(ex);
                    if (sqlState == "28000") {    // Invalid user name and/or password
                        return false;
                    }
                }

                throw;
            }
        }

        protected override object GetServiceImpl(System.Type serviceType) {
            if (serviceType == typeof(DataViewSupport)) {
                if (m_dataViewSupport == null) {
                    m_dataViewSupport = new SybaseDataViewSupport();
                }
                return m_dataViewSupport;
            }

            if (serviceType == typeof(DataObjectSupport)) {
                if (m_dataObjectSupport == null) {
                    m_dataObjectSupport = new SybaseDataObjectSupport();
                }
                return m_dataObjectSupport;
            }

            if (serviceType == typeof(DataSourceInformation)) {
                if (m_dataSourceInformation == null) {
                    // Site is cast with as, so if it is not a DataConnection the helper receives
                    // null.
                    m_dataSourceInformation = new SybaseDataSourceInformation(this.Site as DataConnection);
                }
                return m_dataSourceInformation;
            }

            if (serviceType == typeof(DataObjectIdentifierConverter)) {
                if (m_identifierConverter == null) {
                    m_identifierConverter = new SybaseDataObjectIdentifierConverter(this.Site as DataConnection);
                }
                return m_identifierConverter;
            }

            if (serviceType == typeof(DataObjectIdentifierResolver)) {
                if (m_identifierResolver == null) {
                    m_identifierResolver = new SybaseDataObjectIdentifierResolver(this.Site as DataConnection);
                }
                return m_identifierResolver;
            }

            if (serviceType == typeof(DataObjectItemComparer)) {
                if (m_itemComparer == null) {
                    m_itemComparer = new SybaseDataObjectItemComparer(this.Site as DataConnection);
                }
                return m_itemComparer;
            }

            return base.GetServiceImpl(serviceType);
        }

    }
}
