using System;
using System.Data.Common;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using Database.Common;
#pragma warning disable 1591

namespace Sybase.Client
{
    /// <summary>
    /// SybaseFactory is the implementation of DbProviderFactory.
    /// 
    /// Please use SybaseFactory.Instance to get the instance.
    /// </summary>
    public sealed class SybaseFactory : DbProviderFactory, IServiceProvider
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private SybaseFactory()
        {
        }

        /// <summary>
        /// Public static instance of SybaseFactory
        /// </summary>
        public static SybaseFactory Instance = new SybaseFactory();


        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// DbCommand class
        /// </summary>
        /// <returns>A new instance of SybaseCommand</returns>
        public override DbCommand CreateCommand()
        {
            return new SybaseCommand();
        }


        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// CodeAccessPermission class
        /// </summary>
        /// <returns>A new instance of SybasePermission</returns>
        public override CodeAccessPermission CreatePermission(PermissionState state)
        {
            return new SybasePermission(state);
        }

        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// DbCommandBuilder class
        /// </summary>
        /// <returns>A new instance of SybaseCommandBuilder</returns>
        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new SybaseCommandBuilder();
        }

        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// DbConnection class
        /// </summary>
        /// <returns>A new instance of SybaseConnection</returns>
        public override DbConnection CreateConnection()
        {
            return new SybaseConnection();
        }

        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// DbDataAdapter class
        /// </summary>
        /// <returns>A new instance of SybaseDataAdapter</returns>
        public override DbDataAdapter CreateDataAdapter()
        {
            return new SybaseDataAdapter();
        }

        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// DbConnectionStringBuilder class
        /// </summary>
        /// <returns> A new instance of SybaseConnectionStringBuilder</returns>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new SybaseConnectionStringBuilder();
        }

        /// <summary>
        /// Returns a new instance of the provider's class that implements the 
        /// DbParameter class
        /// </summary>
        /// <returns>A new instance of SybaseParameter</returns>
        public override DbParameter CreateParameter()
        {
            return new SybaseParameter();
        }

        /// <summary>
        /// Returns the provider services for DbProviderServices requests
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            // The service type is matched by its full name, so any request other than
            // DbProviderServices gets null.
            string key = serviceType.ToString();
            if ("System.Data.Common.DbProviderServices" != key)
            {
                return null;
            }

            // The provider services object is loaded on the first matching request and reused
            // after that. The check is not locked, so concurrent first calls may each load an
            // instance.
            if (m_serviceProvider == null)
            {
                // The assembly name, key token and type name are passed through unchanged to
                // SecurityServiceLoader.LoadInstance.
                m_serviceProvider = SecurityServiceLoader.LoadInstance("JalroNia.Sybase.Entity",
                    "c84cd5c63851e072",
                    "JalroNia.Sybase.Entity.SybaseProviderServices");
            }

            return m_serviceProvider;
        }

        private object m_serviceProvider = null;
    }
}
