using System;
using System.Data;

using Database.Common;
using MiviTra.Common;
using CommonExceptionFactory = Database.Common.ExceptionFactory;

namespace JalroNia.DB2
{

// The half of DB2Connection that opens its session through the pool manager and gives it back
// when the server reports the link as broken.
public sealed partial class DB2Connection
{
    // Raised on every Open, so a data reader can tell that its connection was closed and opened
    // again since the reader was made.
    internal int connId_;

    /// <include file='DB2Connection.xdoc' path='//property[@name="Database"]/main/*' />
    public override string Database
    {
        get
        {
            if (settings == null)
            {
                return String.Empty;
            }
            return settings.Database;
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="ServerVersion"]/main/*' />
    public override string ServerVersion
    {
        get
        {
            return Session.ServerVersion;
        }
    }

    /// <include file='DB2Connection.xdoc' path='//property[@name="AuthenticationMethod"]/main/*' />
    public string AuthenticationMethod
    {
        get
        {
            if (settings == null)
            {
                return DB2ConnectionOptions.Default.AuthenticationMethod;
            }
            return settings.AuthenticationMethodAsString;
        }
    }

    /// <include file='DB2Connection.xdoc' path='//method[@name="Open"]/main/*' />
    public override void Open()
    {
        int id = 0;
        if (TraceLogger.Level > 0)
            id = TraceLogger.TraceEnter("Connection::Open", this);

        try
        {
            if (settings == null)
            {
                throw CommonExceptionFactory.CreateConnectionStringNotInitialized();
            }
            if (session != null)
            {
                throw CommonExceptionFactory.CreateConnectionAlreadyOpen();
            }

            // The pool manager checks the licence (unless this is an internal connection), then
            // hands out a pooled session or opens a new one for this owner.
            session = (ConnectionSession)pool.GetConnectionForOwner(this, settings, skipLicCheck, options_);
            optionsValidated = true;
            connId_++;
            this.OnStateChange(PooledConnection.ClosedToOpenArgs);
        }
        finally
        {
            if (TraceLogger.Level > 0)
            {
                TraceLogger.TraceExit("Connection::Open", this, null, id);
            }
        }
    }

    // A connection exception (SQLSTATE class 08) leaves the session unusable: it is handed back
    // for removal and this connection is closed, as Close would leave it. So does the provider's
    // own error (no SQLCODE, HY000) from a reply it could not read: the rest of that reply is
    // left on the wire, where the next request would read it as its own.
    internal void ProcessException(DB2Exception exception)
    {
        if (session != null && exception.SQLState != null &&
            (exception.SQLState.StartsWith("08", StringComparison.Ordinal) ||
             (exception.Number == 0 && exception.SQLState == "HY000")))
        {
            session.SetPendingRemoval(true);
            try
            {
                this.pool.ReturnConnection(session);
            }
            catch (Exception e)
            {
                TraceLogger.TraceSwallowed(e);
            }
            session = null;
            System.Threading.Interlocked.Increment(ref closeCount);
            this.OnStateChange(PooledConnection.OpenToClosedArgs);
        }
    }
}
} // namespace JalroNia.DB2
