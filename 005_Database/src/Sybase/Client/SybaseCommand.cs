/*
 * Holds what one database command needs before it runs: text, command type, timeout, parameters,
 * connection, transaction, array-binding counts and a statement-cache choice. Prepare checks, in
 * order, that the connection is not closed, that the transaction matches the connection (adopting
 * an ambient one first) and that no reader is open, then marks the command prepared. The prepared
 * flag, the cache choice and the session's room steer CreateTDSCommand's choice of request object,
 * and FinishPendingWork later ends whichever execution path is active. Session prefers a cloned
 * session over the connection's own. Clone builds a copy that points at the same connection and
 * transaction but clones every parameter.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Database.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
    [DefaultEvent("RecordsAffected")]
    public sealed partial class SybaseCommand: DbCommand, System.ICloneable
    {
        internal const string RevisionTag = "$Revision:   1.98.1.0  $";

        private string m_commandText;
        private int m_commandTimeout;
        /// <summary>
        /// Becomes true only through the CommandTimeout setter, so it records whether the 30-second
        /// default set by the constructor was overridden. The copy constructor carries it over.
        /// </summary>
        private bool m_userSetTimeout;
        private CommandType m_commandType;
        /// <summary>
        /// Stored inverted so that the default false means the command is visible in designers.
        /// </summary>
        private bool m_notVisibleInToolsWindows;
        private UpdateRowSource m_updatedRowSource;
        private SybaseTransaction m_tran;
        private SybaseConnection m_conn;
        private SybaseParameterCollection m_SybaseParameterCollection;
        /// <summary>
        /// Per-row outcome of array binding; stays null until SetArrayStatus first runs.
        /// </summary>
        private SybaseRowStatus[] m_statusArray;
        private int m_fetchArraySize;
        private bool m_bindByName;
        /// <summary>
        /// Array bind count; it fixes the length of the status array when that array is first
        /// created.
        /// </summary>
        private int m_paramCount;
        /// <summary>
        /// A weak reference, so the command does not keep its last reader alive; OpenReader treats
        /// a collected reader as no reader.
        /// </summary>
        private WeakReference m_dataReader;
        private JalroNia.Sybase.TdsSecurity.TdsConnection m_tdsRequest;
        internal TdsSession TdsOperation;
        private int m_fetchBufferSize;
        private QueryTemplate m_queryTemplate;
        /// <summary>
        /// Set only by Prepare. When true, CreateTDSCommand always takes the dynamic-command path
        /// and FinishPendingWork calls EndExecution instead of ending the raw request.
        /// </summary>
        private bool m_prepared;
        /// <summary>
        /// Chosen through StatementCacheBehavior and turned into a cursor kind by
        /// CreateExecutionMode.
        /// </summary>
        private SybaseStatementCacheBehavior m_pssHandleBehavior;
        private QueryExecution queryInfo;
        /// <summary>
        /// When non-null, Session returns this instead of the connection's session.
        /// </summary>
        private TdsConnection m_ClonedSession;
    
        /// <summary>
        /// Defaults: text command, empty text, 30-second timeout, UpdateRowSource.Both.
        /// Component-derived objects carry a finalizer, and suppressing it lets the command be
        /// collected without a finalization pass.
        /// </summary>
        public SybaseCommand()
        {
            m_commandType = CommandType.Text;
            m_commandText = string.Empty;
            m_commandTimeout = 30;
            m_userSetTimeout = false;
            m_updatedRowSource = UpdateRowSource.Both;
            GC.SuppressFinalize(this);
        }
    
        /// <summary>
        /// Chains to the default constructor first, so defaults exist before the setters run; a
        /// null text becomes an empty string.
        /// </summary>
        public SybaseCommand(string commandText): this()
        {
            CommandText = commandText;
        }
    
        public SybaseCommand(string commandText, SybaseConnection connection): this()
        {
            CommandText = commandText;
            Connection = connection;
        }
    
        public SybaseCommand(string commandText, SybaseConnection connection, SybaseTransaction transaction): this()
        {
            CommandText = commandText;
            Connection = connection;
            Transaction = transaction;
        }
    
        //copy constructor
        internal SybaseCommand(SybaseCommand from): this()
        {
            // from member variables
            m_commandText = from.m_commandText;
            // Plain fields are copied straight across, bypassing the setters, so no validation
            // runs and the user-set timeout flag is preserved as is.
            m_commandType = from.m_commandType;
            m_commandTimeout = from.m_commandTimeout;
            m_userSetTimeout = from.m_userSetTimeout;
            m_updatedRowSource = from.m_updatedRowSource;
            m_notVisibleInToolsWindows = from.m_notVisibleInToolsWindows;
            m_bindByName = from.m_bindByName;
            m_paramCount = from.m_paramCount;
            m_queryTemplate = from.m_queryTemplate;
            m_fetchArraySize = from.m_fetchArraySize;
            m_tdsRequest = from.m_tdsRequest;
            m_fetchBufferSize = from.m_fetchBufferSize;
            m_prepared = from.m_prepared;
            // The copy points at the same connection and transaction objects as the source.
            m_conn = from.m_conn;
            m_tran = from.m_tran;
            
            // The copy gets its own parameter collection only when the source has at least one
            // parameter; otherwise its collection stays null until Parameters is first read.
            SybaseParameterCollection from_paramColl = from.m_SybaseParameterCollection;
    
            // m_SybaseParameterCollection
            if (from_paramColl != null && from_paramColl.Count > 0)
            {
                System.Collections.IEnumerator eParams = from_paramColl.GetEnumerator();
                SybaseParameterCollection to_params = this.Parameters;
                while (eParams.MoveNext())
                {
                    // Each parameter must implement ICloneable or the cast throws. The clone is
                    // added through the Parameters getter, which creates the target collection on
                    // first use.
                    System.ICloneable p = (System.ICloneable)eParams.Current;
                    to_params.Add(p.Clone());
                }   
            } 
        }   
    
        [Browsable(false)]
        [DefaultValue(true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignOnly(true)]
        public override bool DesignTimeVisible
        {
            get
            {
                // Inverts the stored flag back.
                return !m_notVisibleInToolsWindows;
            }
            set
            {
                m_notVisibleInToolsWindows = !value;
                // Tells designers to re-read this command's properties after its visibility
                // changed.
                TypeDescriptor.Refresh(this);
            }
        }
    
        public override string CommandText
        {
            get
            {
                return m_commandText;
            }
            set
            {
                // Null is stored as an empty string, so length checks such as
                // CheckCommandTextLength never meet null.
                if (value == null)
                    m_commandText = string.Empty;
                else
                    m_commandText = value;
            }
        }
    
        public override int CommandTimeout
        {
            get
            {
                return m_commandTimeout;
            }
            set
            {
                // Negative values throw and leave the old timeout; zero is accepted.
                if (value < 0)
                    throw ExceptionFactory.CreateArgument();
                m_commandTimeout = value;
                m_userSetTimeout = true;
            }
        }
    
        public override CommandType CommandType
        {
            get
            {
                return m_commandType;
            }
            set
            {
                // Only Text, TableDirect and StoredProcedure are accepted; any other value throws
                // before the field changes.
                switch (value)
                {
                    case CommandType.Text:
                    case CommandType.TableDirect:
                    case CommandType.StoredProcedure:
                        break;
                    default:
                        throw ExceptionFactory.CreateInvalidCommandType(value);
                }
                m_commandType = value;
            }
        }
    
        public SybaseConnection Connection
        {
            get
            {
                return m_conn;
            }
            set
            {
                // No check is made here: the connection can be swapped at any time, including
                // while a reader is open.
                m_conn = value;
            }
        }
    
        public SybaseParameterCollection Parameters
        {
            get
            {
                // Created lazily; DbParameterCollection returns this same instance.
                if (m_SybaseParameterCollection == null)
                    m_SybaseParameterCollection = new SybaseParameterCollection();
                return m_SybaseParameterCollection;
            }
        }
    
        public bool BindByName
        {
            get
            {
                return m_bindByName;
            }
            set
            {
                m_bindByName = value;
            }
        }
    
        private CommonSslMode ParameterMode
        {
            get;
        }
    
        public int ArrayBindCount
        {
            get
            {
                return m_paramCount;
            }
            set
            {
                m_paramCount = value;
            }
        }
    
        public SybaseRowStatus[] ArrayBindStatus
        {
            get
            {
                // Null until SetArrayStatus creates it during array binding.
                return m_statusArray;
            }
        }
    
        public SybaseTransaction Transaction
        {
            get
            {
                return m_tran;
            }
            set
            {
                m_tran = value;
            }
        }
    
        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                return m_updatedRowSource;
            }
            set
            {
                // All four UpdateRowSource values are accepted; anything else, such as an
                // out-of-range cast integer, throws and keeps the old value.
                switch (value)
                {
                    case UpdateRowSource.None:
                    case UpdateRowSource.OutputParameters:
                    case UpdateRowSource.FirstReturnedRecord:
                    case UpdateRowSource.Both:
                        m_updatedRowSource = value;
                        break;
                    default:
                        throw ExceptionFactory.CreateInvalidUpdateRowSource(value);
                }
            }
        }
    
        public int RowSetSize
        {
            get
            {
                return m_fetchArraySize;
            }
            set
            {
                m_fetchArraySize = value;
            }
        }
    
        /// <summary>
        /// Write-only; the stored size is also carried over by the copy constructor.
        /// </summary>
        public int FetchBufferSize
        {
            set
            {
                m_fetchBufferSize = value;
            }
        }
    
        // public members
    
        public override void Cancel()
        {
            // The token from TraceEnter is obtained only while tracing is on and is handed back to
            // TraceExit so enter and exit pair up.
            int callToken = 0;
            if (TraceLogger.Level > 0)
                callToken = TraceLogger.TraceEnter("Command::Cancel", this);
            try
            {
                // The interrupt is sent only when there is an open connection and an active TDS
                // operation; in any other case Cancel does nothing.
                if (m_conn != null && m_conn.State == ConnectionState.Open)
                    if (TdsOperation != null) TdsOperation.Interrupt(true);
            }
            catch (Exception e)
            {
                // Errors from the interrupt are traced and not rethrown.
                TraceLogger.TraceError(e);
            }
            finally
            {
                if (TraceLogger.Level > 0)
                    TraceLogger.TraceExit("Command::Cancel", 0, callToken, this, null);
            }
        }
    
        public override void Prepare()
        {
            // Same trace pattern as Cancel, and the command itself is written to the trace.
            int callToken = 0;
            if (TraceLogger.Level > 0)
            {
                callToken = TraceLogger.TraceEnter("Command::Prepare", this);
                TraceLogger.WriteTrace("{0}", this);
            }
            try
            {
                // Operation should be allowed only when connection is open
                CheckConnectionOpen();
                // Check transactional state
                ValidateTransactionStatement();
                CheckReaderState();
    
                // Reached only when all three checks pass. No round trip happens here; the flag
                // only changes which request CreateTDSCommand builds later.
                m_prepared = true;
            }
            finally
            {
                if (TraceLogger.Level > 0)
                    TraceLogger.TraceExit("Command::Prepare", 0, callToken, this, null);
            }
        }
    
        public SybaseParameter CreateParameter()
        {
            // The new parameter is not added to Parameters; the caller must add it.
            return new SybaseParameter();
        }
    
        public SybaseDataReader ExecuteReader()
        {
            // Same as calling the behavior overload with CommandBehavior.Default.
            return ExecuteReader(CommandBehavior.Default);
        }
    
        // ICloneable
        #region ICloneable

        object ICloneable.Clone()
        {
            // Explicit interface implementation, so callers must cast to ICloneable. The copy
            // constructor does the work, and the clone is passed to TraceExit for the trace.
            SybaseCommand cmd = null;
            int callToken = 0;
            if (TraceLogger.Level > 0)
            {
                callToken = TraceLogger.TraceEnter("Command::Clone", this);
                TraceLogger.WriteTrace("{0}", this);
            }
            try
            {
                cmd = new SybaseCommand(this);
            }
            finally
            {
                if (TraceLogger.Level > 0)
                    TraceLogger.TraceExit("Command::Clone", 0, callToken, this, cmd);
            }
            return cmd;
        }

        #endregion
    
        // protected members
        protected override DbParameter CreateDbParameter()
        {
            return new SybaseParameter();
        }
    
        protected override DbConnection DbConnection
        {
            get
            {
                return m_conn;
            }
            set
            {
                // The cast throws InvalidCastException for a connection of another provider; null
                // passes through.
                m_conn = (SybaseConnection)value;
            }
        }
    
        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                // Shares the lazily created collection with Parameters.
                if (m_SybaseParameterCollection == null)
                    m_SybaseParameterCollection = new SybaseParameterCollection();
                return m_SybaseParameterCollection;
            }
        }
    
        protected override DbTransaction DbTransaction
        {
            get
            {
                return m_tran;
            }
            set
            {
                // As with DbConnection, a transaction from another provider fails the cast.
                m_tran = (SybaseTransaction)value;
            }
        }
    
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // Routes the base-class entry point to the typed ExecuteReader overload.
            return ExecuteReader(behavior);
        }
    
        // internal members
    
        internal TdsConnection ClonedSession
        {
            // A session attached to this command alone; while set, Session uses it.
            get
            {
                return m_ClonedSession;
            }
            set
            {
                m_ClonedSession = value;
            }
        }
    
        internal TdsConnection Session
        {
            get
            {
                // The cloned session wins. Without one, the connection's session is used, so a
                // command with neither a cloned session nor a connection fails here with a null
                // reference.
                if (ClonedSession != null)
                {
                    return ClonedSession;
                }
                return m_conn.Session;
            }
        }
    
        // If there is an open reader, then it returns it, otherwise null.
        internal SybaseDataReader OpenReader
        {
            get
            {
                // Returns null both when no reader was recorded and when the recorded reader has
                // already been collected.
                if ((m_dataReader != null) && (m_dataReader.IsAlive))
                {
                    return (SybaseDataReader)m_dataReader.Target;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Null clears the reference entirely, so a later get skips the IsAlive check.
                if (value == null)
                    m_dataReader = null;
                else
                    m_dataReader = new WeakReference(value);
            }
        }
    
        // private helpers
    
        private void CheckConnectionOpen()
        {
            // Only a missing connection or one in the Closed state is rejected; any other state
            // passes.
            if (m_conn == null || m_conn.State == ConnectionState.Closed)
                throw ExceptionFactory.CreateBadConnection();
        }
    
        private void ValidateTransactionStatement()
        {
            // An ambient transaction from the session's transaction service replaces whatever
            // transaction the command held.
            if (m_conn.Session.TransactionService != null && m_conn.Session.TransactionService.Current != null)
            {
                Transaction = m_conn.Session.TransactionService.Current;
            }
    
            if (m_tran == null)
            {
                // With no command transaction, the command is rejected whenever its connection has
                // one.
                if (m_conn.Transaction != null)
                    throw ExceptionFactory.CreateTransactionRequired();
            }
            else
            {
                // A transaction tied to a different connection is rejected; one whose Connection
                // is null passes.
                if (m_tran.Connection != null && m_tran.Connection != m_conn)
                    throw ExceptionFactory.CreateTransactionConnectionMismatch();
            }
        }
    
        private void CheckReaderState()
        {
            // A still-live reader from this command blocks the operation.
            if (OpenReader != null)
                throw ExceptionFactory.CreateReaderOpen();
        }
    
        private void CheckCommandTextLength()
        {
            if (CommandText.Length == 0)
                throw ExceptionFactory.CreateCommandTextNotInitialized();
        }
    
        // The bool is based on RPC maximum limits, and the amount of data.
        private static bool IsStringOrBytesTooBigForClient(int serverVersion, SybaseParameter param)
        {
            // Only servers reporting a version below 120000 are limited; from 120000 up this
            // always returns false.
            if (serverVersion < 120000) //  pre 12.0
            {
                if (param.Value is String)
                {
                    // The length counts characters, not encoded bytes: a 256-character string
                    // returns true, a 255-character one false.
                    int len = ((String)param.Value).Length;                    
                    if (len > 255) // 255 bytes
                    {
                        return true;
                    }
                }
                else if(param.Value is byte[])
                {
                    int len = ((byte[])param.Value).Length;
                        if (len > 255)
                    { 
                        return true;
                    }
                }
                else if((param.Value is System.IO.TextReader) ||
                        (param.Value is System.IO.Stream))
                {
                    return true;
                }
            }
            // Any other value type, and every value on newer servers, is accepted.
            return false;
        }
    
        /// <summary>
        /// Renders a value as a literal: strings and text readers become single-quoted with
        /// embedded quotes doubled, so a'b becomes 'a''b'. Byte arrays and streams become 0x
        /// followed by the converted bytes; everything else uses ToString, and a null value throws.
        /// </summary>
        private static string GetNativeStringRepresentation(object data_value)
        {
            char quote = '\'';
            
            if(data_value is String)
            {
                String svalue = (String)data_value;
                System.Text.StringBuilder strb = new System.Text.StringBuilder(svalue);
                int end = strb.Length;
                // Walks backwards so each inserted quote lands after the positions still to be
                // visited and never shifts them.
                for(int i = end - 1; i >= 0; i--)
                {
                    if(svalue[i] == quote)
                    {    
                        strb.Insert(i, quote);
                    }
                }
                strb.Insert(0, quote);
                strb.Append(quote);
                return strb.ToString();
            }
    
            if(data_value is byte[])
            {
                byte[] buffer = (byte[])data_value;
                return "0x" + MiviTra.Utility.UtilDataConversions.bytesToString(buffer, buffer.Length);
            }
    
            if(data_value is System.IO.TextReader)
            {
                System.IO.TextReader svalue = (System.IO.TextReader)data_value;
                int bytes;
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                char[] buffer = new char[256];
                // Reads the whole reader in 256-character chunks before quoting; the reader is
                // left consumed.
                while((bytes = svalue.Read(buffer, 0, buffer.Length)) != 0)
                {
                    strb.Append(buffer, 0, bytes);
                }
                int end = strb.Length;
                for(int i = end - 1; i >= 0; i--)
                {
                    if(strb[i] == quote)
                    {    
                        strb.Insert(i, quote);
                    }
                }
                strb.Insert(0, quote);
                strb.Append(quote);
                return strb.ToString();
            }
    
            if(data_value is System.IO.Stream)
            {
                System.IO.Stream svalue = (System.IO.Stream)data_value;
                int bytes;
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                byte[] buffer = new byte[256];
                bool first = true;
                while((bytes = svalue.Read(buffer,0, buffer.Length)) != 0)
                {
                    // The 0x prefix is written only once at least one byte has been read, so an
                    // empty stream gives an empty string rather than 0x.
                    if( first )
                    {
                        strb.Append("0x"); // hex representation
                        first = false;
                    }
                    strb.Append(MiviTra.Utility.UtilDataConversions.bytesToString(buffer, bytes));
                }
                return strb.ToString();
            }
            return data_value.ToString();
        }
    
        // For array binding: create the status array on first use and set the row's value.
        private void SetArrayStatus(int row, bool passed)
        {
            // The array's length is ArrayBindCount at the first call; a later change to
            // ArrayBindCount does not resize it. A row outside that length throws
            // IndexOutOfRangeException.
            if (ArrayBindStatus == null)
                m_statusArray = new SybaseRowStatus[ArrayBindCount];
    
            if (passed)
                m_statusArray[row] = SybaseRowStatus.OK;
            else
                m_statusArray[row] = SybaseRowStatus.Failed;
        }
    
        internal void DisposeOperation()
        {
            // Requires an active TDS operation; with none set this throws a null reference.
            TdsOperation.DrainReader();
        }
    
        public SybaseStatementCacheBehavior StatementCacheBehavior
        {
            get
            {
                return m_pssHandleBehavior;
            }
            set
            {
                // Only the three listed behaviors are accepted; others throw and keep the old
                // value.
                switch (value)
                {
                    case SybaseStatementCacheBehavior.Implicit:
                    case SybaseStatementCacheBehavior.Cache:
                    case SybaseStatementCacheBehavior.DoNotCache:
                        m_pssHandleBehavior = value;
                        break;
                    default:
                        throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("CommandCache");
                }
            }
        }
    
        // factory methods that determine which TdsSession to supply
    
        private TdsSession CreateDynamicCommand()
        {
            // First tries a request that analyzes the query against the template with the
            // command's parameters. If the analysis returns false, a plain TdsRequest is built
            // instead, and this method does not hand that fallback the parameter collection.
            TdsSession tdsCmd = new CancelRequest(m_tdsRequest);
            tdsCmd.Parameters = this.Parameters;
            if (!((CancelRequest)tdsCmd).AnalyzeQuery(this, m_queryTemplate))
                tdsCmd = new TdsRequest(m_tdsRequest);
            return tdsCmd;
        }
    
        private TdsSession CreateTDSCommand(bool cursorable, bool dynamicCursor)
        {
            // Order matters: cursorable wins over dynamic cursor, which wins over prepared. An
            // unprepared command uses the dynamic path only if the session wrapper has room for
            // its cache mode; otherwise it falls back to a plain TdsRequest.
            TdsSession tdsCmd;
            if (cursorable)
                tdsCmd = new TdsIdentifierRequest(m_tdsRequest);
            else if (dynamicCursor)
                tdsCmd = new TdsDynamicRequest(m_tdsRequest);
            else if (m_prepared)
                tdsCmd = this.CreateDynamicCommand();
            else if (this.Session.wrapper.HasRoomFor(this.CreateExecutionMode()))
                tdsCmd = this.CreateDynamicCommand();
            else
                tdsCmd = new TdsRequest(m_tdsRequest);
            return tdsCmd;
        }
    
        internal void FinishPendingWork()
        {
            // Query information, when present, takes priority. Without it, a prepared command ends
            // through EndExecution and an unprepared one ends the raw TDS request.
            if( queryInfo == null )
            {
                if(m_prepared)
                    EndExecution(true, false);
                else
                    TdsOperation.EndRequest();
            }
            else
                queryInfo.EndExecute();
        }
    
        private CommonCursorKind CreateExecutionMode()
        {
            // Parameters count only if the collection exists and is non-empty; a never-touched
            // Parameters property means no parameters.
            bool hasParameters = m_SybaseParameterCollection != null && m_SybaseParameterCollection.Count > 0;
            CommonCursorKind mode;
            // Cache with parameters gives Kind0 and without gives Kind1. Implicit gives Kind2 or
            // Kind3 the same way. DoNotCache and any other value give Kind5. For example, Cache
            // with two parameters yields Kind0.
            switch (m_pssHandleBehavior)
            {
                case SybaseStatementCacheBehavior.Cache:
                    mode = hasParameters ? CommonCursorKind.Kind0 : CommonCursorKind.Kind1;
                    break;
                case SybaseStatementCacheBehavior.Implicit:
                    mode = hasParameters ? CommonCursorKind.Kind2 : CommonCursorKind.Kind3;
                    break;
                default:
                    mode = CommonCursorKind.Kind5;
                    break;
            }
            return mode;
        }
    }
}
