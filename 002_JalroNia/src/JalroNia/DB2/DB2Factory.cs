/*
 * Supplies the provider's ADO.NET objects through one shared factory. Each Create method returns a
 * new DB2 object, and GetService hands out a provider-services object that is loaded on first
 * request and reused afterwards.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security.Permissions;
using Database.Common;

namespace JalroNia.DB2
{
	public sealed class DB2Factory : DbProviderFactory, System.IServiceProvider
	{
		public static DB2Factory Instance;

        /// <summary>
        /// The one and only ProviderServices instance.
        /// </summary>
        private object _providerServices;

		/// <summary>
		/// Runs once, when the type is first used, so Instance is set before any caller can read
		/// it.
		/// </summary>
		static DB2Factory()
		{
			Instance = new DB2Factory();
		}

		/// <summary>
		/// Being private, this stops code outside the class from making further factories.
		/// </summary>
		private DB2Factory(){}

		public override DbCommand CreateCommand()
		{
			return new DB2Command();
		}

		public override System.Security.CodeAccessPermission CreatePermission(PermissionState state)
		{
			return new DB2Permission(state);
		}

		public override DbCommandBuilder CreateCommandBuilder()
		{
			return new DB2CommandBuilder();
		}

		public override DbConnection CreateConnection()
		{
			return new DB2Connection();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new DB2DataAdapter();
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new DB2ConnectionStringBuilder();
		}

		public override DbParameter CreateParameter()
		{
			return new DB2Parameter();
		}

        object System.IServiceProvider.GetService(Type serviceType)
        {
            string typeName = serviceType.ToString();
            // The match is on the full type name as a string, so any other service type gets null.
            if (typeName != "System.Data.Common.DbProviderServices")
            {
                return null;
            }

            // The services object is loaded on the first matching request and then kept in the
            // field, so later requests return that same object.
            if (_providerServices == null)
            {
                _providerServices = Database.Common.SecurityServiceLoader.LoadInstance("JalroNia.DB2.Entity", "c84cd5c63851e072", "JalroNia.DB2.Entity.DB2ProviderServices");
            }

            return _providerServices;
        }
    }
}
