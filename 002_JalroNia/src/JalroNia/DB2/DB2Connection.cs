/*
 * Public connection object that keeps the parsed options and the per-connection user, schema, path
 * and statistics settings, and holds a ConnectionSession only while open, so State reports Open
 * exactly when a session is set. Options come from the shared pool manager; Close hands the
 * session back to that pool and raises the Open-to-Closed state change. Work on the session, such
 * as schema queries, transactions and rollback, runs under a lock on the session object.
 * HandleException decides whether a failed call may be retried after reconnecting, and info
 * messages and statistics flow from the session's wire to handlers and counters kept here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using Database.Common;
using MiviTra.Common;
using CommonExceptionFactory = Database.Common.ExceptionFactory;

namespace JalroNia.DB2
{

/// <include file='Connection.xdoc' path='//class[@name="DB2Connection"]/main/*' />
/// <always>IDbConnection</always>
public sealed partial class DB2Connection : DbConnection, ICloneable
{
    internal const string ConnectionRevision = "$Revision:   1.49.1.0  $";
    /// <summary>
    /// Stands for the current user: CurrentSchema and CurrentFunctionPath return it when unset, and
    /// checkForNewAuth matches it case-insensitively.
    /// </summary>
    internal const string UserPlaceholder = "#USER#";

    // Counts how often an open session was handed back to the pool.
    internal int closeCount = 0;
    private readonly ConnectionPoolManager pool; // set in all ctors and never changes
    private ConnectionSession session;  // set in Open(), cleared in Close()
    /// <summary>
    /// Options from pool.GetPoolOptions; null while no connection string is set.
    /// </summary>
    private DB2ConnectionOptions settings;
    /// <summary>
    /// Once true, the password is hidden in ConnectionString; it is cleared whenever the connection
    /// string changes.
    /// </summary>
    private bool optionsValidated;
    private bool skipLicCheck;
    private static readonly object EVENT_INFO_MESSAGE;

    internal DB2ConnectionOptions ConnectionOptions { get { return this.settings; } }
    internal ConnectionSession UncheckedSession { get { return session; } }

    /// <summary>
    /// Throws a bad-connection error when closed; UncheckedSession is the variant that returns null
    /// instead.
    /// </summary>
    internal ConnectionSession Session
    {
        get
        {
            if (session == null)
            {
                throw CommonExceptionFactory.CreateBadConnection();
            }
            return session;
        }
        set
        {
            session = value;
        }
    }

    internal bool SkipLicCheck
    {
        get { return skipLicCheck; }
        set { skipLicCheck = value; }
    }

    // The local transaction the session holds (set by BeginTransaction, cleared by its end).
    internal DB2Transaction Transaction
    {
        get { return session == null ? null : session.Transaction; }
    }

    // Special version for IDbConnection.Cloned
    internal DB2Connection (DB2Connection clonee)
        : this()
    {
        // Only the options reference is carried over. The clone starts closed and without the
        // current user, schema, path or statistics settings.
        settings = clonee.settings;
        pool = DB2ConnectionPoolManager.Instance;
    }

    internal void OnInfoMessage(DB2InfoMessageEventArgs e)
    {
        // Handlers live in Component.Events; the combined delegate is null when none is
        // subscribed, and then nothing is raised.
        DB2InfoMessageEventHandler handler =
            (DB2InfoMessageEventHandler) Events[EVENT_INFO_MESSAGE];

        if (null != handler)
        {
            handler(this, e);
        }
    }

    /// <summary>
    /// Read by DB2CommandBuilder to choose "?" markers over named placeholders.
    /// </summary>
    internal ParameterMarkerMode ParameterMode {get;}

    /// <include file='Connection.xdoc' path='//method[@name="ClearAllPools"]/main/*' />
    public static void ClearAllPools()
    {
        DB2ConnectionPoolManager.Instance.ClearAllPools();
    }
    /// <include file='Connection.xdoc' path='//method[@name="ClearPool"]/main/*' />
    public static void ClearPool (DB2Connection connection)
    {
        // A connection without a connection string has no options, so nothing is cleared.
        DB2ConnectionOptions options = connection.ConnectionOptions;
        if (options != null)
        {
            DB2ConnectionPoolManager.Instance.ClearPool(options);
        }
    }

    /// <summary> Sets OEM license information.
    /// <br>This method must be called before the driver is loaded.</br>
    /// <br>After driver is loaded, call this method will have no effect.</br>
    /// <br>The two parameters are strings provided by JALRONIA when to sign OEM license agreement.</br>
    /// <br>The calling assembly is where to find the opf file.</br>
    /// </summary>
    /// <example>
    /// This example shows how set license information before driver is loaded.
    /// <p>
    ///   <code>
    ///   using System.Reflection;<br></br><br></br>
    ///   class MyApp{<br></br>
    ///   // in your app, call this method before you connect to a database<br></br>
    ///   public static void fooLogic() {<br></br>
    ///   DB2Connection.SetOEMLicenseInfo("OEMLicense.opf", "opfpassword");<br></br>
    ///   // continue to the rest of your database  logic<br></br>
    ///   .....<br></br>
    ///   // at the end of your logic call this method to release connections to database<br></br>
    ///   DB2Connection.ClearAllPools();<br></br>
    ///   }<br></br>
    ///   }<br></br>
    ///   </code>
    /// </p>
    /// </example>
    /// <seealso cref="ArgumentNullException"/>
    public static void SetOEMLicenseInfo(string licFileName, string licFilePassword)
    {
            MiviTra.License.LicenseManager.SetOemLicenseInfo(licFileName, licFilePassword, System.Reflection.Assembly.GetCallingAssembly());
    }

    /// <include file='Connection.xdoc' path='//event[@name="InfoMessage"]/main/*' />
    public event DB2InfoMessageEventHandler InfoMessage
    {
        add {
            Events.AddHandler(EVENT_INFO_MESSAGE, value);
        }

        remove {
            Events.RemoveHandler(EVENT_INFO_MESSAGE, value);
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="ConnectionString"]/main/*' />
    public override string ConnectionString
    {
        get {
            if (settings == null)
            {
                return String.Empty;
            }
            // Once the options were validated by Open, the password stays out of the string
            // unless Persist Security Info asks for it.
            return settings.GetConnectionString(optionsValidated && !settings.GetPersistSecurityInfo());
        }
        set {
            // The connection string can only change while the connection is closed.
            if (session != null)
            {
                throw CommonExceptionFactory.CreateOpenConnectionPropertySet("ConnectionString", ConnectionState.Open);
            }

            // Null or empty clears the options; otherwise the pool manager supplies the options
            // object for the string.
            if (CommonExceptionFactory.IsNullOrEmptyString(value))
            {
                settings = null;
            }
            else
            {
                settings = (DB2ConnectionOptions) pool.GetPoolOptions(value);
            }

            // After any change, the full string, password included, is returned until the options
            // are validated again.
            optionsValidated = false;
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="CurrentUser"]/main/*' />
    public string CurrentUser
    {
        get {
            // An unset user reads as empty, which checkForNewAuth treats as the session's login
            // user; IsCurrentUserSet tells an unset user apart from one set to empty.
            if (currentUser == null)
            {
                return String.Empty;
            } else
            {
                return currentUser;
            }
        }
    }

    internal bool IsCurrentUserSet
    {
        get {
            return (currentUser != null);
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="CurrentSchema"]/main/*' />
    public string CurrentSchema
    {
        get
        {
            // Unset means the placeholder, which checkForNewAuth resolves to the new current user.
            return (currentSchema == null ? UserPlaceholder : currentSchema);
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="CurrentFunctionPath"]/main/*' />
    public string CurrentFunctionPath
    {
        get
        {
            // Unset means the placeholder, which checkForNewAuth resolves to the server's path
            // with the old user's quoted name replaced by the new one.
            return (cfp == null ? UserPlaceholder : cfp);
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="CurrentUserAffinityTimeout"]/main/*' />
    public int CurrentUserAffinityTimeout
    {
        set
        {
            // Can only change while closed and must be zero or more. The value is also written to
            // options_.Index so the credential set stays in step.
            if (null != this.session)
            {
                throw CommonExceptionFactory.CreateOpenConnectionPropertySet("CurrentUserAffinityTimeout", ConnectionState.Open);
            }
            else if (value < 0)
            {
                throw CommonExceptionFactory.CreateArgumentOutOfRangeWithMessage("CurrentUserAffinityTimeout");
            }
            else
            {
                this.cuat = value;
                options_.Index = value; // Refresh copied one
            }
        }
        get
        {
            return cuat;
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="DataSource"]/main/*' />
    public override string DataSource
    {
        get
        {
            return String.Empty;
        }
    }

    /// <summary>
    ///   <c>This member is deprecated.
    ///   <c>Techniques superior to this member are available</c>.
    ///   </c>
    ///   </summary>
    ///   <remarks>
    ///   <para>Gets the security mechanism which will be used for the
    ///   next established connection.</para>
    ///   <note type="caution">
    ///   This member is kept around for compatibility with V1.0.0.6464
    ///   or before of the product. Since the revision, this property
    ///   has been substituted and moved by a connectionstring credential
    ///   option <see cref="DB2Connection.AuthenticationMethod" /> which
    ///   implies a more general meaning and specs the authentication
    ///   mechanism correctly as defined in the DB2-JCC specification.
    ///   </note>
    ///   </remarks>
    ///   <include file='DB2Connection.xdoc' path='//property[@name="SecurityMechanism"]/main/*' />
    [Obsolete("The SecurityMechanism property is obsolete.  Use AuthenticationMethod instead.", false)]
    public string SecurityMechanism
    {
        get
        {
            string
            name = this.AuthenticationMethod;

            // Maps the newer method names to the older wording; for example, EncryptedPassword
            // becomes "encrypt password", and other names are returned unchanged.
            if      (name.Equals("ClearText",           StringComparison.OrdinalIgnoreCase))
                name = "no encryption";
            else if (name.Equals("EncryptedPassword",   StringComparison.OrdinalIgnoreCase))
                name = "encrypt password";
            else if (name.Equals("EncryptedUIDPassword",StringComparison.OrdinalIgnoreCase))
                name = "encrypt userid and password";

            return name;
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="State"]/main/*' />
    public override ConnectionState State
    {
        get
        {
            // Only Open and Closed are ever reported, and a held session means Open.
            if (this.session != null)
                return ConnectionState.Open;

            return ConnectionState.Closed;
        }
    }

    // ---- Instance fields ----------------------------------------
    private string currentUser; //  curruser
    private string currentSchema; //  currschema
    private string cfp; // currfunctionpath
    private int cuat;      // currusertimeout in seconds
    private bool enableStatistics_;
    private DefaultSessionHandler stat;
    private CredentialSet options_ = new CredentialSet();

    /// <include file='DB2Connection.xdoc' path='//method[@name="DB2Connection():ctor"]/main/*' />
    public DB2Connection()
    {
        this.pool = DB2ConnectionPoolManager.Instance;
        GC.SuppressFinalize(this);
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="DB2Connection(string)"]/main/*' />
    public DB2Connection (string connectionString) : this()
    {
        this.ConnectionString = connectionString;
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="BeginTransaction()"]/main/*' />
    new public DB2Transaction BeginTransaction(IsolationLevel level)
    {
        return (DB2Transaction) base.BeginTransaction(level);
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="ChangeDatabase(string)"]/main/*' />
    public override void ChangeDatabase (string databaseName)
    {
        throw CommonExceptionFactory.CreateNotSupported();
    }

    object ICloneable.Clone()
    {
        int id = 0;
        // The exit is traced in finally, so a failed construction still logs an exit with a null
        // result.
        if (TraceLogger.Level > 0)
            id = TraceLogger.TraceEnter("Connection::Clone", this);

        DB2Connection o = null;
        try
        {
            o = new DB2Connection(this);
        }
        finally
        {
            if (TraceLogger.Level > 0)
            {
                TraceLogger.TraceExit("Connection::Clone", this,
                    o, id);
            }
        }
        return o;
    }

    /// <use class="OpenConnection" method="Close" />
    public override void Close()
    {
        int id = 0;
        if (TraceLogger.Level > 0)
            id = TraceLogger.TraceEnter("Connection::Close", this);

        try
        {
            // On a closed connection Close does nothing, so repeated Close or Dispose calls have
            // no further effect.
            if (session != null)
            {
                this.pool.ReturnConnection(session);
                // The field is cleared before OnStateChange, so handlers already see State as
                // Closed.
                session = null;
                // Counted with Interlocked rather than a plain increment.
                System.Threading.Interlocked.Increment(ref closeCount);
                this.OnStateChange(PooledConnection.OpenToClosedArgs);
            }
        }
        finally
        {
            if (TraceLogger.Level > 0)
            {
                TraceLogger.TraceExit("Connection::Close", this,
                    null, id);
            }
        }
    }

    /// <summary>
    /// Creates and returns a DB2Command object that is associated with the
    /// underlying connection.
    /// </summary>
    /// <include file='Connection.xdoc' path='//method[@name="CreateCommand"]/main/*' />
    /// <overload>see DbProviderFactory</overload>
    public DB2Command CreateCommand()
    {
        // Same as CreateDbCommand, but without tracing.
        DB2Command result   = new DB2Command();
        result.Connection     = this;
        return result;
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="GetSchema(): DataTable2"]/main/*' />
    public override DataTable GetSchema()
    {
        // With no collection named, the MetaDataCollections table is returned.
        return GetSchema(DbMetaDataCollectionNames.MetaDataCollections, null);
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="GetSchema(string): DataTable2"]/main/*' />
    public override DataTable GetSchema(string collectionName)
    {
        return GetSchema(collectionName, null);
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="GetSchema(string): DataTable3"]/main/*' />
    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
        int id = 0;
        if (TraceLogger.Level > 0)
        {
            id = TraceLogger.TraceEnter("Connection::GetSchema", this, collectionName, restrictionValues);
            // Tracing is suppressed for the calls made inside, so only the outer enter, exit and
            // result dump appear.
            TraceLogger.BeginSuppress();
        }

        DataTable result = null;
        try
        {
            // Session throws when closed; the lock keeps this query from interleaving with other
            // work on the same session.
            ConnectionSession session = Session;
            lock (session)
            {
                result = session.GetSchema(this, collectionName, restrictionValues);
            }
        }
        finally
        {
            if (TraceLogger.Level > 0)
            {
                TraceLogger.EndSuppress();
                TraceLogger.TraceExit("Connection::GetSchema", this, result, id);
                TraceLogger.Dump(result);
            }
        }
        return result;
    }

    /// <include file='Connection.xdoc' path='//method[@name="BeginDbTransaction"]/main/*' />
    /// <overload>see DbProviderFactory.BeginDbTransaction</overload>
    /// <overload>see DbProviderFactory</overload>
    /// <overloaddoc>
    /// <inherit cref="DB2Connection.BeginDbTransaction(IsolationLevel)" />
    /// </overloaddoc>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
        int id = 0;
        if (TraceLogger.Level > 0)
            id = TraceLogger.TraceEnter("Connection::BeginTransaction", this);

        DbTransaction result = null;
        try
        {
            ConnectionSession session = Session;
            // Same pattern as GetSchema: throws when closed, and the transaction starts under the
            // session lock.
            lock (session)
            {
                result = session.BeginTransaction(this, isolationLevel);
            }
        }
        finally
        {
            if (TraceLogger.Level > 0)
            {
                TraceLogger.TraceExit("Connection::BeginTransaction", this,
                    result, id);
            }
        }
        return result;
    }

    /// <include file='Connection.xdoc' path='//method[@name="CreateDbCommand"]/main/*' />
    /// <overload>see DbProviderFactory.CreateDbCommand</overload>
    protected override DbCommand CreateDbCommand()
    {
        int id = 0;
        if (TraceLogger.Level > 0)
            id = TraceLogger.TraceEnter("Connection::CreateCommand", this);

        DB2Command result = null;
        try
        {
            result = new DB2Command();
            result.Connection = this;
        }
        finally
        {
            if (TraceLogger.Level > 0)
            {
                TraceLogger.TraceExit("Connection::CreateCommand", this,
                    result, id);
            }
        }
        return result;
    }

    /// <include file="ConnectionPool.xdoc" path="//method[@name='Dispose']/main/*" />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Close first hands the session back to the pool; dropping the settings afterwards
            // leaves ConnectionString empty.
            Close();
            settings = null;
        }

        base.Dispose(disposing);
    }

    internal void FlushSession()
    {
        if (session != null)
        {
            // Rolls back under the session lock; does nothing when the connection is closed.
            lock (session)
            {
            session.Rollback();
            }
        }
    }

    internal bool HandleException(DB2Exception value)
    {
        bool retryFinished = false;

        // Only non-timeout connection failures lead to a reconnect: SQLSTATE class 08 or error
        // number -30081. For example, SQLState 08001 triggers Reconnect, while 40001 goes straight
        // to ProcessException.
        if (value.IsTimeoutException == false
                 &&
                 (value.SQLState.StartsWith("08", StringComparison.Ordinal)
                  ||
                  (value.Number == -30081)))
        {
            if (session != null)
            {
                retryFinished = session.Reconnect();
            }
        }

        // A true result means the session reconnected and the caller may retry; the exception is
        // then not processed.
        if (retryFinished == false)
        {
            this.ProcessException(value);
        }

        return retryFinished;
    }

    ///<include file='Member/Method/Enable_Stat.xdoc'
    ///         path='//method[@name="IsStatisticsEnabled"]/main/*' />
    public bool StatisticsEnabled
    {
        get
        {
            return this.enableStatistics_;
        }
        // The counters (kept across off and on until ResetStatistics) go to the open session's
        // wire, which counts into them (DrdaSession.Statistics), or are taken from it.
        set
        {
            this.enableStatistics_ = value;
            // Counters are created on the first enable and kept when statistics are turned off.
            if (value && this.stat == null)
            {
                this.stat = new DefaultSessionHandler();
            }
            if (this.session != null && this.session.drdaConnection != null)
            {
                this.session.drdaConnection.Statistics = value ? this.stat : null;
            }
        }
    }

    ///<include file='Member/Method/Reset_Stat.xdoc'
    ///         path='//method[@name="ResetStatistics"]/main/*' />
    public void ResetStatistics()
    {
        if (this.stat != null)
        {
            this.stat.ResetStatistics();
        }
    }

    ///<include file='Member/Method/Ret_Stat.xdoc'
    ///         path='//method[@name="RetrieveStatistics"]/main/*' />
    public IDictionary RetrieveStatistics()
    {
        if (this.stat == null)
        {
            // If statistics were never enabled, a new, unused handler builds the dictionary; the
            // session passed may be null when the connection is closed.
            return new DefaultSessionHandler().ToDictionary(this.session);
        }
        else { return this.stat.ToDictionary(this.session); }
    }


    // For internal use only.
    internal DefaultSessionHandler Statistics
    {
        get
        {
            return this.stat;
        }
    }

    ///<include file='Member/Prop/Session_Id.xdoc'
    ///         path='//property[@name="SessionId"]/main/*' />
    public int SessionId
    {
        get
        {
            if (this.session != null)
            {
                // Zero when the connection is closed.
                return this.session.connectionId;
            }
            return 0;
        }
    }

    protected override DbProviderFactory DbProviderFactory {
                get {
                        // Objects created through the provider factory come from this single
                        // DB2Factory instance.
                        return DB2Factory.Instance;
                }
        }
}
} // namespace JalroNia.DB2
