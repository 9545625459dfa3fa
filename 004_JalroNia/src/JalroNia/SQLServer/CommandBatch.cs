/*
 * Groups several SQL Server commands into one batch and sends them in a single request. AddCommand
 * parses and binds each distinct command text once, caching the parse by the raw text. Each call
 * stores a BatchedCommand with clones of that command's parameters. ExecuteBatch merges all those
 * parameters into one collection, renumbering them across commands, sends the batch through a
 * RowRequest, and sums the per-command row counts. Callers then read results by the index
 * AddCommand returned; Reset empties the batch for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using MiviTra.Common;
using MiviTra.Parser;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
    internal sealed class CommandBatch : IDisposable
    {
        internal const string Revision = "$Revision:   1.1.5.0  $";

        private SQLServerConnection _connection;
        private SQLServerParameterCollection _parameters;
        private int _commandTimeout;

        /// <summary>
        /// One entry per AddCommand call, in call order; an entry's position is the command id used
        /// by TryGetResult and GetParameter.
        /// </summary>
        internal List<BatchedCommand> batchedCommands;
        /// <summary>
        /// Maps the caller's raw CommandText to the first BatchedCommand built for it, so identical
        /// text is parsed only once per batch.
        /// </summary>
        private Hashtable cache;
        private int executed;
        /// <summary>
        /// When true, ExecuteCommand_ gathers the errors and warnings of all commands into one
        /// SQLServerException, besides leaving them on each BatchedCommand.
        /// </summary>
        internal bool collectErrors;


        internal CommandBatch(SQLServerCommand command)
        {
            batchedCommands = new List<BatchedCommand>();
            _parameters = new SQLServerParameterCollection();
            cache = new Hashtable();

            if (command != null)
            {
                _connection = command.Connection;
                _commandTimeout = command.CommandTimeout;
            }
        }

        internal SQLServerConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        internal int Count
        {
            get
            {
                return batchedCommands.Count;
            }
        }

        /// <summary>
        /// Two adds with the same text still get separate entries and separate parameter clones;
        /// adding the same INSERT twice returns 0, then 1.
        /// </summary>
        internal int AddCommand(SQLServerCommand command)
        {
            int index;

            if (!cache.Contains(command.CommandText))
            {
                bool discard1;
                bool discard2;
                bool hasReturn;
                string commandText;
                bool prepared;
                StatementParser parser;
                ParameterStyle tr;
                int commandFlags;

                SQLServerCommand.ParseCommandText(true, 
                    command.Session, command.Parameters, 0, command.CommandType, command.CommandText, out parser, out commandFlags, out tr, out discard1, 
                    out discard2, out prepared, out commandText, out hasReturn);

                // Binds using the fresh parse with false as first argument; the cached branch
                // below passes true with the stored parse data.
                SQLServerCommand.BindParameters(false, 
                    command.Parameters, prepared, parser, commandFlags, tr);

                // ParseCommandText may leave the output text null, and then the SQL is rebuilt
                // from the parser.
                if (commandText == null)
                    commandText = parser.ToSql();

                index = batchedCommands.Count;
                BatchedCommand cmd = new BatchedCommand(command, commandText, prepared, parser, commandFlags, tr);
                batchedCommands.Add(cmd);
                cache.Add(command.CommandText, cmd);
            }
            else
            {
                BatchedCommand hit = (BatchedCommand)cache[command.CommandText];

                // The stored hasReturnValue field holds the prepared flag and Position holds the
                // command flags, matching the argument order of the first BindParameters call.
                SQLServerCommand.BindParameters(true, 
                    command.Parameters, hit.hasReturnValue, hit.parseInfo, hit.Position, hit.descriptor);

                index = batchedCommands.Count;
                batchedCommands.Add(new BatchedCommand(command, hit.commandText, hit.hasReturnValue, hit.parseInfo, hit.Position, hit.descriptor));
            }

            return index;
        }

        internal int ExecuteBatch()
        {
            // Must run after the last AddCommand, since it flattens the parameters present at this
            // moment into the shared collection.
            PrepareForExecution();

            if (ExceptionTracer.Level > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < batchedCommands.Count; i++)
                {
                    sb.Append(batchedCommands[i].commandText);
                    sb.Append("\n");
                }
                ExceptionTracer.PrintCommand(sb.ToString(), (DbParameterCollection)_parameters);
            }

            executed = ExecuteCommand_();

            return executed;
        }

        /// <summary>
        /// Returns false with rows -1 and no exception when the batch was disposed or commandId is
        /// past the end; otherwise any exception is built from that command's errors but not
        /// thrown.
        /// </summary>
        internal bool TryGetResult(int commandId, out int rows, out Exception ex)
        {
            bool ok = false;
            ex = null;
            rows = -1;

            if (batchedCommands != null && commandId < batchedCommands.Count)
            {
                rows = batchedCommands[commandId].RowCount;
                ok = true;

                BatchedCommand leaf = batchedCommands[commandId];
                if (leaf.Errors != null)
                    ex = new SQLServerException(leaf.Errors);
            }

            return ok;
        }

        /// <summary>
        /// Returns the batch's clone, whose Index carries the offset added by PrepareForExecution
        /// once the batch has executed.
        /// </summary>
        internal DbParameter GetParameter(int cmdId, int index)
        {
            BatchedCommand hit = batchedCommands[cmdId];
            return hit.Parameters[index];
        }

        /// <summary>
        /// Keeps connection and timeout so the batch can be refilled; each field is checked for
        /// null, so this also runs after Dispose.
        /// </summary>
        internal void Reset()
        {
            if (_parameters != null)
                _parameters.Clear();
            if (batchedCommands != null)
                batchedCommands.Clear();
            if (cache != null)
                cache.Clear();
            executed = 0;
        }

        /// <summary>
        /// Afterwards Count, AddCommand and ExecuteBatch dereference null fields and throw.
        /// </summary>
        public void Dispose()
        {
            _connection = null;
            _parameters = null;
            batchedCommands = null;
            cache = null;
        }

        /// <summary>
        /// Renumbers parameters into one sequence: with 2 parameters in command 0 and 3 in command
        /// 1, the second command's indexes gain 2, so 0, 1, 2 become 2, 3, 4.
        /// </summary>
        private void PrepareForExecution()
        {
            int n = 0;
            for (int i = 0; i < batchedCommands.Count; i++)
            {
                BatchedCommand hit = batchedCommands[i];
                int arrayLength = hit.Parameters.Length;

                for (int j = 0; j < arrayLength; j++)
                {
                    SQLServerParameter param = hit.Parameters[j];
                    param.Index += n;
                    _parameters.Add(param);
                }
                n += arrayLength;
            }

            // Both calls work on the merged collection, so they must follow the loop.
            _parameters.PrepareAddrParameters(_connection.Session, 0);
            _parameters.InitializeReSendValues(-1);
        }

        private int ExecuteCommand_()
        {
            TdsRequest client;

            SQLServerSession session = _connection.Session;
            // The request gets this batch as well as the session stream; RowCount, Errors and
            // Warnings are read from the batched commands after Execute returns.
            client = new RowRequest(session.GetStream(), this);

            client.parameters = _parameters;
            client.tokenState = ExecutionKind.BatchArray;
            client.receiveTimeout = _commandTimeout;
            client.keepRowCount = true;
            client.Execute(null);

            // All errors come first in batch order, then all warnings; the exception is thrown
            // only if at least one was collected.
            if (collectErrors)
            {
                SQLServerErrorCollection errors = new SQLServerErrorCollection();

                for (int i = 0; i < batchedCommands.Count; i++)
                {
                    BatchedCommand hit = batchedCommands[i];
                    if (hit.Errors != null)
                    {
                        for (int j = 0; j < hit.Errors.Count; j++)
                            errors.Add(hit.Errors[j]);
                    }
                }

                for (int j = 0; j < batchedCommands.Count; j++)
                {
                    BatchedCommand hit = batchedCommands[j];
                    if (hit.Warnings != null)
                    {
                        for (int i = 0; i < hit.Warnings.Count; i++)
                            errors.Add(hit.Warnings[i]);
                    }
                }

                if (errors.Count > 0)
                    throw new SQLServerException(errors);
            }

            // Sums row counts, skipping -1: counts 3, -1 and 2 give 5.
            int affected = 0;
            for (int i = 0; i < batchedCommands.Count; i++)
            {
                int rows = batchedCommands[i].RowCount;
                if (rows != -1)
                    affected += rows;
            }
            return affected;
        }

        // -------------------------------------------------------------------
        //  INTERNAL CLASS BatchedCommand
        // -------------------------------------------------------------------

        internal sealed class BatchedCommand
        {
            #region INTERNAL MEMBERS
            internal readonly SQLServerParameter[] Parameters;
            internal readonly string commandText;
            internal readonly bool hasReturnValue;
            internal readonly StatementParser parseInfo;
            internal readonly int Position;
            internal readonly ParameterStyle descriptor;
            internal SQLServerErrorCollection Errors;
            internal SQLServerErrorCollection Warnings;
            internal int RowCount;
            #endregion

            #region INTERNAL METHODS
            /// <summary>
            /// Stores each parameter's ICloneable clone plus the already-parsed text and parse
            /// data, so fresh and cached entries are built alike.
            /// </summary>
            internal BatchedCommand(SQLServerCommand command, string sql,
                bool prepared, StatementParser parser, int commandFlags, ParameterStyle tr)
            {
                SQLServerParameter[] array = new SQLServerParameter[command.Parameters.Count];

                for (int i = 0; i < array.Length; i++)
                {
                    SQLServerParameter p = command.Parameters[i];
                    array[i] = ((ICloneable)p).Clone() as SQLServerParameter;
                }

                Parameters = array;
                commandText = sql;
                hasReturnValue = prepared;
                parseInfo = parser;
                Position = commandFlags;
                descriptor = tr;
            }
            #endregion
        }
        // end of BatchedCommand
    }
    // end of CommandBatch
}
