namespace JalroNia.Oracle
{
    using System;
    using System.Data;
    using System.Text;
    using System.Transactions;

    using MiviTra.Common;
    using Formula.Parser;
    using Data.Oracle.Wire;

    // The direct-path load writer of OracleBulkCopy, kept apart from the rest of the class: it
    // stands on a load protocol (LoadStatement, BulkLoader, DataSessionMessage) that no code in the
    // project formats, so this file is left out of the build and the copy takes the array-bind path.
    public sealed partial class OracleBulkCopy
    {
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
    }
}
