/*
 * Serves as the base for provider command objects, holding command text, type, timeout, row-set
 * size, array-bind count, parameters and the connection and transaction it runs on, while abstract
 * do* hooks in subclasses do the real work. Each execute entry point traces entry, runs a fixed
 * chain of checks and calls its hook while holding a lock on the connection object. On any
 * exception it counts a failure and rethrows; it traces exit only on success. Dispose clears the
 * shared references, after which the checked members throw. When array binding is set and batch
 * emulation is enabled, ExecuteNonQuery instead runs one statement per array row through a
 * separate provider command.
 */
namespace MiviTra.Common {
  using System;
  using System.Collections;
  using System.Data;

#region CommonCommandImpl
internal abstract class CommonCommandImpl
{
    protected abstract IDataParameterCollection createParameterCollection () ;

    protected abstract void doCancel () ;

    protected abstract IDbDataParameter doCreateParameter () ;

    protected abstract int doExecuteNonQuery () ;

    protected abstract IDataReader doExecuteReader (CommandBehavior behavior) ;

    protected abstract object doExecuteScalar () ;

    protected abstract void doPrepare () ;

    protected abstract CommonCommandImpl doClone () ;

    internal abstract string getParameterNativeDbType (IDbDataParameter parameter) ;

    internal abstract string getParameterDbType (IDbDataParameter parameter) ;

    internal const string footprint = "$Revision:   1.13  $" ;

    protected string m_commandText = String.Empty ;
    protected bool   m_disposed    = false ;

    /// <summary>
    /// RowSetSize is stored without validation and defaults to int.MaxValue.
    /// </summary>
    protected int m_rowsetSize = int.MaxValue ;

    protected int m_commandTimeout = 30 ; // seconds

    /// <summary>
    /// Zero means array binding is off; ArrayBindCount rejects negative values.
    /// </summary>
    protected int m_arrayBindCount = 0 ;

    /// <summary>
    /// Only a subclass can enable this; when set, ExecuteNonQuery with a positive array-bind count
    /// goes through batchExecuteForArrayBinding instead of doExecuteNonQuery.
    /// </summary>
    protected bool m_useBatchEmulation = false;

    /// <summary>
    /// Default constructor
    /// </summary>
    internal CommonCommandImpl ()
    {
        m_commandType = CommandType.Text ;
        m_updatedRowSource = UpdateRowSource.Both ;
        // This abstract hook runs from the base constructor, before any derived constructor body,
        // so an override must not depend on state that body sets.
        m_parameters = createParameterCollection () ;
    }

    /* protected CommonCommandImpl methods */
    protected virtual int doCommandTimeout
    {
        // CommandTimeout reads and writes through this virtual property, so a subclass can
        // redirect where the timeout is kept.
        get { return m_commandTimeout ; }
        set { m_commandTimeout = value ; }
    }

    internal virtual string CommandText
    {
        get
        {
            checkDisposed () ;
            return m_commandText ;
        }

        set
        {
            checkDisposed () ;
            // Null is stored as an empty string, so checkCommandText later reports the text as not
            // initialized instead of failing on null.
            if (value == null)
                m_commandText = String.Empty ;
            else
                m_commandText = value ;
        }
    }
    internal IDataReader ExecuteReader (CommandBehavior behavior)
    {
        int  ticks = 0;
        // ticks stays 0 when tracing is off; otherwise the value from writeEnter is handed back to
        // writeExit to pair the two trace records.
        if (CommonTrace.EnableTrace > 0)
        {
           ticks = CommonTrace.writeEnter ("Command::ExecuteReader", this,
                                           "CommandBehavior." + behavior) ;
           CommonTrace.writeCommand(this);
        }
        IDataReader rdr;
        try
        {
            // The checks run in this order: not disposed, connection open, transaction consistent
            // with the connection, no reader open, text present, and no array binding, which only
            // ExecuteNonQuery accepts.
            checkDisposed () ;
            checkConnection () ;
            checkTransaction () ;
            checkReaderOpen () ;

            checkCommandText () ;
            checkArrayBinding () ;

            // Locking the connection object serializes executions of all commands that share it.
            lock (m_connectionImpl)
            {
                rdr = doExecuteReader (behavior);
            }
        }
        catch
        {
            // Any failure, including a failed check, increments the counter before the original
            // exception is rethrown with its stack trace kept; the exit trace is skipped.
            incrementFailedCommandCounter () ;
            throw ;
        }
        if (CommonTrace.EnableTrace > 0)
            CommonTrace.writeExit ("Command::ExecuteReader", this, rdr, ticks);

        return (rdr); 
    }

    internal IDbDataParameter CreateParameter ()
    {
        checkDisposed () ;

        return (doCreateParameter ()) ;
    }

    internal CommonConnectionImpl ConnectionImpl 
    { 
        get { return m_connectionImpl; } 
        set { m_connectionImpl = value; } 
    }

    internal IDataParameterCollection Parameters {get {return m_parameters;}}

    internal int CommandTimeout
    {
        get
        {
            checkDisposed () ;

            return doCommandTimeout ;
        }

        set
        {
            checkDisposed () ;

            // Zero passes; only negative timeouts are refused.
            if (value < 0)
                throw CEM.CreateExceptionByType(typeof(ArgumentException)) ;

            doCommandTimeout = value ;
        }
    }

    internal CommandType CommandType
    {
        get
        {
            checkDisposed () ;

            return m_commandType ;
        }

        set
        {
            checkDisposed () ;
            // These three values are all the members CommandType defines, so only an integer cast
            // to an undefined value reaches the default branch.
            switch (value)
            {
              case CommandType.Text:
              case CommandType.StoredProcedure:
              case CommandType.TableDirect:
                 m_commandType = value ;
                 break ;
              default:
                 throw CEM.CreateExceptionByType(typeof(NotSupportedException));
            }
        }
    }

    internal UpdateRowSource UpdatedRowSource
    {
        get
        {
            checkDisposed () ;

            return m_updatedRowSource ;
        }

        set
        {
            checkDisposed () ;
            // All four UpdateRowSource members are accepted, so only an undefined value throws.
            switch (value)
            {
              case UpdateRowSource.FirstReturnedRecord:
              case UpdateRowSource.Both:
              case UpdateRowSource.None:
              case UpdateRowSource.OutputParameters:
                 m_updatedRowSource = value ;
                 break ;
              default:
                 throw CEM.CreateExceptionByType(typeof(ArgumentException));
            }
        }
    }

    internal int RowSetSize
    {
        get
        {
            checkDisposed () ;

            return m_rowsetSize ;
        }

        set
        {
            checkDisposed () ;

            m_rowsetSize = value ;
        }
    }

    internal int ArrayBindCount
    {
        get 
        { 
            checkDisposed () ;
            return m_arrayBindCount; 
        }
        set 
        { 
            checkDisposed () ;
            if (value < 0) 
                throw CEM.CreateExceptionByType(typeof(ArgumentOutOfRangeException));
            m_arrayBindCount = value; 
        }
    }

    internal void Cancel ()
    {
        int ticks = 0;
        if (CommonTrace.EnableTrace > 0)
            ticks = CommonTrace.writeEnter("Command::Cancel", this);
        checkDisposed () ;
        checkConnection () ;

        // Cancel takes no lock on the connection, so it can be called from another thread while an
        // execution holds that lock; it also skips the transaction and reader checks.
        doCancel () ;
        if (CommonTrace.EnableTrace > 0)
            CommonTrace.writeExit("Command::Cancel", this, null, ticks);
    }

    internal int ExecuteNonQuery ()
    {
        int ticks = 0;
        if (CommonTrace.EnableTrace > 0)
        {
            ticks = CommonTrace.writeEnter("Command::ExecuteNonQuery", this);
            CommonTrace.writeCommand(this);
        }

        int rc = 0;

        try
        {
            checkDisposed () ;
            checkConnection () ;
            checkTransaction () ;
            checkReaderOpen () ;

            // Unlike the reader and scalar paths there is no checkArrayBinding here, because this
            // path accepts array binding.
            checkCommandText () ;

            lock (m_connectionImpl)
            {
                // With array binding but no emulation, doExecuteNonQuery receives the whole
                // array-bound call.
                if (m_arrayBindCount > 0 && m_useBatchEmulation)
                    rc = batchExecuteForArrayBinding();
                else
                    rc = doExecuteNonQuery () ;
            }
        }
        catch
        {
            incrementFailedCommandCounter () ;
            throw ;
        }
        if (CommonTrace.EnableTrace > 0)
            CommonTrace.writeExit("Command::ExecuteNonQuery", this, rc, ticks);

        return rc;
    }

    internal object ExecuteScalar ()
    {
        int ticks = 0;
        if (CommonTrace.EnableTrace > 0)
        {
            ticks = CommonTrace.writeEnter("Command::ExecuteScalar", this);
            CommonTrace.writeCommand(this);
        }

        object rc;

        try
        {
            checkDisposed () ;
            checkConnection () ;
            checkTransaction () ;
            checkReaderOpen () ;
            checkCommandText () ;
            checkArrayBinding () ;

            lock (m_connectionImpl)
            {
                rc = doExecuteScalar () ;
            }
        }
        catch
        {
            incrementFailedCommandCounter () ;
            throw ;
        }
        if (CommonTrace.EnableTrace > 0)
            CommonTrace.writeExit("Command::ExecuteScalar", this, rc, ticks);

        return rc;
    }

    internal void Prepare ()
    {
        int ticks = 0;
        if (CommonTrace.EnableTrace > 0)
        {
            ticks = CommonTrace.writeEnter("Command::Prepare", this);
            CommonTrace.writeCommand(this);
        }

        // Prepare checks the transaction but not text, open readers or array binding, and since it
        // has no catch its failures are not counted.
        checkDisposed () ;
        checkConnection () ;
        checkTransaction () ;

        lock (m_connectionImpl)
        {
            doPrepare () ;
        }
        if (CommonTrace.EnableTrace > 0)
            CommonTrace.writeExit("Command::Prepare", this, null, ticks);
    }

    internal CommonCommandImpl Clone ()
    {
        int ticks = 0;
        if (CommonTrace.EnableTrace > 0)
        {
            ticks = CommonTrace.writeEnter("Command::Clone", this);
            CommonTrace.writeCommand(this);
        }

        checkDisposed () ;

        // doClone builds the new instance, whose constructor already created an empty parameter
        // collection, and the base state is then copied over it; connection and transaction are
        // shared references, and ArrayBindCount and m_useBatchEmulation stay as doClone left them.
        CommonCommandImpl newCommand = doClone () ;
        newCommand.m_commandTimeout = m_commandTimeout ;
        newCommand.m_commandType = m_commandType ;
        newCommand.m_connectionImpl = m_connectionImpl ;
        newCommand.m_rowsetSize = m_rowsetSize ;
        newCommand.m_commandText = m_commandText;
        newCommand.m_transactionImpl = m_transactionImpl ;
        newCommand.m_updatedRowSource = m_updatedRowSource ;

        // Every parameter must implement ICloneable, or the foreach cast throws
        // InvalidCastException; clones are added in the original order.
        foreach (ICloneable parameter in m_parameters)
            newCommand.m_parameters.Add (parameter.Clone ()) ;

        if (CommonTrace.EnableTrace > 0)
            CommonTrace.writeExit("Command::Clone", this, newCommand, ticks);

        return newCommand ;
    }

    internal void Dispose ()
    {
        // A second call does nothing.
        if (m_disposed)
            return ;

        m_connectionImpl = null ;
        m_transactionImpl = null ;
        m_parameters = null ;
        // After this, members that call checkDisposed throw, while ConnectionImpl, TransactionImpl
        // and Parameters still answer and Parameters returns null.
        m_commandText = null ;

        m_disposed = true ;
    }

    internal CommonTransactionImpl TransactionImpl 
    { 
        get { return m_transactionImpl; } 
        set { m_transactionImpl = value; } 
    }

    protected void checkDisposed ()
    {
        if (m_disposed)
            throw CEM.createDisposedException (ToString ()) ;
    }

    protected void checkConnection ()
    {
        if (m_connectionImpl == null ||
            m_connectionImpl.State != ConnectionState.Open)
            throw CEM.create(CEMR.BAD_CONNECTION);
    }

    /// <summary>
    /// Relies on checkConnection having run first, since it reads m_connectionImpl.TransactionImpl
    /// without a null test.
    /// </summary>
    protected void checkTransaction ()
    {
        // If the connection holds a transaction object, the command must have one as well.
        if (m_transactionImpl == null &&
            m_connectionImpl.TransactionImpl != null)
            throw CEM.create(CEMR.TRANSACTION_REQUIRED);

        // A command transaction bound to a different connection is refused; one whose
        // ConnectionImpl is null passes this check.
        if (m_transactionImpl != null && 
            m_transactionImpl.ConnectionImpl != null &&
            m_transactionImpl.ConnectionImpl != m_connectionImpl)
           throw CEM.create(CEMR.TRANSACTION_CONNECTION_MISMATCH);
    }

    protected void checkReaderOpen ()
    {
        // Only one reader at a time: a non-null OpenReader blocks every execute path.
        if (m_openReader != null)
            throw CEM.create(CEMR.READER_OPEN);
    }

    protected void checkCommandText ()
    {
        if (m_commandText == null || m_commandText.Length == 0)
            throw CEM.create(CEMR.CMDTXT_NOT_INITIALIZED);
    }

    protected void checkArrayBinding ()
    {
        if (ArrayBindCount > 0)
            throw CEM.create(CEMR.CANNOT_USE_ARRAY_BINDING);
    }

    private void incrementFailedCommandCounter ()
    {
        // Nothing is counted when no connection is attached, as for a command that failed
        // checkConnection for that reason.
        if (m_connectionImpl != null)
            CCM.incrementCounter (5) ;
    }

    internal CommonDataReaderImpl OpenReader { get { return m_openReader; } set {m_openReader = value; } }

    private CommonDataReaderImpl m_openReader = null ;

    protected CommonConnectionImpl m_connectionImpl;
    protected CommonTransactionImpl m_transactionImpl;

    protected UpdateRowSource m_updatedRowSource;
    protected IDataParameterCollection m_parameters;

    protected CommandType m_commandType;

    /// <summary>
    /// Override in derived classes to determine whether the specified
    /// parameter was successfully defined.
    /// </summary>
    /// <param name="par">The parameter.</param>
    /// <param name="index">The index of the row of a parameter array, starting at 0.</param>
    protected virtual bool getParameterStatus(IDataParameter par, int index) { return true; }

    /// <summary>
    /// Called once per array row by batchExecuteForArrayBinding with the outcome of that row; the
    /// base does nothing.
    /// </summary>
    protected virtual void setRowStatus(int iRow, bool isOK) { }

    protected int batchExecuteForArrayBinding()
    {
        int rc = 0;
        Exception firstException = null;
        // A separate provider command on the underlying connection runs each row, with text, type,
        // timeout and transaction copied from this one.
        IDbConnection connection = m_connectionImpl.Connection;
        IDbCommand command = connection.CreateCommand();
        command.CommandText = this.CommandText;
        command.CommandType = this.CommandType;
        command.CommandTimeout  = this.CommandTimeout;
        if (m_transactionImpl != null)
            command.Transaction = m_transactionImpl.DbTransaction;
        IDataParameterCollection paramsCollection = command.Parameters;
        // Parameters are cloned so the originals keep their array values; the clones are matched
        // to the originals by position.
        foreach (ICloneable param in this.m_parameters)
            paramsCollection.Add(param.Clone());
        for (int iRow = 0; iRow < m_arrayBindCount; iRow++)
        {
            for(int i = 0; i < paramsCollection.Count; i++)
            {
                IDataParameter p = (IDataParameter)paramsCollection[i] ;
                IDataParameter orig = (IDataParameter) m_parameters[i] ;

                // Each original Value must be an IList with at least ArrayBindCount elements; a
                // failure here is outside the per-row try and ends the loop at once.
                p.Value = ((IList)orig.Value)[iRow] ;

                // A parameter the subclass reports as not defined for this row is sent as DBNull.
                if (!getParameterStatus(orig, iRow))
                    p.Value = DBNull.Value;
            }

            try
            {
                int iret = command.ExecuteNonQuery();
                this.setRowStatus(iRow, true);
                // A result of -1, which ADO.NET commands return when no row count applies, is not
                // added to the total.
                if (iret != -1)
                    rc += iret;
            }
            catch (Exception e)
            {
                // A failing row is marked and remembered, and the remaining rows still execute.
                this.setRowStatus(iRow, false);
                if (firstException == null)
                    firstException = e;
            }
        }

        // Only the first failure is thrown, after every row has run, so the affected-row total is
        // lost; with no error and rows returning 1, -1 and 2 the result is 3.
        if (firstException != null)
            throw firstException;

        return rc;
    }
}
#endregion CommonCommandImpl class
}
