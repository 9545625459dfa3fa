/*
 * Groups DB2 commands into a single DRDA batch request, sends it in one submit, and then reports
 * each command's row count, error and parameters by the index that AddCommand handed out. Callers
 * add commands, call Execute, read results per index with GetRecordsAffected and GetParameter, and
 * call Clear before starting another batch on the same object. Parse trees are cached by command
 * text, so identical texts in one batch are parsed once and share a parser object. Under
 * auto-commit the whole batch is committed once on success, and it is rolled back on most negative
 * DB2 errors before the exception propagates.
 */
namespace JalroNia.DB2
{
    using System;
    using System.Data;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;

    using JalroNia.DB2.DRDA;
    using MiviTra.Parser;

    /// <summary>
    /// This is a helper class for sending batched commands. A command category and state machanism is not
    /// used here since there would be no difference between just executing a command and 
    /// executing commands in at batch since both would allow for the same transitions and methods.
    /// </summary>
    sealed class DB2BatchCommand : IDisposable
    {
        internal const string footprint = "$Revision:   1.6  $";
        private DRDABatchStatementRequest m_batchStatementRequest;
        private DB2Connection m_connection;
        private int m_commandTimeout;
        /// <summary>
        /// Position in this list is the command identifier; AddCommand returns it and
        /// GetRecordsAffected and GetParameter index by it.
        /// </summary>
        private List<DB2CommandInfo> m_commandInfoList;
        /// <summary>
        /// Maps command text to the parser object produced for it, valid only until Clear.
        /// </summary>
        private Hashtable m_parseTrees;
        /// <summary>
        /// A value of -1 after ExecuteBatch means no statement reported a count.
        /// </summary>
        private int m_recordsAffected; // Records affected for entire batch of statements.   

        // ----DB2BatchCommand-------------------------------------------------
        // Base constructor for this class.
        // --------------------------------------------------------------------
        internal DB2BatchCommand(
            DB2Command command)
        {
            // Stays null when no command is given; ExecuteBatch later attaches the connection's
            // session if the request still has none.
            DB2Session session = null;
            this.m_commandInfoList = new List<DB2CommandInfo>();
            this.m_parseTrees = new Hashtable();

            if (command != null)
            {
                this.m_connection = command.Connection;
                session = m_connection.Session;
                this.m_commandTimeout = command.CommandTimeout;
            }

            this.m_batchStatementRequest = new DRDABatchStatementRequest(session);
        }

        internal DB2Connection Connection
        {
            // used by CommandBatcher to check if batching is allowed on this connection state
            get
            {
                return this.m_connection;
            }
        }

        /// <summary>
        /// Number of commands added since construction or the last Clear.
        /// </summary>
        internal int BatchCount
        {
            get
            {
                return m_commandInfoList.Count;
            }
        }

        // ----AddCommand------------------------------------------------------
        // Adds this command to the batched execution.
        // --------------------------------------------------------------------
        internal int AddCommand(DB2Command command)
        {
            object parserObject = command.ParserObject;
            // On the first occurrence of a text, the command parses itself and its tree is cached.
            // Later occurrences skip parsing and get the cached object assigned, so all commands
            // with the same text in this batch share one parser object.
            if (!this.m_parseTrees.Contains(command.CommandText))
            {
                command.ParseCommand();
                this.m_parseTrees.Add(command.CommandText, command.ParserObject);
                parserObject = command.ParserObject;
            }
            else
            {
                parserObject = this.m_parseTrees[command.CommandText];
                command.ParserObject = parserObject;
            }

            DB2Parameter[] parameters = command.CreateReorderedParameters(true);
            DB2CommandInfo commandInfo = new DB2CommandInfo(parserObject, parameters);

            // The identifier is the count before adding, so the first command gets 0 and the third
            // gets 2.
            int commandIdentifier = this.m_commandInfoList.Count;
            m_commandInfoList.Add(commandInfo);

            return commandIdentifier;
        }

        // ----Execute---------------------------------------------------------
        // Executes this command and returns whatever the result was for the
        // statement type.
        // --------------------------------------------------------------------
        internal int Execute()
        {
            // BuildBatch must run first: it gives every queued command a package section and adds
            // its statement to the request that ExecuteBatch submits.
            this.BuildBatch();

            m_recordsAffected = this.ExecuteBatch();

            return m_recordsAffected;
        }

        // ----GetRecordsAffected----------------------------------------------
        // Returns a commands rows affected and/or error information.
        // --------------------------------------------------------------------
        internal bool GetRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
        {
            // The return value is UpdateAttempted, which BuildBatch sets for every queued command,
            // so after Execute it is true even for a command whose Exception is set. An identifier
            // outside 0 to BatchCount-1 throws from the list indexer.
            bool updateAttempted = this.m_commandInfoList[commandIdentifier].UpdateAttempted;
            error = this.m_commandInfoList[commandIdentifier].Exception;
            recordsAffected = this.m_commandInfoList[commandIdentifier].RowsAffected;
            return updateAttempted;
        }

        // ----GetParameter----------------------------------------------------
        // Returns the output parameter information.
        // --------------------------------------------------------------------
        internal DbParameter GetParameter(int commandIndex, int parameterIndex)
        {
            DB2CommandInfo commandInfo = this.m_commandInfoList[commandIndex];
            // Returns the parameter object held by the command info, so a return value filled in
            // by CheckReturnValue is visible here.
            return commandInfo.Parameters[parameterIndex];
        }

        // ----Clear-----------------------------------------------------------
        // Clears all the batch variables so the next batch can start.
        // --------------------------------------------------------------------
        internal void Clear()
        {
            // The null checks let Clear run after Dispose, which sets the list and the parse-tree
            // table to null.
            if (this.m_commandInfoList != null)
            {
                m_commandInfoList.Clear();
            }

            if (this.m_parseTrees != null)
            {
                this.m_parseTrees.Clear();
            }

            if (this.m_batchStatementRequest != null)
            {
                this.m_batchStatementRequest.reset();
            }
            this.m_recordsAffected = 0;
        }

        // ----Dispose---------------------------------------------------------
        // Disposes this object
        // --------------------------------------------------------------------
        public void Dispose()
        {
            // Only drops references; the batch request is not reset here. After this, AddCommand,
            // BatchCount and Execute reach a null list.
            this.m_connection = null;
            this.m_commandInfoList = null;
            this.m_parseTrees = null;
        }

        // ----BuildBatch------------------------------------------------------
        // Assigns a package section to each command and adds it to the batch
        // request.
        // --------------------------------------------------------------------
        void BuildBatch()
        {
            for (int ii = 0; ii < m_commandInfoList.Count; ++ii)
            {
                DB2CommandInfo info = m_commandInfoList[ii];
                // Each command gets a free package section matching whether it is a procedure and
                // whether it has parameters, and the section is marked for close before the
                // statement is queued. Statements go into the request in identifier order.
                info.PackageConsistencyToken = m_connection.Session.PackageManager.GetFreePackageSectionObject(info.IsProcedure, info.HasParameters);
                m_connection.Session.PackageManager.MarkPackageSectionForClose(info.PackageConsistencyToken);
                this.m_batchStatementRequest.AddStatement(info);
                // Set as soon as the statement is queued, before anything is sent.
                info.UpdateAttempted = true;
            }
        }

        // ----ExecuteBatch----------------------------------------------------
        // Executes this command.
        // --------------------------------------------------------------------
        int ExecuteBatch()
        {
            DB2Session session = this.m_connection.Session;
            // Needed when the constructor received no command and built the request without a
            // session.
            if (this.m_batchStatementRequest.Session == null)
                this.m_batchStatementRequest.SetSession(session);

            // The -1 marks that no count has been seen yet. Worked: statement counts 3, -1, 2 give
            // -1, then 0+3=3, 3 unchanged, then 5; if every count is negative the result stays -1.
            m_recordsAffected = -1;

            try
            {
                m_batchStatementRequest.submitRequest(m_commandTimeout);
                m_batchStatementRequest.processMode = 2;

                // This class never writes RowsAffected or Exception; they are read from each
                // command info only after the reply has been processed.
                m_batchStatementRequest.processReply();
                for (int ii = 0; ii < m_commandInfoList.Count; ++ii)
                {
                    DB2CommandInfo info = m_commandInfoList[ii];

                    CheckReturnValue(info);

                    // For a procedure with result sets, every entry of the request's result-set
                    // array is closed, detached from the session and cleared. Otherwise a
                    // result-set request built on the batch request is created only to be closed
                    // and detached.
                    if (info.IsProcedure && 
                        this.m_batchStatementRequest.resultSetArray != null && 
                        this.m_batchStatementRequest.numResultSets >= 1)
                    {
                        for (int i = 0; i < this.m_batchStatementRequest.resultSetArray.Length; ++i)
                        {
                            this.m_batchStatementRequest.resultSetArray[i].Close();
                            this.m_batchStatementRequest.resultSetArray[i].SetSession(null);
                            this.m_batchStatementRequest.resultSetArray[i] = null;
                        }
                    }
                    else
                    {
                        DRDAResultSetRequest resultSet = new DRDAResultSetRequest(this.m_batchStatementRequest);
                        resultSet.Close();
                        resultSet.SetSession(null);
                        resultSet = null;
                    }

                    // ShouldFreeSection is not set in this class; when it is true, the section
                    // assigned in BuildBatch goes back to the package manager now.
                    if (info.ShouldFreeSection)
                    {
                        session.PackageManager.FreePackageSectionObject(info.PackageConsistencyToken);
                    }


                    if (info.RowsAffected >= 0)
                    {
                        if (m_recordsAffected == -1)
                        {
                            m_recordsAffected = 0;
                        }
                        m_recordsAffected += info.RowsAffected;
                    }
                } // for each command info

                // One commit covers all statements; afterwards every command's section token is
                // cleared so no info still refers to a section.
                if (session.IsAutoCommit)
                {
                    session.CommitTransaction();

                    for (int ii = 0; ii < m_commandInfoList.Count; ++ii)
                    {
                        m_commandInfoList[ii].PackageConsistencyToken = null;
                    }
                }
            }
            catch (DB2Exception DB2Err)
            {
                // Rollback happens only for negative DB2 error numbers other than -30081 and only
                // under auto-commit; in a manual-commit session the caller's transaction is left
                // as is. Tokens are cleared as after a commit.
                if ((DB2Err.Number != -30081)
                    && session.IsAutoCommit
                    && (DB2Err.Number < 0)
                    )
                {
                    // May need to purge session cach and 
                    // reset thrashed packages; do so unless
                    // we are in a manual commit client session.

                    session.RollbackTransaction();
                    for (int ii = 0; ii < m_commandInfoList.Count; ++ii)
                    {
                        m_commandInfoList[ii].PackageConsistencyToken = null;
                    }
                }
                // Rethrows the same exception with its stack; exceptions that are not DB2Exception
                // skip this block and no rollback is done.
                throw;
            }
            return m_recordsAffected;
        }

        // ----CheckReturnValue------------------------------------------------
        // Set's any procedure's the return value to 0 if it's null and the
        // stored procedure doesn't have a valid return value.
        // --------------------------------------------------------------------
        static void CheckReturnValue(DB2CommandInfo commandInfo)
        {
            // Acts only when a return-value parameter exists and its Value is null; DBNull.Value
            // is not null and is left alone. The zero matches the DbType, e.g. Int64 gets 0L,
            // String and VarNumeric get "0", and any other type, such as Boolean, gets int 0.
            int retIndex = DB2ParameterCollection.IndexOfRetVal(commandInfo.Parameters);
            if ((retIndex >= 0) && (commandInfo.Parameters[retIndex] != null) && 
                (commandInfo.Parameters[retIndex].Value == null))
            {
                switch (commandInfo.Parameters[retIndex].DbType)
                {
                    case DbType.Int32:
                        commandInfo.Parameters[retIndex].Value = (int)0;
                        break;
                    case DbType.Int64:
                        commandInfo.Parameters[retIndex].Value = (long)0;
                        break;
                    case DbType.Int16:
                        commandInfo.Parameters[retIndex].Value = (short)0;
                        break;
                    case DbType.SByte:
                        commandInfo.Parameters[retIndex].Value = (SByte)0;
                        break;
                    case DbType.Decimal:
                        commandInfo.Parameters[retIndex].Value = (decimal)0;
                        break;
                    case DbType.Double:
                        commandInfo.Parameters[retIndex].Value = (double)0.0;
                        break;
                    case DbType.String:
                    case DbType.VarNumeric:
                        commandInfo.Parameters[retIndex].Value = "0";
                        break;
                    default:
                        commandInfo.Parameters[retIndex].Value = (int)0;
                        break;
                }
            }
        }
    }
}
