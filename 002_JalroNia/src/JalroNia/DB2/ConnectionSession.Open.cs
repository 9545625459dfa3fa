using System;
using System.Collections.Generic;
using System.Threading;

using Database.Common;
using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
// The half of ConnectionSession that opens the DRDA link: it tries the primary server and the
// alternate servers in turn, logs in over the new socket and tells the pool what it reached; it
// also starts local transactions and ends the unit of work.
internal sealed partial class ConnectionSession
{
    internal ConnectionSession(ConnectionPoolManager manager, DB2ConnectionOptions options, int connectionId)
        : base(manager, options, connectionId)
    {
        this.target = new WeakReference(null);
        this.dead = true;
        this.writerLock = new ReaderWriterLock();
        this.parameterCache = new Dictionary<Db2Parameter[], int>();
        this.statementCache = new ValueBufferPool();
    }

    protected override void OpenCore()
    {
        DB2ConnectionOptions settings = ConnectionOptions;
        ServerPool servers = new ServerPool(settings.Host, settings.Port, settings.Database,
            settings.AlternateServers, settings.LoadBalancing,
            settings.GetConnectionRetryCount(), settings.GetConnectionRetryDelay());

        // A server that can't be reached gives way to the next one the list names; once the
        // list is used up the failure says whether any other server was tried.
        ServerEndpoint endpoint = servers.HostProperties;
        bool failedOver = false;
        while (true)
        {
            try
            {
                // The option is in Kb (1 to 2048); the session's buffers are sized in bytes.
                drdaConnection = new DrdaSession(endpoint.Host, endpoint.Port, settings.SocketBufferSize * 1024);
                break;
            }
            catch (InvalidOperationException)
            {
                endpoint = servers.NextHost;
                if (endpoint == null)
                {
                    if (failedOver)
                    {
                        throw ExceptionFactory.CreateNoServersAvailableException();
                    }
                    throw;
                }
                failedOver = true;
            }
        }
        try
        {
            Login(settings, endpoint);
        }
        catch (Exception)
        {
            CloseLink();
            throw;
        }
    }

    private void Login(DB2ConnectionOptions settings, ServerEndpoint endpoint)
    {
        server = endpoint;
        hostName = endpoint.Host;
        port = endpoint.Port;
        databaseName = endpoint.Database;
        usr = settings.GetUserId();

        DrdaRequest2 login = new DrdaRequest2(this);
        try
        {
            login.Login(databaseName, usr, settings.GetPassword(), settings.NewPassword,
                settings.AuthenticationMethod, settings.GetEnlist());
        }
        finally
        {
            login.AttachLink(null);
        }
        token = login.InterruptToken;
        interruptHost = login.InterruptHost;
        interruptPort = login.InterruptPort;
        cuser = usr;
        connected = true;
    }

    /// <summary>
    /// Asks the server to interrupt this session's running request, over a link of its own to the
    /// interrupt address the login gave (this session's server when it gave none), as the older
    /// connection's cancel did; false when the server gave no interrupt token or the request
    /// could not be made.
    /// </summary>
    internal bool SendCancel()
    {
        if (token == null)
        {
            return false;
        }
        DrdaSession link = null;
        try
        {
            link = new DrdaSession(interruptHost ?? hostName, interruptPort > 0 ? interruptPort : port, 0);
            new DrdaRequest2(null).Interrupt(link, databaseName, token);
            return true;
        }
        catch (Exception e)
        {
            TraceLogger.TraceSwallowed(e);
            return false;
        }
        finally
        {
            if (link != null)
            {
                link.Close();
            }
        }
    }

    // Starts a local transaction of the connection; the session holds one at a time.
    internal DB2Transaction BeginTransaction(DB2Connection connection, System.Data.IsolationLevel isolationLevel)
    {
        if (Transaction != null)
        {
            throw ExceptionFactory.CreateNoParallelTransactions();
        }
        if (isolationLevel == System.Data.IsolationLevel.Unspecified)
        {
            isolationLevel = ConnectionOptions.IsolationLevel;
        }
        DB2Transaction transaction = new DB2Transaction(connection, isolationLevel);
        Transaction = transaction;
        return transaction;
    }

    // A session with a local transaction open can't join a System.Transactions transaction.
    private void CheckEnlistable()
    {
        if (Transaction != null)
        {
            throw ExceptionFactory.CreateNoParallelTransactions();
        }
    }

    // Joins a System.Transactions transaction: the session's work becomes a transaction of the
    // owning connection, which the outcome commits or rolls back (TransactionEnlistment); the
    // commands of the connection take it up until the transaction has completed.
    private void EnlistScope(System.Transactions.Transaction value)
    {
        System.Data.IsolationLevel isolationLevel = (System.Data.IsolationLevel)Enum.Parse(
            typeof(System.Data.IsolationLevel), value.IsolationLevel.ToString());
        DB2Transaction transaction = new DB2Transaction((DB2Connection)GetOwner(), isolationLevel);
        Transaction = transaction;
        stateFlags = new TransactionEnlistment();
        stateFlags.Enlist(value, transaction, this);
        value.TransactionCompleted += delegate { stateFlags = null; };
        // The pool keeps the session for the transaction until its outcome (a connection closed
        // inside the scope leaves its work to it).
        SetTransaction(value);
    }

    // Commits the unit of work on the server.
    internal void Commit()
    {
        EndUnitOfWork(true);
        Transaction = null;
    }

    // Rolls the unit of work back on the server.
    internal void Rollback()
    {
        EndUnitOfWork(false);
        Transaction = null;
    }

    private void EndUnitOfWork(bool commit)
    {
        DrdaRequest2 request = new DrdaRequest2(this);
        try
        {
            request.EndUnitOfWork(commit);
        }
        finally
        {
            request.AttachLink(null);
        }
    }

    private void CloseLink()
    {
        if (drdaConnection != null)
        {
            try
            {
                drdaConnection.Close();
            }
            catch (Exception e)
            {
                TraceLogger.TraceSwallowed(e);
            }
        }
        drdaConnection = null;
        server = null;
        connected = false;
    }

    // A session the pool kept for the transaction is in it already.
    internal override void EnlistTransaction(System.Transactions.Transaction transaction)
    {
        if (transaction != null && !transaction.Equals(GetTransaction()))
        {
            Enlist(transaction);
        }
    }

    // A local transaction still open when the connection goes back to the pool is rolled back;
    // an enlisted one is left to the transaction's outcome.
    internal override void ResetForReuse()
    {
        if (stateFlags != null)
        {
            return;
        }
        if (Transaction != null && drdaConnection != null)
        {
            Rollback();
        }
        Transaction = null;
    }

    // After the link to the server broke, opens it again (on the next server the alternate list
    // names) so that the failed request can be sent once more; not while a local transaction
    // holds work the server has lost.
    internal bool Reconnect()
    {
        if (Transaction != null)
        {
            return false;
        }
        CloseLink();
        try
        {
            OpenCore();
            return true;
        }
        catch (Exception e)
        {
            // The server is still out of reach (or refuses the login): the caller reports the
            // original failure.
            TraceLogger.TraceSwallowed(e);
            return false;
        }
    }

    // The pool hands over the licence's CPU-count warning here; it reaches the owner as an
    // info message.
    internal override void SwitchDatabase(string message)
    {
        OnMessage(message);
    }

    // The owning connection raises the message; while no connection owns the session the
    // messages wait until one does.
    internal void FireInfoMessageEvent(DB2InfoMessageEventArgs args)
    {
        DB2Connection connection = GetOwner() as DB2Connection;
        if (connection == null)
        {
            if (pendingMessages == null)
            {
                pendingMessages = new List<DB2InfoMessageEventArgs>();
            }
            pendingMessages.Add(args);
            return;
        }
        if (pendingMessages != null)
        {
            List<DB2InfoMessageEventArgs> waiting = pendingMessages;
            pendingMessages = null;
            foreach (DB2InfoMessageEventArgs e in waiting)
            {
                connection.OnInfoMessage(e);
            }
        }
        connection.OnInfoMessage(args);
    }

    // Whether the server has sent something that hasn't been read yet.
    internal bool ReceiveReply()
    {
        return drdaConnection != null && drdaConnection.Socket.Available > 0;
    }

    // The shared SchemaReader takes these two as DataSourceInformation's product version and its
    // normalized form: the version the server reported at ACCRDB, already in two-digit parts.
    internal override string GetDataSource()
    {
        return ServerVersion;
    }

    internal override string GetServerName()
    {
        return ServerVersion;
    }

    // The shared SchemaReader takes this one as the current schema ("use current schema"):
    // the server's CURRENT SQLID, read as ReadCurrentPath reads CURRENT PATH.
    internal override string GetServerVersion()
    {
        DB2Command command = new DB2Command("SELECT CURRENT SQLID FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY", (DB2Connection)GetOwner());
        return ((string)command.ExecuteScalar()).Trim();
    }
}

}// namespace JalroNia.DB2
