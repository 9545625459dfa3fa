/*
 * Copies rows from an IDataReader, a DataRow array or a DataTable into one DB2 table. Each
 * WriteToServer overload checks its argument, then ValidateState opens an owned connection and
 * checks any external transaction. It wraps the input in a DataSourceBase stored in dataSource,
 * flags the mapping collection as in use, and calls CopyRows while holding a lock on the
 * connection's session. The nested writers derived from StatementWriter share per-batch counters:
 * AddRow puts one row into the current batch, and ExecuteBatch sends the batch, optionally inside
 * a per-batch transaction, and resets the counters. RaiseRowsCopied runs the notification handlers
 * and leaves the abort request and any handler exception in two fields for the copying code to
 * read.
 */
using System;
using System.Data;
using System.Text;
using Database.Common;
using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2 {
public sealed partial class DB2BulkCopy : IDisposable {
        internal const string RevisionTag = "$Revision:   1.11.4.1  $";

        /// <summary>
        /// Backing delegate for the DB2RowsCopied event; the add and remove accessors combine
        /// handlers into it and remove them from it.
        /// </summary>
        private DB2RowsCopiedEventHandler rowsCopied;
        public event DB2RowsCopiedEventHandler DB2RowsCopied {
                add {
                        rowsCopied += value;
                }
                remove {
                        rowsCopied -= value;
                }
        }
        /// <summary>
        /// Resets both result fields first, so a stop request or exception from an earlier
        /// notification never carries into this one. Returns true when a handler set Abort or
        /// threw, and false when there are no subscribers.
        /// </summary>
        internal bool RaiseRowsCopied(long rowCount) {
                abortRequested = false;
                callbackException = null;

                // Reading the field into a local means the null check and the call use the same
                // delegate, even if a handler is removed in between.
                DB2RowsCopiedEventHandler handler = rowsCopied;
                if (handler != null) {
                        DB2RowsCopiedEventArgs args = new DB2RowsCopiedEventArgs(rowCount);
                        try {
                                handler(this, args);
                                abortRequested = args.Abort;
                        } catch (Exception ex) {
                                // A handler exception is not rethrown here: it counts as an abort
                                // request and is kept in callbackException for the caller to
                                // handle.
                                abortRequested = true;
                                callbackException = ex;
                        }
                }

                return abortRequested;
        }


        // ************************************
        // ***** Internal Property Region *****
        // ************************************

        internal ConnectionSession Session {
                // Returns null unless the connection exists and is open. A writer built while the
                // connection is closed therefore captures a null session.
                get {
                        if (connection != null &&
                            connection.State == ConnectionState.Open) {
                                return connection.Session;
                        }
                        return null;
                }
        }


        /// <summary>
        /// Either supplied by the caller or created from a connection string; ownsConnection
        /// records which case applies.
        /// </summary>
        private DB2Connection connection;
        private DB2BulkCopyColumnMappingCollection columnMappings;
        /// <summary>
        /// Flags tested through HasOption; the constructors that take no options leave this at the
        /// enum's zero value, so HasOption is false for every non-zero flag.
        /// </summary>
        private DB2BulkCopyOptions copyOptions;
        /// <summary>
        /// Never negative: the BatchSize setter rejects values below zero.
        /// </summary>
        private int batchSize;
        /// <summary>
        /// Starts empty, and the setter rejects null and empty strings, so only an instance whose
        /// table was never set has an empty name.
        /// </summary>
        private string destinationTableName = string.Empty;
        /// <summary>
        /// Stays null when UseInternalTransaction is set; ValidateState requires it to belong to
        /// the same connection object.
        /// </summary>
        private DB2Transaction externalTransaction;
        private int bulkCopyTimeout;
        private int notifyAfter;
        /// <summary>
        /// True only for the connection-string constructors, and only then does Dispose close the
        /// connection.
        /// </summary>
        private bool ownsConnection;
        /// <summary>
        /// Starts true and is cleared by every constructor; Dispose sets it again so ValidateState
        /// rejects later copies.
        /// </summary>
        private bool closed = true;
        private DataSourceBase dataSource;

        /// <summary>
        /// Results of the latest RaiseRowsCopied call. They are internal so other code in the
        /// assembly, including the nested writers, can read them after a notification.
        /// </summary>
        internal bool abortRequested;
        internal Exception callbackException;


        //****************
        //***** Init *****
        //****************
        public DB2BulkCopy(DB2Connection connection) {
                // The caller keeps ownership of this connection: ownsConnection stays false, so
                // Close leaves it open.
                if (connection == null) {
                        throw ExceptionFactory.CreateArgumentNullWithMessage("connection");
                }
                this.connection = connection;
                columnMappings = new DB2BulkCopyColumnMappingCollection();
                closed = false;
        }
        public DB2BulkCopy(string connectionString) {
                if (connectionString == null) {
                        throw ExceptionFactory.CreateArgumentNullWithMessage("connectionString");
                }
                // The new connection is not opened here; ValidateState opens it on the first
                // WriteToServer call.
                connection = new DB2Connection(connectionString);
                ownsConnection = true;
                columnMappings = new DB2BulkCopyColumnMappingCollection();
                closed = false;
        }
        public DB2BulkCopy(string connectionString, DB2BulkCopyOptions copyOptions) : this(connectionString) {
                this.copyOptions = copyOptions;
        }
        /// <summary>
        /// Runs the connection constructor first, so a null connection throws before the options
        /// are examined.
        /// </summary>
        public DB2BulkCopy(DB2Connection connection, DB2BulkCopyOptions copyOptions, DB2Transaction externalTransaction) : this(connection) {
                this.copyOptions = copyOptions;
                // An external transaction cannot be combined with UseInternalTransaction. When the
                // option is set, the transaction is rejected here, so the check below stores it
                // only in the external case.
                if (externalTransaction != null &&
                    HasOption(DB2BulkCopyOptions.UseInternalTransaction)) {
                        throw ExceptionFactory.CreateBulkCopyConflictingTransaction();
                }
                if (! HasOption(DB2BulkCopyOptions.UseInternalTransaction)) {
                        this.externalTransaction = externalTransaction;
                }
        }


        //*******************
        //***** Dispose *****
        //*******************
        private void Dispose(bool disposing) {
                // Closes the connection only if it was created here and is still open; a caller's
                // connection is left as it is. A second call finds an owned connection already
                // closed and only sets the flag again.
                if (disposing &&
                    connection != null &&
                    ownsConnection &&
                    connection.State == ConnectionState.Open) {
                        connection.Close();
                }
                // Set whatever the ownership, so any later WriteToServer fails in ValidateState.
                closed = true;
        }
        /// <summary>
        /// Explicit interface implementation; Close is the public path to the same cleanup.
        /// </summary>
        void IDisposable.Dispose() {
                Dispose(true);
        }
        public void Close() {
                Dispose(true);
        }


        //*************************
        //***** WriteToServer *****
        //*************************
        public void WriteToServer(IDataReader reader) {
                // A traceId of 0 means tracing was off at entry, and the finally block only logs
                // an exit for a non-zero id.
                int traceId = 0;
                if (TraceLogger.Level > 0) {
                        object[] args = new object[1];
                        args[0] = reader;
                        traceId = TraceLogger.TraceEnter("BulkCopy::WriteToServer", this, args);
                }
                try {
                        // The argument checks sit inside the try, so the finally block still
                        // clears WritingToServer and writes the trace exit when they throw.
                        if (reader == null) {
                                throw ExceptionFactory.CreateArgumentNullWithMessage("reader");
                        }
                        // A DB2DataReader that reports this bulk copy's own session as its session
                        // is refused with an invalid-operation error.
                        DB2DataReader db2Reader = reader as DB2DataReader;
                        if (db2Reader != null) {
                                if (object.ReferenceEquals(db2Reader.Session, Session)) {
                                        throw ExceptionFactory.CreateInvalidOperation();
                                }
                        }
                        // Runs after the argument checks so a bad argument is reported before any
                        // connection is opened.
                        ValidateState();
                        // The reader's detected kind is passed with the reader into
                        // DataReaderSource.
                        CommonColumnCode kind = DataUtilities.DetectReaderKind(reader);
                        // The flag stays true only while CopyRows runs; the finally block clears
                        // it even when the copy throws.
                        columnMappings.WritingToServer = true;
                        dataSource = new DataReaderSource(reader, kind);
                        ConnectionSession session = connection.Session;
                        // Locking the session object lets only one thread at a time run this copy,
                        // or any other code that locks the same session, on this connection.
                        lock (session) {
                                CopyRows();
                        }
                } finally {
                        columnMappings.WritingToServer = false;
                        if (traceId != 0) {
                                TraceLogger.TraceExit("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
                        }
                }
        }
        /// <summary>
        /// Follows the same sequence as the reader overload but has no same-session check. An empty
        /// array is handed to CopyRows as it is.
        /// </summary>
        public void WriteToServer(DataRow[] rows) {
                int traceId = 0;
                if (TraceLogger.Level > 0) {
                        traceId = TraceLogger.TraceEnter("BulkCopy::WriteToServer", this, rows);
                }
                try {
                        if (rows == null) {
                                throw ExceptionFactory.CreateArgumentNullWithMessage("rows");
                        }
                        ValidateState();
                        columnMappings.WritingToServer = true;
                        dataSource = new DataRowArraySource(rows);
                        ConnectionSession session = connection.Session;
                        lock (session) {
                                CopyRows();
                        }
                } finally {
                        columnMappings.WritingToServer = false;
                        if (traceId != 0) {
                                TraceLogger.TraceExit("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
                        }
                }
        }
        public void WriteToServer(DataTable table) {
                // default(DataRowState) is 0, which matches none of the DataRowState flags;
                // DataTableRowSource receives that value as its row-state argument.
                WriteToServer(table, default(DataRowState));
        }
        public void WriteToServer(DataTable table, DataRowState rowState) {
                int traceId = 0;
                if (TraceLogger.Level > 0) {
                        object[] args = new object[1];
                        args[0] = table;
                        traceId = TraceLogger.TraceEnter("BulkCopy::WriteToServer", this, args);
                }
                try {
                        if (table == null) {
                                throw ExceptionFactory.CreateArgumentNullWithMessage("table");
                        }
                        ValidateState();
                        columnMappings.WritingToServer = true;
                        // The requested row state travels with the table into the source object
                        // used by CopyRows.
                        dataSource = new DataTableRowSource(table, rowState);
                        ConnectionSession session = connection.Session;
                        lock (session) {
                                CopyRows();
                        }
                } finally {
                        columnMappings.WritingToServer = false;
                        if (traceId != 0) {
                                TraceLogger.TraceExit("BulkCopy::WriteToServer", this, null, traceId, new object[0]);
                        }
                }
        }


        //**********************
        //***** Properties *****
        //**********************
        public int BatchSize {
                get { return batchSize; }
                set {
                        // Zero is accepted; only negative sizes are rejected.
                        if (value < 0) throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("BatchSize");
                        batchSize = value;
                }
        }
        public int BulkCopyTimeout {
                // DrdaBatchWriter passes this value to DrdaBatchCommand.ReadResult when it reads a
                // batch reply.
                get { return bulkCopyTimeout; }
                set {
                        if (value < 0) throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("BulkCopyTimeout");
                        bulkCopyTimeout = value;
                }
        }
        public DB2BulkCopyColumnMappingCollection ColumnMappings {
                // Read-only: callers change the mappings through the returned collection, which
                // stays the same object for the life of the instance.
                get { return columnMappings; }
        }
        /// <summary>
        /// The name is pasted unquoted into the INSERT, SELECT and DELETE text the writers build,
        /// so it must already be in a form DB2 accepts there, for example SCHEMA.TABLE.
        /// </summary>
        public string DestinationTableName {
                get { return destinationTableName; }
                set {
                        if (value == null) throw ExceptionFactory.CreateArgumentNullWithMessage("DestinationTableName");
                        if (value.Length == 0) throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("DestinationTableName");
                        destinationTableName = value;
                }
        }
        public int NotifyAfter {
                get { return notifyAfter; }
                set {
                        // Zero is accepted; negative counts throw ArgumentOutOfRange.
                        if (value < 0) throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("NotifyAfter");
                        notifyAfter = value;
                }
        }


        //*******************
        //***** Helpers *****
        //*******************
        private bool HasOption(DB2BulkCopyOptions option) {
                // True only when every bit of option is also set in copyOptions. A combined flag
                // needs all its bits, and an option of 0 is always true.
                return (option & copyOptions) == option;
        }
        /// <summary>
        /// The checks run in a fixed order: disposed instance, missing connection, opening an owned
        /// connection, open state, then the transaction's connection. A closed connection supplied
        /// by the caller is never opened here and causes BadConnection.
        /// </summary>
        private void ValidateState() {
                if (closed) {
                        throw ExceptionFactory.CreateInvalidOperation();
                }
                if (connection == null) {
                        throw ExceptionFactory.CreateBadConnection();
                }
                if (ownsConnection && connection.State != ConnectionState.Open) {
                        connection.Open();
                }
                if (connection.State != ConnectionState.Open) {
                        throw ExceptionFactory.CreateBadConnection();
                }
                if (externalTransaction != null &&
                    (object) connection != (object) externalTransaction.Connection) {
                        throw ExceptionFactory.CreateTransactionConnectionMismatch();
                }
        }


        /// <summary>
        /// Base for the writers: it keeps the owning DB2BulkCopy so subclasses can read its
        /// connection, options and destination. Subclasses implement Prepare, which receives the
        /// data source, and Reset.
        /// </summary>
        internal abstract class BulkCopyWriter {
                protected DB2BulkCopy owner;


                //****************
                //***** Init *****
                //****************
                protected BulkCopyWriter(DB2BulkCopy bulkCopy) {
                        owner = bulkCopy;
                }


                //*******************
                //***** Prepare *****
                //*******************
                internal abstract void Prepare(DataSourceBase data);


                //***************
                //***** End *****
                //***************
                internal abstract void Reset();
        }

        /// <summary>
        /// Holds one column of a batch in column form: a status per row slot plus a single value
        /// array of the column's CLR type. Capacity is fixed at construction, so row slots run from
        /// 0 to capacity minus 1.
        /// </summary>
        internal class ColumnBuffer {
                internal DB2ParameterStatus[] statuses;
                internal bool[] boolValues;
                internal byte[] byteValues;
                internal Array[] byteArrayValues;
                internal char[] charValues;
                internal Array[] charArrayValues;
                internal DateTime[] dateTimeValues;
                internal decimal[] decimalValues;
                internal double[] doubleValues;
                internal short[] int16Values;
                internal int[] int32Values;
                internal long[] int64Values;
                internal sbyte[] sbyteValues;
                internal float[] singleValues;
                internal string[] stringValues;
                internal ushort[] uint16Values;
                internal uint[] uint32Values;
                internal ulong[] uint64Values;
                internal object[] objectValues;

                private Type dataType;
                private TypeCode typeCode;
                private int capacity;

                internal Type DataType { get { return dataType; } }
                internal int Capacity { get { return capacity; } }

                internal ColumnBuffer(Type type, int size) {
                        dataType = type;
                        // Type.GetTypeCode gives an enum its underlying integer code, so enum
                        // columns get the matching integer array. Arrays and other reference types
                        // give TypeCode.Object and fall to the default branches.
                        typeCode = Type.GetTypeCode(dataType);
                        capacity = size;

                        Allocate();
                }

                private void Allocate() {
                        //***** Init the status array *****
                        statuses = new DB2ParameterStatus[capacity];
                        for (int index=0; index<capacity; index++) {
                                // Every slot starts as Null, so slots that ReadValue never fills
                                // are seen as nulls.
                                statuses[index] = DB2ParameterStatus.Null;
                        }

                        //***** Based on the type, initialize the space *****
                        switch (typeCode) {
                        case TypeCode.Boolean:
                                boolValues = new bool[capacity];
                                break;
                        case TypeCode.Byte:
                                byteValues = new byte[capacity];
                                break;
                        case TypeCode.Char:
                                charValues = new char[capacity];
                                break;
                        case TypeCode.DateTime:
                                dateTimeValues = new DateTime[capacity];
                                break;
                        case TypeCode.Decimal:
                                decimalValues = new decimal[capacity];
                                break;
                        case TypeCode.Double:
                                doubleValues = new double[capacity];
                                break;
                        case TypeCode.Int16:
                                int16Values = new short[capacity];
                                break;
                        case TypeCode.Int32:
                                int32Values = new int[capacity];
                                break;
                        case TypeCode.Int64:
                                int64Values = new long[capacity];
                                break;
                        case TypeCode.SByte:
                                sbyteValues = new sbyte[capacity];
                                break;
                        case TypeCode.Single:
                                singleValues = new float[capacity];
                                break;
                        case TypeCode.String:
                                stringValues = new string[capacity];
                                break;
                        case TypeCode.UInt16:
                                uint16Values = new ushort[capacity];
                                break;
                        case TypeCode.UInt32:
                                uint32Values = new uint[capacity];
                                break;
                        case TypeCode.UInt64:
                                uint64Values = new ulong[capacity];
                                break;
                        // Object, DBNull and Empty type codes land here. Byte and char arrays get
                        // an Array slot per row that holds that row's own array, and every other
                        // type is stored boxed.
                        default:
                                if (dataType == typeof(Byte[])) {
                                        byteArrayValues = new Array[capacity];
                                } else if (dataType == typeof(Char[])) {
                                        charArrayValues = new Array[capacity];
                                } else {
                                        objectValues = new Object[capacity];
                                }
                                break;
                        }
                }

                /// <summary>
                /// Uses the same switch as Allocate and returns the single array Allocate created.
                /// Both switches must stay in step when a type is added, or this returns null.
                /// </summary>
                internal Array Values {
                        get {
                                switch (typeCode) {
                                case TypeCode.Boolean:
                                        return boolValues;
                                case TypeCode.Byte:
                                        return byteValues;
                                case TypeCode.Char:
                                        return charValues;
                                case TypeCode.DateTime:
                                        return dateTimeValues;
                                case TypeCode.Decimal:
                                        return decimalValues;
                                case TypeCode.Double:
                                        return doubleValues;
                                case TypeCode.Int16:
                                        return int16Values;
                                case TypeCode.Int32:
                                        return int32Values;
                                case TypeCode.Int64:
                                        return int64Values;
                                case TypeCode.SByte:
                                        return sbyteValues;
                                case TypeCode.Single:
                                        return singleValues;
                                case TypeCode.String:
                                        return stringValues;
                                case TypeCode.UInt16:
                                        return uint16Values;
                                case TypeCode.UInt32:
                                        return uint32Values;
                                case TypeCode.UInt64:
                                        return uint64Values;
                                default:
                                        if (dataType == typeof(Byte[])) {
                                                return byteArrayValues;
                                        } else if (dataType == typeof(Char[])) {
                                                return charArrayValues;
                                        } else {
                                                return objectValues;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Fills slot row from source column ordinal. A database null only sets the Null
                /// status and leaves whatever value the slot held from an earlier batch.
                /// </summary>
                internal void ReadValue(DataSourceBase data, int ordinal, int row) {
                        //***** Check for a null value *****
                        if (data.IsDBNull(ordinal)) {
                                statuses[row] = DB2ParameterStatus.Null;
                                return;
                        }

                        //***** The value is not null *****
                        statuses[row] = DB2ParameterStatus.OK;

                        switch (typeCode) {
                        case TypeCode.Boolean:
                                boolValues[row] = data.GetBoolean(ordinal);
                                break;
                        case TypeCode.Byte:
                                byteValues[row] = data.GetByte(ordinal);
                                break;
                        case TypeCode.Char:
                                charValues[row] = data.GetChar(ordinal);
                                break;
                        case TypeCode.DateTime:
                                dateTimeValues[row] = data.GetDateTime(ordinal);
                                break;
                        case TypeCode.Decimal:
                                decimalValues[row] = data.GetDecimal(ordinal);
                                break;
                        case TypeCode.Double:
                                doubleValues[row] = data.GetDouble(ordinal);
                                break;
                        case TypeCode.Int16:
                                int16Values[row] = data.GetInt16(ordinal);
                                break;
                        case TypeCode.Int32:
                                int32Values[row] = data.GetInt32(ordinal);
                                break;
                        case TypeCode.Int64:
                                int64Values[row] = data.GetInt64(ordinal);
                                break;
                        case TypeCode.SByte:
                                // SByte, UInt16, UInt32 and UInt64 have no reader accessor of
                                // their own. Each is read through a wider signed accessor and
                                // narrowed with a cast; a UInt32 of 4000000000, for example, fits
                                // in the long from GetInt64 and keeps its value.
                                sbyteValues[row] = (SByte) data.GetInt16(ordinal);
                                break;
                        case TypeCode.Single:
                                singleValues[row] = data.GetFloat(ordinal);
                                break;
                        case TypeCode.String:
                                stringValues[row] = data.GetString(ordinal);
                                break;
                        case TypeCode.UInt16:
                                uint16Values[row] = (UInt16) data.GetInt32(ordinal);
                                break;
                        case TypeCode.UInt32:
                                uint32Values[row] = (UInt32) data.GetInt64(ordinal);
                                break;
                        case TypeCode.UInt64:
                                uint64Values[row] = (UInt64) data.GetInt64(ordinal);
                                break;
                        default:
                                if (dataType == typeof(Byte[])) {
                                        // Calling GetBytes with a null buffer returns the field's
                                        // total length. The slot's earlier array is reused only
                                        // when it has that exact length: a 10-byte value after a
                                        // 10-byte one is overwritten in place, while a 12-byte one
                                        // gets a new array.
                                        Int32 byteLength = (Int32) data.GetBytes(ordinal, 0, null, 0, 0);
                                        Byte[] bytes = (Byte[]) byteArrayValues[row];
                                        if (bytes == null ||
                                            bytes.Length != byteLength)
                                                bytes = new Byte[byteLength];
                                        data.GetBytes(ordinal, 0, bytes, 0, byteLength);
                                        byteArrayValues[row] = bytes;
                                } else if (dataType == typeof(Char[])) {
                                        // The same length-then-read sequence as for bytes, using
                                        // GetChars. A char array is reused only when its length
                                        // matches exactly.
                                        Int32 charLength = (Int32) data.GetChars(ordinal, 0, null, 0, 0);
                                        Char[] chars = (Char[]) charArrayValues[row];
                                        if (chars == null ||
                                            chars.Length != charLength)
                                                chars = new Char[charLength];
                                        data.GetChars(ordinal, 0, chars, 0, charLength);
                                        charArrayValues[row] = chars;
                                } else {
                                        objectValues[row] = data.GetValue(ordinal);
                                }
                                break;
                        }
                }

        }

        /// <summary>
        /// Base for writers that insert through SQL statements. columns holds the destination
        /// schema, and columnOrdinals is indexed like columns, holding the source ordinal or -1 for
        /// an unmapped column. rowIndex is the slot in the current batch, batchRows is the number
        /// of rows in the batch, and rowsWritten is the running total.
        /// </summary>
        internal abstract class StatementWriter : BulkCopyWriter {
                protected ConnectionSession session;
                protected Db2Parameter[] columns;
                protected DB2Parameter[] parameters;
                protected Type[] parameterTypes;
                protected string insertSql;

                private int rowLimit;
                protected int[] columnOrdinals;
                protected DB2Transaction transaction;
                protected int rowIndex;
                protected long rowsWritten;
                protected int batchRows;
                private int rowSizeEstimate;
                private DB2Command schemaCommand;


                //****************
                //***** Init *****
                //****************
                internal StatementWriter(DB2BulkCopy bulkCopy) : base(bulkCopy) {
                        // Captured once; it is null if the owner's connection was not open when
                        // the writer was built.
                        session = bulkCopy.Session;
                }


                //************************
                //***** Insert Builder *****
                //************************
                protected void BuildInsertStatement() {
                        //***** Start the Statement *****
                        StringBuilder sql = new StringBuilder();
                        // Builds the statement from the mapped columns only. For example, columns
                        // A, B and C with ordinals [0, -1, 2] give INSERT INTO T ("A", "C") VALUES
                        // (?, ?). Column names are double-quoted, so they must match the schema's
                        // spelling exactly; the table name is not quoted.
                        sql.Append("INSERT INTO ");
                        sql.Append(owner.DestinationTableName);
                        sql.Append(" (");

                        //***** Column list
                        int columnCount = 0;
                        bool first = true;
                        for (int index = 0; index < columnOrdinals.Length; index++) {
                                if (columnOrdinals[index] != -1) {
                                        columnCount++;
                                        if (! first) {
                                                sql.Append(", ");
                                        }
                                        sql.Append("\"");
                                        sql.Append(columns[index].ParameterName);
                                        sql.Append("\"");
                                        first = false;
                                }
                        }

                        //***** Params *****
                        sql.Append(") VALUES (");

                        first = true;
                        // One marker for each mapped column counted above, so marker k binds to
                        // the k-th listed column.
                        for (int index = 0; index < columnCount; index++) {
                                if (!first) {
                                        sql.Append(", ");
                                }
                                sql.Append("?");
                                first = false;
                        }

                        sql.Append(")");

                        //***** store to command *****
                        insertSql = sql.ToString();
                }
                /// <summary>
                /// Gives each row a new array whose entries come from CreateCopy on each template
                /// parameter in parameters, in the same order as the markers in insertSql.
                /// </summary>
                protected DB2Parameter[] CreateParameters() {
                        DB2Parameter[] copies = new DB2Parameter[parameters.Length];
                        for (int index=0; index < copies.Length; index++) {
                                copies[index] = parameters[index].CreateCopy();
                        }
                        return copies;
                }


                //*************************
                //***** Schema Gathering ***
                //*************************
                internal void LoadColumnSchema() {
                        // Runs the query only once: later calls do nothing while both the command
                        // and the column list are set. WHERE 0=1 returns no rows, and SchemaOnly
                        // with KeyInfo asks only for column metadata; the query runs in the
                        // connection's current transaction.
                        if (schemaCommand == null || columns == null) {
                                schemaCommand = owner.connection.CreateCommand();
                                schemaCommand.Transaction = owner.connection.Transaction;
                                schemaCommand.CommandText = "SELECT * FROM " +
                                                owner.DestinationTableName + " WHERE 0=1";

                                DB2DataReader reader = schemaCommand.ExecuteReader(
                                        CommandBehavior.SchemaOnly |
                                        CommandBehavior.KeyInfo);

                                columns = reader.Columns;

                                // The estimate is taken from the schema command while the reader
                                // is still open; the reader is closed right after.
                                rowSizeEstimate = schemaCommand.GetCachedRowCount(columns);

                                reader.Close();
                        }
                }
                /// <summary>
                /// Computed once and cached. When the schema gives 0, a fixed default is used, and
                /// then 7 bytes per column plus 128 are added. With 10 columns and the default, the
                /// result is 82562 + 30 + 40 + 128 = 82760. The result is at least 128, so it is
                /// never recomputed.
                /// </summary>
                protected int GetRowSizeEstimate() {
                        if (rowSizeEstimate == 0) {
                                LoadColumnSchema();

                                // Did we get a default buffer estimate
                                if (rowSizeEstimate == 0) {
                                        rowSizeEstimate = 82562;
                                }

                                rowSizeEstimate += columns.Length * 3 + columns.Length * 4 + 128; // overly conservative to always fit one row in each buffer
                        }
                        return rowSizeEstimate;
                }


                //**********************
                //***** Row Clearing ***
                //**********************
                protected void TruncateDestination() {
                        // A DELETE with no WHERE clause removes every row of the destination. It
                        // runs in the connection's current transaction, so it is undone if that
                        // transaction rolls back.
                        DB2Command command = owner.connection.CreateCommand();
                        command.Transaction = owner.connection.Transaction;
                        command.CommandText = "DELETE FROM " +
                                         owner.DestinationTableName;
                        command.ExecuteNonQuery();
                }

                //***********************
                //***** Send + Reset ****
                //***********************
                protected void Flush() {
                        // Sends the pending rows with rollback set to false, so an internal
                        // transaction is committed rather than rolled back.
                        ExecuteBatch(false);
                }

                /// <summary>
                /// Subclasses send the buffered rows, set rowIndex and batchRows back to 0, and end
                /// any internal transaction, rolling it back when rollback is true.
                /// </summary>
                protected abstract void ExecuteBatch(bool rollback);
                protected abstract void AddRow(DataSourceBase data);
        }

        internal partial class DrdaBatchWriter : StatementWriter {
                /// <summary>
                /// Keeps one CommandSource per row slot; AddRow refills these cached statements in
                /// later batches instead of building new ones.
                /// </summary>
                private DrdaBatchCommand batchCommand;
                private bool useInternalTransaction;

                //****************
                //***** Init *****
                //****************
                internal DrdaBatchWriter(DB2BulkCopy bulkCopy) : base(bulkCopy) {
                        session = bulkCopy.Session;
                        // The batch command is bound to the session read here; it is null if the
                        // connection was not open when the writer was built.
                        batchCommand = new DrdaBatchCommand(session);
                }


                //***************
                //***** End *****
                //***************
                internal override void Reset() {
                }

                //***********************
                //***** Send + Reset ****
                //***********************
                protected override void ExecuteBatch(bool rollback) {
                        // Refilling starts again at slot 0 in the next batch.
                        rowIndex = 0;

                        // Drop cached statements beyond the rows of this batch
                        if (batchCommand.StatementCount > batchRows) {
                                // For example, a first batch of 100 rows leaves 100 cached
                                // statements; a later batch of 40 removes the 60 statements that
                                // start at index 40.
                                batchCommand.RemoveStatements(batchRows, batchCommand.StatementCount - batchRows);
                        }

                        if (useInternalTransaction) {
                                // When this runs, the transaction is begun before the reply is
                                // read and ended below.
                                transaction = (DB2Transaction) owner.connection.BeginTransaction();
                        }
                        try {
                                batchCommand.ReadResult(owner.BulkCopyTimeout);
                                batchCommand.ReentrancyDepth = 2;

                                batchCommand.ProcessReplyStream();
                        }
                        finally {
                                // Cleared even when reading the reply throws; in that case the
                                // commit or rollback step below is not reached.
                                batchRows = 0;
                        }

                        // Commit the tran
                        if (transaction != null) {
                                // The rollback argument chooses between Rollback and Commit; the
                                // field is cleared so the next batch starts without a transaction.
                                if (rollback) transaction.Rollback();
                                else transaction.Commit();
                                transaction = null;
                        }
                }

                //*********************
                //***** Addrow ********
                //*********************
                protected override void AddRow(DataSourceBase data) {
                        // Reuses the cached statement at rowIndex when one exists and overwrites
                        // its bound parameter values. Otherwise it creates new parameters and
                        // appends a new CommandSource to the batch.
                        int parameterIndex=0;
                        CommandSource statement=null;
                        DB2Parameter[] rowParameters;
                        object target=null;

                        //***** Check for a cached packet to build in *****
                        if (rowIndex < batchCommand.StatementCount) {
                                statement = batchCommand.GetStatement(rowIndex);
                                rowParameters = statement.boundParameters;
                        }
                        else {
                                rowParameters = CreateParameters();
                        }

                        // Fill the data
                        for (int index = 0; index < columnOrdinals.Length; index++) {
                                // parameterIndex advances only for mapped columns, so parameter k
                                // gets the k-th mapped column, matching the marker order. With
                                // ordinals [3, -1, 0], parameter 0 gets source column 3 and
                                // parameter 1 gets source column 0.
                                int ordinal = columnOrdinals[index];
                                if (ordinal != -1) {
                                        rowParameters[parameterIndex].Value = data.GetValue(ordinal);
                                        parameterIndex++;
                                }
                        }

                        //***** We have a new array of data, build and store the packet ****
                        if (statement == null) {
                                if (target == null) {
                                        statement = new CommandSource(insertSql, rowParameters);
                                        target = statement.commandTarget;
                                }
                                else {
                                        statement = new CommandSource(target, rowParameters);
                                }
                                batchCommand.AddStatement(statement);
                        }

                        // rowIndex and batchRows return to 0 in ExecuteBatch; rowsWritten keeps
                        // counting across batches.
                        rowIndex++;
                        rowsWritten ++;
                        batchRows ++;
                }
        }

        internal partial class DrdaRowWriter : StatementWriter {
                /// <summary>
                /// Passes each row to insertStatement.WriteRow and only updates the counters; the
                /// data argument of AddRow is not read here.
                /// </summary>
                private DrdaInsertStatement insertStatement;
                private DrdaColumnDescriptor[] descriptors;
                private DataSourceBase currentData;
                private bool prepared;

                //****************
                //***** Init *****
                //****************
                internal DrdaRowWriter(DB2BulkCopy bulkCopy) : base(bulkCopy) {
                }


                //*********************
                //***** Addrow ********
                //*********************
                protected override void AddRow(DataSourceBase data) {
                        insertStatement.WriteRow();
                        rowsWritten++;
                        batchRows++;
                }


                //***************
                //***** End *****
                //***************
                internal override void Reset() {
                }

                //*******************************
                //***** Column Descriptors ******
                //*******************************
                private void BuildColumnDescriptors() {
                        //***** Loop around columns for descriptors *****
                        Db2Parameter column;
                        // Builds one descriptor for every destination column, mapped or not, in
                        // schema order. Even wire codes are raised to the next odd code, so a code
                        // of 0x10 becomes 0x11, which the switch below then changes to Type0F.
                        int count=columns.Length;
                        descriptors = new DrdaColumnDescriptor[count];

                        for (int index=0; index<count; index++) {
                                column = columns[index];

                                // Make the type code odd
                                DescriptorType type = column.WireType;
                                short code = (short) type;
                                if (code%2 == 0) {
                                        code++;
                                        type = (DescriptorType) code;
                                }

                                DescriptorType current = type;
                                // Replaces a few codes: 0x11 becomes 0x0F; 0x27, 0xC1 and 0xC3
                                // become 0x29; 0x31 becomes 0x33; 0x37 becomes 0x39; 0x3D becomes
                                // 0x3F. All other codes are kept.
                                switch (current) {
                                case DescriptorType.Type11:
                                        type = DescriptorType.Type0F;
                                        break;

                                case DescriptorType.Type27:
                                case DescriptorType.TypeC1:
                                case DescriptorType.TypeC3:
                                        type = DescriptorType.Type29;
                                        break;

                                case DescriptorType.Type31:
                                        type = DescriptorType.Type33;
                                        break;

                                case DescriptorType.Type37:
                                        type = DescriptorType.Type39;
                                        break;

                                case DescriptorType.Type3D:
                                        type = DescriptorType.Type3F;
                                        break;
                                }

                                // Build the binding
                                descriptors[index] = new DrdaColumnDescriptor(type, (ushort) GetColumnLength(type, column), column.Precision, (byte) column.Scale);
                        }
                }
                /// <summary>
                /// Types in the listed set get their codec fixed length scaled by the session's
                /// encoding factor. Every other type takes its length from the column's Size.
                /// </summary>
                private int GetColumnLength(DescriptorType type, Db2Parameter column) {
                        DescriptorType current=type;
                        switch (current) {
                        // Non-overridable types
                        case DescriptorType.Type02:
                        case DescriptorType.Type03:
                        case DescriptorType.Type04:
                        case DescriptorType.Type05:
                        case DescriptorType.Type06:
                        case DescriptorType.Type07:
                        case DescriptorType.Type08:
                        case DescriptorType.Type09:
                        case DescriptorType.Type0A:
                        case DescriptorType.Type0B:
                        case DescriptorType.Type0C:
                        case DescriptorType.Type0D:
                        case DescriptorType.Type16:
                        case DescriptorType.Type17:
                        case DescriptorType.Type20:
                        case DescriptorType.Type21:
                        case DescriptorType.Type22:
                        case DescriptorType.Type23:
                        case DescriptorType.Type24:
                        case DescriptorType.Type25:
                        case DescriptorType.Type28:
                        case DescriptorType.Type29:
                        case DescriptorType.Type2A:
                        case DescriptorType.Type2B:
                        case DescriptorType.Type32:
                        case DescriptorType.Type33:
                        case DescriptorType.Type34:
                        case DescriptorType.Type35:
                        case DescriptorType.Type38:
                        case DescriptorType.Type39:
                        case DescriptorType.Type3A:
                        case DescriptorType.Type3B:
                        case DescriptorType.Type3E:
                        case DescriptorType.Type3F:
                        case DescriptorType.Type40:
                        case DescriptorType.Type41:
                        case DescriptorType.TypeBA:
                        case DescriptorType.TypeBB:
                        case DescriptorType.TypeBE:
                        case DescriptorType.TypeBF:
                        case DescriptorType.TypeC2:
                        case DescriptorType.TypeC3:
                        case DescriptorType.TypeC4:
                        case DescriptorType.TypeC5:
                        case DescriptorType.TypeC6:
                        case DescriptorType.TypeC7:
                        case DescriptorType.TypeC8:
                        case DescriptorType.TypeC9:
                        case DescriptorType.TypeCA:
                        case DescriptorType.TypeCB:
                        case DescriptorType.TypeCC:
                        case DescriptorType.TypeCD:
                        case DescriptorType.TypeCE:
                        case DescriptorType.TypeCF:
                                // Uses the session captured in the StatementWriter constructor.
                                return CodecUtil.ScaleLength(CodecUtil.GetFixedLength(type), session.EncodingFactor);

                        // Overridable types use the column size
                        default:
                                return column.Size;
                        }
                }
        }

        internal partial class ArrayBindWriter : StatementWriter {
                /// <summary>
                /// insertCommand runs once per batch with array binding. columnBuffers has one
                /// ColumnBuffer per mapped column, in mapped-column order.
                /// </summary>
                private DB2Command insertCommand;
                private ColumnBuffer[] columnBuffers;


                //****************
                //***** Init *****
                //****************
                internal ArrayBindWriter(DB2BulkCopy bulkCopy) : base(bulkCopy) {
                }


                //***************
                //***** End *****
                //***************
                internal override void Reset() {
                }


                //*********************
                //***** Addrow ********
                //*********************
                protected override void AddRow(DataSourceBase data) {
                        //***** For each column, get the data into the buffer *****
                        int bufferIndex = 0;
                        for (int index = 0; index < columnOrdinals.Length; index++) {
                                int ordinal = columnOrdinals[index];
                                if (ordinal != -1) {
                                        // bufferIndex advances only for mapped columns, so buffer
                                        // k receives the k-th mapped column. rowIndex must stay
                                        // below each buffer's Capacity, and ExecuteBatch sets it
                                        // back to 0.
                                        columnBuffers[bufferIndex++].ReadValue(data, ordinal, rowIndex);
                                }
                        }   

                        rowIndex ++;
                        rowsWritten ++;
                        batchRows ++;
                }

                //***********************
                //***** Send + Reset ****
                //***********************
                protected override void ExecuteBatch(bool rollback) {
                        // A new internal transaction is begun for each batch when
                        // UseInternalTransaction is set.
                        rowIndex = 0;

                        if (owner.HasOption(DB2BulkCopyOptions.UseInternalTransaction)) {
                                transaction =(DB2Transaction) owner.connection.BeginTransaction();
                        }

                        try {
                                //***** Executing the insert *****
                                insertCommand.ArrayBindCount = batchRows;
                                insertCommand.needsRebind = true;
                                insertCommand.Transaction = owner.connection.Transaction;
                                insertCommand.ExecuteNonQuery();
                        }
                        catch {
                                // When the insert fails, an internal transaction is rolled back
                                // and cleared, and throw; rethrows the original exception. If
                                // Rollback itself throws, the finally block still clears the field
                                // and the rollback exception is the one that propagates.
                                if (owner.HasOption(DB2BulkCopyOptions.UseInternalTransaction) &&
                                    transaction != null) {
                                        try {
                                                transaction.Rollback();
                                        } finally {
                                                transaction = null;
                                        }
                                }
                                throw;
                        }
                        finally {
                                // The counter is cleared even if the insert throws; the internal
                                // transaction is then rolled back.
                                batchRows = 0;
                        }

                        // Commit the tran
                        if (owner.HasOption(DB2BulkCopyOptions.UseInternalTransaction) &&
                            transaction != null) {
                                if (rollback) transaction.Rollback();
                                else transaction.Commit();
                                transaction = null;
                        }
                }
        }

}
}
