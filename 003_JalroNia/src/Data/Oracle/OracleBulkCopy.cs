namespace JalroNia.Oracle
{
    using System;
    using System.Data;
    using System.Text;
    using System.Transactions;

    using MiviTra.Common;
    using Formula.Parser;
    using Data.Oracle.Wire;

    /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy"]/*' />
    public sealed class OracleBulkCopy : IDisposable
    {
        internal const string RevisionString = "$Revision:   1.14.1.0  $";

        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleRowsCopied"]/*' />
        public event OracleRowsCopiedEventHandler OracleRowsCopied
        {
            add { oracleRowsCopiedEventHandler += value; }
            remove { oracleRowsCopiedEventHandler -= value; }
        }

        private OracleConnection oracleConnection;
        private OracleBulkCopyColumnMappingCollection oracleBulkCopyColumnMappingCollection;
        private OracleBulkCopyOptions oracleBulkCopyOptions;
        private int iBatchSize;
        private OracleTransaction oracleTransaction;
        private string sDestinationTableName;
        private int iNotifyAfter;
        private bool bOpenedConnection;
        private OracleRowsCopiedEventHandler oracleRowsCopiedEventHandler;
        private int iBulkCopyTimeout = 60;


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy1"]/*' />
        public OracleBulkCopy(
            OracleConnection connection)
        {
            if (connection == null)
                throw ExceptionFactory.CreateArgumentNullForParam("connection");
            this.oracleConnection = connection;
            oracleBulkCopyColumnMappingCollection = new OracleBulkCopyColumnMappingCollection();
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy2"]/*' />
        public OracleBulkCopy(
            string connectionString)
        {
            if (connectionString == null)
                throw ExceptionFactory.CreateArgumentNullForParam("connectionString");
            this.oracleConnection = new OracleConnection(connectionString);
            bOpenedConnection = true;
            oracleBulkCopyColumnMappingCollection = new OracleBulkCopyColumnMappingCollection();
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy3"]/*' />
        public OracleBulkCopy(
            string connectionString,
            OracleBulkCopyOptions copyOptions)
            : this(connectionString)
        {
            this.oracleBulkCopyOptions = copyOptions;
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy4"]/*' />
        public OracleBulkCopy(
            OracleConnection connection,
            OracleBulkCopyOptions copyOptions,
            OracleTransaction externalTransaction )
            : this(connection)
        {
            this.oracleBulkCopyOptions = copyOptions;
            // An external transaction cannot be combined with UseInternalTransaction. When the
            // options do not ask for an internal transaction, the external one, which may be null,
            // is kept and checked against the connection at execute time.
            if (externalTransaction != null &&
                this.UseInternalTransaction )
                throw ExceptionFactory.CreateBulkCopyConflictingTxn();
            if (!this.UseInternalTransaction )
                this.oracleTransaction = externalTransaction;
        }
        

        private void Finish(
            bool disposing)
        {
            if (disposing)
            {
                if (oracleConnection != null)
                {
                    // Only a connection that this instance created from a connection string is
                    // disposed. A connection passed in by the caller stays open and belongs to the
                    // caller.
                    if (bOpenedConnection && 
                        oracleConnection.State == ConnectionState.Open)
                        oracleConnection.Dispose();
                    oracleConnection = null;
                }
            }
        }


        #region IDisposable Members

        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.IDisposable.Dispose"]/*' />
        void IDisposable.Dispose()
        {
            Finish( true );
        }

        #endregion

        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.Close"]/*' />
        public void Close()
        {
            Finish( true );
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer"]/*' />
        public void WriteToServer(IDataReader reader)
        {
            int traceId = 0;
            if (Tracer.TraceLevel > 0)
                traceId = Tracer.Enter("BulkCopy::WriteToServer", this, new object[] { reader });

            try
            {
                if (reader == null)
                    throw ExceptionFactory.CreateArgumentNullForParam("reader");

                PrepareExecute();

                ReaderSchema schema = SharedHelpers.GetReaderKind(reader);

                // This flag is raised only while a write is in progress and is always cleared in
                // finally, even when validation throws.
                oracleBulkCopyColumnMappingCollection.WritingToServer = true;

                // Use a source class over the reader so writeToServer handles the copy
                DataSourceBase dataSrc = new DataReaderSource(reader, schema);

                // Lock here to prevent background cleanup
                ConnectionContext session = oracleConnection.Session;
                // The session is locked for the whole copy so background cleanup cannot use it at
                // the same time.
                lock (session)
                {
                    writeToServer(dataSrc);
                }
            }
            finally
            {
                oracleBulkCopyColumnMappingCollection.WritingToServer = false;
                if (traceId != 0)
                    Tracer.Leave("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer1"]/*' />
        public void WriteToServer(DataRow[] rows)
        {
            int traceId = 0;
            if (Tracer.TraceLevel > 0)
                traceId = Tracer.Enter("BulkCopy::WriteToServer", this, rows);

            try
            {
                if (rows == null)
                    throw ExceptionFactory.CreateArgumentNullForParam("rows");

                // An empty array returns without opening the connection or truncating the table.
                if (rows.Length > 0)
                {
                    PrepareExecute();

                    oracleBulkCopyColumnMappingCollection.WritingToServer = true;

                    // Use a source class over the DataRow[] so writeToServer handles the copy
                    DataSourceBase src = new DataRowArraySource(rows);

                    // Lock here to prevent background cleanup
                    ConnectionContext session = oracleConnection.Session;
                    lock (session)
                    {
                        writeToServer(src);
                    }
                }
            }
            finally
            {
                oracleBulkCopyColumnMappingCollection.WritingToServer = false;
                if (traceId != 0)
                    Tracer.Leave("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer2"]/*' />
        public void WriteToServer(DataTable table)
        {
            // A row state of zero is passed on as the default filter for the table source.
            this.WriteToServer(table, (DataRowState)0);
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer3"]/*' />
        public void WriteToServer(
            DataTable table,
            DataRowState rowState)
        {
            int traceId = 0;
            if (Tracer.TraceLevel > 0)
                traceId = Tracer.Enter("BulkCopy::WriteToServer", this, new object[] { table });

            try
            {
                if (table == null)
                    throw ExceptionFactory.CreateArgumentNullForParam("table");

                PrepareExecute();

                oracleBulkCopyColumnMappingCollection.WritingToServer = true;

                // Use a source class over the DataTable so writeToServer handles the copy
                DataSourceBase src = new DataTableRowSource(table, rowState);

                // Lock here to prevent background cleanup
                ConnectionContext session = oracleConnection.Session;
                lock (session)
                {
                    writeToServer(src);
                }
            }
            finally
            {
                oracleBulkCopyColumnMappingCollection.WritingToServer = false;
                if (traceId != 0)
                    Tracer.Leave("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.BatchSize"]/*' />
        public int BatchSize
        {
            get { return iBatchSize; }
            set 
            { 
                if (value < 0)
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("BatchSize");
                iBatchSize = value; 
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.BulkCopyTimeout"]/*' />
        public int BulkCopyTimeout
        {
            get { return iBulkCopyTimeout; }
            set
            {
                if (value < 0)
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("BulkCopyTimeout");
                iBulkCopyTimeout = value;
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.ColumnMappings"]/*' />
        public OracleBulkCopyColumnMappingCollection ColumnMappings
        {
            get { return oracleBulkCopyColumnMappingCollection; }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.DestinationTableName"]/*' />
        public string DestinationTableName
        {
            get { return sDestinationTableName; }
            set 
            { 
                if (value == null)
                    throw ExceptionFactory.CreateArgumentNullForParam("DestinationTableName");
                if (value.Length == 0)
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("DestinationTableName");
                sDestinationTableName = value; 
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.NotifyAfter"]/*' />
        public int NotifyAfter
        {
            get { return iNotifyAfter; }
            set 
            { 
                if (value < 0)
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("NotifyAfter");
                iNotifyAfter = value; 
            }
        }


        private bool notifyAbort(
            long rowsCopied)
        {
            bool bAbort = false;
            OracleRowsCopiedEventHandler handler = oracleRowsCopiedEventHandler;
            if (handler != null)
            {
                OracleRowsCopiedEventArgs e = new OracleRowsCopiedEventArgs(rowsCopied);
                handler(this, e);
                bAbort = e.Abort;
            }
            return bAbort;
        }
        

        private void writeToServer(
            DataSourceBase dataSrc)
        {
            // First check the session and servers to see if we can use
            // the bulk copy, which isn't supported in all cases.
            ConnectionContext session = oracleConnection.Session;
            bool standardLoad = false;

            if ( session.GetProtocol().GetBulkLoadProtocol() == CommonBulkLoadProtocol.Standard )
                standardLoad = true;
            else
            {
                bool allowTriggers = true;
                // With an external transaction the direct path is not used. If the protocol allows
                // only that path, the copy fails.
                if (oracleTransaction != null)
                    allowTriggers = false;

                // NOTE option verification in constructor forbids UseInternalTransaction and externalTransaction 
                if (!allowTriggers)
                {
                    if (session.GetProtocol().GetBulkLoadProtocol() == CommonBulkLoadProtocol.Bulk)
                        throw ExceptionFactory.CreateNotSupported();
                    standardLoad = true;
                }
            }

            // Establish a local execution context
            CommandExecutor ec = new CommandExecutor(session);

            try
            {
                // If truncating, do it first
                if (UseTruncate)
                    Truncate(ec);

                // The truncate has already run, so an empty source still leaves the table emptied
                // when the Truncate option is set.
                if (!dataSrc.Read())
                    return;     // nothing to copy

                // This builds a "select * ... where 0=1" query, which returns the destination
                // column descriptions without fetching any rows.
                RowDescriptor desTable = GetDestinationTable(sDestinationTableName, "*");

                if (!standardLoad)
                {
                    bool externalOrBulk = true;
                    // The direct path is skipped for LONG columns on server versions below 920000.
                    // It is also skipped for CLOB columns on versions up to 1000000 when the
                    // client character set is multi-byte. If the protocol allows only the bulk
                    // path, this is an error rather than a fallback.
                    if (session.GetServerVersion() < 920000 && desTable.HasLongColumn())
                        externalOrBulk = false;
                    else if (session.GetServerVersion() <= 1000000 && session.GetClientCharSet().IsSingleByte == false)
                        foreach (ColumnDescriptor col in desTable.Columns)
                            if (col.GetDbType() == OracleDbType.Clob)
                            {
                                externalOrBulk = false;
                                break;
                            }// foreach
                    if (externalOrBulk == false)
                    {
                        if (session.GetProtocol().GetBulkLoadProtocol() == CommonBulkLoadProtocol.Bulk)
                            throw ExceptionFactory.CreateNotSupported();
                        standardLoad = true;
                    }// if (added condition for incompatibility)
                }
                RowWriter bcm;
                if (!standardLoad)
                    bcm = new DirectPathWriter(this, ec, desTable);
                else
                    bcm = new ArrayBindWriter(this, ec, desTable);
                try
                {
                    bcm.WriteRows(dataSrc);
                }
                finally
                {
                    bcm.Finish();
                    // This runs in the finally block so it happens even when writing fails.
                    dataSrc.CheckLicense();
                }
            }
            finally
            {
                ec.Finish();
            }
        }


        private bool UseTruncate
        {
            get { return UseOpt(OracleBulkCopyOptions.Truncate); }
        }


        private bool UseInternalTransaction
        {
            get { return UseOpt(OracleBulkCopyOptions.UseInternalTransaction); }
        }


        private bool UseOpt(
            OracleBulkCopyOptions option)
        {
            return ((oracleBulkCopyOptions & option) == option);
        }
        

        private void PrepareExecute()
        {
            if (oracleConnection == null)
                throw ExceptionFactory.CreateBadConnection();

            // A connection created from a connection string is opened on first use. A connection
            // passed in by the caller must already be open.
            if (bOpenedConnection &&
                oracleConnection.State != ConnectionState.Open)
                oracleConnection.Open();

            // Reference comparison: the transaction must belong to this exact connection object.
            if (oracleTransaction != null &&
                (object)oracleConnection != (object)oracleTransaction.Connection )
                throw ExceptionFactory.CreateTransactionConnectionMismatch();
        }
        

        private RowDescriptor GetDestinationTable( 
            CommandExecutor execCtx )
        {
            RowDescriptor desTable = null;
            try
            {
                desTable = execCtx.GetTable(sDestinationTableName);
            }
            catch (OracleException oraEx)
            {
                // Oracle errors 903, 911, 933 and 942 are reported as an invalid destination table
                // and keep the original error as the inner exception. All other errors are
                // rethrown unchanged.
                switch (oraEx.Number)
                {
                    case 903:
                    case 911:
                    case 933:
                    case 942:
                        throw ExceptionFactory.CreateBulkCopyInvalidDestTable(sDestinationTableName, oraEx);
                    default:
                        throw;
                }
            }
            return desTable;
        }


        private RowDescriptor GetDestinationTable(
            String desTableName,
            String colNames)
        {
            try
            {
                String completeSql = "select " + colNames + " from ";
                completeSql += desTableName + " where 0=1";

                ConnectionContext currSession = oracleConnection.Session;
                RequestChannel wireHandler = currSession.NewRequestChannel();
                SessionAttributeMessage oCommand = new SessionAttributeMessage(completeSql, currSession);

                wireHandler.Prepare(oCommand);
                wireHandler.SetTimeout(0);
                wireHandler.GetResultSetNeed().MaxRowsFetch = 0;
                wireHandler.Execute(oCommand, true);

                return oCommand.GetDescriptors();
            }
            catch (OracleException oraEx)
            {
                switch (oraEx.Number)
                {
                    case 903:
                    case 911:
                    case 933:
                    case 942:
                        throw ExceptionFactory.CreateBulkCopyInvalidDestTable(sDestinationTableName, oraEx);
                    default:
                        throw;
                }
            }
        }


        private void Truncate(
            CommandExecutor ec)
        {
            if ( UseTruncate )
            {
                // The table is emptied with DELETE rather than TRUNCATE TABLE, and it runs under
                // BulkCopyTimeout.
                string sqlStr = "DELETE FROM " + sDestinationTableName;
                try
                {
                    ec.SetCommandTimeout(BulkCopyTimeout);
                    ec.OpenViaCmd(sqlStr, null, null, CommandBehavior.Default, false, 0);
                }
                catch (OracleException oraEx)
                {
                    switch (oraEx.Number)
                    {
                        case 903:
                        case 911:
                        case 933:
                        case 942:
                            throw ExceptionFactory.CreateBulkCopyInvalidDestTable(sDestinationTableName, oraEx);
                        default:
                            throw;
                    }
                }
            }
        }


        /// <summary>
        /// RowWriter is a base class for the different ways of performing a bulk copy operation.
        /// </summary>
        internal abstract class RowWriter
        {

            protected readonly OracleBulkCopy     owner;
            protected readonly CommandExecutor command;
            protected readonly ConnectionContext session;
            protected readonly RowDescriptor destinationTable;

            protected int[] columnOrdinals;
            protected int mappedCount;

            protected RowWriter(OracleBulkCopy bulkCopy,
					   CommandExecutor execCtx,
				       RowDescriptor desTable)
            {
                this.owner = bulkCopy;
                this.session = bulkCopy.oracleConnection.Session;
                this.command = execCtx;
                this.destinationTable = desTable;
            }


            internal abstract void WriteRows(
                DataSourceBase dataSrc);


            internal virtual void Finish()
            {
            }


            protected void MapColumns(DataSourceBase dataSrc)
            {
                columnOrdinals = new int[destinationTable.GetColumnCount()];

                // If any column mappings were specified, use those.
                // Otherwise use the order given of the destination columns
                if (this.owner.ColumnMappings.Count > 0)
                {
                    // When mappings are given, -1 marks a destination column that gets no value.
                    // Those columns are left out of the insert or load.
                    for (int i = 0; i < columnOrdinals.Length; i++)
                        columnOrdinals[i] = -1;

                    foreach (OracleBulkCopyColumnMapping columnMap in this.owner.ColumnMappings)
                    {
                        int src = -1;
                        int des = -1;

                        switch (columnMap.MappingType)
                        {
                            case ColumnMappingType.ByNames:
                                // both by name
                                src = dataSrc.GetOrdinal(columnMap.SourceColumn);
                                des = destinationTable.GetColumnNumber(columnMap.DestinationColumn);
                                break;
                            case ColumnMappingType.SrcByName:
                                //use source by name, destination ordinal to assign
                                src = dataSrc.GetOrdinal(columnMap.SourceColumn);
                                des = columnMap.DestinationOrdinal;
                                break;
                            case ColumnMappingType.DesByName:
                                // use source ordinal, destination name to assign
                                src = columnMap.SourceOrdinal;
                                des = destinationTable.GetColumnNumber(columnMap.DestinationColumn);
                                break;
                            case ColumnMappingType.ByOrdinals:
                                src = columnMap.SourceOrdinal;
                                des = columnMap.DestinationOrdinal;
                                break;
                            default:
                                break;
                        }

                        if (src < 0 || src >= dataSrc.FieldCount() ||
                            des < 0 || des >= destinationTable.GetColumnCount())
                            throw ExceptionFactory.CreateBulkCopyUndefinedMapping();

                        // Two mappings that target the same destination column are rejected, so
                        // mappedCount equals the number of entries that are not -1.
                        if (columnOrdinals[des] != -1)
                            throw ExceptionFactory.CreateBulkCopyUndefinedMapping();

                        columnOrdinals[des] = src;
                        mappedCount++;
                    }
                }
                else
                {
                    // With no mappings, destination column i takes source field i, and the source
                    // must have at least as many fields as the destination. Extra source fields
                    // are ignored; for example, 3 destination columns and 5 fields copy fields 0
                    // to 2.
                    if (destinationTable.GetColumnCount() > dataSrc.FieldCount())
                        throw ExceptionFactory.CreateBulkCopyUndefinedMapping();

                    for (int s = 0; s < columnOrdinals.Length; s++)
                        columnOrdinals[s] = s;
                    mappedCount = columnOrdinals.Length;
                }
            }
        }


        /// <summary>
        /// Internal class describing a copy operation based on
        /// a protocol-level bulk copy.
        /// </summary>
        internal class DirectPathWriter : RowWriter
        {
            private const byte StatusCancel = 1;
            private const byte StatusEnd = 2;
            private const byte StatusContinue = 4;

            private RequestChannel wireHandler;
            private short loadSessionId;
            private BulkLoader putter;
            private int iNotifyAfter;
            private long rowsCopied;
            private bool bInBatch;
            private RowDescriptor clonedTable;
            private ColumnDescriptor[] dTList;
            private LoadStatement loadStatement;
            private DataSessionMessage dataMessage;
            private SessionFlagsMessage flagsMessage;

            private short BatchSize = 300;

            internal DirectPathWriter(OracleBulkCopy bulkCopy,
                                    CommandExecutor execCtx,
                                    RowDescriptor desTable) : base(bulkCopy, execCtx, desTable)
            {
                wireHandler = session.NewRequestChannel();
            }


            /// <summary>
            /// This override releases the loader.
            /// </summary>
            internal override void Finish()
            {
                if (putter != null) putter.Finish();
                base.Finish();
            }


            /// <summary>
            /// Called to copy records to the destination.
            /// </summary>
            /// <param name="dataSrc">the source for the records</param>
            internal override void WriteRows(DataSourceBase dataSrc)
            {
                TableNameParser nameParser = new TableNameParser(session);
                nameParser.Parse(owner.DestinationTableName);
                loadStatement = new LoadStatement(session, nameParser.PenultimatePart(), nameParser.LastPart());
                dataMessage = new DataSessionMessage();
                flagsMessage = new SessionFlagsMessage();

                MapColumns(dataSrc);

                // Get describes of the actual columns we are using
                dTList = new ColumnDescriptor[mappedCount];
                int k = 0;
                int indTransfer = -1;
                int ltTransfer = -1;
                int[] ind2Make = new int[mappedCount];
                int[] conv2Make = new int[mappedCount];
                int longCnt = 0;
                int[] convExtra = new int[mappedCount];
                // Destination columns are reordered for the direct path: plain columns first, then
                // BLOB/CLOB, then at most one LONG/LONG RAW last. If several LONG columns are
                // mapped, only the last one is kept, and dTList gets fewer entries than
                // mappedCount.
                for (int j = 0; j < columnOrdinals.Length; j++)
                    if (columnOrdinals[j] != -1)
                    {
                        ColumnDescriptor column = destinationTable.Columns[j];
                        if (column.GetDbType() == OracleDbType.Long ||
                            column.GetDbType() == OracleDbType.LongRaw)
                        {
                            ltTransfer = j;
                            indTransfer = columnOrdinals[j];
                        }
                        else if (column.GetDbType() == OracleDbType.Blob ||
                            column.GetDbType() == OracleDbType.Clob)
                        {
                            ind2Make[longCnt] = j;
                            conv2Make[longCnt] = columnOrdinals[j];
                            longCnt++;
                        }
                        else
                        {
                            dTList[k] = column;
                            convExtra[k] = columnOrdinals[j];
                            k++;
                        }
                    }

                for (int j = 0; j < longCnt; j++)
                {
                    dTList[k] = destinationTable.Columns[ind2Make[j]];
                    convExtra[k] = conv2Make[j];
                    k++;
                }

                if (ltTransfer != -1)
                {
                    dTList[k] = destinationTable.Columns[ltTransfer];
                    convExtra[k] = indTransfer;
                    k++;
                }
                // After this, columnOrdinals is indexed by position in dTList, not by destination
                // column number, and it maps each position to a source field.
                columnOrdinals = convExtra;

                int batchSize = owner.BatchSize;

                try
                {
                    this.setupFirstBatch();
                    this.bInBatch = true;

                    this.iNotifyAfter = owner.NotifyAfter;
                    putter = BulkLoader.Create(
                        session,
                        clonedTable,
                        dataSrc,
                        columnOrdinals,
                        batchSize,
                        BatchSize);

                    while ( true )
                    {
                        // After a batch is closed with StatusEnd, a new load session has to be
                        // prepared before more rows can be sent.
                        if ( !bInBatch )
                        {
                            setupFirstBatch();
                            this.bInBatch = true;
                        }

                        bool continueCopying = this.writeRecords(dataSrc, batchSize);

                        // A batch is closed with StatusEnd when the source is exhausted, when the
                        // loader is an ArrayLoader, or when the server changed the chunk size away
                        // from 300; otherwise it stays open with StatusContinue and the next pass
                        // reuses the same load session.
                        if ( !continueCopying || putter.GetType() == typeof(ArrayLoader) || ( this.BatchSize != 300 ) )
                        {
                            bInBatch = false;
                            endBatch(StatusEnd);
                        }
                        else
                            endBatch(StatusContinue);
                        if ( !continueCopying ) break;
                    }
                }
                catch (Exception e)
                {
                    // If a batch is still open when a recoverable error occurs, the load is
                    // cancelled on the server first. A further recoverable failure during the
                    // cancel is only logged, so the first exception is the one rethrown.
                    if ( ExceptionFactory.IsRecoverable( e ) )
                        if ( bInBatch )
                        {
                            try
                            {
                                endBatch(StatusCancel);
                            }
                            catch (Exception ee)
                            {
                                if (!ExceptionFactory.IsRecoverable(ee))
                                    throw;
                                Tracer.LogException(ee);
                            }
                        }
                    throw;
                }
            }


            private bool writeRecords(DataSourceBase reader, int batchSize)
            {
                bool continueCopying = true;
                int rowsPerBatch = 0;

                // A batch size of zero means no limit, so the whole source goes into one batch.
                if ( batchSize == 0 )
                    batchSize = int.MaxValue;

                // rowsPerBatch keeps counting across loader refills, so a batch may end a little
                // past batchSize. The check is made only after the inner loop drains the loader.
                while ( rowsPerBatch < batchSize && continueCopying )
                {
                    // write this batch and possibly continue
                    putter.PutMany();

                    while ( putter.More() && continueCopying == true )
                    {
                        try
                        {
                            putter.ConvertNext();
                        }
                        catch (InvalidCastException ex)
                        {
                            throw ExceptionFactory.CreateBulkCopyConversionFailed(ex);
                        }
                        catch (OverflowException ex)
                        {
                            throw ExceptionFactory.CreateBulkCopyConversionFailed(ex);
                        }
                        putter.PutNext();

                        rowsCopied++;
                        rowsPerBatch++;

                        if ( owner.NotifyAfter > 0 && iNotifyAfter > 0 )
                        {
                            iNotifyAfter--;
                            if ( iNotifyAfter == 0 )
                            {
                                // Notify the user that some number of rows has been copied, and stop if they want
                                Exception iSqlException = null;
                                bool shouldAbort;
                                try
                                {
                                    shouldAbort = this.owner.notifyAbort(this.rowsCopied);
                                }
                                catch (Exception e)
                                {
                                    // A recoverable exception from a handler is treated as a
                                    // request to abort, and it becomes the inner exception.
                                    // Non-recoverable ones propagate unchanged.
                                    if ( !ExceptionFactory.IsRecoverable(e) )
                                        throw;
                                    iSqlException = e;
                                    shouldAbort = true;
                                }
                                // The handler may have closed the connection or the reader, so
                                // both are checked before any more I/O.
                                if ( owner.oracleConnection.State != ConnectionState.Open )
                                    throw ExceptionFactory.CreateBadConnection();
                                if ( reader.IsClosed() )
                                    throw ExceptionFactory.CreateInvalidOperation();

                                if ( shouldAbort )
                                {
                                    // With an internal transaction the abort throws without
                                    // sending buffered rows. Otherwise the rows already converted
                                    // are sent and the batch is closed, so they stay loaded before
                                    // the abort exception is raised.
                                    if (owner.UseInternalTransaction)
                                        throw ExceptionFactory.CreateBulkCopyAbortedWithInner(iSqlException);
                                    // Rows converted since the last flush are still in the loader
                                    // and would be lost if the batch were ended without this send.
                                    sendData();
                                    bInBatch = false;
                                    endBatch(StatusEnd);
                                    throw ExceptionFactory.CreateBulkCopyAbortedWithInner(iSqlException);
                                }
                                else 
                                    iNotifyAfter = owner.NotifyAfter;
                            }
                        }
                        // This keeps the countdown within range if a handler lowers NotifyAfter
                        // during the copy.
                        if ( iNotifyAfter > owner.NotifyAfter ) iNotifyAfter = owner.NotifyAfter;

                        continueCopying = reader.Read();
                    }

                    // flush if appropriate
                    if ( putter.RecordCount() > 0 ) sendData();
                }

                return continueCopying;
            }


            private void setupFirstBatch()
            {
                // This request group stays open across data messages until endBatch is called with
                // any status other than StatusContinue.
                session.EnterRequestGroup(false);

                loadStatement.SetColumns(dTList);
                loadStatement.SetRowsPerChunk(BatchSize);

                wireHandler.Prepare(loadStatement);
                wireHandler.SetTimeout(owner.BulkCopyTimeout);
                wireHandler.Execute(loadStatement, true);

                // Gather any information that's needed for the following chunks
                clonedTable = loadStatement.GetRowDescriptor();
                loadSessionId = loadStatement.GetSessionId();
                // The server may return a different rows-per-chunk value than 300. Later data
                // messages use it, and the loop in WriteRows compares against 300 to decide
                // whether a batch can stay open.
                BatchSize = loadStatement.GetRowsPerChunk();
            }


            private void sendData()
            {
                dataMessage.set_SessionId(loadSessionId);
                dataMessage.set_DataSource(putter);
                dataMessage.set_Window(BatchSize);

                wireHandler.Prepare(dataMessage);
                wireHandler.SetTimeout(owner.BulkCopyTimeout);
                wireHandler.Execute(dataMessage, true);
            }


            private void endBatch(
                byte batchStatus)
            {
                // The load session id goes into the flags message so the server ends or cancels
                // the right load.
                flagsMessage.set_Timeout(loadSessionId);
                flagsMessage.set_Level(batchStatus);

                wireHandler.Prepare(flagsMessage);
                wireHandler.SetTimeout(owner.BulkCopyTimeout);
                wireHandler.Execute(flagsMessage, true);

                if (batchStatus != StatusContinue)
                    session.LeaveRequestGroup();
            }
        }       // DirectPathWriter class


        /// <summary>
        /// Internal class describing a copy operation based on parameterized DML.
        /// </summary>
        internal class ArrayBindWriter : RowWriter
        {
            private OracleParameterCollection oracleParameterCollection;
            private ParameterBatch parameters;
            private string strInsert;
            private SqlStatement insertParser;
            private long rowsCopied;
            private object[][] values;
            private int iNotifyAfter;

            internal ArrayBindWriter(OracleBulkCopy bulkCopy,
                CommandExecutor ec,
                RowDescriptor desTable) : base(bulkCopy, ec, desTable)
            {
                oracleParameterCollection = new OracleParameterCollection();
            }


            internal override void WriteRows(DataSourceBase dataSrc)
            {
                this.MapColumns(dataSrc);
                this.createInsertSQLStatement();
                this.createParameters();

                int iBatchSize = this.owner.BatchSize;
                int iRowsPerBatch = calcBatch( iBatchSize );

                iNotifyAfter = this.owner.NotifyAfter;

                bool res;
                do
                {
                    OracleTransaction ot = null;
                    try
                    {
                        // Each call to writeRecords runs in its own transaction when
                        // UseInternalTransaction is set, so only the current batch is rolled back
                        // on failure. Batches committed earlier stay.
                        if (this.owner.UseInternalTransaction)
                        {
                            ot = owner.oracleConnection.BeginTransaction();
                        }
                        res = writeRecords(dataSrc, iBatchSize, iRowsPerBatch);
                        if (ot != null)
                        {
                            ot.Commit();
                            ot = null;
                        }
                    }
                    finally
                    {
                        if (ot != null)
                            ot.Dispose();
                    }
                }
                while (res);
            }


            private bool writeRecords(DataSourceBase reader,
                int batchSize, int ibatchSize)
            {
                bool continueCopying = true;
                int rowsPerBatch = 0;

                int iRows = ibatchSize;
                while (iRows > 0)
                {
                    // The arrays are sized once from the first chunk and reused. Later chunks are
                    // never larger because iRows is at most ibatchSize.
                    if (values == null)
                    {
                        values = new object[oracleParameterCollection.Count][];
                        for (int i = 0; i < oracleParameterCollection.Count; i++)
                            values[i] = new object[iRows];
                    }

                    int rows = 0;
                    while (rows < iRows)
                    {
                        // When the source ends partway through a chunk, the chunk shrinks to the
                        // rows already filled and the loop exits.
                        if (!continueCopying)
                        {
                            iRows = rows;
                            break;
                        }

                        // get next 
                        int index = 0;
                        for (int j=0; j<columnOrdinals.Length; j++)
                        {
                            int k = columnOrdinals[j];
                            if( k != -1 )
                            {
                                values[index][rows] = reader.GetValue(k);
                                index++;
                            }
                        }

                        rows++;
                        rowsCopied++;
                        rowsPerBatch++;


						// Notify the user that some number of rows has been copied, and stop if they want
                        if (owner.NotifyAfter > 0 && iNotifyAfter > 0)
                        {
                            iNotifyAfter--;
                            if (iNotifyAfter == 0)
                            {
                                Exception iSqlException = null;
                                bool shouldAbort;
                                try
                                {
                                    shouldAbort = owner.notifyAbort(rowsCopied);
                                }
                                catch (Exception e)
                                {
                                    if (!ExceptionFactory.IsRecoverable(e))
                                        throw;
                                    iSqlException = e;
                                    shouldAbort = true;
                                }
                                if (owner.oracleConnection.State != ConnectionState.Open)
                                    throw ExceptionFactory.CreateBadConnection();
                                if (reader.IsClosed())
                                    throw ExceptionFactory.CreateInvalidOperation();

                                if (shouldAbort)
                                {
                                    // The rows filled in this chunk are inserted before the abort
                                    // is raised. With an internal transaction they are part of the
                                    // uncommitted batch.
                                    doInsert(rows, values);
                                    throw ExceptionFactory.CreateBulkCopyAbortedWithInner(iSqlException);
                                }
                                else
                                    iNotifyAfter = owner.NotifyAfter;
                            }
                        }
                        if (iNotifyAfter > owner.NotifyAfter)
                            iNotifyAfter = owner.NotifyAfter;

                        continueCopying = reader.Read();
                    }

                    if ( rows != 0 )
                    {
                        doInsert(rows, values);
                        // A short chunk means the source ran out. Otherwise the next chunk is
                        // sized so the rows do not exceed batchSize. For example, with batchSize
                        // 250 and 100 rows per chunk, the chunks are 100, 100 and 50, and then
                        // remain is 0, which ends this batch.
                        if (rows < ibatchSize)
                            iRows = 0;      // we're done so break from outer loop
                        else 
                            if (batchSize == 0)
                                iRows = ibatchSize;
                            else
                            {
                                int remain = batchSize - rowsPerBatch;
                                iRows = Math.Min(ibatchSize, remain);
                            }
                    }
                }

                return continueCopying;
            }


            private int calcBatch(int iBatchSize)
            {
                // The buffer size is GetProcs() times 1024 bytes. For example, a 64 KB buffer with
                // 200-byte rows gives 327 rows, which is then capped by BatchSize and by 32767,
                // and is never less than 1.
                int maxBufferSize = session.GetProtocol().GetProcs() * 1024;

                // calc row length
                int rowLength = destinationTable.GetStorageBytesNeededPerRow(null);  // calc default byte length
                if (rowLength == 0)
                    rowLength = 1;      // possibility of no columns

                // so # of rows in the buffer
                int iRowsPerBuffer = maxBufferSize / rowLength;

                // take into account batch size if specified
                if (iBatchSize != 0)
                    iRowsPerBuffer = Math.Min(iRowsPerBuffer, owner.BatchSize);

                // ensure in array bounds and not zero
                iRowsPerBuffer = Math.Min(iRowsPerBuffer, 32767);
                if (iRowsPerBuffer == 0)
                    iRowsPerBuffer = 1;

                return iRowsPerBuffer;
            }


            private void doInsert(int rows, Object[][] values)
            {
                if (rows != 0)
                {
                    try
                    {
                        // Parameter binding is built on the first insert and only refreshed after
                        // that. values is the same array every time, so each chunk overwrites the
                        // previous data.
                        if (parameters == null)
                        {
                            for (var i = 0; i < oracleParameterCollection.Count; i++)
                                oracleParameterCollection[i].Value = values[i];
                            parameters = oracleParameterCollection.GetParameters(session, oracleParameterCollection.Count,
                                insertParser, rows, owner.BulkCopyTimeout, false, false);
                        }
                        else
                            oracleParameterCollection.SetParameters(parameters, session, rows, owner.BulkCopyTimeout);
                    }
                    catch (InvalidCastException e)
                    {
                        throw ExceptionFactory.CreateBulkCopyConversionFailed(e);
                    }
                    catch (OverflowException e)
                    {
                        throw ExceptionFactory.CreateBulkCopyConversionFailed(e);
                    }

                    command.OpenViaCmd(strInsert, parameters, null, CommandBehavior.Default, false, 0);
                }
            }


            private void createInsertSQLStatement()
            {
                // Build query
                StringBuilder selectListValue = new StringBuilder();
                selectListValue.Append("INSERT INTO ");
                selectListValue.Append(owner.DestinationTableName);
                selectListValue.Append(" (");
                int iPars = 0;
                bool skip = true;
                for (int i = 0; i < columnOrdinals.Length; i++)
                    if (columnOrdinals[i] != -1)
                    {
                        iPars++;
                        if (!skip)
                            selectListValue.Append(", ");
                        // Column names are quoted so their case and any special characters are
                        // kept. The table name is inserted as given, without quoting.
                        selectListValue.Append("\"");
                        selectListValue.Append(destinationTable.GetColumn(i).GetName());
                        selectListValue.Append("\"");
                        skip = false;
                    }
                selectListValue.Append(") VALUES (");
                skip = true;
                for (int i = 0; i < iPars; i++)
                {
                    if (!skip)
                        selectListValue.Append(", ");
                    // The placeholders :V0, :V1 and so on follow the same order as the quoted
                    // columns and the parameters created in createParameters.
                    selectListValue.Append(":V");
                    selectListValue.Append( i.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                    skip = false;
                }
                selectListValue.Append(")");

                strInsert = selectListValue.ToString();

                // for use by GetParameters
                insertParser = new SqlStatement(strInsert, 4, '\"', false, session.GetSqlTraits(), SqlDialect.RemoveLiteralMarkers);
            }


            /// <summary>
            /// Parameters are added in destination column order, skipping unmapped columns, which
            /// matches the value arrays filled in writeRecords.
            /// </summary>
            private void createParameters()
            {
                // create a parameter for each column definition
                for (int j = 0; j < columnOrdinals.Length; j++)
                    if (columnOrdinals[j] != -1)
                    {
                        ColumnDescriptor column = destinationTable.GetColumn(j);

                        oracleParameterCollection.Add(column.GetName(), column.GetDbType(),
                            column.GetColumnSize());
                    }
            }
        }     // ArrayBindWriter class
    }
}
