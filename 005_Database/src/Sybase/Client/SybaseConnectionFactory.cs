using MiviTra.Common;
using MiviTra.License;

namespace Sybase.Client
{
	/// <summary>
	/// The provider's connection pools (shared ConnectionPoolManager): it makes the sessions and
	/// the options of this provider, and answers the licence check for the Sybase provider.
	/// </summary>
	internal sealed class SybaseConnectionFactory : ConnectionPoolManager
	{
		internal static readonly SybaseConnectionFactory Instance = new SybaseConnectionFactory();

		private SybaseConnectionFactory() : base(SybaseCounters.Instance)
		{
		}

		protected override PooledConnection CreateConnection(ConnectionStringOptions options, CommonIdentity userKey, int connectionId)
		{
			return new TdsConnection(this, (SybaseConnectionStringOptions)options, connectionId);
		}

		internal override ConnectionStringOptions CreateOptions()
		{
			return new SybaseConnectionStringOptions();
		}

		internal override SchemaReader CreateSchemaProvider(PooledConnection connection)
		{
			return new SybaseMetaDataProvider();
		}

		protected override LicProviderType GetLicenseType()
		{
			return LicProviderType.Sybase;
		}
	}
}
