/*
 * Provides the shared part of a provider connection. It parses the connection string over default
 * options, opens and closes through a subclass's abstract do hooks, and coordinates pooling,
 * tracing, performance counters, licensing and distributed transactions around those hooks. Open
 * validates state, unlocks the license, takes a session from the process-wide pool manager, calls
 * doOpen, stores a password-free copy of the connection string, and caches the parsed settings by
 * connection string so later connections with the same text skip parsing. closeConnection closes
 * readers, rolls back a held local transaction, calls doClose and returns the session to the pool.
 * The option cache, pool manager and license state are static and shared by all connections.
 */
namespace MiviTra.Common {
using System;
using System.Collections;
using System.Data;
using System.EnterpriseServices;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using MiviTra.License;

internal abstract class CommonConnectionImpl
{
	// The following constant must be updated whenever a new build is delivered.
	// $Revision:   1.36  $
	internal const string footprint = "$Revision:   1.36  $";

	//------------------------------------------------------------------------
	// s_currentVersionnumber -- the version number of the module

	protected static int m_currentVersionNumber = LicFile.CurrentVersionNumber;
	/// <summary>
	/// Shared by every connection. It starts true, is replaced by the unlock result on an Open
	/// while the license is still locked, and can be restored from a cached info entry.
	/// EnlistDistributedTransaction refuses to run while it is false.
	/// </summary>
	protected static bool m_serverLicense = true;
	/// <summary>
	/// Passed to the license unlock and, through ProviderName, names the performance counter
	/// category.
	/// </summary>
	protected static LicProviderType m_licenseProviderType = LicProviderType.Unknown;
	/// <summary>
	/// Provider-specific defaults loaded after COMMON_DEFAULT_OPTIONS in createDefaultOptions, so
	/// its values override the common ones; null adds nothing.
	/// </summary>
	protected static string m_defaultOptions = null;
	/// <summary>
	/// Maps a raw connection string to the CommonConnectionInfo saved on its first successful open,
	/// so later connections with an identical string reuse the parsed options and flags. Keys match
	/// only on exact text, so reordered or respaced strings get separate entries.
	/// </summary>
	protected static Hashtable m_infoHistory = new Hashtable();

	//---------------------------------------------------------------------
	// m_pooling  -- TRUE if connection pooling is enabled
	// m_state    -- the current state of the connection

	protected bool m_fPooling = true;
	/// <summary>
	/// Changed only through changeConnectionState, so every real transition raises the state-change
	/// event.
	/// </summary>
	protected ConnectionState m_state = ConnectionState.Closed;
	/// <summary>
	/// Holds the text as given, password included; ConnectionStringNP is the variant without it.
	/// </summary>
	protected string m_sConnString = string.Empty;

	//------------------------------------------------------------------------
	// The default options

	private const string COMMON_DEFAULT_OPTIONS =
		"MS Pooling=true;Pooling=true;Max Number of Pools=100;Max Pool Size=100;Min Pool Size=0;" +
		"Connection Lifetime=0;Connection Reset=false;Connection Timeout=15;Enlist=false;" +
		"Persist Security Info=false";

	//----------------------------------------------------------------------
	// option names

	internal const string CON_USER_ID               = "User ID";
	internal const string CON_UID                   = "UID";
	internal const string CON_PASSWORD              = "Password";
	internal const string CON_PWD                   = "PWD";
	internal const string CON_HOST                  = "Host";
	internal const string CON_PORT                  = "Port";
	internal const string CON_SERVER                = "Server";
	internal const string CON_POOLING               = "Pooling";
	internal const string CON_MSPOOLING             = "MS Pooling";
	internal const string CON_MAX_NUMBER_OF_POOLS   = "Max Number of Pools";
	internal const string CON_MAX_POOL_SIZE         = "Max Pool Size";
	internal const string CON_MIN_POOL_SIZE         = "Min Pool Size";
	internal const string CON_CONNECTION_LIFETIME   = "Connection Lifetime";
	internal const string CON_CONNECTION_RESET      = "Connection Reset";
	internal const string CON_CONNECTION_TIMEOUT    = "Connection Timeout";
	internal const string CON_LICENSE_PATH          = "License Path";
	internal const string CON_ENLIST                = "Enlist";
	internal const string CON_PERSIST_SECURITY_INFO = "Persist Security Info";

	//----------------------------------------------------------------------
	// member variables

	protected IDbConnection m_connection;
	/// <summary>
	/// Created on the first addReader; closeConnection drains it before closing the session.
	/// </summary>
	protected ArrayList     m_readerList;
	/// <summary>
	/// Set by BeginTransaction and rolled back by closeConnection when still present.
	/// </summary>
	protected CommonTransactionImpl m_transactionImpl;

	/// <summary>
	/// Created once per process by the first pooled Open and sized from that connection's Max
	/// Number of Pools, so later connections' values for that option have no effect.
	/// </summary>
	private static CommonPoolManager m_poolManager;

	protected CommonSession m_session;

	/// <summary>
	/// Parsed from Connection Reset on Open, or copied from a cached info entry.
	/// </summary>
	protected bool m_fConnectionReset;

	//----------------------------------------------------------------------
	// Public properties

	internal string ConnectionString
	{
		get { return m_sConnString; }
		set { lock(this) { setConnectionString(value); } }
	}

	/// <summary>
	/// Null until Open runs secureConnString, and null again after every setConnectionString, in
	/// which case ConnectionStringNP returns the full string.
	/// </summary>
	protected string m_sConnStringNP;
	internal string ConnectionStringNP
	{
		get{
			if( m_sConnStringNP == null )
				return m_sConnString;
			else
				return m_sConnStringNP;
		}
	}

	// ConnectionTimeout (read-only)

	internal int ConnectionTimeout
	{
		// Returns 0 when no timeout option is present; the default options supply 15. A
		// non-numeric value makes int.Parse throw FormatException.
		get
		{
			int timeout = 0;

			lock(this)
			{
				string tmout = m_options.Get(CON_CONNECTION_TIMEOUT);
				if( tmout != null )
					timeout = int.Parse(tmout);
			}
			return timeout;
		}
	}

	// Database (read-only)
	internal string Database
	{
		get { return doGetDatabase(); }
	}

	internal IDbConnection Connection
	{
		get { return m_connection; }
		set { m_connection = value; }
	}

	// DatabaseCharacterSetName (read-only)

	internal string DatabaseCharacterSetName
	{
		get
		{
			// A closed connection returns an empty string without calling the subclass hook.
			if( m_state != ConnectionState.Closed)
				return doGetDatabaseCharacterSetName();
			else
				return "";
		}
	}

	internal CommonCommandImpl CreateCommand()
	{
		// Enter and exit records are written only while CommonTrace.EnableTrace is positive, and
		// the id from writeEnter is handed to writeExit.
		int traceId = (CommonTrace.EnableTrace > 0) ? CommonTrace.writeEnter("Connection::CreateCommand", this, new object[0]) : 0;

		CommonCommandImpl cmd;
		lock(this) { cmd = doCreateCommand(); }

		if (CommonTrace.EnableTrace > 0)
			CommonTrace.writeExit("Connection::CreateCommand", this, cmd, traceId, new object[0]);

		return cmd;
	}

	internal ConnectionState State
	{
		get { return m_state; }
	}

	/// <summary>
	/// The Port option is read first and then overridden by any ":port" suffix in Server, so
	/// "Port=1000;Server=db1:1521" yields 1521. A result of -1 means neither option supplied a
	/// port, and a non-numeric value throws.
	/// </summary>
	internal int Port
	{
		get
		{
			int port = -1;
			string sport;

			lock(this)
			{
				sport = m_options.Get(CON_PORT);
				if( sport != null )
					port = int.Parse(sport);

				sport = m_options.Get(CON_SERVER);
				if( sport != null )
				{
					int i = sport.IndexOf((char)':');
					if( i != -1 )
						port = int.Parse(sport.Substring(i+1));
				}
			}

			return port;
		}
	}

	/// <summary>
	/// Host wins outright. Otherwise Server is cut at the first colon ("db1:1521" gives "db1"), a
	/// Server without a colon is returned whole, and an empty string means neither option was set.
	/// </summary>
	internal string Host
	{
		get
		{
			string host;
			string shost = string.Empty;

			lock(this)
			{
				host = m_options.Get(CON_HOST);
				if( host != null )
					return host;

				host = m_options.Get(CON_SERVER);
				if( host != null )
				{
					int i = host.IndexOf((char)':');
					if( i != -1 )
						shost = host.Substring(0, i);
					else
						return host;
				}
			}
			return shost;
		}
	}

	/// <summary>
	/// Absent means false, and the defaults set Enlist to false. A value bool.Parse cannot read
	/// throws FormatException; PersistSecurityInfo below behaves the same way.
	/// </summary>
	internal bool Enlist
	{
		get
		{
			string enlist;

			lock(this)
			{
				enlist = m_options.Get(CON_ENLIST);
				if( enlist == null )
					return false;

				return bool.Parse(enlist);
			}
		}
	}

	internal bool PersistSecurityInfo
	{
		get
		{
			string persist;

			lock(this)
			{
				persist = m_options.Get(CON_PERSIST_SECURITY_INFO);
				if( persist == null )
					return false;

				return bool.Parse(persist);
			}
		}
	}

	internal string ProviderName
	{
		get
		{
			// Cached in a static field, so the first connection to ask fixes the name for every
			// instance in the process.
			if( m_providerName == null )
				m_providerName = m_licenseProviderType.ToString();
			return m_providerName;
		}
	}

	internal int EnableTrace
	{
		get
		{
			// A missing Enable Trace means 0, and a non-numeric value throws FormatException.
			string enableTrace = m_options.Get("Enable Trace");
			if ( enableTrace == null ) return 0;
			else return int.Parse(enableTrace);
		}
	}

	internal string TraceFile
	{
		get
		{
			return m_options.Get("Trace File");
		}
	}

	//----------------------------------------------------------------------
	// Very simple stuff not requiring complex locking

	internal void ChangeDatabase(string dbName)
	{
		int traceId = (CommonTrace.EnableTrace > 0) ? CommonTrace.writeEnter("Connection::ChangeDatabase", this, new object[] {dbName}) : 0;
		doChangeDatabase(dbName);
		if (CommonTrace.EnableTrace > 0)
			CommonTrace.writeExit("Connection::ChangeDatabase", this, null, traceId, new object[0]);
	}

	//----------------------------------------------------------------------
	// Open connection

	internal void Open()
	{
		// The whole open runs under the instance lock, so two threads cannot open the same object
		// at once.
		lock(this)
		{

		int traceId = 0;
		// checkTracing runs whenever EnableTrace is nonzero; the test for a positive value then
		// decides whether the enter record and connection details are written.
		if(CommonTrace.EnableTrace != 0)
		{
			CommonTrace.checkTracing(this);
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Connection::Open", this, new object[0]);
				CommonTrace.writeConnection(this);
			}
		}

		// Counter setup runs before validation, so even a rejected Open can be counted as a failed
		// connect; createCounters returns at once after its first run.
		CCM.createCounters(ProviderName);

		try
		{
			if( m_sConnString == null || m_sConnString == string.Empty )
				throw CEM.create(CEMR.CONSTR_NOT_INITIALIZED);

			if( m_state == ConnectionState.Open )
				throw CEM.create(CEMR.CONNECTION_ALREADY_OPEN);

			// Unlocking is attempted only while the license is still locked. Its result sets the
			// shared server-license flag that distributed enlistment checks.
			if( LicFile.Unlocked == false )
				m_serverLicense = LicFile.UnlockProvider(m_options.Get(CON_LICENSE_PATH), m_currentVersionNumber, m_licenseProviderType);

			// Order matters here. The pooled session is obtained before doOpen, secureConnString
			// runs before saveConnectionInfo so the cached info stores the password-free string,
			// and the state becomes Open before doPostOpen.
			getPooledConnection();
			doOpen();
			secureConnString();
			changeConnectionState(ConnectionState.Open);

			saveConnectionInfo();
			doPostOpen();
		}
		catch
		{
			// Every exception from validation through doPostOpen, including already-open and
			// missing-string errors, counts as a failed connect before it is rethrown unchanged.
			CCM.incrementCounter(CCM.TOTAL_FAILED_CONS);
			throw;
		}

		// Reached only on success. closeConnection and finalizeCleanup decrement this same
		// counter.
		CCM.incrementCounter(CCM.CURRENT_CONS);
		if (CommonTrace.EnableTrace > 0)
			CommonTrace.writeExit("Connection::Open", this, null, traceId, new object[0]);
		}
	}

	internal void Close()
	{
		lock(this)
		{
			int traceId = (CommonTrace.EnableTrace > 0) ? CommonTrace.writeEnter("Connection::Close", this, new object[0]) : 0;
			// false keeps the connection string and options, so the same object can be opened
			// again.
			closeConnection(false);
			if (CommonTrace.EnableTrace > 0)
				CommonTrace.writeExit("Connection::Close", this, null, traceId, new object[0]);
		}
	}

	internal CommonConnectionImpl Clone()
	{
		int traceId = (CommonTrace.EnableTrace > 0) ? CommonTrace.writeEnter("Connection::Clone", this, new object[0]) : 0;

		CommonConnectionImpl clone;
		lock(this) { clone = doClone(); }

		if (CommonTrace.EnableTrace > 0)
			CommonTrace.writeExit("Connection::Clone", this, clone, traceId, new object[0]);

		return clone;
	}

	internal CommonTransactionImpl BeginTransaction(IsolationLevel level)
	{
		int traceId = (CommonTrace.EnableTrace > 0) ? CommonTrace.writeEnter("Connection::BeginTransaction", this, new object[0]) : 0;

		CommonTransactionImpl transImpl;

		lock(this)
		{
			// A transaction can begin only on an open connection. The result is remembered so
			// closeConnection can roll it back.
			checkConnection();
			transImpl = doBeginTransaction(level);
			m_transactionImpl = transImpl;
		}

		if (CommonTrace.EnableTrace > 0)
			CommonTrace.writeExit("Connection::BeginTransaction", this, transImpl, traceId, new object[0]);

		return transImpl;
	}

	internal void EnlistDistributedTransaction(ITransaction transact)
	{
		int traceId = (CommonTrace.EnableTrace > 0) ? CommonTrace.writeEnter("Connection::EnlistDistributedTransaction", this, new object[0]) : 0;

		lock(this)
		{
			checkConnection();
			if( m_serverLicense == false )
				throw CEM.create(CEMR.NO_DTC_LICENSE);

			// Without an explicit transaction, the current COM+ context transaction is used.
			// Outside one, NO_DTC_TRANSACTION is raised, and a platform without COM+ support
			// surfaces as NO_DTC_SUPPORT_PLATFORM.
			if( transact == null )
			{
				try{
					if( ContextUtil.IsInTransaction)
						transact = (ITransaction)ContextUtil.Transaction;
					else
						throw CEM.create(CEMR.NO_DTC_TRANSACTION);
				}catch(PlatformNotSupportedException){
					throw CEM.create(CEMR.NO_DTC_SUPPORT_PLATFORM);
				}
			}

			int r = 0;
			try{
				// A FileNotFoundException from the subclass hook is reported as
				// NO_DTC_INSTALLATION.
				r = doEnlistDistributedTransaction(transact);
			}catch(FileNotFoundException){
				throw CEM.create(CEMR.NO_DTC_INSTALLATION);
			}

			// The hook reports failure by return code: -1 for no transaction and -2 for a failed
			// enlist. Zero, the base default, and any other value count as success.
			if( r == -1)
				throw CEM.create(CEMR.NO_DTC_TRANSACTION);
			if( r == -2)
				throw CEM.create(CEMR.ENLIST_FAILED);
		}

		if (CommonTrace.EnableTrace > 0)
			CommonTrace.writeExit("Connection::EnlistDistributedTransaction", this, null, traceId, new object[0]);
	}

	protected abstract CommonTransactionImpl doBeginTransaction(IsolationLevel level);
	protected abstract CommonCommandImpl doCreateCommand();
	protected abstract void doOpen();
	protected abstract void doClose();
	protected abstract CommonConnectionImpl doClone();
	protected abstract void sendStateChangeEvent(ConnectionState oldState, ConnectionState newState);

	/// <summary>
	/// Optional hooks with no-op defaults; only the abstract members above must be implemented by a
	/// subclass.
	/// </summary>
	protected virtual void doPostOpen(){}
	protected virtual int  doEnlistDistributedTransaction(ITransaction transact){ return 0; }
	protected virtual string doGetDatabase() { return ""; }
	protected virtual string doGetDatabaseCharacterSetName() { return ""; }
	protected virtual void doChangeDatabase(string dbName){}

	//======================================================================
	// Close -- close connection
	internal void changeConnectionState(ConnectionState newState)
	{
		// The event fires only on an actual change, so repeated calls with the same state are
		// silent.
		ConnectionState oldState = m_state;
		m_state = newState;
		if( oldState != newState )
			sendStateChangeEvent(oldState, newState);
	}

	/// <summary>
	/// Does nothing on a closed connection, so repeated Close or dispose calls do not decrement
	/// CURRENT_CONS twice.
	/// </summary>
	internal void closeConnection(bool disposing)
	{
		// Fix bug #1380 by checking if already closed
		if( m_state != ConnectionState.Closed)
		{
			// Close all open datareader objects.
			while(m_readerList != null && m_readerList.Count > 0)
			{
				// Always inspects index 0: closed readers are removed, and open ones are closed
				// and re-examined on the next pass. The loop ends only when the list is empty.
				CommonDataReaderImpl drImpl = (CommonDataReaderImpl)m_readerList[0];
				if( drImpl.IsClosed )
					m_readerList.Remove(drImpl);
				else
					drImpl.Close();
			}

			if( m_transactionImpl != null )
				m_transactionImpl.Rollback();

			// The session goes back to the pool after doClose. The cached logon name is cleared so
			// it is read again from the current Windows identity.
			doClose();
			returnConnectionToPool();
			m_logonName = null;

			changeConnectionState(ConnectionState.Closed);

			// if disposing is true then it is probably (but not necessarily)
			// called from the connection object's Dispose() method.  Therefore
			// it should entirely disconnect with the connection object although
			// the object still has the connection info from the time it was open.
			// bugfix #2152 - just assign a different string to m_sConnString
			// (but don't copy any properties) when disposing is true.
			if( disposing == true)
				setConnectionString(string.Empty);

			// Matches the increment at the end of a successful Open.
			CCM.decrementCounter(CCM.CURRENT_CONS);
		}
	}

	//----------------------------------------------------------------------
	// Default options related functions

	protected static CommonConnectOptionCollection createDefaultOptions()
	{
		// Common defaults load first and provider defaults second. Because addOption uses Set, a
		// later value for the same name replaces an earlier one, and the connection string loaded
		// afterwards overrides both.
		CommonConnectOptionCollection coll = new CommonConnectOptionCollection();
		coll.load(COMMON_DEFAULT_OPTIONS);
		coll.load(m_defaultOptions);
		return coll;
	}

	protected virtual void setConnectionString(string connectionString)
	{
		// Clearing the password-free copy makes ConnectionStringNP show the new string until the
		// next Open recomputes it.
		m_sConnStringNP = null;

		if( connectionString == null || connectionString == string.Empty )
		{

			m_sConnString = string.Empty;
			// An empty string falls back to the shared static option set instead of building
			// defaults.
			m_options = m_options0;
		}
		else
		{
			m_sConnString = connectionString;
			// A cache hit copies the stored options and flags and returns without parsing.
			// Otherwise defaults are built and the string is parsed on top of them.
			getConnectionInfo();
			if (m_info != null) return;

			m_options = createDefaultOptions();
			m_options.load(connectionString);
		}
	}

	/// <summary>
	/// Prefers the cached info's copy, then the full string when Persist Security Info is true,
	/// then a rebuilt string. The rebuild splits on ';' and drops entries whose key, trimmed and
	/// lowercased, is password, pwd, new password or npwd, so "Server=h;PWD=x;UID=u" becomes
	/// "Server=h;UID=u". All other entries are kept verbatim, spacing included.
	/// </summary>
	private void secureConnString()
	{
		// retrieve connection string without password from ConnectionInfo object if exists
		if(m_info != null)
			m_sConnStringNP = m_info.ConnectionStringNP;

		if(m_sConnStringNP != null)
			return;

		if(PersistSecurityInfo)
		{
			m_sConnStringNP = m_sConnString;
			return;
		}

		// create new connection string without password.
		StringBuilder sb = new StringBuilder(m_sConnString.Length);
		string[] pairs = m_sConnString.Split(new char[]{';'});
		foreach(string option in pairs)
		{
			string[] opt = option.Split(new char[]{'='});

			// skip password
			if(opt[0].Trim().ToLower() == "password" || opt[0].Trim().ToLower() == "pwd")
				continue;

			// skip new password
			if(opt[0].Trim().ToLower() == "new password" || opt[0].Trim().ToLower() == "npwd")
				continue;

			if(sb.Length > 0)
				sb.Append(';');
			sb.Append(option);
		}

		m_sConnStringNP = sb.ToString();
	}

	internal void addReader(CommonDataReaderImpl reader)
	{
		if( m_readerList == null )
			m_readerList = new ArrayList();
		m_readerList.Add(reader);
	}

	internal void removeReader(CommonDataReaderImpl reader)
	{
		m_readerList.Remove(reader);
	}

	internal string UserID
	{
		get
		{
			// User ID takes precedence over UID, and neither yields an empty string; Password and
			// PWD follow the same rule below.
			string userid = m_options.Get(CON_USER_ID);
			if( userid == null )
			{
				userid = m_options.Get(CON_UID);
				if( userid == null )
					userid = string.Empty;
			}
			return userid;
		}
	}

	internal string Password
	{
		get
		{
			string password = m_options.Get(CON_PASSWORD);
			if( password == null )
			{
				password = m_options.Get(CON_PWD);
				if( password == null )
					password = string.Empty;
			}
			return password;
		}
	}

	protected string m_logonName;
	internal string LogonName
	{
		get
		{
			// Cached until closeConnection clears it.
			if( m_logonName == null )
				m_logonName = WindowsIdentity.GetCurrent().Name;

			return m_logonName;
		}
	}

	internal CommonTransactionImpl TransactionImpl
	{
		get { return m_transactionImpl; }
		set { m_transactionImpl = value; }
	}

	protected void checkConnection()
	{
		if( m_state != ConnectionState.Open )
			throw CEM.create(CEMR.BAD_CONNECTION);
	}

	protected CommonConnectionInfo m_info;

	protected CommonConnectOptionCollection m_options;

	protected static CommonConnectOptionCollection m_options0;

	protected static string m_providerName;

	internal CommonConnectOptionCollection Options
	{
		get { return m_options; }
	}

	internal CommonSession Session
	{
		get {return m_session;}
		set {m_session = value;}
	}

	/// <summary>
	/// Opens and closes through the subclass hooks without the pool, counter or state steps that
	/// Open performs. m_session is cleared first so only a session created by doOpen is returned,
	/// and cleared again so this connection does not keep it.
	/// </summary>
	internal virtual CommonSession openNewSession()
	{
		m_session = null;
		doOpen();
		secureConnString();
		saveConnectionInfo();
		doClose();
		CommonSession session = m_session;
		m_session = null;
		return session;
	}

	//========================================================================
	// getPooledConnection
	// Let PoolManager take care of getting connections from our pools
	// for us. 'session' is ANNULLED if not retrieved from a pool!!!!
	private void getPooledConnection()
	{
		string tmp;

		// With a cached info entry, getConnectionInfo has already restored both flags, so they are
		// parsed only when no entry exists. A value that is not a boolean throws FormatException.
		if( m_info == null )
		{
			tmp = m_options.Get(CON_POOLING);
			m_fPooling = bool.Parse(tmp);
			tmp = m_options.Get(CON_CONNECTION_RESET);
			m_fConnectionReset = bool.Parse(tmp);
		}

		if(m_fPooling)
		{
			int nMaxPools;

			// Locking on the pool manager type makes the lazy creation happen once, even when
			// several connections open at the same moment.
			lock(typeof(CommonPoolManager))
			{

			if( m_poolManager == null )
			{
				tmp = m_options.Get(CON_MAX_NUMBER_OF_POOLS);
				nMaxPools = int.Parse(tmp);
				// Values outside 1 to 65535 abort the Open with ArgumentException, which the catch
				// in Open counts as a failed connect.
				if( nMaxPools < 1 || nMaxPools > 65535 )
					throw new ArgumentException();
				m_poolManager = new CommonPoolManager(nMaxPools);
			}
			}

			m_poolManager.getPooledSession(this);
		}
	}

	// Return this connection to the pool so somebody else may use it
	private void returnConnectionToPool()
	{
		if(m_fPooling)
			m_poolManager.putSessionInPool(this);
	}

	//----------------------------------------------------------------------
	// finalizecleanup

	internal void finalizeCleanup()
	{
		// If object was closed then Close() has taken care of everything.
		if( m_state == ConnectionState.Closed){
			return;
		}
		try{
			// Exceptions from the session cleanup are swallowed, so CURRENT_CONS below is still
			// decremented.
			if( m_fPooling && m_session != null )
				m_session.finalizeCleanup();
		}catch(Exception){
		}

		CCM.decrementCounter(CCM.CURRENT_CONS);
	}

	//----------------------------------------------------------------------
	// Utility methods

	private void saveConnectionInfo()
	{
		// Caches only once per exact connection string, and only when the subclass's
		// createConnectionInfo returns an object; the base version returns null, so nothing is
		// cached.
		if( m_info != null )
			return;
		if( m_infoHistory.ContainsKey(m_sConnString) == true )
			return;

		m_info = createConnectionInfo();
		if( m_info == null )
			return;

		m_info.Options = m_options;
		m_info.ConnectionString = m_sConnString;
		m_info.ConnectionStringNP = m_sConnStringNP;
		m_info.Pooling = m_fPooling;
		m_info.ConnectionReset = m_fConnectionReset;
		m_info.ServerLicense = m_serverLicense;
		// Writes to the shared history are serialised through the hashtable's SyncRoot.
		lock(m_infoHistory.SyncRoot){
			m_infoHistory[m_sConnString] = m_info;
		}
	}

	private void getConnectionInfo()
	{
		m_info = null;
		if( m_infoHistory.Contains(m_sConnString) == true )
		{
			m_info = (CommonConnectionInfo)m_infoHistory[m_sConnString];
			// The entry's options object is the one assigned at save time, so connections with the
			// same string share a single option collection.
			m_options = m_info.Options;
			m_sConnString = m_info.ConnectionString;
			m_fPooling = m_info.Pooling;
			m_fConnectionReset = m_info.ConnectionReset;
			m_serverLicense = m_info.ServerLicense;
		}
	}

	protected virtual CommonConnectionInfo createConnectionInfo()
	{
		return null;
	}

	// This method is used to workaround a bug in TcpClient (Bug #6526)
	internal static TcpClient createTcpClient(string host, int port)
	{
		// if "host" is a hostname, just pass it to the TcpClient constructor.
		// Otherwise, assume it is an IPv4/IPv6 address string and create an
		// IPAddress object from it. Then pass it to the TcpClient::Connect function.
		// The is a bug either in TcpClient or Dns::GetHostByName.
		// Dns::GetHostByName does not function correctly for IPv6 addresses.
		// TcpClient::Connect(String, ...) calls Dns::GetHostByName to
		// resolve the target address. A global IPv6 address which is a legacy
		// site local address converted to Unique Local Address
		// will crash application because Dns::GetHostByName cannot recognize the local address.

		if(Char.IsDigit(host, 0))
		{
			// A host starting with a digit is tried as a literal IPv4 or IPv6 address. If it does
			// not parse, as with a name like 3server, the FormatException is ignored and the
			// host-name constructor below resolves it.
			try
			{
				IPAddress address = IPAddress.Parse(host);
				TcpClient client = new TcpClient(address.AddressFamily);
				client.Connect(address, port);
				return client;
			}
			catch(FormatException)
			{
			}
		}

		return new TcpClient(host, port);
	}
}
}
