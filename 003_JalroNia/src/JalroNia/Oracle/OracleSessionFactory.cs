/*
 * Keeps one shared factory that gives the common base class Oracle sessions, connection options
 * and metadata factories; the base class decides when these overrides are called. The static
 * constructor fills SingletonInstance the first time the type is used.
 */
using MiviTra.Common;
using MiviTra.License;

namespace JalroNia.Oracle
{
	internal sealed class OracleSessionFactory : CommonSessionFactory
	{
		static OracleSessionFactory()
		{ 
			SingletonInstance = new OracleSessionFactory();
		}

		internal OracleSessionFactory()
			: base(OracleCounters.SingletonInstance)
		{
		}

		protected override CommonSession CreateSession(CommonConnectionOptions connectionOptions, CommonIdentity identity)
		{
			// The as cast yields null rather than throwing when the options are of another type.
			return new OracleSession (connectionOptions as OracleConnectionOptions);
		}

		internal override CommonConnectionOptions CreateConnectionOptions(string connectionString)
		{
			return new OracleConnectionOptions(connectionString);
		}

		protected override LicProviderType ProviderType
		{
			get { return LicProviderType.Oracle;}
		}

		internal override CommonMetaDataFactory CreateMetaDataFactory(CommonSession session)
		{
			return new OracleMetaDataFactory();
		}

		internal static OracleSessionFactory SingletonInstance;
	}
}
