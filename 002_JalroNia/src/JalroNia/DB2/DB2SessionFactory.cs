/*
 * Plugs DB2 into a common session factory base: one shared instance is built by the static
 * constructor, sessions and connection options are made as their DB2 types, and each session's
 * metadata factory loads an XML file chosen by the server platform.
 */
namespace JalroNia.DB2
{
	using System.Transactions;
	using System.Xml.XPath;
	using MiviTra.Common;
	using MiviTra.License;
	using JalroNia.DB2.DRDA;

	//
	// The DB2 Session Factory class.
	//
	internal sealed class DB2SessionFactory : CommonSessionFactory
	{
		internal const string footprint = "$Revision:   1.2  $";

		static internal DB2SessionFactory SingletonInstance;
		
		static DB2SessionFactory()
		{
			SingletonInstance = new DB2SessionFactory();
		}

		internal DB2SessionFactory() : base(DB2Counters.SingletonInstance)
		{
		}

		protected override CommonSession
		CreateSession(CommonConnectionOptions connectionOptions, CommonIdentity identity)
		{
			// The "as" cast gives null when the options are not DB2ConnectionOptions, so
			// DB2Session receives null instead of an exception being thrown here.
			return new DB2Session(connectionOptions as DB2ConnectionOptions);
		}

		internal override CommonConnectionOptions 
		CreateConnectionOptions(string connectionString)
		{
			return new DB2ConnectionOptions(connectionString);
		}

		protected override LicProviderType ProviderType
		{
			get
			{
				return LicProviderType.DB2;
			}
		}
		
		//
		// This function will create the correct MetaData object
		// based on the server's platform.
		//
		internal override CommonMetaDataFactory CreateMetaDataFactory(CommonSession session)
		{
			DB2Session s = (DB2Session) session;
			
			// Find the correct MetaData file.
			string metaDataFileName;
			// Only MVS and AS400 get their own files; every other server type falls through to the
			// UDB file.
			if (s.Communication.ServerType == DRDAPlatform.MVS)
			{
				metaDataFileName = "JalroNia.DB2.DB2MVSMetaData.xml";
			}
			else if (s.Communication.ServerType == DRDAPlatform.AS400)
			{
				metaDataFileName = "JalroNia.DB2.DB2AS400MetaData.xml";
			}
			else
			{
				// Default to UDB
				metaDataFileName = "JalroNia.DB2.DB2UDBMetaData.xml";
			}
			
			return new DB2MetaDataFactory(metaDataFileName);
		}

	}
}
