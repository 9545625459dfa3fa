using MiviTra.Common;
using MiviTra.License;

namespace JalroNia.SQLServer {
    /// <summary>
    /// This class is used to create a SQLServerSession.
    /// It does not deal with connection to the database.
    /// </summary>
	internal sealed class SQLServerSessionFactory : CommonSessionFactory {

        /// <summary>
        /// Built once in the static constructor and passed to every session.
        /// </summary>
        internal static SQLServerSessionFactory SingletonInstance;

        static SQLServerSessionFactory()
        {
            SingletonInstance = new SQLServerSessionFactory();
        }

		internal SQLServerSessionFactory() : base (
						SQLServerCounters.SingletonInstance) {
		}

		/// <summary>
		/// Creates a session
		/// </summary>
		/// <param name="connectionOptions">Connection options object</param>
		/// <param name="identity">Identity of the connection</param>
		/// <returns>New session object</returns>
		protected override CommonSession CreateSession(
					CommonConnectionOptions connectionOptions, 
					CommonIdentity identity) {
			// Options of another type become null through as, which the session does not check
			// here.
			return new SQLServerSession(connectionOptions as SQLServerConnectionOptions);
		}

		/// <summary>
		/// Creates a connection options object
		/// </summary>
		/// <param name="connectionString">Connection string</param>
		/// <returns>New connection options object</returns>
		internal override CommonConnectionOptions CreateConnectionOptions (
							string connectionString) {
			return new SQLServerConnectionOptions(connectionString);
		}

		/// <summary>
		/// Gets the SQL Server provider type
		/// </summary>
		/// <value>The provider type</value>
		protected override LicProviderType ProviderType {
			get {
				return LicProviderType.SQLServer;
			}
		}

		/// <summary>
		/// Creates meta data factory to retrieve schema related information
		/// </summary>
		/// <param name="session">The session that will execute the queries</param>
		/// <returns>The new meta data factory</returns>
		internal override CommonMetaDataFactory CreateMetaDataFactory (CommonSession session) {
			// Each call returns a new factory; the session argument is not used.
			return new SQLServerMetaDataFactory();
		}
	}
}
