/*
 * Copies rows from a data reader, a DataRow array or a DataTable into an Oracle table by running a
 * parameterized INSERT with array binding, one chunk of rows at a time. Each public WriteToServer
 * overload first calls PrepareExecute to check and open the connection. It then wraps its input in
 * a DataSourceBase and calls writeToServer while holding a lock on the connection's session.
 * writeToServer can first delete all destination rows, then reads the destination column metadata
 * and hands the rows to an ArrayBindWriter. The writer maps source fields to destination columns,
 * builds the INSERT text and its parameters, then fills value arrays chunk by chunk and executes
 * them, reading batch size, notify interval and timeout from the owning OracleBulkCopy.
 */
namespace JalroNia.Oracle
{
    using System;
    using System.Data;
    using System.Text;
    using System.Transactions;

    using MiviTra.Common;
    using Database.Common;
    using JalroNia.Oracle.Wire;

    /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy"]/*' />
    public sealed partial class OracleBulkCopy : IDisposable
    {
        internal const string RevisionString = "$Revision:   1.14.1.0  $";

        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleRowsCopied"]/*' />
        public event OracleRowsCopiedEventHandler OracleRowsCopied
        {
            // The event is backed by the private delegate field below, which notifyAbort reads
            // when a notification is due.
            add { oracleRowsCopiedEventHandler += value; }
            remove { oracleRowsCopiedEventHandler -= value; }
        }

        /// <summary>
        /// Either supplied by the caller or created from a connection string; Finish sets it to
        /// null, after which PrepareExecute throws on any further write.
        /// </summary>
        private OracleConnection oracleConnection;
        private OracleBulkCopyColumnMappingCollection oracleBulkCopyColumnMappingCollection;
        private OracleBulkCopyOptions oracleBulkCopyOptions;
        /// <summary>
        /// Zero means no batch limit: calcBatch then sizes chunks from the packet buffer alone, and
        /// writeRecords keeps going until the source is empty, so an internal transaction spans the
        /// whole copy.
        /// </summary>
        private int iBatchSize;
        /// <summary>
        /// Set only when UseInternalTransaction is off; passed to the command that runs the DELETE
        /// and the INSERTs.
        /// </summary>
        private OracleTransaction oracleTransaction;
        private string sDestinationTableName;
        private int iNotifyAfter;
        /// <summary>
        /// True only when this object built the connection itself; it then opens it in
        /// PrepareExecute and disposes it in Finish, while a caller's connection is left as it is.
        /// </summary>
        private bool bOpenedConnection;
        private OracleRowsCopiedEventHandler oracleRowsCopiedEventHandler;
        /// <summary>
        /// Seconds, applied to the DELETE and to every INSERT execution; the metadata query runs
        /// with a cursor timeout of zero instead.
        /// </summary>
        private int iBulkCopyTimeout = 60;


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy1"]/*' />
        public OracleBulkCopy(
            OracleConnection connection)
        {
            // Stores the caller's connection without opening it; whether it is open is not checked
            // here.
            if (connection == null)
                throw ExceptionFactory.CreateArgumentNullWithMessage("connection");
            this.oracleConnection = connection;
            oracleBulkCopyColumnMappingCollection = new OracleBulkCopyColumnMappingCollection();
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy2"]/*' />
        public OracleBulkCopy(
            string connectionString)
        {
            if (connectionString == null)
                throw ExceptionFactory.CreateArgumentNullWithMessage("connectionString");
            this.oracleConnection = new OracleConnection(connectionString);
            // Marks the connection as owned, so it is opened on the first write and disposed on
            // Close or Dispose.
            bOpenedConnection = true;
            oracleBulkCopyColumnMappingCollection = new OracleBulkCopyColumnMappingCollection();
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.OracleBulkCopy3"]/*' />
        public OracleBulkCopy(
            string connectionString,
            OracleBulkCopyOptions copyOptions)
            : this(connectionString)
        {
            // The options are stored after the chained constructor has created the connection;
            // UseTruncate and UseInternalTransaction read them from here on.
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
            // UseInternalTransaction is computed from the options just stored, so this check must
            // follow that assignment; asking for internal transactions while also passing an
            // outside one throws.
            if (externalTransaction != null &&
                this.UseInternalTransaction )
                throw ExceptionFactory.CreateBulkCopyConflictingTransaction();
            // With internal transactions the field stays null, and ArrayBindWriter begins a
            // transaction for each batch instead.
            if (!this.UseInternalTransaction )
                this.oracleTransaction = externalTransaction;
        }
        

        /// <summary>
        /// Used by both Close and Dispose. It disposes only a connection this object created and
        /// found open, then drops the reference either way, so later writes fail in PrepareExecute.
        /// A second call finds the field null and does nothing.
        /// </summary>
        private void Finish(
            bool disposing)
        {
            if (disposing)
            {
                if (oracleConnection != null)
                {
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
            // traceId stays zero when tracing is off, which is how the finally block knows whether
            // to write the exit record.
            int traceId = 0;
            if (CommonTrace.EnableTrace > 0)
                traceId = CommonTrace.writeEnter("BulkCopy::WriteToServer", this, new object[] { reader });

            try
            {
                // The null check sits inside the try, so the finally block still resets
                // WritingToServer and closes the trace record.
                if (reader == null)
                    throw ExceptionFactory.CreateArgumentNullWithMessage("reader");

                PrepareExecute();

                // The reader's column kind is detected once and handed to DataReaderSource.
                CommonColumnCode schema = DataUtilities.DetectReaderKind(reader);

                // Set for the duration of the copy and reset in the finally block whatever the
                // outcome.
                oracleBulkCopyColumnMappingCollection.WritingToServer = true;

                // Use a source class over the reader so writeToServer handles the copy
                DataSourceBase dataSrc = new DataReaderSource(reader, schema);

                // Lock here to prevent background cleanup
                OracleSession session = oracleConnection.Session;
                // All database work of the copy runs inside this lock on the session object,
                // including the metadata query, the optional DELETE and every INSERT.
                lock (session)
                {
                    writeToServer(dataSrc);
                }
            }
            finally
            {
                oracleBulkCopyColumnMappingCollection.WritingToServer = false;
                if (traceId != 0)
                    CommonTrace.writeExit("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer1"]/*' />
        public void WriteToServer(DataRow[] rows)
        {
            int traceId = 0;
            if (CommonTrace.EnableTrace > 0)
                traceId = CommonTrace.writeEnter("BulkCopy::WriteToServer", this, rows);

            try
            {
                if (rows == null)
                    throw ExceptionFactory.CreateArgumentNullWithMessage("rows");

                // An empty array returns without opening the connection or touching the
                // destination, so even the DELETE of the Truncate option does not run.
                if (rows.Length > 0)
                {
                    PrepareExecute();

                    oracleBulkCopyColumnMappingCollection.WritingToServer = true;

                    // Use a source class over the DataRow[] so writeToServer handles the copy
                    DataSourceBase src = new DataRowArraySource(rows);

                    // Lock here to prevent background cleanup
                    OracleSession session = oracleConnection.Session;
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
                    CommonTrace.writeExit("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer2"]/*' />
        public void WriteToServer(DataTable table)
        {
            // Passes a zero row state, leaving it to DataTableRowSource to decide which rows of
            // the table it yields.
            this.WriteToServer(table, (DataRowState)0);
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.WriteToServer3"]/*' />
        public void WriteToServer(
            DataTable table,
            DataRowState rowState)
        {
            int traceId = 0;
            if (CommonTrace.EnableTrace > 0)
                traceId = CommonTrace.writeEnter("BulkCopy::WriteToServer", this, new object[] { table });

            try
            {
                if (table == null)
                    throw ExceptionFactory.CreateArgumentNullWithMessage("table");

                // Unlike the DataRow[] overload, an empty table still goes through PrepareExecute
                // and writeToServer, so the Truncate option deletes the destination rows even when
                // nothing is copied.
                PrepareExecute();

                oracleBulkCopyColumnMappingCollection.WritingToServer = true;

                // Use a source class over the DataTable so writeToServer handles the copy
                DataSourceBase src = new DataTableRowSource(table, rowState);

                // Lock here to prevent background cleanup
                OracleSession session = oracleConnection.Session;
                lock (session)
                {
                    writeToServer(src);
                }
            }
            finally
            {
                oracleBulkCopyColumnMappingCollection.WritingToServer = false;
                if (traceId != 0)
                    CommonTrace.writeExit("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
            }
        }


        /// <include file='doc/OracleBulkCopy.uex' path='docs/doc[@for="OracleBulkCopy.BatchSize"]/*' />
        public int BatchSize
        {
            get { return iBatchSize; }
            set 
            { 
                // Zero is allowed and means no batch limit; only negative values throw.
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
                // Zero passes this check and is handed unchanged to each command's CommandTimeout.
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
                // Null and empty names are rejected with different exceptions; the accepted text
                // is concatenated unquoted into the DELETE, SELECT and INSERT statements.
                if (value == null)
                    throw ExceptionFactory.CreateArgumentNullWithMessage("DestinationTableName");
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
                // Zero turns notification off, because writeRecords only counts down while
                // NotifyAfter is above zero.
                if (value < 0)
                    throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("NotifyAfter");
                iNotifyAfter = value; 
            }
        }


        /// <summary>
        /// Reads the handler into a local once, so an unsubscribe during the call does not affect
        /// this notification, and returns the Abort flag the handler set. With no subscribers it
        /// returns false. An exception thrown by a handler propagates to writeRecords, which
        /// decides how to treat it.
        /// </summary>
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
        

        /// <summary>
        /// The order matters: the DELETE runs before the first Read, so a truncating copy of an
        /// empty reader still empties the table. The first Read positions the source on its first
        /// row, which writeRecords consumes before reading again.
        /// </summary>
        private void writeToServer(
            DataSourceBase dataSrc)
        {
            // The session offers only the standard load: the direct-path load protocol has no
            // format in this build (OracleBulkCopy.DirectPathWriter.cs is left out), so every copy
            // is written as array-bound INSERTs.
            OracleSession session = oracleConnection.Session;

            // Establish a local execution context
            OracleCommand ec = new OracleCommand(null, oracleConnection, oracleTransaction);

            try
            {
                // If truncating, do it first
                if (UseTruncate)
                    Truncate(ec);

                // An empty source ends the copy here, before the metadata query, and no writer is
                // created.
                if (!dataSrc.Read())
                    return;     // nothing to copy

                OracleColumnCollection desTable = GetDestinationTable(sDestinationTableName, "*");

                // The writer reuses this one command for every INSERT and adds its parameters to
                // the command's own collection.
                RowWriter bcm = new ArrayBindWriter(this, ec, desTable);
                try
                {
                    bcm.WriteRows(dataSrc);
                }
                finally
                {
                    // Finish and CheckLicense run even if writing a row throws; the command is
                    // disposed after them in the outer finally block.
                    bcm.Finish();
                    dataSrc.CheckLicense();
                }
            }
            finally
            {
                ec.Dispose();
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


        /// <summary>
        /// Every bit of option must be set, not just one: with the options holding Truncate alone,
        /// UseOpt(Truncate | UseInternalTransaction) is false.
        /// </summary>
        private bool UseOpt(
            OracleBulkCopyOptions option)
        {
            return ((oracleBulkCopyOptions & option) == option);
        }
        

        /// <summary>
        /// Runs before each copy. It fails once Finish has dropped the connection, opens a
        /// connection this object owns, and refuses a transaction whose connection is a different
        /// object, compared by reference.
        /// </summary>
        private void PrepareExecute()
        {
            if (oracleConnection == null)
                throw ExceptionFactory.CreateBadConnection();

            if (bOpenedConnection &&
                oracleConnection.State != ConnectionState.Open)
                oracleConnection.Open();

            if (oracleTransaction != null &&
                (object)oracleConnection != (object)oracleTransaction.Connection )
                throw ExceptionFactory.CreateTransactionConnectionMismatch();
        }
        

        /// <summary>
        /// Delegates to the two-argument overload with all columns selected. It turns the same four
        /// Oracle error numbers into an invalid-destination error and rethrows any other
        /// OracleException unchanged.
        /// </summary>
        private OracleColumnCollection GetDestinationTable( 
            OracleCommand execCtx )
        {
            OracleColumnCollection desTable = null;
            try
            {
                desTable = GetDestinationTable(sDestinationTableName, "*");
            }
            catch (OracleException oraEx)
            {
                switch (oraEx.Number)
                {
                    case 903:
                    case 911:
                    case 933:
                    case 942:
                        throw ExceptionFactory.CreateBulkCopyInvalidDestinationWithInner(sDestinationTableName, oraEx);
                    default:
                        throw;
                }
            }
            return desTable;
        }


        /// <summary>
        /// Runs "select colNames from table where 0=1". The condition is never true, so the query
        /// returns no rows, and only its column descriptions are gathered. The cursor comes from
        /// the session and is handed back in the finally block even when the query fails.
        /// </summary>
        private OracleColumnCollection GetDestinationTable(
            String desTableName,
            String colNames)
        {
            try
            {
                String completeSql = "select " + colNames + " from ";
                completeSql += desTableName + " where 0=1";

                OracleSession currSession = oracleConnection.Session;
                OracleCursor cursor = currSession.GetCursor();
                try
                {
                    // The cursor gets a timeout of zero rather than BulkCopyTimeout.
                    cursor.Timeout = 0;
                    cursor.ExecuteQuery(completeSql, null);
                    return cursor.GatherColumnInfo();
                }
                finally
                {
                    currSession.ReleaseCursor(cursor);
                }
            }
            catch (OracleException oraEx)
            {
                // Four specific Oracle error numbers become an invalid-destination error that
                // keeps the original as its inner exception; any other OracleException is rethrown
                // as it is.
                switch (oraEx.Number)
                {
                    case 903:
                    case 911:
                    case 933:
                    case 942:
                        throw ExceptionFactory.CreateBulkCopyInvalidDestinationWithInner(sDestinationTableName, oraEx);
                    default:
                        throw;
                }
            }
        }


        /// <summary>
        /// Removes every row with a DELETE FROM statement on the copy's command, so it runs in the
        /// stored transaction if one is set and with BulkCopyTimeout applied. It checks the option
        /// again, so a call without Truncate does nothing.
        /// </summary>
        private void Truncate(
            OracleCommand ec)
        {
            if ( UseTruncate )
            {
                string sqlStr = "DELETE FROM " + sDestinationTableName;
                try
                {
                    ec.CommandTimeout = BulkCopyTimeout;
                    ec.CommandText = sqlStr;
                    ec.ExecuteNonQuery();
                }
                catch (OracleException oraEx)
                {
                    switch (oraEx.Number)
                    {
                        case 903:
                        case 911:
                        case 933:
                        case 942:
                            throw ExceptionFactory.CreateBulkCopyInvalidDestinationWithInner(sDestinationTableName, oraEx);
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

            /// <summary>
            /// Shared by all writers: the owner gives access to the settings, the command is the
            /// one writeToServer created, and destinationTable holds the column metadata from the
            /// where 0=1 query.
            /// </summary>
            protected readonly OracleBulkCopy     owner;
            protected readonly OracleCommand command;
            protected readonly OracleSession session;
            protected readonly OracleColumnCollection destinationTable;

            /// <summary>
            /// Indexed by destination column; each entry is the source field ordinal feeding that
            /// column, or -1 when the column receives nothing.
            /// </summary>
            protected int[] columnOrdinals;
            /// <summary>
            /// Number of destination columns that receive a source field.
            /// </summary>
            protected int mappedCount;

            protected RowWriter(OracleBulkCopy bulkCopy,
					   OracleCommand execCtx,
				       OracleColumnCollection desTable)
            {
                this.owner = bulkCopy;
                this.session = bulkCopy.oracleConnection.Session;
                this.command = execCtx;
                this.destinationTable = desTable;
            }


            internal abstract void WriteRows(
                DataSourceBase dataSrc);


            /// <summary>
            /// Called from writeToServer's finally block after WriteRows; the base version does
            /// nothing.
            /// </summary>
            internal virtual void Finish()
            {
            }


            /// <summary>
            /// With explicit mappings, each mapping is resolved to a source ordinal and a
            /// destination index, checked for range and for a destination already taken, and
            /// recorded. Columns that no mapping names stay -1 and are left out of the INSERT.
            /// Without mappings, source field i feeds destination column i. Example: destination
            /// (A, B, C) with source "X" mapped to "C" and source ordinal 0 mapped to destination
            /// ordinal 0 yields [0, -1, ordinal of X].
            /// </summary>
            protected void MapColumns(DataSourceBase dataSrc)
            {
                columnOrdinals = new int[destinationTable.Count];

                // If any column mappings were specified, use those.
                // Otherwise use the order given of the destination columns
                if (this.owner.ColumnMappings.Count > 0)
                {
                    // Starts every slot at -1 so that both unmapped columns and duplicate targets
                    // can be detected.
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
                                des = destinationTable.IndexOf(columnMap.DestinationColumn);
                                break;
                            case ColumnMappingType.SrcByName:
                                //use source by name, destination ordinal to assign
                                src = dataSrc.GetOrdinal(columnMap.SourceColumn);
                                des = columnMap.DestinationOrdinal;
                                break;
                            case ColumnMappingType.DesByName:
                                // use source ordinal, destination name to assign
                                src = columnMap.SourceOrdinal;
                                des = destinationTable.IndexOf(columnMap.DestinationColumn);
                                break;
                            case ColumnMappingType.ByOrdinals:
                                src = columnMap.SourceOrdinal;
                                des = columnMap.DestinationOrdinal;
                                break;
                            // An unknown mapping type leaves both values at -1, so it fails the
                            // range check below.
                            default:
                                break;
                        }

                        // Any ordinal outside the source's fields or the destination's columns
                        // throws.
                        if (src < 0 || src >= dataSrc.FieldCount() ||
                            des < 0 || des >= destinationTable.Count)
                            throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();

                        // Two mappings to the same destination column throw the same error as an
                        // out-of-range mapping.
                        if (columnOrdinals[des] != -1)
                            throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();

                        columnOrdinals[des] = src;
                        mappedCount++;
                    }
                }
                else
                {
                    // Only the destination's column count is checked against the source; a source
                    // with more fields supplies its leading ones and the rest are ignored.
                    if (destinationTable.Count > dataSrc.FieldCount())
                        throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();

                    for (int s = 0; s < columnOrdinals.Length; s++)
                        columnOrdinals[s] = s;
                    mappedCount = columnOrdinals.Length;
                }
            }
        }


        /// <summary>
        /// Internal class describing a copy operation based on parameterized DML.
        /// </summary>
        internal class ArrayBindWriter : RowWriter
        {
            /// <summary>
            /// The command's own parameter collection; it holds one parameter per mapped
            /// destination column, in destination order.
            /// </summary>
            private OracleParameterCollection oracleParameterCollection;
            /// <summary>
            /// Stays false until the first doInsert attaches the value arrays and sets the INSERT
            /// text.
            /// </summary>
            private bool parametersBound;
            private string strInsert;
            private long rowsCopied;
            /// <summary>
            /// One array per parameter, each holding one chunk's worth of values for that column;
            /// allocated on the first chunk and reused afterwards.
            /// </summary>
            private object[][] values;
            /// <summary>
            /// Countdown of rows left until the next rows-copied notification, reset to NotifyAfter
            /// after each one.
            /// </summary>
            private int iNotifyAfter;

            internal ArrayBindWriter(OracleBulkCopy bulkCopy,
                OracleCommand ec,
                OracleColumnCollection desTable) : base(bulkCopy, ec, desTable)
            {
                // The executing command's own parameters carry the value arrays.
                oracleParameterCollection = ec.Parameters;
            }


            /// <summary>
            /// Sets up the mapping, the SQL and the parameters once, then calls writeRecords
            /// repeatedly. Each call copies one batch and returns whether the source still has
            /// rows. With UseInternalTransaction each batch gets its own transaction, committed
            /// only if writeRecords returns normally; if it throws, that transaction is disposed
            /// without a commit, while earlier batches stay committed.
            /// </summary>
            internal override void WriteRows(DataSourceBase dataSrc)
            {
                this.MapColumns(dataSrc);
                this.createInsertSQLStatement();
                this.createParameters();

                int iBatchSize = this.owner.BatchSize;
                // The chunk size is computed once, from the buffer size and BatchSize as they
                // stand at this moment.
                int iRowsPerBatch = calcBatch( iBatchSize );

                iNotifyAfter = this.owner.NotifyAfter;

                bool res;
                do
                {
                    OracleTransaction ot = null;
                    try
                    {
                        if (this.owner.UseInternalTransaction)
                        {
                            ot = owner.oracleConnection.BeginTransaction();
                            command.Transaction = ot;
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
                        // ot is non-null here only when the commit did not happen.
                        if (ot != null)
                            ot.Dispose();
                    }
                }
                while (res);
            }


            /// <summary>
            /// The source must already be on an unread row: each pass copies the current row and
            /// then calls Read. Rows are gathered into values in chunks of at most ibatchSize and
            /// sent with doInsert. The loop ends when the source runs out, a chunk comes back
            /// short, or batchSize rows have been sent. Example with batchSize 1000 and ibatchSize
            /// 327: three chunks of 327 leave remain at 19, and that short chunk of 19 ends the
            /// call, returning true.
            /// </summary>
            private bool writeRecords(DataSourceBase reader,
                int batchSize, int ibatchSize)
            {
                bool continueCopying = true;
                int rowsPerBatch = 0;

                int iRows = ibatchSize;
                while (iRows > 0)
                {
                    // Sized to ibatchSize on the first chunk; later chunks are never longer, so
                    // the arrays are reused across chunks and batches.
                    if (values == null)
                    {
                        values = new object[oracleParameterCollection.Count][];
                        for (int i = 0; i < oracleParameterCollection.Count; i++)
                            values[i] = new object[iRows];
                    }

                    int rows = 0;
                    while (rows < iRows)
                    {
                        // When the source has run out, the chunk is cut to the rows gathered so
                        // far.
                        if (!continueCopying)
                        {
                            iRows = rows;
                            break;
                        }

                        // get next 
                        int index = 0;
                        // Values go to parameters in destination-column order, skipping unmapped
                        // columns, which matches the order of the placeholders and of
                        // createParameters.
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
                            // The countdown runs only while NotifyAfter is positive. At zero the
                            // handler receives rowsCopied, which is never reset, so it is the
                            // running total for the whole copy across all batches.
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
                                    // Fatal exceptions propagate at once; any other exception from
                                    // the handler is kept and treated as a request to abort.
                                    if (!ExceptionFactory.IsNotFatal(e))
                                        throw;
                                    iSqlException = e;
                                    shouldAbort = true;
                                }
                                // The handler may have closed the connection or the source, so
                                // both are checked before copying continues.
                                if (owner.oracleConnection.State != ConnectionState.Open)
                                    throw ExceptionFactory.CreateBadConnection();
                                if (reader.IsClosed())
                                    throw ExceptionFactory.CreateInvalidOperation();

                                if (shouldAbort)
                                {
                                    // The rows already gathered in this chunk, including the
                                    // current one, are inserted before the abort exception is
                                    // thrown; with an internal transaction that batch is then left
                                    // uncommitted.
                                    doInsert(rows, values);
                                    throw ExceptionFactory.CreateBulkCopyAbortedWithInner(iSqlException);
                                }
                                else
                                    iNotifyAfter = owner.NotifyAfter;
                            }
                        }
                        // If NotifyAfter was lowered during the copy, the countdown is cut to the
                        // new value so the next notification does not come late.
                        if (iNotifyAfter > owner.NotifyAfter)
                            iNotifyAfter = owner.NotifyAfter;

                        // Advances the source; the result is acted on only at the top of the next
                        // pass or after the chunk has been sent.
                        continueCopying = reader.Read();
                    }

                    // rows is zero only when the source ran out exactly at a chunk boundary; then
                    // nothing is sent, and iRows, already set to zero above, ends the loop.
                    if ( rows != 0 )
                    {
                        doInsert(rows, values);
                        // A chunk shorter than ibatchSize means the source ended or the batch
                        // limit cut it, so the call ends.
                        if (rows < ibatchSize)
                            iRows = 0;      // we're done so break from outer loop
                        else 
                            if (batchSize == 0)
                                iRows = ibatchSize;
                            else
                            {
                                // rowsPerBatch counts only the rows of this call, so remain is
                                // what the current batch still allows; when it reaches zero the
                                // loop ends and WriteRows starts a new batch.
                                int remain = batchSize - rowsPerBatch;
                                iRows = Math.Min(ibatchSize, remain);
                            }
                    }
                }

                return continueCopying;
            }


            /// <summary>
            /// The argument is used only to decide whether a limit applies; the limit value itself
            /// is read from owner.BatchSize.
            /// </summary>
            private int calcBatch(int iBatchSize)
            {
                // The buffer size is the session's packet buffer size. For example, a 64 KB buffer with
                // 200-byte rows gives 327 rows, which is then capped by BatchSize and by 32767,
                // and is never less than 1.
                int maxBufferSize = session.PacketBufferSize;

                // calc row length
                int rowLength = destinationTable.FixedRowSize;  // calc default byte length
                // Avoids a division by zero when the destination reports no fixed row size.
                if (rowLength == 0)
                    rowLength = 1;      // possibility of no columns

                // so # of rows in the buffer
                int iRowsPerBuffer = maxBufferSize / rowLength;

                // take into account batch size if specified
                if (iBatchSize != 0)
                    iRowsPerBuffer = Math.Min(iRowsPerBuffer, owner.BatchSize);

                // ensure in array bounds and not zero
                iRowsPerBuffer = Math.Min(iRowsPerBuffer, 32767);
                // Guarantees at least one row per chunk when a single row is larger than the
                // buffer.
                if (iRowsPerBuffer == 0)
                    iRowsPerBuffer = 1;

                return iRowsPerBuffer;
            }


            /// <summary>
            /// Sends the first rows entries of every value array as one array-bound INSERT, so
            /// values must remain the same array object across calls. An InvalidCastException or
            /// OverflowException raised while binding or executing becomes a bulk-copy conversion
            /// error that keeps the original as its inner exception.
            /// </summary>
            private void doInsert(int rows, Object[][] values)
            {
                if (rows != 0)
                {
                    try
                    {
                        // Parameter binding is built on the first insert and only refreshed after
                        // that. values is the same array every time, so each chunk overwrites the
                        // previous data; the command binds its first rows as an array.
                        if (!parametersBound)
                        {
                            for (var i = 0; i < oracleParameterCollection.Count; i++)
                                oracleParameterCollection[i].Value = values[i];
                            command.CommandText = strInsert;
                            parametersBound = true;
                        }
                        // Tells the command how many leading entries of each array belong to this
                        // chunk, for example 19 on a short final chunk even though the arrays hold
                        // 327.
                        command.ArrayBindCount = rows;
                        command.CommandTimeout = owner.BulkCopyTimeout;
                        command.ExecuteNonQuery();
                    }
                    catch (InvalidCastException e)
                    {
                        throw ExceptionFactory.CreateBulkCopyConversionFailed(e);
                    }
                    catch (OverflowException e)
                    {
                        throw ExceptionFactory.CreateBulkCopyConversionFailed(e);
                    }
                }
            }


            /// <summary>
            /// Builds the INSERT from the mapped destination columns in destination order, quoting
            /// each column name but not the table name, with numbered placeholders in the same
            /// order. Example: table T with destination (A, B, C) and ordinals [2, -1, 0] gives
            /// INSERT INTO T ("A", "C") VALUES (:V0, :V1).
            /// </summary>
            private void createInsertSQLStatement()
            {
                // Build query
                StringBuilder selectListValue = new StringBuilder();
                selectListValue.Append("INSERT INTO ");
                selectListValue.Append(owner.DestinationTableName);
                selectListValue.Append(" (");
                int iPars = 0;
                // skip suppresses the separator before the first entry of each list.
                bool skip = true;
                for (int i = 0; i < columnOrdinals.Length; i++)
                    if (columnOrdinals[i] != -1)
                    {
                        iPars++;
                        if (!skip)
                            selectListValue.Append(", ");
                        selectListValue.Append("\"");
                        selectListValue.Append(destinationTable[i].ColumnName);
                        selectListValue.Append("\"");
                        skip = false;
                    }
                selectListValue.Append(") VALUES (");
                skip = true;
                for (int i = 0; i < iPars; i++)
                {
                    if (!skip)
                        selectListValue.Append(", ");
                    selectListValue.Append(":V");
                    selectListValue.Append( i.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                    skip = false;
                }
                selectListValue.Append(")");

                strInsert = selectListValue.ToString();
            }


            /// <summary>
            /// Adds one parameter per mapped destination column, in the same order as the
            /// placeholders. Each is named after its column and typed and sized from the column
            /// metadata; doInsert attaches the values later.
            /// </summary>
            private void createParameters()
            {
                // create a parameter for each column definition
                for (int j = 0; j < columnOrdinals.Length; j++)
                    if (columnOrdinals[j] != -1)
                    {
                        OracleColumn column = destinationTable[j];

                        oracleParameterCollection.Add(column.ColumnName, column.ProviderType,
                            column.ColumnSize);
                    }
            }
        }     // ArrayBindWriter class
    }
}
