/*
 * Implements the DB2 connection behind DB2Connection over a DRDA link. It parses and validates
 * connection-string options, opens the link with login requests, picks the primary or an alternate
 * server, and keeps state in a pool session on close when pooling is on. setConnectionString fills
 * the fields first, and doOpen then reads them to connect, log in and prepare package sections,
 * optionally setting special registers and binding packages. Statements get a package name and a
 * 1-based section number from getFreePackageSectionObject and later mark or free it. Commit and
 * rollback release marked sections, and the section arrays with their top counters are shared
 * state that several methods rewrite.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Text;
using JalroNia.DB2.DRDA;
using JalroNia.DB2;

namespace JalroNia.DB2
{
	/// <summary>
	/// This class implements a connection to a database
	/// </summary>
	internal class DB2ConnectionImpl : MiviTra.Common.CommonConnectionImpl
	{
		private const string footprint = "$Revision:   1.60  $";
		/// <summary>
		/// Option names passed to m_options.Get by setConnectionString and by the lazy getters
		/// below.
		/// </summary>
		private const string DB2_DATABASE              = "Database";
		private const string DB2_CURSOR_HOLD           = "Cursors With Hold";
		private const string DB2_PACKAGE_OWNER         = "Package Owner";
		private const string DB2_PACKAGE_CREATE        = "Create Package";
		private const string DB2_COLLECTION_BACKWD_COMP= "Collection";  //for backward compatability only
		/// <summary>
		/// Preferred over the older key; the older one is read only when this key is absent.
		/// </summary>
		private const string DB2_COLLECTION			   = "Package Collection";
		private const string DB2_DEFAULT_QUALIFIER     = "Default Qualifier";
		private const string DB2_CURRENT_SCHEMA        = "Current Schema";
		private const string DB2_DEFER_PREPARE         = "Defer Prepare";
		private const string DB2_CURRENT_FUNCTIONPATH  = "Current FunctionPath";
		private const string DB2_ISOLATIONLEVEL		   = "IsolationLevel";
		private const string DB2_DYNAMIC_SECTIONS      = "Dynamic Sections";
		private const string DB2_GRANTEE               = "Grantee";
		private const string DB2_GRANTEXEC             = "Grant Execute";
		private const string DB2_CATSCHEMA             = "Catalog Schema";
		private const string DB2_CACHE_COLUMN_INFO     = "Cache Column Info";
		private const string DB2_NEW_PASSWORD		   = "New Password";    //preset default to ""
		private const string DB2_NPWD			       = "NPWD";    //preset default to ""
		private const string DB2_SEC_MECHANISM         = "Security Mechanism";
		private const string DB2_BITDATA_CODEPAGE      = "Charset For 65535";
		private const string DB2_ALTERNATE_SERVERS	   = "Alternate Servers";
		private const string DB2_CONNECTION_RETRY_COUNT= "Connection Retry Count";
		private const string DB2_CONNECTION_RETRY_DELAY= "Connection Retry Delay";
		private const string DB2_LOAD_BALANCING		   = "Load Balancing";
		private const string DB2_SOCKET_BUFFER_SIZE	   = "SocketBufferSize";
		private const string DB2_USE_COLUMNLABEL	   = "Use Column Labels";

		/// <summary>
		/// Handed to the base class as m_defaultOptions by the static constructor.
		/// </summary>
		private const string DB2_DEFAULT_OPTIONS = "Server=localhost:446";
    
		/// <summary>
		/// Zero means not yet resolved; NumberOfSections reads the option on first access and
		/// caches the result.
		/// </summary>
		private int m_numberOfSections = 0;

		/// <summary>
		/// Kept when neither collection option gives a non-empty value; it goes into every package
		/// token and every grant statement.
		/// </summary>
		private string m_collectionId = "NULLID";
		/// <summary>
		/// Turned on by Current Schema or Current FunctionPath; doOpen then calls setAllRegisters.
		/// </summary>
		private bool m_SetRegisters = false;

		private string m_grantee = "PUBLIC";
		private bool m_grantExecute = false;
		private bool m_createPackage = false;
		private string m_packageOwner = null;
		private string m_catalogSchema = null;
		private string m_currentSchema = null;
		private string m_currentPath = null;
		private string m_defaultQualifier = null;
		private bool m_holdCursor = false;
		private bool m_deferPrepare = true;

		/// <summary>
		/// setConnectionString stores an empty string when no new password is given; SecMec reads
		/// its Length, and doOpen and setConnectionString compare it with String.Empty to decide
		/// about pooling.
		/// </summary>
		private string m_newPassword = null;
		/// <summary>
		/// Last validated Security Mechanism text; the SecurityMechanism getter rewrites it on
		/// every read.
		/// </summary>
		private string m_SecurityMechanism = "No Encryption";
		/// <summary>
		/// Cached result of SecMec, recomputed only while it is 0; reset sets it back to UNKNOWN.
		/// </summary>
		private DRDASecMec m_SecMec = DRDASecMec.UNKNOWN;
		
		private string m_CharsetFor65535 = "";

		/// <summary>
		/// Subpackage suffixes: A holds plain cursors, B cursors WITH HOLD, and C the CALL and LOB
		/// statements, as bound by createAllPackages.
		/// </summary>
		static private string[] packageSet = {"A", "B", "C"};
		static private string[] packageIsolSet = {"S", "R", "C", "U", "N"}; // Serializable, RepeatalbeRead, CursorStability, ReadUncommitted, No Commit

		private string m_databaseName;
		private DRDACommunication m_comm;
		/// <summary>
		/// Token from the login reply; doCancel sends it over a separate connection to interrupt
		/// work on this one.
		/// </summary>
		private byte[] m_intrToken;
		private string m_intrHost;
		private int m_intrPort;

		private System.Data.IsolationLevel m_isolationLevel;
		/// <summary>
		/// True when the isolation level needs commit control; false only for Unspecified (No
		/// Commit).
		/// </summary>
		private bool m_commitcontrol;

		/// <summary>
		/// Cleared by doBeginTransaction and set again by commit, rollback and each fresh login.
		/// </summary>
		private bool m_autoCommit = true;
		private bool m_cacheColumnInfo = true;
		private bool m_useLabels = false;
		private DRDATransactionRequest m_transactionRequest;

		/// <summary>
		/// Created by createConnectionInfo only when CacheColumnInfo is true; reset sets it back to
		/// null.
		/// </summary>
		private Hashtable m_columnInfoList;

		/// <summary>
		/// Server the link is using now; getFirstServer and getNextServer move it through
		/// m_altServers, and Host and Port report it while Open.
		/// </summary>
		internal string currentHost = "localhost";
		internal int    currentPort = 446;
		/// <summary>
		/// Index 0 is the primary Host and Port, and later entries come from Alternate Servers;
		/// built once and kept until reset.
		/// </summary>
		internal DB2AlternateServer[] m_altServers = null;
		private int     m_altServerIndex = 0;
		/// <summary>
		/// Count of extra passes through the server list so far, capped by ConnectionRetryCount.
		/// </summary>
		private int	    m_numConnectRetry = 0;
		/// <summary>
		/// Servers that failed in the current pass; once it equals the list length, the pass is
		/// finished.
		/// </summary>
		private int	    m_numFailedConnectAttempts = 0;
		private int		m_socketBufferSize;
		/// <summary>
		/// True only after a pooled session is restored; it lets reconnect do one fresh open.
		/// </summary>
		internal bool	allowReconnect = false;
		/// <summary>
		/// Static, so load balancing rotates the starting server across every instance in the
		/// process.
		/// </summary>
		private static int m_seed;

		/// <summary>
		/// Per-section state for subpackages A, B and C; a 1-based section number n is stored at
		/// index n-1.
		/// </summary>
		internal DRDASectionState[] section_A;
		internal DRDASectionState[] section_B;
		internal DRDASectionState[] section_C;

		/// <summary>
		/// Highest section number handed out in each subpackage and not yet released from the top;
		/// freeing scans down from here.
		/// </summary>
		internal int top_section_A = 0;
		internal int top_section_B = 0;
		internal int top_section_C = 0;

		/// <summary>
		/// Set when enlisting in a distributed transaction; doClose hands a pending one over to a
		/// clone.
		/// </summary>
		private DB2XAResource xaResource = null;
		

		internal bool inGlobalTransaction = false;
		private bool m_redoCommand = false;
		
		internal DB2Connection Connection
		{
			get {return (DB2Connection) m_connection;}
			set {m_connection = value;}
		}

		internal DRDACommunication Communication
		{
			get { return m_comm; }
			set { m_comm = value;}
		}

		internal byte[] InterruptToken
		{
			get {return m_intrToken;}
			set {m_intrToken = value;}
		}

		internal string InterruptHost
		{
			get {return m_intrHost;}
			set {m_intrHost = value;}
		}

		internal int InterruptPort
		{
			get {return m_intrPort;}
			set {m_intrPort = value;}
		}

		/// <summary>
		/// True when the server reported an XA manager level above zero; doOpen and doPostOpen use
		/// it to decide whether enlisting in a COM+ transaction is allowed.
		/// </summary>
		internal bool IsXAConnection
		{
			get
			{
				if(Communication!=null && Communication.XAMGRLevel > 0)
					return true;
				return false;
			}
		}
		

		/// <summary>
		/// While Open, reports the server actually reached, which may be an alternate; otherwise
		/// the configured host, with an empty value mapped to localhost.
		/// </summary>
		internal string Host
		{
			get
			{
				if(m_state == ConnectionState.Open)
					return this.currentHost;

				string host = base.Host;
				if(host == String.Empty)
					return "localhost";
				return host;
			}
		}
		
		/// <summary>
		/// Same scheme as Host; a configured port of 0 becomes 446.
		/// </summary>
		internal int Port
		{
			get
			{
				if(m_state == ConnectionState.Open)
					return this.currentPort;
	
				int port = base.Port;
				if(port == 0)
					return 446;
				return port;
			}
		}
		
		internal string DatabaseName
		{
			get
			{
				return m_databaseName;
			}
			set
			{
				m_databaseName = value;
			}
		}

		internal string CollectionId
		{
			get { return m_collectionId;}
			set { m_collectionId = value; }
		}

		/// <summary>
		/// Any level not listed in the switch throws; Unspecified is accepted but turns commit
		/// control off.
		/// </summary>
		internal IsolationLevel IsolationLevel
		{
			get
			{
				return m_isolationLevel;
			}
	
			set
			{
				switch (value)
				{
					case IsolationLevel.ReadCommitted:
					case IsolationLevel.Serializable:
					case IsolationLevel.ReadUncommitted:
					case IsolationLevel.RepeatableRead:
						m_isolationLevel = value;
						m_commitcontrol = true;
						break;
					case IsolationLevel.Unspecified:
						m_isolationLevel = value;
						m_commitcontrol = false;
						break;
					default:
						throw DB2Exception.create(DB2ExceptionReason.ISOLATIONLEVEL_NOT_SUPPORTED);
				}
			}
		}

		internal string Grantee
		{
			get { return m_grantee;}
			set { m_grantee = value; }
		}

		internal bool GrantExecute
		{
			get { return m_grantExecute;}
			set { m_grantExecute = value; }
		}

		internal bool CreatePackage
		{
			get { return m_createPackage;}
			set { m_createPackage = value; }
		}

		internal string PackageOwner
		{
			get { return m_packageOwner; }
			set { m_packageOwner = value; }
		}

		internal string CatalogSchema
		{
			get { return m_catalogSchema; }
			set { m_catalogSchema = value; }
		}

		internal string CurrentSchema
		{
			get { return m_currentSchema; }
			set { m_currentSchema = value; }
		}

		internal string CurrentPath
		{
			get { return m_currentPath; }
			set { m_currentPath = value; }
		}

		internal string DefaultQualifier
		{
			get { return m_defaultQualifier; }
			set { m_defaultQualifier = value; }
		}


		internal bool HoldCursor
		{
			get { return m_holdCursor;}
			set { m_holdCursor = value; }
		}

		internal bool DeferPrepare
		{
			get { return m_deferPrepare;}
			set { m_deferPrepare = value; }
		}

		/// <summary>
		/// The option is given in kilobytes, from 1 to 2048, and cached in bytes, so "64" gives
		/// 65536. With no option the cached value is 32767, returned without the 1024 factor. Zero
		/// means not yet resolved.
		/// </summary>
		internal int SocketBufferSize
		{
			get
			{
				if(m_socketBufferSize == 0)
				{
					String temp = m_options.Get(DB2_SOCKET_BUFFER_SIZE);
					if(temp == null)
						m_socketBufferSize = 32767;
					else
					{
						try
						{
							m_socketBufferSize = int.Parse(temp);
						}
						catch(Exception)
						{
							throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID,DB2_SOCKET_BUFFER_SIZE, "1 to " + 2048.ToString() + " (Kb)");
						}
						if(m_socketBufferSize < 1 
							|| m_socketBufferSize > 2048)
							throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID,DB2_SOCKET_BUFFER_SIZE, "1 to " + 2048.ToString() + " (Kb)");
						m_socketBufferSize = m_socketBufferSize * 1024; // in bytes
					}
				}
				return m_socketBufferSize;
			}
		}

		/// <summary>
		/// The getter reads Dynamic Sections once (default 200) and throws outside 2..200, while
		/// the setter clamps, so 1 becomes 2 and 500 becomes 200. The count sizes section arrays A
		/// and B and sets how many DECLARE statements each package gets.
		/// </summary>
		internal int NumberOfSections
		{
			get 
			{
				if(m_numberOfSections == 0)
				{
					String temp = m_options.Get(DB2_DYNAMIC_SECTIONS);
					if(temp == null)
						m_numberOfSections = 200;
					else
					{
						try
						{
							m_numberOfSections = int.Parse(temp);
						}
						catch(Exception)
						{
							throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID,DB2_DYNAMIC_SECTIONS, "2 to " + 200.ToString());
						}
						if(m_numberOfSections<2 || m_numberOfSections>200)
							throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID,DB2_DYNAMIC_SECTIONS, "2 to " + 200.ToString());
					}
				}
				return m_numberOfSections; 
			}
			set 
			{ 
				int num = value; 
				if(num < 2)
					m_numberOfSections = 2; 
				else if(num > 200)
					m_numberOfSections = 200; 
				else
					m_numberOfSections = num; 
			}
		}

		internal String NewPassword
		{
			get { return m_newPassword;}
			set { m_newPassword = value; }
		}

		/// <summary>
		/// Reads the option on every call, accepts the three names in any letter case and throws
		/// SECMEC_INVALID for anything else; a missing or empty option yields No Encryption.
		/// </summary>
		internal String SecurityMechanism
		{
			get
			{
				lock(this)
				{
					String temp = m_options.Get(DB2_SEC_MECHANISM);
					if (temp != null && temp.Length>0){
						if(temp.ToUpper().Equals("NO ENCRYPTION") 
							|| temp.ToUpper().Equals("ENCRYPT PASSWORD") 
							|| temp.ToUpper().Equals("ENCRYPT USERID AND PASSWORD"))
							m_SecurityMechanism = temp;
						else
							throw DB2Exception.create(DB2ExceptionReason.SECMEC_INVALID);
					}else{
						// default to No Encryption
						m_SecurityMechanism = "No Encryption";
					}
				}//lock
				return m_SecurityMechanism;
			}
		
		}//SecurityMechanism
		/// <summary>
		/// Derived once from Security Mechanism and the passwords. No Encryption gives USRIDNWPWD
		/// with a new password, USRIDONL with an empty password, otherwise USRIDPWD. Encrypt
		/// Password gives USRENCPWD, or EUSRIDNWPWD with a new password. Encrypt UserID And
		/// Password gives EUSRIDPWD or EUSRIDNWPWD. A missing option behaves as No Encryption, and
		/// the setter bypasses all of this.
		/// </summary>
		internal DRDASecMec SecMec
		{
			get
			{
				if(m_SecMec == 0)
				{
					lock(this)
					{
						// NewPassword's Length is read directly, so this relies on
						// setConnectionString having run first.
						String NPWD = NewPassword;
						String PWD = Password;

						String temp = m_options.Get(DB2_SEC_MECHANISM);
						if (temp != null && temp.Length>0){
							if(temp.ToUpper().Equals("NO ENCRYPTION")) {
								if(NPWD.Length>0)
									m_SecMec=DRDASecMec.USRIDNWPWD;
								else if(PWD == null || PWD.Length == 0)
									m_SecMec = DRDASecMec.USRIDONL; 
								else
									m_SecMec = DRDASecMec.USRIDPWD; 
							}
							else if(temp.ToUpper().Equals("ENCRYPT PASSWORD")) {
								m_SecMec=DRDASecMec.USRENCPWD;
								if(NPWD.Length>0)
									m_SecMec=DRDASecMec.EUSRIDNWPWD;
							}
							else if(temp.ToUpper().Equals("ENCRYPT USERID AND PASSWORD")){
								if(NPWD.Length>0)
									m_SecMec=DRDASecMec.EUSRIDNWPWD;
								else
									m_SecMec=DRDASecMec.EUSRIDPWD;
							}
							else 
								throw DB2Exception.create(DB2ExceptionReason.SECMEC_INVALID);
						}else{
							// default to No Encryption - handling new password value too
							if(NPWD.Length>0)
								m_SecMec=DRDASecMec.USRIDNWPWD;
							else if(PWD == null || PWD.Length == 0)
								m_SecMec=DRDASecMec.USRIDONL;
							else
								m_SecMec=DRDASecMec.USRIDPWD; 
						}
					}//lock
				}
				return m_SecMec;
			}
			set { m_SecMec = value; }
		}//SecMec

		internal string CharsetFor65535
		{
			get { return m_CharsetFor65535; }
			set { m_CharsetFor65535 = value;}
		}

		internal bool AutoCommit
		{
			get { return m_autoCommit; }
			set { m_autoCommit = value;}
		}

		internal bool RedoCommand
		{
			get { return m_redoCommand; }
			set { m_redoCommand = value; }
		}

		internal DRDATransactionRequest TransactionRequest
		{
			get { return m_transactionRequest; }
			set { m_transactionRequest = value;}
		}

		internal Boolean CacheColumnInfo
		{
			get { return m_cacheColumnInfo; }
			set { m_cacheColumnInfo = value; }
		}

		internal Boolean UseColumnLabelAsName
		{
			get { return m_useLabels; }
			set { m_useLabels = value; }
		}

		internal Hashtable ColumnInfoList
		{
			get { return m_columnInfoList; }
			set { m_columnInfoList = value; }
		}

		/// <summary>
		/// Returns an empty string rather than null when the option is absent; createAltServerList
		/// takes that as no alternates.
		/// </summary>
		internal String AlternateServers
		{
			get
			{
				String temp = m_options.Get(DB2_ALTERNATE_SERVERS);
				if(temp == null)
					return String.Empty; 
				return temp;
			}
		}

		/// <summary>
		/// Absent means no extra passes; a non-numeric value throws from int.Parse.
		/// </summary>
		internal int ConnectionRetryCount
		{
			get
			{
				String temp = m_options.Get(DB2_CONNECTION_RETRY_COUNT);
				if(temp == null)
					return 0; 
				return int.Parse(temp);
			}
		}

		/// <summary>
		/// Seconds that getNextServer sleeps between passes over the server list.
		/// </summary>
		internal int ConnectionRetryDelay
		{
			get
			{
				String temp = m_options.Get(DB2_CONNECTION_RETRY_DELAY);
				if(temp == null)
					return 3; // 3 seconds
				return int.Parse(temp);
			}
		}

		/// <summary>
		/// Parsed with bool.Parse, so only True or False, in any letter case, is accepted.
		/// </summary>
		internal bool LoadBalancing
		{
			get
			{
				String temp = m_options.Get(DB2_LOAD_BALANCING);
				if(temp == null)
					return false;
				return bool.Parse(temp);
			}
		}

		/// <summary>
		/// Entry at the current rotation index, or null before the list is built.
		/// </summary>
		private DB2AlternateServer AltServer
		{
			get
			{
				if(m_altServers == null)
					return null;
				return m_altServers[m_altServerIndex];
			}
		}
		
		/// <summary>
		/// Runs once before first use and fills the base class's static defaults: option string,
		/// license provider type, trace file name and default options.
		/// </summary>
		static DB2ConnectionImpl()
		{
			m_defaultOptions = DB2_DEFAULT_OPTIONS;
			m_licenseProviderType = MiviTra.License.LicProviderType.DB2;
			MiviTra.Common.CommonTrace.DefaultTraceFile = "DB2Trace.txt";
			MiviTra.Common.CommonConnectionImpl.m_options0 = createDefaultOptions();
		}

		/// <summary>
		/// The connection string is parsed here, so invalid options throw at construction rather
		/// than at Open.
		/// </summary>
		internal DB2ConnectionImpl(DB2Connection connection, string connectionString)
		{
			m_connection = connection;
			setConnectionString(connectionString);
			m_intrToken = null;
		}

		/// <summary>
		/// Throws when Closed; otherwise joins the server type and major.minor version reported at
		/// login after the prefix DB2.
		/// </summary>
		internal String ServerVersion
		{
			get
			{
				if(State == ConnectionState.Closed)
					throw DB2Exception.create(DB2ExceptionReason.NOT_CONNECTED);
				return "DB2 " + Communication.ServerType 
					+ " " + Communication.ServerMajorVersion 
					+ "." + Communication.ServerMinorVersion;
			}
		}

		/// <summary>
		/// Unspecified is refused here even though the IsolationLevel setter accepts it;
		/// m_autoCommit stays false until commitTransaction or rollbackTransaction sets it back.
		/// </summary>
		protected override MiviTra.Common.CommonTransactionImpl doBeginTransaction(System.Data.IsolationLevel level)
		{
			if(level == IsolationLevel.Unspecified)
				throw DB2Exception.create(DB2ExceptionReason.INVALID_TRANSACTION_LEVEL,level.ToString());
			DB2Transaction trans = new DB2Transaction(Connection, level);
			m_autoCommit = false;
			m_transactionImpl = trans.TransactionImpl;
			return trans.TransactionImpl;
		}

		/// <summary>
		/// Returns the implementation object of a new command with empty text, bound to this
		/// connection's DB2Connection.
		/// </summary>
		protected override MiviTra.Common.CommonCommandImpl doCreateCommand()
		{
			DB2Command cmd = new DB2Command(String.Empty, Connection);
			return cmd.CommandImpl;
		}

		/// <summary>
		/// When the base class already holds cached info for a non-empty string, every setting is
		/// restored from it and no option is reparsed. Otherwise each option is read, validated and
		/// stored in turn.
		/// </summary>
		protected override	void setConnectionString(string connectionString)
		{
			m_sConnString = null;
			base.setConnectionString(connectionString);

			if (m_info != null && connectionString != null && connectionString != String.Empty)
			{
				DB2ConnectionInfo info = (DB2ConnectionInfo) m_info;
				info.restore(this);  // restore from info
			}
			else
			{
				// use new parameters
				// database name
				m_databaseName = m_options.Get(DB2_DATABASE);
				// The database name is uppercased; null stays null, so doOpen can report Database
				// as required.
				if (m_databaseName != null) m_databaseName = m_databaseName.ToUpper();

				//cursor Hold
				String temp = m_options.Get(DB2_CURSOR_HOLD);
				if (temp != null)
				{
					temp = temp.ToUpper();
					if (!temp.Equals("TRUE") && !temp.Equals("FALSE"))
						throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID, DB2_CURSOR_HOLD, "'True' and 'False'");
					m_holdCursor = Boolean.Parse(temp);
				}

				//number of sections
				int noSec = NumberOfSections;

				//encoding if bitdata
				string cfby = CharsetFor65535;

				//Package Create
				temp = m_options.Get(DB2_PACKAGE_CREATE);
				if (temp != null)
				{
					temp = temp.ToUpper();
					if (!temp.Equals("TRUE") && !temp.Equals("FALSE"))
						throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID, DB2_PACKAGE_CREATE, "'True' and 'False'");
					m_createPackage = Boolean.Parse(temp);
				}

				//IsolationLevel
				String iso = m_options.Get(DB2_ISOLATIONLEVEL);
				// Commit control stays on for every outcome except NONE or NO COMMIT. Names are
				// matched in any letter case, any other text throws, and no option means
				// ReadCommitted.
				m_commitcontrol = true;
				if(iso != null)
				{
					if(iso.ToUpper().Equals("READUNCOMMITTED"))
						m_isolationLevel = IsolationLevel.ReadUncommitted;
					else if(iso.ToUpper().Equals("READCOMMITTED"))
						m_isolationLevel = IsolationLevel.ReadCommitted;
					else if(iso.ToUpper().Equals("REPEATABLEREAD"))
						m_isolationLevel = IsolationLevel.RepeatableRead;
					else if(iso.ToUpper().Equals("SERIALIZABLE"))
						m_isolationLevel = IsolationLevel.Serializable;
					else if(iso.ToUpper().Equals("NONE") || iso.ToUpper().Equals("NO COMMIT"))
					{
						m_isolationLevel = IsolationLevel.Unspecified;
						m_commitcontrol = false;
					}
					else
						throw DB2Exception.create(DB2ExceptionReason.INVALID_TRANSACTION_LEVEL, iso);
				}
				else
					m_isolationLevel = IsolationLevel.ReadCommitted; // default

				// Collection
				temp = m_options.Get(DB2_COLLECTION);
				// An empty Package Collection keeps NULLID and does not fall back to the older
				// key.
				if (temp != null) 
				{ 
					if (temp.Length>0)
						m_collectionId = temp.ToUpper();
				}
				else
				{ /* To check the old parameter for backward comp.*/
					temp = m_options.Get(DB2_COLLECTION_BACKWD_COMP);
					if (temp != null && temp.Length > 0)
						m_collectionId = temp.ToUpper();
				}

				// PackageOwner
				temp = m_options.Get(DB2_PACKAGE_OWNER);
				// Absent gives the user ID in upper case; present but empty leaves the current
				// value, which is null on a new instance.
				if (temp != null) 
				{ 
					if (temp.Length>0)
						m_packageOwner = temp;
				}
				else
					m_packageOwner = UserID.ToUpper();

				// Same rule as Package Owner: absent gives the uppercased user ID, and empty keeps
				// the current value.
				temp = m_options.Get(DB2_DEFAULT_QUALIFIER);
				if (temp != null) 
				{ 
					if (temp.Length>0)
						m_defaultQualifier = temp;
				}
				else
					m_defaultQualifier = UserID.ToUpper();


				// Absent resets this to true, unlike Cursors With Hold, which keeps its current
				// value when absent.
				temp = m_options.Get(DB2_DEFER_PREPARE);
				if (temp != null)
				{
					temp = temp.ToUpper();
					if (!temp.Equals("TRUE") && !temp.Equals("FALSE"))
						throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID, DB2_DEFER_PREPARE, "'True' and 'False'");
					m_deferPrepare = Boolean.Parse(temp);
				}
				else m_deferPrepare = true;

				//Current Schema
				temp = m_options.Get(DB2_CURRENT_SCHEMA);
				// Either register option turns on m_SetRegisters; empty values are ignored.
				if (temp != null && temp.Length>0)
				{
					m_currentSchema = temp;
					this.m_SetRegisters = true; //setting special registers
				}

				//Current Path
				temp = m_options.Get(DB2_CURRENT_FUNCTIONPATH);
				if (temp != null && temp.Length>0)
				{
					m_currentPath = temp;
					this.m_SetRegisters = true; //setting special registers
				}

				//GrantExecute
				temp = m_options.Get(DB2_GRANTEXEC);
				if (temp != null)
				{
					temp = temp.ToUpper();
					if (!temp.Equals("TRUE") && !temp.Equals("FALSE"))
						throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_INVALID, DB2_GRANTEXEC, "'True' and 'False'");
					m_grantExecute = Boolean.Parse(temp);
				}
				else m_grantExecute = false;

				// Catalog schema
				temp = m_options.Get(DB2_CATSCHEMA);
				if (temp != null && temp.Length>0)
					m_catalogSchema = temp;

				// CacheColumnInfo
				temp = m_options.Get(DB2_CACHE_COLUMN_INFO);
				// Boolean.Parse throws for text other than True or False.
				if (temp != null && temp.Length>0)
					m_cacheColumnInfo = Boolean.Parse(temp);

				//UseColumnLabelAsName
				temp = m_options.Get(DB2_USE_COLUMNLABEL);
				if (temp != null && temp.Length>0)
					m_useLabels = Boolean.Parse(temp);

				// Absent stores String.Empty; doOpen sets a bit-data encoding only when this is
				// non-empty.
				m_CharsetFor65535 = temp = m_options.Get(DB2_BITDATA_CODEPAGE);
				if (temp != null)
					m_CharsetFor65535 = temp;
				else
					m_CharsetFor65535 = String.Empty;

				// New Password	
				m_newPassword = m_options.Get(DB2_NEW_PASSWORD);
				if (m_newPassword == null)  //DB2_NEW_PASSWORD is a connection property Key, so NPWD alias would not be allowed
				{
					m_newPassword = m_options.Get(DB2_NPWD);
					if(m_newPassword == null)
						m_newPassword = String.Empty;
				}
				// Checked here, so a negative Connect Timeout fails before any network work.
				if (m_connectionTimeout<0)
					throw DB2Exception.create(DB2ExceptionReason.INVALID_CONNECTION_TIMEOUT);

				//non-pooling if new password is specified
				if (m_newPassword != String.Empty)
				{
					String conn=m_sConnString.ToLower();
					if(conn.IndexOf("pooling")==-1)
						m_fPooling=false;
				}
			}	
		}

		/// <summary>
		/// Starts a fresh column-info table when caching is on, then snapshots this instance's
		/// settings into a DB2ConnectionInfo that setConnectionString and doOpen later restore
		/// from.
		/// </summary>
		protected override MiviTra.Common.CommonConnectionInfo createConnectionInfo()
		{
			DB2ConnectionInfo info = new DB2ConnectionInfo();

			if(m_cacheColumnInfo == true)
				m_columnInfoList = new Hashtable();
	
			info.backup(this);
			return info;
		}

		/// <summary>
		/// Either restores a pooled session, then only rebuilds the transaction request and
		/// returns, or opens a new link. A new link is opened by restoring settings, connecting,
		/// logging in (possibly twice for code pages), reading server info, checking isolation and
		/// enlistment rules, and preparing sections, registers and packages. Server type and
		/// catalog schema come from the login, so those steps must follow it.
		/// </summary>
		protected override void doOpen()
		{
			DB2Session session = null;
			
			// A pooled connection cannot change its password.
			if(m_fPooling && m_newPassword != String.Empty)
				throw DB2Exception.create(DB2ExceptionReason.NPWD_NOT_SUPPORTED_FOR_POOLING);

			// Cleared so that only a pooled restore can allow reconnect its one retry.
			allowReconnect = false;

			if(m_fPooling && m_session != null)
			{
				session = (DB2Session) m_session;
				session.restore(this);

				// With Enlist set, opening inside a COM+ transaction is refused unless the server
				// is XA-capable.
				if(Enlist && !IsXAConnection && System.EnterpriseServices.ContextUtil.IsInTransaction)
					throw DB2Exception.create(DB2ExceptionReason.XAMGR_NOT_SUPPORTED);

				allowReconnect = true;
			}
			else
			{
				if (m_info != null)
				{
					DB2ConnectionInfo info = (DB2ConnectionInfo) m_info;
					info.restore(this);  // restore from connection info
				}

				// Constructing DRDACommunication connects. A failover reported here reaches the
				// caller as an informational message with SQLSTATE 01000 and number 0, not as an
				// error.
				m_comm = new DRDACommunication(this);
				if(m_comm.FailoverOccurred)
				{
					string msg = DB2Exception.getReasonMessage(DB2ExceptionReason.CONNECTION_FAILOVER_OCCURRED);
					DB2Error error = new DB2Error();
					DB2ErrorCollection errorCollection = new DB2ErrorCollection();
					error.m_message = msg;
					error.m_number = 0;
					error.m_errorPosition = 0;
					error.m_sqlstate = "01000";
					errorCollection.Add(error);
					DB2InfoMessageEventArgs e = new DB2InfoMessageEventArgs(errorCollection);
					sendInfoMessageEvent(e);
				}
			}
			
			// Built on both paths, so commit and rollback always have a request bound to the
			// current communication.
			m_transactionRequest = new DRDATransactionRequest(this, m_comm, m_comm.Reader, m_comm.Writer);
			if(session!=null) 
				return; //Restore from pool successfully

			// Checked only on the fresh path, after a pooled restore has already returned.
			if (m_databaseName == null)
				throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_REQUIRED, DB2_DATABASE);
   
			if (m_CharsetFor65535 != string.Empty)
				m_comm.ServerBitDataEncoding = MiviTra.Utility.UtilTransliterator.GetEncoding(m_CharsetFor65535);
			else
				m_comm.ServerBitDataEncoding = null; //no conversion for bit data;

			m_autoCommit = true;
			// Autocommit is on after every new login.
			DRDALoginRequest login = new DRDALoginRequest(this, m_comm, m_comm.Reader, m_comm.Writer);
			login.submitRequest(ConnectionTimeout);
			login.processReply();

			if(m_comm.ServerSBCS == 1208 && m_comm.ClientSBCS != 1208) //resending login to server for UTF-8
			{
				// A second full login is sent with the matching client code page and encoding; its
				// reply replaces the first login's results used below.
				m_comm.ClientSBCS = 1208;
				m_comm.ClientEncoding = MiviTra.Utility.UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(m_comm.ClientSBCS));
				login = new DRDALoginRequest(this, m_comm, m_comm.Reader, m_comm.Writer);
				login.submitRequest(ConnectionTimeout);
				login.processReply();
			}//#Unicode-A1

			m_intrToken = login.interruptToken;
			// The server may name a separate interrupt host and port; empty or zero values fall
			// back to the current server, which doCancel then contacts.
			if (login.interruptHost != null && login.interruptHost != String.Empty)
			    m_intrHost = login.interruptHost;
			else
				m_intrHost = this.currentHost;
			if (login.interruptPort != 0 )
			    m_intrPort = login.interruptPort;
			else
				m_intrPort = this.currentPort;

			m_comm.setServerInfo();

			//#Unicode-B
			if(m_comm.ServerType == DRDAPlatform.AS400 && m_comm.SQLAMLevel < 7)//re-passing login
			{
				// refreshConnection runs before the new login. Afterwards only the interrupt token
				// and server info are refreshed, so the interrupt host and port from the first
				// login remain.
				m_comm.ClientSBCS = 500; //EBCDIC
				m_comm.ClientEncoding = MiviTra.Utility.UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(m_comm.ClientSBCS));
				m_comm.refreshConnection();
				login = new DRDALoginRequest(this, m_comm, m_comm.Reader, m_comm.Writer);
				login.submitRequest(ConnectionTimeout);
				login.processReply();	
				m_intrToken = login.interruptToken;		
				m_comm.setServerInfo();
			}

			// Unspecified (No Commit) is accepted only when the server is AS400.
			if( Communication.ServerType != DRDAPlatform.AS400 && IsolationLevel == IsolationLevel.Unspecified)
				throw DB2Exception.create(DB2ExceptionReason.ISOLATIONLEVEL_NOT_SUPPORTED);
			if( Enlist && !IsXAConnection && System.EnterpriseServices.ContextUtil.IsInTransaction)
				throw DB2Exception.create(DB2ExceptionReason.XAMGR_NOT_SUPPORTED);
	  
			// A missing Catalog Schema takes the server's catalog schema reported after login.
			if(m_catalogSchema == null || m_catalogSchema.Length == 0)
				m_catalogSchema = m_comm.ServerCatalogSchema;
			
			//For MVS, default to upper-case except for password, database and collection names
			if(m_comm.ServerType == DRDAPlatform.MVS)
			{
				m_catalogSchema = m_catalogSchema.ToUpper();
				m_grantee = m_grantee.ToUpper();
				m_defaultQualifier = m_defaultQualifier.ToUpper();
				m_packageOwner = m_packageOwner.ToUpper();
			}
			if (NumberOfSections == 0)
				NumberOfSections = 200;

			// Every fresh open marks all sections free before setAllRegisters reserves one and
			// createAllPackages initializes them again.
			initializePackageSections();

			if (m_SetRegisters) setAllRegisters();	
			if (m_createPackage) createAllPackages();
		}

		/// <summary>
		/// Allows one fresh open after a pooled restore. It clears the flag and drops the session
		/// and communication so doOpen takes the full login path, and returns false without trying
		/// when not allowed.
		/// </summary>
		internal bool reconnect()
		{
			if(!allowReconnect)
				return false;
			allowReconnect = false;
			m_session = null;
			m_comm = null;
			doOpen();
			return true;
		}

		/// <summary>
		/// Cancels work by building a second connection to the interrupt host and port with User ID
		/// CANCEL and passing this connection's interrupt token to execCancel. Does nothing until a
		/// login has supplied a token.
		/// </summary>
		internal void doCancel()
		{
			if(InterruptToken != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Host={0};Port={1};DataBase={2};User ID=CANCEL", m_intrHost, m_intrPort, m_databaseName);
				DB2Connection conn = new DB2Connection(sb.ToString());
				conn.ConnectionImpl.execCancel(InterruptToken);
				conn.Close();
			}
		}

		/// <summary>
		/// Runs on the helper connection built by doCancel instead of doOpen. It makes its own
		/// communication, reusing a pooled socket if one exists, requires Database, stores the
		/// given token on this instance and then submits a cancel request.
		/// </summary>
		protected void execCancel(byte[] intrToken)
		{
			DB2Session session = null;
			if(m_fPooling && m_session != null)
				session = (DB2Session) m_session;

			if(session != null)
				m_comm = new DRDACommunication(this, (DRDATcpClient)session.socket);
			else
				m_comm = new DRDACommunication(this);
			
			m_transactionRequest = new DRDATransactionRequest(this, m_comm, m_comm.Reader, m_comm.Writer);

			m_databaseName = m_options.Get(DB2_DATABASE);
			if (m_databaseName == null)
				throw DB2Exception.create(DB2ExceptionReason.CONNECTION_PROP_REQUIRED, DB2_DATABASE);
			else
				m_databaseName = m_databaseName.ToUpper();

			m_autoCommit = true;
			DRDACancelRequest login = new DRDACancelRequest(this, m_comm, m_comm.Reader, m_comm.Writer);

			m_intrToken = intrToken;

			login.submitRequest(ConnectionTimeout);
			login.processReply();
		}

		/// <summary>
		/// Returns per-link state to new-instance values after a non-pooled close. Parsed options
		/// such as collection, schema and isolation level are kept, so a later open uses them
		/// again.
		/// </summary>
		private void reset()
		{
			m_intrToken = null;
			m_SetRegisters = false;

			m_commitcontrol = true;
			m_SecMec = DRDASecMec.UNKNOWN;
			m_autoCommit = true;
			m_transactionRequest = null;
			m_cacheColumnInfo = true;
			m_columnInfoList = null;

			m_altServers = null;
			m_altServerIndex = 0;
			m_numConnectRetry = 0;
			m_numFailedConnectAttempts = 0;
			allowReconnect = false;

			section_A = null;
			section_B = null;
			section_C = null;
			top_section_A = 0;
			top_section_B = 0;
			top_section_C = 0;

			xaResource = null;
			inGlobalTransaction = false;
		}

		/// <summary>
		/// XA is handled first because handleCloseForXA may clear m_comm, which makes the next
		/// check return early. With pooling, state is backed up into a session once and only the
		/// communication reference is dropped; without pooling the link is closed and reset runs.
		/// </summary>
		protected override void doClose()
		{
			if (xaResource != null)
			{
				handleCloseForXA();
				xaResource = null;
			}

			if(m_comm == null)
				return; // The physical connection has been closed

			if (m_fPooling)
			{
				if (m_session == null)
				{
					DB2Session session = new DB2Session();
					session.backup(this);
					m_session = session;
				}
				m_comm = null;
			}
			else
			{
				m_session = null;
				m_comm.close();
				m_comm = null;
				reset();
			}
		}

		/// <summary>
		/// When the XA branch is still pending, a shallow MemberwiseClone takes over the live link
		/// under a new DB2Connection, and the XA resource points at it with autoClose set. This
		/// instance then forgets its session and communication, so closing it leaves the link open.
		/// The clone shares every reference field with this instance, section arrays included.
		/// </summary>
		private void handleCloseForXA()
		{
			if(! xaResource.pending)
				return;

			// pending
			DB2Connection conn2 = new DB2Connection(m_sConnString);
			DB2ConnectionImpl impl2 = (DB2ConnectionImpl) MemberwiseClone();
			conn2.ConnectionImpl = impl2;
			impl2.Connection = conn2;
			impl2.xaResource = null;

			xaResource.implConn = impl2;
			xaResource.conn = impl2.Connection;
			xaResource.autoClose = true;

			m_session = null;
			m_comm = null;
		}

		/// <summary>
		/// Builds the server list if needed and picks where to start. With load balancing and more
		/// than one server, the index is the static seed modulo the count (seed 7 with 3 servers
		/// starts at index 1) and the seed advances; otherwise the primary is used. Always returns
		/// true.
		/// </summary>
		internal bool getFirstServer()
		{
			createAltServerList();
			if(m_altServers.Length > 1 && LoadBalancing)
			{
				// Load balance
				m_altServerIndex = m_seed % m_altServers.Length;
				m_seed++;
			}
			else
				m_altServerIndex = 0;

			m_numFailedConnectAttempts = 0;
			currentHost = m_altServers[m_altServerIndex].Host;
			currentPort = m_altServers[m_altServerIndex].Port;
			return true;
		}

		/// <summary>
		/// Advances round robin and counts failures. After a full pass it either sleeps
		/// ConnectionRetryDelay seconds and starts another pass, or returns false once
		/// ConnectionRetryCount passes are used. With 3 servers and a retry count of 1, the third
		/// call sleeps and the sixth returns false.
		/// </summary>
		internal bool getNextServer()
		{
			m_altServerIndex++;
			m_numFailedConnectAttempts++;
			if(m_altServerIndex == m_altServers.Length)
				m_altServerIndex = 0;

			if(m_numFailedConnectAttempts == m_altServers.Length)
			{
				if(m_numConnectRetry < ConnectionRetryCount)
				{
					m_numConnectRetry++;
					m_numFailedConnectAttempts = 0;
					System.Threading.Thread.Sleep(ConnectionRetryDelay * 1000);
				}
				else
					return false;
			}
			currentHost = m_altServers[m_altServerIndex].Host;
			currentPort = m_altServers[m_altServerIndex].Port;
			return true;
		}

		/// <summary>
		/// Parses Alternate Servers once. Entries are separated by commas, and each is a semicolon
		/// list of key=value pairs with keys host, port or server (host:port), in any case. Each
		/// entry starts from the primary Host and Port, so omitted parts are inherited.
		/// "Host=b;Port=447,Server=C:448" gives the primary, b:447 and c:448; server hosts are
		/// lowercased, host values are not.
		/// </summary>
		private void createAltServerList()
		{
			if(m_altServers != null)
				return;

			// Count Alt Servers
			int altCount = 0;
			String[] altServers = null;
			m_altServerIndex = 0;
			String altServer = AlternateServers;
			if(altServer != String.Empty)
			{
				altServers = altServer.Split(new char[]{','});
				altCount = altServers.Length;
			}

			m_altServers = new DB2AlternateServer[altCount + 1];
			m_altServers[0] = new DB2AlternateServer(Host, Port);

			for (int index = 1; index <= altCount; index++)
			{
				m_altServers[index] = new DB2AlternateServer(Host, Port);
				String[] hostPort = altServers[index-1].Split(new char[]{';'});
				foreach(String temp in hostPort)
				{
					// Blank pieces and pairs without '=' are skipped; a non-numeric port throws
					// from int.Parse.
					if(temp.Trim() == String.Empty)
						continue;
					String[] strPair = temp.Split(new char[]{'='});
					if(strPair.Length < 2)
						continue;
					String key = strPair[0].Trim().ToLower();
					if(key == "host")
						m_altServers[index].Host = strPair[1];
					else if(key == "port")
						m_altServers[index].Port = int.Parse(strPair[1]);
					else if(key == "server")
					{
						String[] hostAndPort = strPair[1].Split(new char[]{':'});
						if(hostAndPort.Length < 2)
							continue;
						m_altServers[index].Host = hostAndPort[0].Trim().ToLower();
						m_altServers[index].Port = int.Parse(hostAndPort[1]);
					}
				}
			}
		}

		// BEGIN IImplConn
		//---------------------------------------------------------
		protected override String doGetDatabase()
		{
			// Prefers the uppercased name stored at parse time, then the raw option, then an empty
			// string.
			String ret = (m_databaseName == null) ? m_options.Get(DB2_DATABASE) : m_databaseName;
			if (ret == null)
				return String.Empty;

			return ret;
		}

		/// <summary>
		/// IANA name of the server's single-byte code page, or an empty string when the code page
		/// has no known name.
		/// </summary>
		protected override String doGetDatabaseCharacterSetName()
		{
			String ret = DRDAUtil.GetCodePageIANAName(Communication.ServerSBCS);
			if (ret == null)
				return "";

			return ret;
		}

		/// <summary>
		/// After open, enlists in the current COM+ transaction when the server supports XA. Grants
		/// execute on the packages only when this open also created them and Grant Execute is set.
		/// </summary>
		protected override void doPostOpen()
		{
			if (IsXAConnection && System.EnterpriseServices.ContextUtil.IsInTransaction)
				EnlistDistributedTransaction((System.EnterpriseServices.ITransaction) System.EnterpriseServices.ContextUtil.Transaction);

			if (m_createPackage && m_grantExecute)
				grantAllPackages();
		}

		/// <summary>
		/// Keeps the XA resource, so doClose can check whether the branch is still pending.
		/// </summary>
		protected override int doEnlistDistributedTransaction(System.EnterpriseServices.ITransaction transact)
		{
			xaResource = new DB2XAResource(this);
			return xaResource.enlist(transact);
		}

		/// <summary>
		/// Clones by building a new connection from the same string; no open state carries over.
		/// </summary>
		protected override MiviTra.Common.CommonConnectionImpl doClone()
		{
			DB2Connection conn = new DB2Connection(m_sConnString);
			return conn.ConnectionImpl;
		}
		// END IImplConn

		protected override void sendStateChangeEvent(ConnectionState oldState, ConnectionState newState)
		{
			Connection.sendStateChangeEvent(oldState, newState);
		}

		internal void sendInfoMessageEvent(DB2InfoMessageEventArgs e)
		{
			Connection.sendInfoMessageEvent(e);
		}

		/// <summary>
		/// With commit control on, sends a commit and reads its reply; in No Commit mode nothing
		/// goes to the server. Either way, sections marked for close are released and autocommit is
		/// restored.
		/// </summary>
		internal void commitTransaction()
		{
			if(IsolationLevel != IsolationLevel.Unspecified)
			{
				TransactionRequest.submitRequest(-1, DRDAUowDsp.COMMITTED);
				TransactionRequest.processReply();
			}
			freeMarkedPackageSections();
			m_autoCommit = true;
		}

		/// <summary>
		/// Same flow as commitTransaction, but with a rollback disposition.
		/// </summary>
		internal void rollbackTransaction()
		{
			if(IsolationLevel != IsolationLevel.Unspecified)
			{
				TransactionRequest.submitRequest(-1, DRDAUowDsp.ROLLEDBACK);
				TransactionRequest.processReply();
			}
			freeMarkedPackageSections();
			m_autoCommit = true;
		}

		/// <summary>
		/// Binds 15 packages, one per suffix A, B, C and per isolation code, named DDA + code + 220
		/// + suffix; repeatable read with hold is DDAR220B. A and B get NumberOfSections DECLARE
		/// CURSOR statements, and C gets the CALL statements and, when supported, LOB statements at
		/// fixed sections. Work is committed after each suffix, and errors -551, -552 and -567
		/// become MISSING_BIND_AUTH.
		/// </summary>
		protected internal void createAllPackages()
		{		
			initializePackageSections();
			try
			{
				// Format with m=12 yields DECLARE C012 CURSOR FOR S012; statement and section
				// number share the same m.
				String cursorStr = "DECLARE C0{0:D} CURSOR FOR S0{0:D}";		
				String holdCursorStr = "DECLARE C0{0:D} CURSOR WITH HOLD FOR S0{0:D}";
				DRDABindRequest bindreq = new DRDABindRequest(this, m_comm, m_comm.Reader, m_comm.Writer);
				for(int j=0; j<packageSet.Length;j++)
				{
					// Stays empty for C, which the separate branch below handles.
					String tempStr = "";
					if(packageSet[j].Equals("A"))
						tempStr = cursorStr;
					else if (packageSet[j].Equals("B"))
						tempStr = holdCursorStr;
				
					//Bind each package for a particular isolation level
					for(int k=0; k<packageIsolSet.Length; k++)
					{			
						//RS pkgID is limited to 1-8 characters
						bindreq.PackageName = "DDA" + packageIsolSet[k] + "220" + packageSet[j];
						bindreq.IsolationLevel = DRDABindRequest.IsolCode2IsolationLevel(packageIsolSet[k]);
						bindreq.writeBGNBND();   
						bindreq.submitRequest(-1);
						bindreq.processReply();
			
						//Bind package with cursor	
						if(packageSet[j].Equals("C"))
						{
							DRDABindParameterCollection localDPCollection = new DRDABindParameterCollection();
							// Sections 1 and 2 hold CALL and CALL with descriptor, matching the
							// slots getAvailableSectionNumber gives stored procedures without and
							// with parameters.
							if(!m_comm.EnableRealStoredProcPrepare)
							{
								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("SPName", DB2Type.DB2Char, 44L));
								bindreq.writeBNDSQLSTT("CALL :H", 1, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();              
						
								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("SPName", DB2Type.DB2Char, 44L));
								localDPCollection.Add(new DRDABindParameter("SPSqlDa", DB2Type.DB2Char, 44L));
								bindreq.writeBNDSQLSTT("CALL :H USING DESCRIPTOR :H", 2, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();
							}                 
							// Sections 3 to 8 pair a value fetch and a length fetch for CLOB, BLOB
							// and DBCLOB locators.
							if(m_comm.EnableFullSizeLobs)
							{
								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("ClobLocator", DB2Type.DB2ClobLocator, 4L));
								localDPCollection.Add(new DRDABindParameter("ClobValue", DB2Type.DB2Clob, 2097152000L));
								localDPCollection.Add(new DRDABindParameter("Indicator", DB2Type.DB2SmallInt, 2L));
								bindreq.writeBNDSQLSTT("VALUES (:H) INTO :H :H", 3, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();
            
								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("ClobLocator", DB2Type.DB2ClobLocator, 4L));
								localDPCollection.Add(new DRDABindParameter("ClobLength", DB2Type.DB2Integer, 4L));
								localDPCollection.Add(new DRDABindParameter("Indicator", DB2Type.DB2SmallInt, 2L));
								bindreq.writeBNDSQLSTT("VALUES LENGTH(:H) INTO :H :H", 4, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();

								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("BlobLocator", DB2Type.DB2BlobLocator, 4L));
								localDPCollection.Add(new DRDABindParameter("BlobValue", DB2Type.DB2Blob, 2097152000L));
								localDPCollection.Add(new DRDABindParameter("Indicator", DB2Type.DB2SmallInt, 2L));
								bindreq.writeBNDSQLSTT("VALUES (:H) INTO :H :H", 5, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();
            
								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("BlobLocator", DB2Type.DB2BlobLocator, 4L));
								localDPCollection.Add(new DRDABindParameter("BlobLength", DB2Type.DB2Integer, 4L));
								localDPCollection.Add(new DRDABindParameter("Indicator", DB2Type.DB2SmallInt, 2L));
								bindreq.writeBNDSQLSTT("VALUES LENGTH(:H) INTO :H :H", 6, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();

								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("DbclobLocator", DB2Type.DB2DbclobLocator, 4L));
								localDPCollection.Add(new DRDABindParameter("DbclobValue", DB2Type.DB2Dbclob, 2097152000L));
								localDPCollection.Add(new DRDABindParameter("Indicator", DB2Type.DB2SmallInt, 2L));
								bindreq.writeBNDSQLSTT("VALUES (:H) INTO :H :H", 7, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();

								localDPCollection.Clear();
								localDPCollection.Add(new DRDABindParameter("DbclobLocator", DB2Type.DB2DbclobLocator, 4L));
								localDPCollection.Add(new DRDABindParameter("DbclobLength", DB2Type.DB2Integer, 4L));
								localDPCollection.Add(new DRDABindParameter("Indicator", DB2Type.DB2SmallInt, 2L));
								bindreq.writeBNDSQLSTT("VALUES LENGTH(:H) INTO :H :H", 8, localDPCollection);
								bindreq.submitRequest(-1);
								bindreq.processReply();
							}
							
						}//bind of cursor
						else
						{
							for(int m=1; m<=this.NumberOfSections; m++)
							{
								bindreq.writeBNDSQLSTT(String.Format(tempStr, m, m), m, null);
								bindreq.submitRequest(-1);
								bindreq.processReply();
							}//end section loop
						}//bind of cursor

						// Ends this package's bind before the next isolation code starts.
						bindreq.writeENDBND(0x00);
						bindreq.submitRequest(-1);
						bindreq.processReply();
   				
					}//end isolation loop
				
			
					// Commits once all five isolation variants of one suffix are bound.
					DRDATransactionRequest commit = new DRDATransactionRequest(this, m_comm, m_comm.Reader, m_comm.Writer);
					commit.submitRequest(-1, DRDAUowDsp.COMMITTED);
					commit.processReply();
				}//end package set loop
			}
			catch(DB2Exception e)
			{
				if(e.Number == -551 || e.Number == -552 || e.Number == -567)
					throw DB2Exception.create(DB2ExceptionReason.MISSING_BIND_AUTH);
				throw e;
			}
			return;
		}

		/// <summary>
		/// Issues GRANT EXECUTE on all 15 package names through an ordinary command on this
		/// connection. When the server's SQLAM level is 7 or higher, every iteration is skipped and
		/// nothing is granted. A grantee other than exactly PUBLIC is double-quoted with embedded
		/// quotes doubled, so my"id becomes "my""id".
		/// </summary>
		protected internal void grantAllPackages()
		{
			String granteeStr;
			DB2Command cmd = new DB2Command();
			cmd.Connection = (DB2Connection) m_connection;

			String grantStr = "GRANT EXECUTE ON PACKAGE ";
			if(m_grantee.Equals("PUBLIC")) 
				granteeStr = " TO PUBLIC";
			else
				granteeStr = " TO \"" + m_grantee.Trim().Replace("\"", "\"\"") + "\"";

			for(int i=0; i<packageSet.Length; i++)
			{
				if(this.m_comm.SQLAMLevel >= 7) //AS400 version >= V5R1
					continue;

				for(int j=0; j<packageIsolSet.Length; j++)
				{
					String pkgName;
					// Qualified as collection.package, for example NULLID.DDAC220A.
					pkgName = m_collectionId.Trim() + ".DDA" + packageIsolSet[j] + "220" + packageSet[i]; // 8 character ID is limited
					cmd.CommandText = grantStr + pkgName + granteeStr;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Takes a section from subpackage A or B (by HoldCursor) for the token and runs the SET
		/// statements as immediate SQL. On MVS the schema is set with SET CURRENT SQLID instead of
		/// SET CURRENT SCHEMA. The schema is single-quoted with quotes doubled, and the path is
		/// appended after trimming.
		/// </summary>
		protected internal void setAllRegisters()
		{
			String setStr;
			DRDAPkgNamCsn token = getFreePackageSectionObject(false, false);
			DRDAExecuteStatementRequest trans = new DRDAExecuteStatementRequest(this, m_comm, m_comm.Reader, m_comm.Writer, null, token);
			
			if(m_currentSchema != null)
			{
				if(m_comm.ServerType == DRDAPlatform.MVS)
					setStr = "SET CURRENT SQLID = '" + m_currentSchema.Trim().Replace("'", "''") + "'";
				else
					setStr = "SET CURRENT SCHEMA = '" + m_currentSchema.Trim().Replace("'", "''") + "'";
			
				trans.writeEXCSQLIMM(setStr);
				trans.submitRequest(-1);
				trans.processReply();
			}
			if(m_currentPath != null)
			{
				setStr = "SET CURRENT PATH = " + m_currentPath.Trim();
				trans.writeEXCSQLIMM(setStr);
				trans.submitRequest(-1);
				trans.processReply();
			}			
		}

		/// <summary>
		/// Allocates arrays only while they are null, so they keep the size of their first
		/// allocation, then marks every slot free and resets the top counters. Subpackage C always
		/// has two slots.
		/// </summary>
		protected internal void initializePackageSections()
		{
			// Filled again after allocation, because this array captured the fields before they
			// were assigned.
			Object[] sectionStates = {section_A, section_B, section_C};
			int noSec = NumberOfSections;

			if(section_A == null) section_A = new DRDASectionState[noSec];
			if(section_B == null) section_B = new DRDASectionState[noSec];
			if(section_C == null) section_C = new DRDASectionState[2]; //for CALL and CALL USING descriptor only

			sectionStates[0] = section_A;
			sectionStates[1] = section_B;
			sectionStates[2] = section_C;

			top_section_A = 0;
			top_section_B = 0;
			top_section_C = 0;

			for(int state=0; state<sectionStates.Length; state++)
			{
				DRDASectionState[] section = (DRDASectionState[])sectionStates[state];
				for(int i=0; i<section.Length;i++)
					section[i] = DRDASectionState.SECTION_FREE;
			}
		}

		/// <summary>
		/// Returns a 1-based section number and marks it in use. Stored procedures get fixed slot 2
		/// with parameters or 1 without; other statements get the lowest free slot of B with
		/// HoldCursor, or of A otherwise. The top counters only grow here.
		/// </summary>
		internal int getAvailableSectionNumber(bool isStoredProc, bool hasParams)
		{
			int sectionNumber = 0;

			if(isStoredProc)
			{
				if(hasParams)
				{
					sectionNumber= 2;
					section_C[1] = DRDASectionState.SECTION_IN_USE;
				}
				else
				{
					sectionNumber = 1;
					section_C[0] = DRDASectionState.SECTION_IN_USE;
				}
				if(top_section_C < sectionNumber)
					top_section_C = sectionNumber;
			}
			else if(m_holdCursor)
			{
				sectionNumber = searchForFreeSection(section_B);
				if(top_section_B < sectionNumber)
					top_section_B = sectionNumber;
			}
			else
			{
				sectionNumber = searchForFreeSection(section_A);
				if(top_section_A < sectionNumber)
					top_section_A = sectionNumber;
			}
			return sectionNumber;
		}

		/// <summary>
		/// Scans for the lowest free index below NumberOfSections and throws NO_MORE_STATEMENTS
		/// when every slot is taken. With slots 0 and 1 in use and slot 2 free, it returns section
		/// 3.
		/// </summary>
		private int searchForFreeSection(DRDASectionState[] section)
		{
			int index = -1;
			for(int i=0; i<NumberOfSections; i++)
			{
				if(section[i] == DRDASectionState.SECTION_FREE)
				{
					index = i;
					section[i] = DRDASectionState.SECTION_IN_USE;
					break;
				}
			}
			if(NumberOfSections==0 || index == -1)
				throw DB2Exception.create(DB2ExceptionReason.NO_MORE_STATEMENTS);

			return index + 1;
		}

		/// <summary>
		/// Frees every slot marked for close in all three subpackages, scanning down from each top.
		/// A top drops only when the freed slot is the current top, so a run of marked slots at the
		/// top shrinks it step by step: top 3 with sections 2 and 3 marked and 1 in use ends at top
		/// 1.
		/// </summary>
		protected internal void freeMarkedPackageSections()
		{
			int index = top_section_A - 1;
			for(int i = index; i>=0; i--)
			{
				if(section_A[i] == DRDASectionState.SECTION_MARKED_FOR_CLOSE)
				{
					if(i == top_section_A-1)
						top_section_A--;
					section_A[i] = DRDASectionState.SECTION_FREE;
				}
			}

			index = top_section_B - 1;
			for(int i = index; i>=0; i--)
			{
				if(section_B[i] == DRDASectionState.SECTION_MARKED_FOR_CLOSE)
				{
					if(i == top_section_B-1)
						top_section_B--;
					section_B[i] = DRDASectionState.SECTION_FREE;
				}
			}

			index = top_section_C - 1;
			for(int i = index; i>=0; i--)
			{
				if(section_C[i] == DRDASectionState.SECTION_MARKED_FOR_CLOSE)
				{
					if(i == top_section_C-1)
						top_section_C--;
					section_C[i] = DRDASectionState.SECTION_FREE;
				}
			}
		}

		/// <summary>
		/// Frees one section at once, by subpackage letter. Number 0 means no section and is
		/// ignored, and the top drops by one only when that number was the top; letters other than
		/// A, B or C do nothing.
		/// </summary>
		internal void freeThisSectionNumber(int secNum, String subPackage)
		{
			if(secNum == 0)
				return;
			if(subPackage == "A")
			{
				if(section_A == null)
					return;
				section_A[secNum-1] = DRDASectionState.SECTION_FREE;
				if( secNum == top_section_A)
					top_section_A--;
			}
			else if(subPackage == "B")
			{
				if(section_B == null)
					return;
				section_B[secNum-1] = DRDASectionState.SECTION_FREE;
				if( secNum == top_section_B)
					top_section_B--;
			}
			else if(subPackage == "C")
			{
				if(section_C == null)
					return;
				section_C[secNum-1] = DRDASectionState.SECTION_FREE;
				if( secNum == top_section_C)
					top_section_C--;
			}
		}

		/// <summary>
		/// Token for a statement bound at a fixed section of subpackage C, using the enum value as
		/// section number and the current isolation code; it reserves no slot in section_C.
		/// </summary>
		internal DRDAPkgNamCsn getStaticPackageSectionObject(DRDAStaticStmtType stmtType)
		{	
			String iso;
			String pkgName;
			String subpkg = "C";
			int sectionNumber = (short)stmtType;
			// Isolation codes match createAllPackages: U, C, R, S and N, with C for any other
			// level.
			switch(IsolationLevel)
			{
				case (IsolationLevel.ReadUncommitted): 
					iso = "U"; break;
				case (IsolationLevel.ReadCommitted): 
					iso = "C"; break;
				case (IsolationLevel.RepeatableRead): 
					iso = "R"; break;
				case (IsolationLevel.Serializable): 
					iso = "S"; break;
				case (IsolationLevel.Unspecified): 
					iso = "N"; break;
				default:
					iso = "C"; break;
			}
			pkgName = "DDA" + iso + "220" + subpkg; 
			return new DRDAPkgNamCsn(m_databaseName, m_collectionId, pkgName, sectionNumber, null);
		}

		/// <summary>
		/// Reserves a section and wraps it with database, collection and package name in a token.
		/// Stored procedures use subpackage C only when the server lacks real stored-procedure
		/// prepare; otherwise they share A or B with ordinary statements. ReadCommitted with hold
		/// cursors yields DDAC220B and the lowest free B section.
		/// </summary>
		internal DRDAPkgNamCsn getFreePackageSectionObject(bool storedProc, bool hasParams)
		{
			String subpkg, iso, pkgName;
			int sectionNumber;

			if(storedProc && !m_comm.EnableRealStoredProcPrepare)
			{
				subpkg = "C";
				if(hasParams)
					sectionNumber = getAvailableSectionNumber(true,true);//Call with descriptor
				else
					sectionNumber = getAvailableSectionNumber(true,false);//Call
			}
			else
			{
				if(this.m_holdCursor)
					subpkg = "B";
				else
					subpkg = "A";
				sectionNumber = getAvailableSectionNumber(false,false);
			}

			switch(IsolationLevel)
			{
				case (IsolationLevel.ReadUncommitted): 
					iso = "U"; break;
				case (IsolationLevel.ReadCommitted): 
					iso = "C"; break;
				case (IsolationLevel.RepeatableRead): 
					iso = "R"; break;
				case (IsolationLevel.Serializable): 
					iso = "S"; break;
				case (IsolationLevel.Unspecified): 
					iso = "N"; break;
				default:
					iso = "C"; break;
			}
			//RS pkgID is limited to 1-8 characters
			pkgName = "DDA" + iso + "220" + subpkg;
			DRDAPkgNamCsn token = new DRDAPkgNamCsn(m_databaseName, m_collectionId, pkgName, sectionNumber, null);
			return token;
		}

		internal void freePackageSectionObject(DRDAPkgNamCsn packageSection)
		{
			int    sectionNumber;
			String packageName;
			String subpackage;

			sectionNumber = packageSection.SectionNumber;
			packageName = packageSection.PackageName.TrimEnd();
			// The subpackage is the last letter of the name, so DDAS220A frees a section of A.
			subpackage = packageName.Substring(packageName.Length-1, 1);
			
			freeThisSectionNumber(sectionNumber, subpackage);
		}

		/// <summary>
		/// Only marks the slot; it becomes free at the next commit or rollback through
		/// freeMarkedPackageSections. A null token or section 0 is ignored.
		/// </summary>
		public void markPackageSectionForClose(DRDAPkgNamCsn token)
		{	
			if(token == null || token.SectionNumber == 0)
				return;
		
			String package = token.PackageName.Trim();
			char subPackage = package[package.Length-1];

			switch(subPackage)
			{
				case 'A':
					section_A[token.SectionNumber-1] = DRDASectionState.SECTION_MARKED_FOR_CLOSE;
					break;
				case 'B':
					section_B[token.SectionNumber-1] = DRDASectionState.SECTION_MARKED_FOR_CLOSE;
					break;
				case 'C':
					section_C[token.SectionNumber-1] = DRDASectionState.SECTION_MARKED_FOR_CLOSE;
					break;
			}
		}
	}
}
