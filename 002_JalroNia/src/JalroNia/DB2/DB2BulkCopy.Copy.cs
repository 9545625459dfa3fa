using System;
using System.Collections.Generic;
using Database.Common;
using JalroNia.DB2.DRDA;
using MiviTra.Common;

namespace JalroNia.DB2 {
// The copy itself: the rows of the data source go to the destination table a row at a time
// through the prepared INSERT (DrdaRowWriter), a batch of BatchSize rows ending the internal
// transaction. The other writers' halves (ArrayBindWriter as one array-bound INSERT per batch,
// DrdaBatchWriter over a DRDA batch) are written the same way, but CopyRows doesn't choose them:
// a server's multi-row input (array binding) is written by no code here.
public sealed partial class DB2BulkCopy {
        // Rows of one batch when BatchSize is 0.
        private const int DefaultBatchRows = 1000;

        private void CopyRows() {
                BulkCopyWriter writer = new DrdaRowWriter(this);
                try {
                        writer.Prepare(dataSource);
                } finally {
                        writer.Reset();
                }
        }

        private int BatchRows {
                get { return batchSize > 0 ? batchSize : DefaultBatchRows; }
        }

        /// <summary>
        /// For each destination column, the source column that fills it, or -1: by position
        /// without mappings, else from each mapping's ordinals or names (names ignore case).
        /// </summary>
        private int[] MapColumns(DataSourceBase data, Db2Parameter[] columns) {
                int[] ordinals = new int[columns.Length];
                for (int index = 0; index < ordinals.Length; index++) {
                        ordinals[index] = (columnMappings.Count == 0 && index < data.FieldCount()) ? index : -1;
                }
                foreach (DB2BulkCopyColumnMapping mapping in columnMappings) {
                        int destination = mapping.DestinationOrdinal;
                        if (destination == -1) {
                                for (int index = 0; index < columns.Length; index++) {
                                        if (string.Equals(columns[index].ParameterName, mapping.DestinationColumn, StringComparison.OrdinalIgnoreCase)) {
                                                destination = index;
                                        }
                                }
                        }
                        int source = mapping.SourceOrdinal != -1 ? mapping.SourceOrdinal : data.GetOrdinal(mapping.SourceColumn);
                        if (destination < 0 || destination >= columns.Length || source < 0 || source >= data.FieldCount()) {
                                throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();
                        }
                        ordinals[destination] = source;
                }
                return ordinals;
        }

        /// <summary>
        /// Reads every row into the writer (add), ending a batch (endBatch(false)) each time it
        /// holds BatchSize rows and at the end, and raises DB2RowsCopied every NotifyAfter rows;
        /// an abort there ends the open batch rolled back (endBatch(true)) and stops the copy.
        /// </summary>
        private void CopyAll(DataSourceBase data, Action<DataSourceBase> add, Func<int> pending, Action<bool> endBatch) {
                long copied = 0;
                while (data.Read()) {
                        add(data);
                        copied++;
                        if (pending() == BatchRows) {
                                endBatch(false);
                        }
                        if (notifyAfter > 0 && copied % notifyAfter == 0 && RaiseRowsCopied(copied)) {
                                if (pending() > 0) {
                                        endBatch(true);
                                }
                                if (callbackException != null) {
                                        throw ExceptionFactory.CreateBulkCopyAbortedWithInner(callbackException);
                                }
                                throw ExceptionFactory.CreateBulkCopyAborted();
                        }
                }
                if (pending() > 0) {
                        endBatch(false);
                }
        }

        internal partial class ArrayBindWriter {
                // One parameter per mapped column, its value the column's buffer and its status
                // the buffer's statuses.
                internal override void Prepare(DataSourceBase data) {
                        LoadColumnSchema();
                        columnOrdinals = owner.MapColumns(data, columns);
                        BuildInsertStatement();
                        insertCommand = owner.connection.CreateCommand();
                        insertCommand.CommandText = insertSql;
                        insertCommand.ParameterMode = ParameterMarkerMode.Positional;
                        List<ColumnBuffer> buffers = new List<ColumnBuffer>();
                        for (int index = 0; index < columnOrdinals.Length; index++) {
                                if (columnOrdinals[index] != -1) {
                                        ColumnBuffer buffer = new ColumnBuffer(data.GetFieldType(columnOrdinals[index]), owner.BatchRows);
                                        DB2Parameter parameter = new DB2Parameter();
                                        parameter.DB2DbType = columns[index].DbType;
                                        parameter.Value = buffer.Values;
                                        parameter.ArrayBindStatus = buffer.statuses;
                                        insertCommand.Parameters.Add(parameter);
                                        buffers.Add(buffer);
                                }
                        }
                        columnBuffers = buffers.ToArray();
                        owner.CopyAll(data, AddRow, () => batchRows, ExecuteBatch);
                }
        }

        internal partial class DrdaBatchWriter {
                // Each row a statement of the batch, its parameters copies of the templates.
                internal override void Prepare(DataSourceBase data) {
                        LoadColumnSchema();
                        columnOrdinals = owner.MapColumns(data, columns);
                        BuildInsertStatement();
                        parameters = TemplateParameters(columns, columnOrdinals);
                        owner.CopyAll(data, AddRow, () => batchRows, ExecuteBatch);
                }
        }

        internal partial class DrdaRowWriter {
                // Each row sent as it is read by the prepared insert.
                internal override void Prepare(DataSourceBase data) {
                        LoadColumnSchema();
                        columnOrdinals = owner.MapColumns(data, columns);
                        BuildInsertStatement();
                        BuildColumnDescriptors();
                        DB2Command command = owner.connection.CreateCommand();
                        command.CommandText = insertSql;
                        command.ParameterMode = ParameterMarkerMode.Positional;
                        command.Transaction = owner.connection.Transaction;
                        foreach (DB2Parameter parameter in TemplateParameters(columns, columnOrdinals)) {
                                command.Parameters.Add(parameter);
                        }
                        currentData = data;
                        insertStatement = new DrdaInsertStatement(command, data, Array.FindAll(columnOrdinals, ordinal => ordinal != -1));
                        prepared = true;
                        rowCommand = command;
                        try {
                                owner.CopyAll(data, row => { BeginBatch(); AddRow(row); }, () => batchRows, ExecuteBatch);
                        } catch {
                                // A failed row ends the batch's internal transaction rolled back.
                                ExecuteBatch(true);
                                throw;
                        }
                }

                private DB2Command rowCommand;

                // With UseInternalTransaction a batch's rows go in a transaction of their own.
                private void BeginBatch() {
                        if (batchRows == 0 && owner.HasOption(DB2BulkCopyOptions.UseInternalTransaction)) {
                                transaction = (DB2Transaction) owner.connection.BeginTransaction();
                                rowCommand.Transaction = transaction;
                        }
                }

                // The rows are sent already: the batch ends by ending the internal transaction.
                protected override void ExecuteBatch(bool rollback) {
                        batchRows = 0;
                        if (transaction != null) {
                                if (rollback) transaction.Rollback();
                                else transaction.Commit();
                                transaction = null;
                                rowCommand.Transaction = owner.connection.Transaction;
                        }
                }
        }

        // A parameter for each mapped destination column, of the column's type.
        private static DB2Parameter[] TemplateParameters(Db2Parameter[] columns, int[] columnOrdinals) {
                List<DB2Parameter> templates = new List<DB2Parameter>();
                for (int index = 0; index < columnOrdinals.Length; index++) {
                        if (columnOrdinals[index] != -1) {
                                DB2Parameter parameter = new DB2Parameter();
                                parameter.DB2DbType = columns[index].DbType;
                                templates.Add(parameter);
                        }
                }
                return templates.ToArray();
        }
}
}
