/*
 * Manages pooled Oracle connections through one shared instance, which the static constructor
 * creates. The base pool asks it for Oracle-specific parts: new connection contexts, settings
 * objects, a metadata reader, the license type and a per-pool identity object.
 */
using MiviTra.Common;
using MiviTra.License;

namespace JalroNia.Oracle
{
    internal sealed class OracleProviderFactory : ConnectionPoolManager
    {
        internal static OracleProviderFactory Instance;

        static OracleProviderFactory()
        {
            OracleProviderFactory.Instance = new OracleProviderFactory();
        }

        internal OracleProviderFactory()
          : base(OraclePerformanceCounters.Instance)
        {
        }

        protected override PooledConnection CreateConnection(ConnectionStringOptions options, UserKey user, int connectionId)
        {
            return new ConnectionContext(options as OracleConnectionSettings, connectionId);
        }

        internal override ConnectionStringOptions CreateOptions()
        {
            return new OracleConnectionSettings();
        }

        protected override LicProviderType GetLicenseType()
        {
            return LicProviderType.Oracle;
        }

        internal override SchemaReader CreateSchemaProvider(PooledConnection connection)
        {
            // The connection argument is not used, and each call returns a new provider.
            return new OracleMetaDataProvider();
        }

        internal override object GetPoolIdentity(ConnectionStringOptions options)
        {
            OracleConnectionSettings settings = options as OracleConnectionSettings;
            // A pool whose settings enable the procedure-description cache and lack workaround 128
            // gets a fresh SynchronizedArgumentLoader as its identity object. Every other pool
            // gets null.
            if (settings.IsProcedureDescriptionCacheEnabled() && settings.LacksWorkAround(128))
            {
                return new SynchronizedArgumentLoader();
            }
            return null;
        }
    }
}
