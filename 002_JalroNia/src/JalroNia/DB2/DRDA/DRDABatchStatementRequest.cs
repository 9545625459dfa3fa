/*
 * Sends a whole list of commands in one DRDA request and then splits the single reply stream back
 * into per-command results. submitRequest writes either a prepare plus execute or an
 * execute-immediate for each command and records how many SQLCA replies that command will produce.
 * It then rewinds to the first command and hands off to the base class to send the request and
 * read the reply. While replies are read, processSQLCA counts SQLCAs for the current command; when
 * the expected count is reached, it stores rows affected and any exception into that command's
 * DB2CommandInfo and moves on.
 */
using System;
using System.Collections.Generic;

namespace JalroNia.DB2.DRDA
{
    internal class DRDABatchStatementRequest : DRDAExecuteStatementRequest
    {
        /// <summary>
        /// Order matters: reply processing pairs SQLCAs with commands by list position.
        /// </summary>
        internal List<DB2CommandInfo> CommandInfoList;
        /// <summary>
        /// -1 means no current command. During reply processing this names the command whose SQLCAs
        /// are being read.
        /// </summary>
        internal int CurrentStatementIndex;
        /// <summary>
        /// SQLCAs seen so far for the current command. It resets to zero each time the batch
        /// advances to the next command.
        /// </summary>
        private int m_currentSqlCACount;

        /// <summary>
        /// Starts with no command text or parameters of its own; commands are supplied through
        /// AddStatement.
        /// </summary>
        internal DRDABatchStatementRequest(DB2Session session)
            : base(session, null, null)
        {
            CommandInfoList = new List<DB2CommandInfo>();
            CurrentStatementIndex = -1;
            m_currentSqlCACount = 0;
        }

        /// <summary>
        /// Adds a DB2CommandInfo to the list of commands.
        /// </summary>
        internal void AddStatement(DB2CommandInfo commandInfo)
        {
            CommandInfoList.Add(commandInfo);
        }

        /// <summary>
        /// Removes a command from the list of commands
        /// </summary>
        internal void RemoveStatement(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside the list.
            CommandInfoList.RemoveAt(index);
        }

        /// <summary>
        /// Moves to the first statement of the batch of statements.
        /// </summary>
        private void MoveToFirstStatement()
        {
            // Starting from -1 makes MoveToNextStatement skip recording results and land on index
            // 0 with that command's parameters loaded.
            CurrentStatementIndex = -1;
            MoveToNextStatement();
        }

        /// <summary>
        /// Moves to the next statement of the batch of statements.
        /// </summary>
        private void MoveToNextStatement()
        {
            DB2CommandInfo commandInfo;
            // Saves the results of the command being left before the index moves on.
            if (CurrentStatementIndex >= 0 && CurrentStatementIndex < CommandInfoList.Count)
            {
                commandInfo = CommandInfoList[CurrentStatementIndex];
                commandInfo.RowsAffected = NumRowsAffected;
                commandInfo.Exception = CurrentException;
            }
            CurrentStatementIndex++;
            // Past the last command nothing is loaded, so Parameters keep the final command's
            // values.
            if (CurrentStatementIndex >= 0 && CurrentStatementIndex < CommandInfoList.Count)
            {
                commandInfo = CommandInfoList[CurrentStatementIndex];
                Parameters = commandInfo.Parameters;
                PackageConsistencyToken = commandInfo.PackageConsistencyToken;
            }
        }

        internal override bool submitRequest(int timeout)
        {
            CurrentStatementIndex = 0;
            while (CurrentStatementIndex < CommandInfoList.Count)
            {
                DB2CommandInfo commandInfo = CommandInfoList[CurrentStatementIndex];
                PackageConsistencyToken = commandInfo.PackageConsistencyToken;
                Parameters = commandInfo.Parameters;
                bool shouldPrepare = true;
                // Worked count: a parameterised non-procedure under auto-commit outside XA expects
                // 3 SQLCAs (auto-commit, prepare, execute). A parameterless one expects 2, and a
                // procedure sent without prepare expects 1.
                commandInfo.ExpectedSqlCACount = 0;

                if (!commandInfo.IsProcedure
                && !Session.IsXAConnection
                && Session.IsAutoCommit)
                    commandInfo.ExpectedSqlCACount++;

                // Takes the prepare-and-execute path for parameters, procedures, or an MVS server
                // below major version 8, even when there are no parameters.
                if (commandInfo.HasParameters || commandInfo.IsProcedure || (Session.Communication.ServerType == DRDAPlatform.MVS && Session.Communication.ServerMajorVersion < 8))
                {
                    isStoredProcedure = commandInfo.IsProcedure;
                    // Procedures skip the prepare unless the communication layer enables it, which
                    // removes one expected SQLCA.
                    if (isStoredProcedure && !Session.Communication.EnableRealStoredProcPrepare)
                        shouldPrepare = false;

                    if (shouldPrepare)
                    {
                        writePRPSQLSTT(commandInfo.CommandText, false, false);
                        processMode = 0;
                        commandInfo.ExpectedSqlCACount++;
                    }
                    if (isStoredProcedure)
                    {
                        spName = commandInfo.ProcedureName;
                        processMode = 0;
                    }
                    else
                    {
                        spName = null;
                        // Only prepared non-procedure statements are flagged to have their section
                        // freed.
                        commandInfo.ShouldFreeSection = true;
                    }
                    // The flag is true for every command except the last.
                    writeEXCSQLSTT((CurrentStatementIndex < (CommandInfoList.Count - 1)));
                    commandInfo.ExpectedSqlCACount++;
                }
                else
                {
                    writeEXCSQLIMM(commandInfo.CommandText,
                        (CurrentStatementIndex < (CommandInfoList.Count - 1)));
                    commandInfo.ExpectedSqlCACount++;
                }

                CurrentStatementIndex++;
            }

            // The loop left Parameters and the token on the last command; rewinding makes reply
            // processing start with command 0.
            MoveToFirstStatement();

            return base.submitRequest(timeout);
        }

        public override void processSQLCA()
        {
            base.processSQLCA();
            m_currentSqlCACount++;
            // Advances as soon as the current command has received the number of SQLCAs that
            // submitRequest predicted for it.
            if (m_currentSqlCACount >= CommandInfoList[CurrentStatementIndex].ExpectedSqlCACount)
            {
                MoveToNextStatement();
                m_currentSqlCACount = 0;
            }
        }

        public override void processSQLCAX()
        {
            base.processSQLCAX();
            DB2CommandInfo commandInfo = CommandInfoList[CurrentStatementIndex];
            if (!commandInfo.IsProcedure)
            {
                // For non-procedures, a non-negative SqlErrD3 becomes the rows-affected value that
                // MoveToNextStatement stores. A negative value leaves the previous count in place.
                if (SqlErrD3 >= 0)
                {
                    m_numRowsAffected = SqlErrD3;
                    m_resultType = DRDAResultType.RESULT_ROWS_AFFECTED;
                    checkingForAdditionalUpdateCounts = true;
                }
            }
        }

        internal override void reset()
        {
            // Drops the old command list and rewinds the index and counter so a reused request
            // starts a fresh batch.
            base.reset();
            CommandInfoList = new List<DB2CommandInfo>();
            CurrentStatementIndex = -1;
            m_currentSqlCACount = 0;
        }
    }
}
