/*
 * Holds one pooled server session and the state tied to it: the DRDA wire (drdaConnection), cached
 * server identity strings, the session's current user, schema and path, and reusable request
 * objects. Statements that the session issues for itself go through ExecuteImmediate, which reuses
 * one DrdaTextRequest and takes sections from the PackageManager made on first use.
 * checkForNewAuth compares the user, schema and path that a DB2Connection wants with the cached
 * ones and sends SET statements only for those that differ. CloseCore defers closing while an XA
 * resource is held; otherwise it closes the wire and detaches the cached requests so they no
 * longer point back to the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using Database.Common;
using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
internal sealed partial class ConnectionSession : PooledConnection
{
    internal const int StatementCacheSize = 512;

    internal DrdaSession drdaConnection;
    /// <summary>
    /// Weak reference to the local transaction, read and written only through Transaction; there
    /// the dead flag marks it cleared without touching the reference itself.
    /// </summary>
    private WeakReference target;
    private bool dead;
    private DrdaTextRequest commandCache;
    private DB2XAResource xaResource;
    /// <summary>
    /// Set by CloseCore when a close arrives while xaResource is held; ConsumePendingClose reports
    /// it.
    /// </summary>
    private bool enlisted;
    private bool released;
    private int requestCount;
    private bool connected;
    private bool contextual;
    private ServerEndpoint server;
    private byte[] token;
    private string interruptHost;
    private int interruptPort;
    private string hostName;
    private int port;
    private string productVersion;
    private string serverVersion;
    private string databaseName;
    private string usr;
    /// <summary>
    /// These hold the last user, path and schema known to be set on the server, filled by
    /// checkForNewAuth or ReadCurrentPath. They are compared with the wanted values so that
    /// unchanged ones are not sent again.
    /// </summary>
    private string cuser;
    private string cfunctionpath;
    private string cschema;
    private Hashtable ep;
    internal Dictionary<Db2Parameter[], int> parameterCache;
    private InterruptCheckedRequest payloadRequest;
    private string lastStatement;
    internal bool isClosing;
    internal bool isReadOnly;
    internal TransactionEnlistment stateFlags;
    private ReaderWriterLock spareLock;
    private ReaderWriterLock writerLock;
    internal ValueBufferPool statementCache;
    private List<DB2InfoMessageEventArgs> pendingMessages;
    private X509Store certificateStore;
    internal string serverDescription;
    private TimeSpan closeSessionTimeout;
    /// <summary>
    /// Handlers are kept as weak references, so this list never keeps a handler alive. A subscriber
    /// must hold its own reference to the delegate, or the delegate may be collected and then
    /// silently dropped from the list.
    /// </summary>
    private List<WeakReference> infoEvents;
    private string lastMessage;
    internal Hashtable attributes;
    private bool closePending;
    internal PackageManager eventSource;

    /// <summary>The sections of the connection's packages, made on first use.</summary>
    internal PackageManager Contexts
    {
        get
        {
            if (eventSource == null)
            {
                eventSource = new PackageManager(this);
            }
            return eventSource;
        }
    }

    /// <summary>
    /// The getter is true when there is no active writer lock or the current thread holds it.
    /// Setting true releases the lock and parks it in spareLock. Setting false takes the lock back
    /// from spareLock if needed and blocks until the writer lock is acquired.
    /// </summary>
    internal bool LockReleased
    {
        get
        {
            return writerLock == null ||
                   writerLock.IsWriterLockHeld;
        }
        set
        {
            if (value)
            {
                if (writerLock != null)
                {
                    writerLock.ReleaseLock();
                    spareLock = writerLock;
                    writerLock = null;
                }
            }
            else
            {
                if (writerLock == null)
                {
                    writerLock = spareLock;
                }
                writerLock.AcquireWriterLock(Timeout.Infinite);
            }
        }
    }

    internal TimeSpan SessionCloseTimeout
    {
        get { return closeSessionTimeout; }
        set { closeSessionTimeout = value ; }
    }

    internal  void NotifyHandlers(ReplyPhase arg)
    {
        if (infoEvents != null)
        {
            for (int i = 0 ; i < infoEvents.Count ; ++i)
            {
                if (infoEvents[i].IsAlive)
                {
                    // The target can still be collected between the IsAlive check and this read,
                    // hence the null check before the call.
                    SessionEventHandler c =
                        (SessionEventHandler) infoEvents[i].Target;
                    if (c != null)
                        c(this, arg);
                }
                else
                {
                    // Dead entries are removed in place; stepping i back keeps the entry that
                    // slides into slot i from being skipped.
                    infoEvents.RemoveAt(i);
                    --i;
                }
            }
        }
    }

    internal void AddEventHandler(SessionEventHandler c)
    {
        if (infoEvents == null)
        {
            infoEvents = new List<WeakReference>();
        }
        infoEvents.Add(new WeakReference(c));
    }

    internal void RemoveEventHandler(SessionEventHandler c)
    {
        if (infoEvents != null)
        {
            for (int i = 0; i < infoEvents.Count; ++i)
            {
                // Matches by delegate instance, not by method, so a newly created delegate for the
                // same method will not remove an earlier one. Collected entries are pruned along
                // the way.
                if (infoEvents[i].IsAlive == false  ||
                    Object.ReferenceEquals(infoEvents[i].Target, c))
                {
                    infoEvents.RemoveAt(i);
                    --i;
                }
            }
        }
    }

    internal  int ExecuteStatement(string value)
    {
        return this.ExecuteImmediate(value, (ErrorContext)null);
    }

    /// <summary>
    /// Runs the statement with EXCSQLIMM through the connection's own text request, in the
    /// given section or, with none, in the next section of the connection's packages.
    /// </summary>
    internal int ExecuteImmediate(string sql, ErrorContext context)
    {
        if (context == null)
        {
            context = Contexts.CreateDynamic();
        }
        // One text request is made on first use and reused afterwards. ResetState clears the
        // previous statement's state before the new section is set, so RowCount reflects only this
        // statement.
        if (commandCache == null)
        {
            commandCache = new DrdaTextRequest(this, context, null);
        }
        else
        {
            commandCache.ResetState();
            commandCache.Context = context;
        }
        commandCache.SendStatement(sql);
        return commandCache.RowCount;
    }

    /// <summary>
    /// Drops the XA resource so that the next CloseCore really closes the wire, and returns whether
    /// a close was deferred while the resource was held.
    /// </summary>
    internal bool ConsumePendingClose()
    {
        this.xaResource = null;
        return enlisted;
    }

    /// <summary>The DRDA session with the server (its platform, version and what it supports).</summary>
    internal DrdaSession Communication
    {
        get { return drdaConnection; }
    }

    internal ServerEndpoint Server
    {
        get { return server; }
    }

    internal string HostName
    {
        get { return hostName; }
    }

    internal int Port
    {
        get { return port; }
    }

    internal byte[] Token
    {
        get { return token; }
    }

    internal string ServerProduct
    {
        get
        {
            if (productVersion == null)
            {
                // Built once and cached, using the platform's enum name; for example, platform MVS
                // with version 9.1.0 gives "DB2 MVS 9.1.0".
                productVersion = "DB2 " + drdaConnection.Platform.ToString() + " " +
                    drdaConnection.ServerMajorVersion.ToString(CultureInfo.InvariantCulture) + "." +
                    drdaConnection.ServerMinorVersion.ToString(CultureInfo.InvariantCulture) + "." +
                    drdaConnection.ServerRelease.ToString(CultureInfo.InvariantCulture);
            }
            return productVersion;
        }
    }

    internal string ServerVersion
    {
        get
        {
            if (serverVersion == null)
            {
                // Each part is padded to two digits and two zero parts are appended, so 9, 1, 0
                // gives "09.01.00.00.00"; the result is cached after the first call.
                serverVersion = String.Format(CultureInfo.InvariantCulture,
                    "{0:D2}.{1:D2}.{2:D2}.{3:D2}.{4:D2}",
                    drdaConnection.ServerMajorVersion, drdaConnection.ServerMinorVersion, drdaConnection.ServerRelease, 0, 0);
            }
            return serverVersion;
        }
    }

    internal DB2Transaction Transaction
    {
        get
        {
            // While dead, the getter returns null even if the weak target is still alive. Setting
            // null only raises the flag; setting a transaction clears the flag and retargets the
            // reference.
            if (dead)
            {
                return null;
            }
            return (DB2Transaction) target.Target;
        }
        set
        {
            if (value == null)
            {
                dead = true;
                return;
            }
            dead = false;
            target.Target = value;
        }
    }

    internal InterruptCheckedRequest PayloadRequest
    {
        get
        {
            if (payloadRequest == null)
            {
                payloadRequest = new InterruptCheckedRequest(this);
            }
            return payloadRequest;
        }
        set
        {
            // The old request is detached from this session before it is replaced, so it no longer
            // links back here.
            if (payloadRequest != null)
            {
                ((ReplyProcessor)payloadRequest).AttachLink((ConnectionSession)null);
            }
            payloadRequest = value;
        }
    }

    /// <summary>
    /// Reads the server's CURRENT PATH (the list of schemas, as the older procedure lookup read
    /// it); only servers other than MVS and AS/400 get here, so SYSIBM.SYSDUMMY1 serves.
    /// </summary>
    private void ReadCurrentPath(DB2Connection connection)
    {
        DB2Command command = new DB2Command("SELECT CURRENT_PATH FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY", connection);
        cfunctionpath = (string)command.ExecuteScalar();
    }

    /// <summary>
    /// Brings the server session's user, schema and path in line with what p_connection asks for,
    /// and returns whether anything changed; with a null connection it reverts to the login user.
    /// Each SET is sent only when its value differs from the cached one, and the cache is updated
    /// right after that SET succeeds. A failure part way therefore leaves earlier changes applied
    /// and cached. Any DB2Exception is rethrown as a reauthentication failure.
    /// </summary>
    private bool checkForNewAuth (DB2Connection p_connection)
    {
        bool contextChanged = false;
        //
        // Switching the context is only supported for servers other than
        // mvs or as/400 with a release version of 8 or above.
        //

        if (drdaConnection.Platform == DRDAPlatform.MVS ||
             drdaConnection.Platform == DRDAPlatform.AS400 ||
             drdaConnection.ServerMajorVersion < 8)
        {
            throw ExceptionFactory.CreateReauthFailedException();
        }

        try
        {
            string cu;
            string cs;
            string cfp;

            if (p_connection != null)
            {
                cu = p_connection.CurrentUser;
                cs = p_connection.CurrentSchema;
                cfp = p_connection.CurrentFunctionPath;
            }
            else
            {
                cu = String.Empty;
                cs = DB2Connection.UserPlaceholder;
                cfp = DB2Connection.UserPlaceholder;
            }

            // Special cases
            // User not specified, revert to user name from connection;
            if (cu.Length == 0)
                cu = usr;

            // Special current schema string "#user#" always means user id
            if (cs.Equals(DB2Connection.UserPlaceholder, StringComparison.InvariantCultureIgnoreCase))
                cs = cu;

            // Special current path string "#user#" means the current path
            // with the current user replaced by the new one.
            if (cfp.Equals(DB2Connection.UserPlaceholder, StringComparison.InvariantCultureIgnoreCase))
            {
                // The path is read once and cached, then the old user's quoted name is swapped for
                // the new one. For example, the path "SYSIBM","U1" with cuser U1 and cu U2 becomes
                // "SYSIBM","U2".
                if (cfunctionpath == null)
                    this.ReadCurrentPath(p_connection);

                    cfp = (cfunctionpath.Replace("\"" + cuser + "\"", "\"" + cu + "\""));
            }


            // The comparison is ordinal and case-sensitive, so a user name differing only in case
            // still sends SET SESSION AUTHORIZATION.
            if (cu != cuser)
            {
                    ExecuteStatement ("SET SESSION AUTHORIZATION " + cu);
                    cuser = cu;
                    contextChanged = true;
            }


            // An empty schema leaves the server's current schema as it is.
            if (cs.Length != 0 && cs != cschema)
            {
                    ExecuteStatement ("SET CURRENT SCHEMA " + cs);
                    cschema = cs;
                    contextChanged = true;
            }

            // empty means do not set current path
            if (cfp.Length != 0 && cfp != cfunctionpath)
            {
                ExecuteStatement ("SET CURRENT PATH = " + cfp);
                cfunctionpath = cfp;
                contextChanged = true;
            }
        }
        catch (DB2Exception value1)
        {
            throw ExceptionFactory.CreateReauthFailedWithCause(value1);
        }

        return contextChanged;
    }

    protected override void CloseCore()
    {
        // While an XA resource is held, the session stays open; the close is only recorded in
        // enlisted, for ConsumePendingClose to report.
        if (xaResource != null)
        {
            enlisted = true;
            return;
        }

        base.wrapper.Flush(true);

        // Errors from closing the wire are traced and swallowed so the rest of the teardown still
        // runs.
        try
        {
            if( drdaConnection != null )
            {
                drdaConnection.Close();
            }
        }
        catch (Exception e)
        {
            TraceLogger.TraceSwallowed(e);
        }

        connected = false;
        drdaConnection = null;
        server = null;
        // Cached requests are detached before being dropped, so any that are still referenced
        // elsewhere do not link to a closed session.
        if (payloadRequest != null)
        {
            ((ReplyProcessor)payloadRequest).AttachLink((ConnectionSession)null);
        }
        payloadRequest = null;
        ep = null;
        lastStatement = null;
        cuser = null;
        cfunctionpath = null;

        if (commandCache != null)
        {
            ((ReplyProcessor)commandCache).AttachLink((ConnectionSession)null);
        }
        commandCache = null;
    }


    internal void Enlist(System.Transactions.Transaction value)
    {
        this.CheckEnlistable();
        this.EnlistScope(value);
    }

    //--------------------
    // InfoMessage
    //--------------------

    internal void OnMessage (string value)
    {
        this.FireInfoMessageEvent(new DB2InfoMessageEventArgs(value));
    }

    internal DB2ConnectionOptions ConnectionOptions
    {
        get
        {
            // Null when the options object is not a DB2ConnectionOptions.
            return options as DB2ConnectionOptions;
        }
    }

    internal override StatementCacheEntry GetTransactionInfo()
    {
        return new SessionAdapter(this);
    }

    // Whether a reader closed with a commit may promote the session (DB2DataReader.CloseResultSets);
    // nothing sets it yet, so the session stays as it is.
    internal bool Promote;

    // The session is promoted only while it is read-only.
    internal bool IsReadOnlyPromote
    {
        get
        {
            return isReadOnly;
        }
    }

    // The promotion is taken: the session is no longer waiting for one.
    internal void SetPromote()
    {
        Promote = false;
    }

    // Callback for the handlers registered on a session.
    internal delegate void SessionEventHandler(ConnectionSession p, ReplyPhase args);
}

}// namespace JalroNia.DB2
