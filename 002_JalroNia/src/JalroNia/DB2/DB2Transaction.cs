using System.Data;
using System.Data.Common;
using Database.Common;

namespace JalroNia.DB2
{
/// <summary>
/// Provides methods and properties that include committing and rolling 
/// back a transaction.
/// </summary>
/// <example>See the <see cref="DB2Transaction"/> class example. </example>
public sealed class DB2Transaction : DbTransaction
{ 
    internal const string SourceRevision = "$Revision:   1.14.1.0  $";
    DB2Connection connection;
    IsolationLevel isolationLevel;
    /// <summary>
    /// Copy of the connection's closeCount. CheckValid rejects the transaction once the two values
    /// differ.
    /// </summary>
    int connectionCloseCount;

    // A transaction of the connection, valid while the connection stays open.
    internal DB2Transaction(DB2Connection connection, IsolationLevel isolationLevel)
    {
        this.connection = connection;
        this.isolationLevel = isolationLevel;
        this.connectionCloseCount = connection.closeCount;
    }

    /// <summary>
    /// Flushes the session once, then drops the connection. After that every CheckValid throws, and
    /// a second Dispose does nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (connection != null)
                connection.FlushSession();
            connection = null;
        }
    }

    void CheckValid()
    {
        if (connection == null || connectionCloseCount != connection.closeCount)
            throw ExceptionFactory.CreateTransactionNotActive();
    }

    internal ConnectionSession Session 
    {
        get
        {
            return connection.Session;
        }
    }

    /// <summary>
    /// Commits without calling CheckValid. On a DB2Exception the connection processes it first and
    /// the error is rethrown unchanged. Dispose is then skipped, so the transaction stays attached.
    /// </summary>
    internal void CommitSession(ConnectionSession session)
    {
        int traceId = 0;
        if (TraceLogger.Level > 0)
            traceId = TraceLogger.TraceEnter("Transaction::Commit", this);
        try 
        {
       lock (session)
       {
        try
        {
             session.Commit();
        }
        catch(DB2Exception ex) 
        { 
            connection.ProcessException(ex);
            throw;
        }
       }
        Dispose(true);
        }
        finally
        {
            // Exit is traced in finally so it pairs with the enter record even when the commit
            // throws.
            if (TraceLogger.Level > 0)
                TraceLogger.TraceExit("Transaction::Commit", this, null, traceId);
        }
    }
    /// <summary>
    /// Only disposes, with no validity check, so it also runs on a transaction whose closeCount no
    /// longer matches.
    /// </summary>
    internal void FinishRollback()
    {
        int traceId = 0;
        if (TraceLogger.Level > 0)
            traceId = TraceLogger.TraceEnter("Transaction::Rollback", this);
        try 
        {		
        Dispose(true);
        }
        finally
        {
            if (TraceLogger.Level > 0)
                TraceLogger.TraceExit("Transaction::Rollback", this, null, traceId);
        }
    }

    /// <summary>
    ///  Gets the connection object that is associated with this transaction.
    /// </summary>
    public DB2Connection Connection
    {
        // Null after Commit, Rollback or Dispose. Unlike IsolationLevel, this never throws.
        get{return connection;}
    }

    /// <summary>
    ///  Gets the transaction isolation level.
    /// </summary>
    public override IsolationLevel IsolationLevel
    {
        get 
        {
            CheckValid();
            return isolationLevel;
        }
    }

    /// <summary>
    /// Commits all changes to the database. This should be called after each set of 
    /// related updates.
    /// </summary>
    /// <seealso cref="DB2Transaction"/>  
    public override void Commit()
    {
        int traceId = 0;
        if (TraceLogger.Level > 0)
            traceId = TraceLogger.TraceEnter("Transaction::Commit", this);
        try 
        {
        CheckValid();

        // Commit from JDBC does not check whether or not the transaction 
        // is valid.  This check has been added to this driver.
        ConnectionSession session = Session;
       lock (session)
       {
        session.Commit();
       }
        // Cleared before Dispose, so a public Commit skips FlushSession. CommitSession disposes
        // with the connection still set and does flush.
        connection = null;
        Dispose(true);
        }
        finally
        {
            if (TraceLogger.Level > 0)
                TraceLogger.TraceExit("Transaction::Commit", this, null, traceId);
        }
    }

    /// <summary>
    /// Performs a rollback to the transaction. This should be called anytime
    ///  your program detects an invalid status.
    /// </summary>
    /// <seealso cref="DB2Transaction"/>
    public override void Rollback()
    {
        int traceId = 0;
        if (TraceLogger.Level > 0)
            traceId = TraceLogger.TraceEnter("Transaction::Rollback", this);
        try 
        {
        CheckValid();
        // Only Dispose follows the check, so the only work done is the connection's FlushSession.
        Dispose(true);
        }
        finally
        {
            if (TraceLogger.Level > 0)
                TraceLogger.TraceExit("Transaction::Rollback", this, null, traceId);
        }
    }

    protected override DbConnection DbConnection
    {
        get
        {
            return connection;
        }
    }
} 
}
