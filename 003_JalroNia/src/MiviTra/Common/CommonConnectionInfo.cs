/*
 * Holds the settings one connection string produces: the parsed options, the password-free string,
 * the pooling and reset flags, and the license result. CommonConnectionImpl caches it by string
 * and restores these values on a later connection instead of reparsing.
 */
namespace MiviTra.Common
{
	internal class CommonConnectionInfo
	{
		// The following constant must be updated whenever a new build is delivered.
		// $Revision:   1.1  $
		internal const string footprint = "$Revision:   1.1  $";

		protected string m_connectString;
		protected CommonConnectOptionCollection m_options;
		/// <summary>
		/// Stored as secureConnString computed it, so it holds the full string, password included,
		/// when Persist Security Info was true.
		/// </summary>
		protected string m_connectStringNP;
		protected bool   m_pooling;
		protected bool   m_connectionReset;
		protected bool   m_serverLicense;

		internal CommonConnectionInfo(){}

		internal string ConnectionString
		{
			get {return m_connectString;}
			set {m_connectString = value;}
		}

		internal CommonConnectOptionCollection Options
		{
			get {return m_options;}
			set {m_options = value;}
		}

		internal string ConnectionStringNP
		{
			get {return m_connectStringNP;}
			set {m_connectStringNP = value;}
		}

		internal bool Pooling
		{
			get {return m_pooling;}
			set {m_pooling = value;}
		}

		internal bool ConnectionReset
		{
			get {return m_connectionReset;}
			set {m_connectionReset = value;}
		}

		internal bool ServerLicense
		{
			get {return m_serverLicense;}
			set {m_serverLicense = value;}
		}
	}
}
