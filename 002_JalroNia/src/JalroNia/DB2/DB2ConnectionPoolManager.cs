using MiviTra.Common;
using MiviTra.License;

namespace JalroNia.DB2
{
	/// <summary>
	/// The single pool manager for DB2 connections. Every DB2Connection hands its connection
	/// strings and sessions to this instance; it checks the DB2 licence on the first open.
	/// </summary>
	internal sealed class DB2ConnectionPoolManager : ConnectionPoolManager
	{
		internal static readonly DB2ConnectionPoolManager Instance = new DB2ConnectionPoolManager();

		private DB2ConnectionPoolManager()
			: base(DB2PerformanceCounters.Instance)
		{
		}

		protected override PooledConnection CreateConnection(ConnectionStringOptions options, CommonIdentity userKey, int connectionId)
		{
			return new ConnectionSession(this, (DB2ConnectionOptions)options, connectionId);
		}

		internal override ConnectionStringOptions CreateOptions()
		{
			return new DB2ConnectionOptions();
		}

		protected override LicProviderType GetLicenseType()
		{
			return LicProviderType.DB2;
		}

		internal override SchemaReader CreateSchemaProvider(PooledConnection connection)
		{
			return new DB2SchemaReader();
		}
	}
}
