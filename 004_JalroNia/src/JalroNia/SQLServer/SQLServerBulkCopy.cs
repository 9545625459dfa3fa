/*
 * Loads rows from a data reader, a DataRow array or a DataTable into a SQL Server table over the
 * TDS bulk load protocol. Each WriteToServer overload validates the connection, wraps its input in
 * a DataSourceBase and, under a lock on the session, calls CopyToServer. It runs the copy once
 * more when CheckCommunicationLinkWithRetry allows it after a SQLServerException. CopyToServer
 * reads the destination's columns into a ColumnMetadata. Then, for each batch, it sends INSERT
 * BULK, a COLMETADATA token, one ROW token per source row and a DONE token, optionally inside its
 * own transaction. Options, batch size, timeout and notification interval are read during the
 * copy, so they must be set before WriteToServer.
 */
namespace JalroNia.SQLServer
{
    using MiviTra.Common;
    using Database.Common;
    using JalroNia.SQLServer.Tds;
    using System;
    using System.Data;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public sealed partial class SQLServerBulkCopy : IDisposable
    {
        internal const string RevisionString = "$Revision:   1.10.2.1  $";
        private SQLServerConnection connection;
        private SQLServerBulkCopyColumnMappingCollection columnMappings;
        private SQLServerBulkCopyOptions copyOptions;
        private int batchSize;
        private SQLServerTransaction externalTransaction;
        private string destinationTableName;
        private int notifyAfter;
        /// <summary>
        /// True only when built from a connection string; it decides whether ValidateConnection
        /// opens the connection and Dispose disposes it.
        /// </summary>
        private bool ownsConnection;
        private SQLServerRowsCopiedEventHandler rowsCopiedHandler;
        /// <summary>
        /// Per-row scratch indexed by destination column, sized in CopyToServer and reused for
        /// every row; only columns with a source ordinal are filled.
        /// </summary>
        private object[] rowValues;
        /// <summary>
        /// Running total over all batches of one copy, reset when the copy starts; NotifyAfter is
        /// measured against it.
        /// </summary>
        private int copiedRowCount;
        /// <summary>
        /// Applied to reading the destination's columns, to each batch reply and to the Truncate
        /// DELETE.
        /// </summary>
        private int bulkCopyTimeout = 60;

        /// <summary>
        /// Uses the caller's connection without owning it: Dispose leaves it alone and
        /// ValidateConnection won't open it.
        /// </summary>
        public SQLServerBulkCopy(SQLServerConnection connection)
        {
            if (connection == null)
            {
                throw CEM.CreateArgumentNullWithMessage("connection");
            }
            this.connection = connection;
            this.columnMappings = new SQLServerBulkCopyColumnMappingCollection();
        }

        /// <summary>
        /// Marks the connection as owned, so ValidateConnection opens it on demand and Dispose
        /// disposes it.
        /// </summary>
        public SQLServerBulkCopy(string connectionString) : this(new SQLServerConnection(connectionString))
        {
            if (connectionString == null)
            {
                throw CEM.CreateArgumentNullWithMessage("connectionString");
            }
            this.connection = new SQLServerConnection(connectionString);
            this.ownsConnection = true;
            this.columnMappings = new SQLServerBulkCopyColumnMappingCollection();
        }

        public SQLServerBulkCopy(string connectionString, SQLServerBulkCopyOptions copyOptions) : this(connectionString)
        {
            this.copyOptions = copyOptions;
        }

        /// <summary>
        /// UseInternalTransaction and an external transaction exclude each other; when the option
        /// is set, the stored transaction stays null.
        /// </summary>
        public SQLServerBulkCopy(SQLServerConnection connection, SQLServerBulkCopyOptions copyOptions, SQLServerTransaction externalTransaction) : this(connection)
        {
            this.copyOptions = copyOptions;
            if ((externalTransaction != null) && this.HasOption(SQLServerBulkCopyOptions.UseInternalTransaction))
            {
                throw CEM.CreateBulkCopyConflictingTransaction();
            }
            if (!this.HasOption(SQLServerBulkCopyOptions.UseInternalTransaction))
            {
                this.externalTransaction = externalTransaction;
            }
        }

        /// <summary>
        /// Only an owned connection, and only if it is open, is disposed. In every case the
        /// reference is dropped, so a later WriteToServer fails in ValidateConnection, and a second
        /// call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && (this.connection != null))
            {
                if (this.ownsConnection && (this.connection.State == ConnectionState.Open))
                {
                    this.connection.Dispose();
                }
                this.connection = null;
            }
        }

        void IDisposable.Dispose()
        {
            this.Dispose(true);
        }

        public void Close()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Reads the handler field once and invokes that delegate. It returns true when a handler
        /// set Abort, which CopyToServer takes as a request to stop after the current row; with no
        /// handler it returns false.
        /// </summary>
        private bool OnRowsCopied(long rowsCopied)
        {
            bool abort = false;
            SQLServerRowsCopiedEventHandler handler = this.rowsCopiedHandler;
            if (handler != null)
            {
                SQLServerRowsCopiedEventArgs e = new SQLServerRowsCopiedEventArgs(rowsCopied);
                handler(this, e);
                abort = e.Abort;
            }
            return abort;
        }

        /// <summary>
        /// True only when every bit of option is also set in copyOptions; for a single-flag option
        /// this is a plain flag test.
        /// </summary>
        private bool HasOption(SQLServerBulkCopyOptions option)
        {
            return (option == (option & this.copyOptions));
        }

        /// <summary>
        /// Ends the batch with a DONE token whose remaining eight bytes (status, command, row
        /// count) are zero. It sends it through ExecuteRequest and closes the reply, so a server
        /// error for the batch surfaces here.
        /// </summary>
        private void SendDone(SQLServerTDSCommunication tds, SQLServerTDSWriter writer)
        {
            writer.writeByte(0xfd);
            writer.writeInt32(0);
            writer.writeInt32(0);
            SQLServerTDSRequest parser = this.ExecuteRequest(tds);
            parser.close();
        }

        /// <summary>
        /// Opens a bulk load for the columns that have a source. For example, table dbo.T with Id
        /// int and Name nvarchar(50), with TableLock set, gives INSERT BULK dbo.T([Id] int, [Name]
        /// nvarchar(50)) with (TABLOCK). The table name is appended exactly as given.
        /// </summary>
        private string BuildInsertBulkCommand(ColumnMetadata metadata)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT BULK ");
            builder.Append(this.destinationTableName);
            builder.Append('(');
            bool firstColumn = true;
            for (int i = 0; i < metadata.ColumnCount; i++)
            {
                if (metadata.GetOrdinal(i) != -1)
                {
                    if (!firstColumn)
                    {
                        builder.Append(", ");
                    }
                    builder.Append('[');
                    string columnName = metadata.GetColumnName(i);
                    // Doubling ] keeps a name such as a]b inside its brackets as [a]]b].
                    builder.Append(columnName != null ? columnName.Replace("]", "]]") : null);
                    builder.Append(']');
                    builder.Append(' ');
                    builder.Append(metadata.GetTypeName(i));
                    // Only these types carry a size in the declaration: a length for the string
                    // and binary types, and precision and scale for decimal and numeric, as in
                    // decimal(18,2). Other types go out as the bare type name.
                    switch (metadata.GetDbType(i))
                    {
                        case SQLServerDbType.Binary:
                        case SQLServerDbType.Char:
                        case SQLServerDbType.VarChar:
                        case SQLServerDbType.VarBinary:
                        case SQLServerDbType.NChar:
                        case SQLServerDbType.NVarChar:
                            builder.Append('(');
                            builder.Append(metadata.GetMaxLength(i));
                            builder.Append(')');
                            break;

                        case SQLServerDbType.Decimal:
                        case SQLServerDbType.Numeric:
                            builder.Append('(');
                            builder.Append(metadata.GetPrecision(i));
                            builder.Append(',');
                            builder.Append(metadata.GetScale(i));
                            builder.Append(')');
                            break;
                    }
                    if (metadata.GetCollationName(i) != null)
                    {
                        builder.Append(" COLLATE ");
                        builder.Append(metadata.GetCollationName(i));
                    }
                    firstColumn = false;
                }
            }
            builder.Append(')');
            // The with clause appears only when at least one hint is set. Hints follow this fixed
            // order with commas between them, so with all four set the tail reads with
            // (CHECK_CONSTRAINTS, TABLOCK, KEEP_NULLS, FIRE_TRIGGERS).
            if ((this.HasOption(SQLServerBulkCopyOptions.CheckConstraints) || this.HasOption(SQLServerBulkCopyOptions.TableLock)) || (this.HasOption(SQLServerBulkCopyOptions.KeepNulls) || this.HasOption(SQLServerBulkCopyOptions.FireTriggers)))
            {
                bool hintWritten = false;
                builder.Append(" with (");
                if (this.HasOption(SQLServerBulkCopyOptions.CheckConstraints))
                {
                    builder.Append("CHECK_CONSTRAINTS");
                    hintWritten = true;
                }
                if (this.HasOption(SQLServerBulkCopyOptions.TableLock))
                {
                    if (hintWritten)
                    {
                        builder.Append(", ");
                    }
                    builder.Append("TABLOCK");
                    hintWritten = true;
                }
                if (this.HasOption(SQLServerBulkCopyOptions.KeepNulls))
                {
                    if (hintWritten)
                    {
                        builder.Append(", ");
                    }
                    builder.Append("KEEP_NULLS");
                    hintWritten = true;
                }
                if (this.HasOption(SQLServerBulkCopyOptions.FireTriggers))
                {
                    if (hintWritten)
                    {
                        builder.Append(", ");
                    }
                    builder.Append("FIRE_TRIGGERS");
                }
                builder.Append(")");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Converts every sent column first and writes the ROW token and values afterwards, so a
        /// conversion failure throws before any of this row's bytes reach the writer.
        /// </summary>
        private void WriteRow(SQLServerTDSWriter writer, DataSourceBase source, ColumnMetadata metadata)
        {
            for (int i = 0; i < metadata.ColumnCount; i++)
            {
                if (metadata.GetOrdinal(i) != -1)
                {
                    SQLServerDbType type = metadata.GetDbType(i);
                    // Converts to the .NET type of the destination column's meta type.
                    // WriteColumnValue casts by unboxing, which needs the exact type: an int
                    // source value for a bigint column must already be a long.
                    this.rowValues[i] = this.ConvertValue(source.GetValue(metadata.GetOrdinal(i)), SQLServerMetaType.GetMetaTypeForType(type).BaseType);
                }
            }
            // 0xD1 is the TDS ROW token. The values follow in destination column order, the same
            // order WriteMetadata declared.
            writer.writeByte(0xd1);
            for (int j = 0; j < metadata.ColumnCount; j++)
            {
                if (metadata.GetOrdinal(j) != -1)
                {
                    this.WriteColumnValue(writer, metadata, this.rowValues[j], j);
                }
            }
        }

        public event SQLServerRowsCopiedEventHandler SQLServerRowsCopied
        {
            add
            {
                this.rowsCopiedHandler = (SQLServerRowsCopiedEventHandler) Delegate.Combine(this.rowsCopiedHandler, value);
            }
            remove
            {
                this.rowsCopiedHandler = (SQLServerRowsCopiedEventHandler) Delegate.Remove(this.rowsCopiedHandler, value);
            }
        }

        /// <summary>
        /// Runs before each copy. An owned connection is opened if it isn't open, while a caller's
        /// connection is used as it is. An external transaction must belong to this very connection
        /// or the copy throws.
        /// </summary>
        private void ValidateConnection()
        {
            if (this.connection == null)
            {
                throw CEM.CreateBadConnection();
            }
            if (this.ownsConnection && (this.connection.State != ConnectionState.Open))
            {
                this.connection.Open();
            }
            if ((this.externalTransaction != null) && (this.connection != this.externalTransaction.Connection))
            {
                throw CEM.CreateTransactionConnectionMismatch();
            }
        }

        /// <summary>
        /// Multiplies by 10 to the power digits: ScaleUp(1.5m, 1) is 15.0m, whose integer mantissa
        /// is 150. WriteColumnValue calls it only with columnScale minus valueScale when that is
        /// not negative.
        /// </summary>
        private decimal ScaleUp(decimal value, int digits)
        {
            if (digits == 0)
            {
                return value;
            }
            return decimal.Multiply(value, new decimal(Math.Pow(10.0, digits)));
        }

        /// <summary>
        /// Writes one column's TDS type info for COLMETADATA: the type byte, then whichever of
        /// length, precision and scale, collation and table name that type needs. Most lengths come
        /// from the column's max length.
        /// </summary>
        private void WriteColumnType(SQLServerTDSWriter writer, ColumnMetadata metadata, int column)
        {
            int maxLength = metadata.GetMaxLength(column);
            switch (metadata.GetDbType(column))
            {
                case SQLServerDbType.BigInt:
                    writer.writeByte(SQLServerTDS.TDS_INTN);
                    writer.writeByte(8);
                    break;

                case SQLServerDbType.Int:
                    writer.writeByte(SQLServerTDS.TDS_INTN);
                    writer.writeByte(4);
                    break;

                case SQLServerDbType.SmallInt:
                    writer.writeByte(SQLServerTDS.TDS_INTN);
                    writer.writeByte(2);
                    break;

                case SQLServerDbType.TinyInt:
                    writer.writeByte(SQLServerTDS.TDS_INTN);
                    writer.writeByte(1);
                    break;

                case SQLServerDbType.Bit:
                    writer.writeByte(SQLServerTDS.TDS_BITN);
                    writer.writeInt8(maxLength);
                    break;

                case SQLServerDbType.Decimal:
                case SQLServerDbType.Numeric:
                    writer.writeByte(SQLServerTDS.TDS_NUMERICN);
                    writer.writeInt8(maxLength);
                    writer.writeInt8(metadata.GetPrecision(column));
                    writer.writeInt8(metadata.GetScale(column));
                    break;

                case SQLServerDbType.Char:
                    writer.writeByte(SQLServerTDS.TDS_BIGCHAR);
                    writer.writeInt16(maxLength);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    break;

                case SQLServerDbType.VarChar:
                    writer.writeByte(SQLServerTDS.TDS_BIGVARCHAR);
                    writer.writeInt16(maxLength);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    break;

                case SQLServerDbType.NChar:
                    writer.writeByte(SQLServerTDS.TDS_NCHAR);
                    // The size is a character count here, so it is doubled for UTF-16:
                    // nvarchar(50) declares 100 bytes.
                    writer.writeInt16(maxLength * 2);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    break;

                case SQLServerDbType.NVarChar:
                    writer.writeByte(SQLServerTDS.TDS_NVARCHAR);
                    writer.writeInt16(maxLength * 2);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    break;

                case SQLServerDbType.Real:
                case SQLServerDbType.Float:
                    writer.writeByte(SQLServerTDS.TDS_FLTN);
                    writer.writeInt8(maxLength);
                    break;

                case SQLServerDbType.Money:
                case SQLServerDbType.SmallMoney:
                    writer.writeByte(SQLServerTDS.TDS_MONEYN);
                    writer.writeInt8(maxLength);
                    break;

                case SQLServerDbType.SmallDateTime:
                case SQLServerDbType.DateTime:
                    writer.writeByte(SQLServerTDS.TDS_DATETIMEN);
                    writer.writeInt8(maxLength);
                    break;

                // The text, ntext and image types also carry the destination table name, preceded
                // by its two-byte length in characters.
                case SQLServerDbType.Image:
                    writer.writeByte(SQLServerTDS.TDS_IMAGE);
                    writer.writeInt32(maxLength);
                    writer.writeInt16(this.destinationTableName.Length);
                    writer.writeString(this.destinationTableName);
                    break;

                case SQLServerDbType.Text:
                    writer.writeByte(SQLServerTDS.TDS_TEXT);
                    writer.writeInt32(maxLength);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    writer.writeInt16(this.destinationTableName.Length);
                    writer.writeString(this.destinationTableName);
                    break;

                case SQLServerDbType.Binary:
                    writer.writeByte(SQLServerTDS.TDS_BIGBINARY);
                    writer.writeInt16(maxLength);
                    break;

                case SQLServerDbType.VarBinary:
                    writer.writeByte(SQLServerTDS.TDS_BIGVARBINARY);
                    writer.writeInt16(maxLength);
                    break;

                case SQLServerDbType.Timestamp:
                case SQLServerDbType.Variant:
                    break;

                case SQLServerDbType.UniqueIdentifier:
                    writer.writeByte(SQLServerTDS.TDS_UNIQUEID);
                    writer.writeInt8(0x10);
                    break;

                case SQLServerDbType.NText:
                    writer.writeByte(SQLServerTDS.TDS_NTEXT);
                    writer.writeInt32(maxLength);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    writer.writeInt16(this.destinationTableName.Length);
                    writer.writeString(this.destinationTableName);
                    break;

                // Xml is declared as a max-length nvarchar, with zero bytes where the other string
                // types put the collation.
                case SQLServerDbType.Xml:
                    writer.writeByte(SQLServerTDS.TDS_NVARCHAR);
                    writer.writeInt16(-1);
                    writer.writeInt32(0);
                    writer.writeByte(0);
                    break;

                // A length of -1 declares a max type, whose values WriteColumnValue sends through
                // writePlp.
                case SQLServerDbType.NVarCharMax:
                    writer.writeByte(SQLServerTDS.TDS_NVARCHAR);
                    writer.writeInt16(-1);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    break;

                case SQLServerDbType.VarCharMax:
                    writer.writeByte(SQLServerTDS.TDS_BIGVARCHAR);
                    writer.writeInt16(-1);
                    writer.writeBytes(metadata.GetCollationBytes(column));
                    break;

                case SQLServerDbType.VarBinaryMax:
                    writer.writeByte(SQLServerTDS.TDS_BIGVARBINARY);
                    writer.writeInt16(-1);
                    break;
            }
        }

        /// <summary>
        /// Writes one value in the form its COLMETADATA entry declared. Null is signalled per type:
        /// a zero length byte for the fixed-size nullable types, and a two-byte -1 for the short
        /// string and binary types. Text, ntext and image use a four-byte -1 after their pointer
        /// prefix, and the max types an eight-byte -1. Each cast needs the exact .NET type, which
        /// ConvertValue provides.
        /// </summary>
        private void WriteColumnValue(SQLServerTDSWriter writer, ColumnMetadata metadata, object value, int column)
        {
            int length = metadata.GetMaxLength(column);
            switch (metadata.GetDbType(column))
            {
                case SQLServerDbType.BigInt:
                case SQLServerDbType.Int:
                case SQLServerDbType.SmallInt:
                case SQLServerDbType.TinyInt:
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        break;
                    }
                    writer.writeInt8(length);
                    // The column size picks the wire width. A tinyint sends length 1 and one byte;
                    // a bigint sends length 8 and eight bytes.
                    switch (length)
                    {
                        case 1:
                            writer.writeInt8((byte) value);
                            break;

                        case 2:
                            writer.writeInt16((short) value);
                            break;

                        case 4:
                            writer.writeInt32((int) value);
                            break;

                        case 8:
                            writer.writeInt64((long) value);
                            break;
                    }
                    break;

                case SQLServerDbType.Bit:
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        break;
                    }
                    writer.writeInt8(length);
                    writer.writeInt8(((bool) value) ? 1 : 0);
                    break;

                case SQLServerDbType.Decimal:
                case SQLServerDbType.Numeric:
                {
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        break;
                    }
                    // Numeric goes out with length 17 (0x11): a sign byte, then a 16-byte
                    // magnitude that is the number's integer mantissa at the column's scale.
                    decimal d = (decimal) value;
                    int[] bits = decimal.GetBits(d);
                    // The decimal's scale sits from bit 16 of the fourth GetBits element; the top
                    // bit of that element is the sign.
                    int valueScale = (bits[3] >> 0x10) & 0x7f;
                    int columnScale = metadata.GetScale(column);
                    writer.writeInt8(0x11);
                    // The sign byte is 0 for a negative value and 1 otherwise; a negative zero is
                    // written as positive.
                    if (((bits[3] & 0x80000000L) != 0) && (((decimal) value) != new decimal(0)))
                    {
                        writer.writeInt8(0);
                    }
                    else
                    {
                        writer.writeInt8(1);
                    }
                    // Brings the mantissa to exactly the column's scale. Rounding: 1.234 into
                    // scale 2 becomes 1.23, mantissa 123, and 1.235 becomes 1.24, away from zero.
                    // Scaling up: 1.5 into scale 2 is multiplied by 10, giving 15.0 with mantissa
                    // 150, which the server reads at scale 2 as 1.50.
                    if (valueScale > columnScale)
                    {
                        d = decimal.Round(d, columnScale, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        d = this.ScaleUp(d, columnScale - valueScale);
                    }
                    bits = decimal.GetBits(d);
                    writer.writeInt32(bits[0]);
                    writer.writeInt32(bits[1]);
                    writer.writeInt32(bits[2]);
                    // The decimal's 96-bit mantissa fills the low 12 bytes; the top four bytes of
                    // the 16-byte field are zero.
                    writer.writeInt32(0);
                    break;
                }
                case SQLServerDbType.Char:
                case SQLServerDbType.VarChar:
                    if (value == DBNull.Value)
                    {
                        // A two-byte -1 marks null for the short string and binary types.
                        writer.writeInt16(-1);
                        return;
                    }
                    if (value is string)
                    {
                        // Single-byte strings are encoded with the column's own encoding; the
                        // nchar and nvarchar branch below uses UTF-16 instead.
                        writer.writeString((string) value, metadata.GetEncoding(column), 2);
                        return;
                    }
                    if (value is TextReader)
                    {
                        break;
                    }
                    break;

                case SQLServerDbType.NChar:
                case SQLServerDbType.NVarChar:
                    if (value == DBNull.Value)
                    {
                        writer.writeInt16(-1);
                        return;
                    }
                    if (value is string)
                    {
                        writer.writeString((string) value, Encoding.Unicode, 2);
                        return;
                    }
                    if (value is TextReader)
                    {
                        break;
                    }
                    break;

                case SQLServerDbType.Binary:
                case SQLServerDbType.VarBinary:
                    if (value != DBNull.Value)
                    {
                        if (value is byte[])
                        {
                            // A byte[] is the only non-null value written here: a two-byte length,
                            // then the bytes.
                            writer.writeInt16(((byte[]) value).Length);
                            writer.writeBytes((byte[]) value);
                            return;
                        }
                        break;
                    }
                    writer.writeInt16(-1);
                    return;

                case SQLServerDbType.Real:
                case SQLServerDbType.Float:
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        break;
                    }
                    writer.writeInt8(length);
                    switch (length)
                    {

                        case 4:
                            writer.writeFloat((float) value);
                            break;

                        case 8:
                            writer.writeDouble((double) value);
                            break;
                    }
                    break;

                case SQLServerDbType.SmallMoney:
                {
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        return;
                    }
                    // Money types travel as the amount times 10,000 (0x2710) as an integer, so
                    // 12.3456 becomes 123456. decimal.ToInt32 and ToInt64 drop any further
                    // decimals toward zero and throw when the result is out of range.
                    int smallMoney = decimal.ToInt32(decimal.Multiply((decimal) value, new decimal(0x2710)));
                    writer.writeInt8(length);
                    writer.writeInt32(smallMoney);
                    return;
                }
                case SQLServerDbType.Money:
                {
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        return;
                    }
                    decimal amount = (decimal) value;
                    decimal scaledAmount = decimal.Multiply(amount, new decimal(0x2710));
                    long wireValue = decimal.ToInt64(scaledAmount);
                    writer.writeInt8(length);
                    // The 64-bit value is sent high half first, then low half; on a little-endian
                    // machine those are buffer bytes 4 to 7, then 0 to 3. For example, 1.5 gives
                    // 15000, sent as a zero high half followed by 15000.
                    byte[] buffer = BitConverter.GetBytes(wireValue);
                    writer.writeBytes(buffer, 4, 4);
                    writer.writeBytes(buffer, 0, 4);
                    return;
                }
                case SQLServerDbType.UniqueIdentifier:
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        return;
                    }
                    // A non-null uniqueidentifier is length 16 followed by the 16 bytes
                    // Guid.ToByteArray returns.
                    writer.writeInt8(0x10);
                    writer.writeBytes(((Guid) value).ToByteArray(), 0, 0x10);
                    return;

                case SQLServerDbType.SmallDateTime:
                {
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        return;
                    }
                    writer.writeInt8(4);
                    ushort days;
                    ushort minutes;
                    SQLServerTDSData.ToTdsSmallDateTime((DateTime) value, out days, out minutes);
                    writer.writeInt16(days);
                    writer.writeInt16(minutes);
                    return;
                }
                case SQLServerDbType.DateTime:
                {
                    if (value == DBNull.Value)
                    {
                        writer.writeInt8(0);
                        return;
                    }
                    writer.writeInt8(8);
                    int dayTicks;
                    int timeTicks;
                    SQLServerTDSData.ToTdsDateTime((DateTime) value, out dayTicks, out timeTicks);
                    writer.writeInt32(dayTicks);
                    writer.writeInt32(timeTicks);
                    return;
                }
                case SQLServerDbType.Image:
                case SQLServerDbType.Text:
                case SQLServerDbType.NText:
                {
                    // Text, ntext and image values start with a length byte of 16 and 24 zero
                    // bytes, present even for null. Only after them comes the four-byte length, or
                    // -1 for null.
                    writer.writeByte(0x10);
                    for (int i = 0; i < 0x18; i++)
                    {
                        writer.writeByte(0);
                    }
                    if (value == DBNull.Value)
                    {
                        writer.writeInt32(-1);
                        return;
                    }
                    if (metadata.GetDbType(column) == SQLServerDbType.Text)
                    {
                        writer.writeString((string) value, metadata.GetEncoding(column), 4);
                        return;
                    }
                    if (metadata.GetDbType(column) == SQLServerDbType.NText)
                    {
                        writer.writeString((string) value, Encoding.Unicode, 4);
                        return;
                    }
                    // Image values must be byte arrays, and text and ntext values strings, for
                    // these casts to succeed.
                    byte[] buffer2 = (byte[]) value;
                    writer.writeInt32(buffer2.Length);
                    writer.writeBytes(buffer2);
                    return;
                }
                case SQLServerDbType.Timestamp:
                case SQLServerDbType.Variant:
                    return;

                // Max types go through writePlp. Xml and nvarchar(max) are encoded as UTF-16, and
                // varchar(max) and varbinary(max) get the column's encoding.
                case SQLServerDbType.NVarCharMax:
                case SQLServerDbType.Xml:
                    if (value == DBNull.Value)
                    {
                        // An eight-byte -1 marks a null max-type value.
                        writer.writeInt64(-1L);
                        return;
                    }
                    writer.writePlp(value, Encoding.Unicode);
                    return;

                case SQLServerDbType.VarCharMax:
                case SQLServerDbType.VarBinaryMax:
                    if (value == DBNull.Value)
                    {
                        writer.writeInt64(-1L);
                        return;
                    }
                    writer.writePlp(value, metadata.GetEncoding(column));
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Sends the bulk data written so far as the end of its message and reads the server's
        /// reply; a server error is thrown from here.
        /// </summary>
        private SQLServerTDSRequest ExecuteRequest(SQLServerTDSCommunication tds)
        {
            SQLServerTDSBulkLoadRequest request = new SQLServerTDSBulkLoadRequest(tds);
            // The receive timeout applies only to waiting for the response.
            request.timeout = this.bulkCopyTimeout;
            try
            {
                request.execute(null);
            }
            catch (SQLServerException)
            {
                // On failure the request is closed here. On success the caller owns it and must
                // close it, as SendDone does.
                request.close();
                throw;
            }
            return request;
        }

        /// <summary>
        /// Copies the source's rows: INSERT BULK for the destination's columns, then the rows as
        /// bulk load data, one request per batch (BatchSize rows; 0 for all).
        /// </summary>
        private void CopyToServer(DataSourceBase source)
        {
            // Checked here because a new instance starts with no table name and the setter never
            // runs.
            if (this.destinationTableName == null)
            {
                throw CEM.CreateArgumentNullWithMessage("DestinationTableName");
            }
            // Truncate runs a DELETE on its own command, before the communication is taken and
            // outside any internal transaction. This method never rolls it back, even if a later
            // batch fails.
            if (this.HasOption(SQLServerBulkCopyOptions.Truncate))
            {
                this.DeleteAllRows();
            }
            SQLServerSession session = this.connection.Session;
            // The communication is held for the whole copy and released in the finally block,
            // whether the copy completes, aborts or throws.
            SQLServerTDSCommunication tds = session.GetCommunication();
            try
            {
                ColumnMetadata metadata = this.ReadDestination(tds, session, source);
                this.rowValues = new object[metadata.ColumnCount];
                this.copiedRowCount = 0;
                // The first Read decides whether anything is sent: an empty source sends no INSERT
                // BULK and no data. After that, more always reflects the Read made after the last
                // written row.
                bool more = source.Read();
                while (more)
                {
                    // With UseInternalTransaction, each batch gets its own transaction, so a
                    // failing batch rolls back only itself and earlier batches stay committed.
                    bool internalTransaction = this.HasOption(SQLServerBulkCopyOptions.UseInternalTransaction);
                    if (internalTransaction)
                    {
                        tds.executeNonQuery("BEGIN TRANSACTION");
                    }
                    try
                    {
                        // Every batch repeats INSERT BULK and the metadata token before its rows.
                        tds.executeNonQuery(this.BuildInsertBulkCommand(metadata));
                        SQLServerTDSWriter writer = tds.Writer;
                        writer.MessageType = SQLServerTDS.TDS_MESSAGE_TYPE_BULKLOADDATA;
                        this.WriteMetadata(writer, metadata);
                        int batchRows = 0;
                        bool aborted = false;
                        do
                        {
                            this.WriteRow(writer, source, metadata);
                            batchRows++;
                            this.copiedRowCount++;
                            // Notification counts rows across batches. With NotifyAfter 30 and
                            // BatchSize 100, the event fires after rows 30, 60, 90, 120 and so on;
                            // NotifyAfter 0 turns it off.
                            if (this.notifyAfter > 0 && this.copiedRowCount % this.notifyAfter == 0)
                            {
                                aborted = this.OnRowsCopied(this.copiedRowCount);
                            }
                            // An abort stops reading at once, so the row just written is the last
                            // one sent.
                            more = !aborted && source.Read();
                        }
                        while (more && (this.batchSize == 0 || batchRows < this.batchSize));
                        // The batch is sent and its reply read before any commit, so a server
                        // error for the batch reaches the catch below and is rolled back.
                        this.SendDone(tds, writer);
                        if (internalTransaction)
                        {
                            tds.executeNonQuery("COMMIT TRANSACTION");
                        }
                        // The abort is reported only after the batch is sent and committed, so
                        // every row up to and including the one that raised it is kept.
                        if (aborted)
                        {
                            throw CEM.CreateBulkCopyAborted();
                        }
                    }
                    catch (SQLServerException)
                    {
                        if (internalTransaction)
                        {
                            // The guard avoids a second error when the server has already ended
                            // the transaction.
                            tds.executeNonQuery("IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION");
                        }
                        throw;
                    }
                }
            }
            finally
            {
                session.ReleaseCommunication(tds);
            }
        }

        /// <summary>
        /// The destination's columns, read from an empty query of the table, and the source
        /// column each one takes: by position without mappings, else as the mappings say.
        /// </summary>
        private ColumnMetadata ReadDestination(SQLServerTDSCommunication tds, SQLServerSession session, DataSourceBase source)
        {
            SQLServerTDSExecuteRequest request = new SQLServerTDSExecuteRequest(tds);
            // WHERE 1 = 0 returns the column descriptions with no rows. The table name is inserted
            // as given.
            request.sql = "SELECT * FROM " + this.destinationTableName + " WHERE 1 = 0";
            request.processMode = ProcessMode.ResultSet;
            request.timeout = this.bulkCopyTimeout;
            SQLServerColumnCollection columns;
            try
            {
                request.execute(null);
                columns = request.columns;
            }
            catch (SQLServerException exception)
            {
                // Any server error here, such as a missing table, is rethrown as an
                // invalid-destination error with the original as its inner exception.
                throw CEM.CreateBulkCopyInvalidDestinationWithInner(this.destinationTableName, exception);
            }
            finally
            {
                request.close();
            }
            columns.tdsToCol();
            int[] ordinals = new int[columns.Count];
            if (this.columnMappings.Count == 0)
            {
                for (int i = 0; i < ordinals.Length; i++)
                {
                    // By position: with five destination and three source columns, the ordinals
                    // are 0, 1, 2, -1, -1, and the last two columns are not sent.
                    ordinals[i] = i < source.FieldCount() ? i : -1;
                }
            }
            else
            {
                // With mappings, any destination column that no mapping names is not sent.
                for (int i = 0; i < ordinals.Length; i++)
                {
                    ordinals[i] = -1;
                }
                foreach (SQLServerBulkCopyColumnMapping mapping in this.columnMappings)
                {
                    // An ordinal takes precedence over a name, and a name is looked up among the
                    // destination's columns. If two mappings name one destination column, the
                    // later one counts.
                    int destination = mapping.DestinationOrdinal != -1 ? mapping.DestinationOrdinal : columns.IndexOf(mapping.DestinationColumn);
                    if (destination < 0 || destination >= ordinals.Length)
                    {
                        throw CEM.CreateBulkCopyUndefinedColumnMapping();
                    }
                    // A source name is resolved through the source's own GetOrdinal.
                    ordinals[destination] = mapping.SourceOrdinal != -1 ? mapping.SourceOrdinal : source.GetOrdinal(mapping.SourceColumn);
                }
            }
            return new ColumnMetadata(columns, session.Collation, ordinals);
        }

        /// <summary>
        /// The COLMETADATA token of the bulk data: the columns that are sent, with their types and
        /// names (TDS 7.1: a two-byte user type).
        /// </summary>
        private void WriteMetadata(SQLServerTDSWriter writer, ColumnMetadata metadata)
        {
            // Counted first, because the token's two-byte column count comes before the column
            // entries.
            int count = 0;
            for (int i = 0; i < metadata.ColumnCount; i++)
            {
                if (metadata.GetOrdinal(i) != -1)
                {
                    count++;
                }
            }
            writer.writeByte(0x81);
            writer.writeInt16(count);
            for (int i = 0; i < metadata.ColumnCount; i++)
            {
                if (metadata.GetOrdinal(i) != -1)
                {
                    // For each sent column: a zero user type, a two-byte flags field, the type
                    // info from WriteColumnType, then the name.
                    writer.writeInt16(0);
                    writer.writeInt16(0x0009);
                    this.WriteColumnType(writer, metadata, i);
                    string name = metadata.GetColumnName(i);
                    // The name's length is written as a single byte counting characters.
                    writer.writeInt8(name.Length);
                    writer.writeString(name);
                }
            }
        }

        /// <summary>
        /// A source value in the .NET type of its destination column; null and DBNull become DBNull.
        /// </summary>
        private object ConvertValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
            {
                return DBNull.Value;
            }
            // Values already of the target type pass through, as do values that aren't
            // IConvertible; these reach WriteColumnValue's casts unchanged.
            if (type == null || type.IsInstanceOfType(value) || !(value is IConvertible))
            {
                return value;
            }
            try
            {
                // InvariantCulture makes a string such as "1.5" convert the same on any machine.
                // Failures of any kind are wrapped in a conversion-failed error.
                return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                throw CEM.CreateBulkCopyConversionFailed(exception);
            }
        }

        /// <summary>
        /// Empties the destination with DELETE, inside the external transaction when one was given
        /// and with the bulk copy timeout. A server error is rethrown as an invalid-destination
        /// error.
        /// </summary>
        internal void DeleteAllRows()
        {
            using (SQLServerCommand command = this.connection.CreateCommand())
            {
                command.Transaction = this.externalTransaction;
                command.CommandTimeout = this.bulkCopyTimeout;
                command.CommandText = "DELETE FROM " + this.destinationTableName;
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLServerException exception)
                {
                    throw CEM.CreateBulkCopyInvalidDestinationWithInner(this.destinationTableName, exception);
                }
            }
        }

        /// <summary>
        /// Copies every row the reader yields. The session is locked for the copy, so other work on
        /// the connection waits. If the first attempt throws a SQLServerException and
        /// CheckCommunicationLinkWithRetry returns true, the copy runs once more. A second failure
        /// goes to CheckCommunicationLink and is then rethrown.
        /// </summary>
        public void WriteToServer(IDataReader reader)
        {
            int traceId = 0;
            if (CommonTrace.EnableTrace > 0)
            {
                traceId = CommonTrace.writeEnter("BulkCopy::WriteToServer", this, new object[] { reader });
            }
            try
            {
                if (reader == null)
                {
                    throw CEM.CreateArgumentNullWithMessage("reader");
                }
                this.ValidateConnection();
                CommonColumnCode meta = DataUtilities.DetectReaderKind(reader);
                // Set for the length of the copy and cleared in the outer finally block, even when
                // the copy throws.
                this.columnMappings.WritingToServer = true;
                DataSourceBase source = new MiviTra.Common.DataReaderSource(reader, meta);
                SQLServerSession session = this.connection.Session;
                lock (session)
                {
                    try
                    {
                        this.CopyToServer(source);
                    }
                    catch (SQLServerException exception)
                    {
                        if (!this.connection.CheckCommunicationLinkWithRetry(exception))
                        {
                            throw;
                        }
                        try
                        {
                            this.CopyToServer(source);
                        }
                        catch (SQLServerException exception2)
                        {
                            this.connection.CheckCommunicationLink(exception2);
                            throw;
                        }
                    }
                    finally
                    {
                        // Runs after every attempt, whether it succeeded or threw.
                        source.CheckLicense();
                    }
                }
            }
            finally
            {
                this.columnMappings.WritingToServer = false;
                if (traceId != 0)
                {
                    CommonTrace.writeExit("BulkCopy::WriteToServer", this, null, traceId);
                }
            }
        }

        /// <summary>
        /// Same flow as the reader overload. An empty array returns without touching the
        /// connection, so not even a missing table name raises an error.
        /// </summary>
        public void WriteToServer(DataRow[] rows)
        {
            int traceId = 0;
            if (CommonTrace.EnableTrace > 0)
            {
                traceId = CommonTrace.writeEnter("BulkCopy::WriteToServer", this, rows);
            }
            try
            {
                if (rows == null)
                {
                    throw CEM.CreateArgumentNullWithMessage("rows");
                }
                if (rows.Length > 0)
                {
                    this.ValidateConnection();
                    this.columnMappings.WritingToServer = true;
                    DataSourceBase source = new DataRowArraySource(rows);
                    SQLServerSession session = this.connection.Session;
                    lock (session)
                    {
                        try
                        {
                            this.CopyToServer(source);
                        }
                        catch (SQLServerException exception)
                        {
                            if (!this.connection.CheckCommunicationLinkWithRetry(exception))
                            {
                                throw;
                            }
                            try
                            {
                                this.CopyToServer(source);
                            }
                            catch (SQLServerException exception2)
                            {
                                this.connection.CheckCommunicationLink(exception2);
                                throw;
                            }
                        }
                        finally
                        {
                            source.CheckLicense();
                        }
                    }
                }
            }
            finally
            {
                this.columnMappings.WritingToServer = false;
                if (traceId != 0)
                {
                    CommonTrace.writeExit("BulkCopy::WriteToServer", this, null, traceId);
                }
            }
        }

        public void WriteToServer(DataTable table)
        {
            // default(DataRowState) is the enum's zero value, passed on to DataTableRowSource as
            // it is.
            this.WriteToServer(table, default(DataRowState));
        }

        /// <summary>
        /// Same flow as the reader overload, with the table and rowState handed to
        /// DataTableRowSource.
        /// </summary>
        public void WriteToServer(DataTable table, DataRowState rowState)
        {
            int traceId = 0;
            if (CommonTrace.EnableTrace > 0)
            {
                traceId = CommonTrace.writeEnter("BulkCopy::WriteToServer", this, new object[] { table });
            }
            try
            {
                if (table == null)
                {
                    throw CEM.CreateArgumentNullWithMessage("table");
                }
                this.ValidateConnection();
                this.columnMappings.WritingToServer = true;
                DataSourceBase source = new DataTableRowSource(table, rowState);
                SQLServerSession session = this.connection.Session;
                lock (session)
                {
                    try
                    {
                        this.CopyToServer(source);
                    }
                    catch (SQLServerException exception)
                    {
                        if (!this.connection.CheckCommunicationLinkWithRetry(exception))
                        {
                            throw;
                        }
                        try
                        {
                            this.CopyToServer(source);
                        }
                        catch (SQLServerException exception2)
                        {
                            this.connection.CheckCommunicationLink(exception2);
                            throw;
                        }
                    }
                    finally
                    {
                        source.CheckLicense();
                    }
                }
            }
            finally
            {
                this.columnMappings.WritingToServer = false;
                if (traceId != 0)
                {
                    CommonTrace.writeExit("BulkCopy::WriteToServer", this, null, traceId);
                }
            }
        }

        /// <summary>
        /// 0, the default, sends the whole source as one batch; negative values throw.
        /// </summary>
        public int BatchSize
        {
            get
            {
                return this.batchSize;
            }
            set
            {
                if (value < 0)
                {
                    throw CEM.CreateArgumentOutOfRangeWithMessage("BatchSize");
                }
                this.batchSize = value;
            }
        }

        /// <summary>
        /// Defaults to 60; 0 is accepted, and negative values throw.
        /// </summary>
        public int BulkCopyTimeout
        {
            get
            {
                return this.bulkCopyTimeout;
            }
            set
            {
                if (value < 0)
                {
                    throw CEM.CreateArgumentOutOfRangeWithMessage("BulkCopyTimeout");
                }
                this.bulkCopyTimeout = value;
            }
        }

        public SQLServerBulkCopyColumnMappingCollection ColumnMappings
        {
            get
            {
                return this.columnMappings;
            }
        }

        /// <summary>
        /// Null and empty are rejected; any other text is placed as given into the SELECT, DELETE
        /// and INSERT BULK statements and the text and image metadata.
        /// </summary>
        public string DestinationTableName
        {
            get
            {
                return this.destinationTableName;
            }
            set
            {
                if (value == null)
                {
                    throw CEM.CreateArgumentNullWithMessage("DestinationTableName");
                }
                if (value.Length == 0)
                {
                    throw CEM.CreateArgumentOutOfRangeWithMessage("DestinationTableName");
                }
                this.destinationTableName = value;
            }
        }

        /// <summary>
        /// 0, the default, turns off the SQLServerRowsCopied event; otherwise it fires each time
        /// the running row count reaches a multiple of this value.
        /// </summary>
        public int NotifyAfter
        {
            get
            {
                return this.notifyAfter;
            }
            set
            {
                if (value < 0)
                {
                    throw CEM.CreateArgumentOutOfRangeWithMessage("NotifyAfter");
                }
                this.notifyAfter = value;
            }
        }
    }
}
