using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;
using JalroNia.DB2.DRDA;
using MiviTra.Common;
using MiviTra.Parser;

namespace JalroNia.DB2
{
	/// <summary>
	/// Class to contain common DB2 ADO.NET features.
	/// In particular, some of the common property and execute methods
	/// are here.
	/// </summary>
	internal class DB2CommandImpl:CommonCommandImpl
	{
        internal const string footprint = "$Revision:   1.51  $";

        // statement types reported by the SQL parser
        private const int SQL_TYPE_SELECT = 1;
        private const int SQL_TYPE_PROCEDURE_CALL = 3;

        // parser translation flags
        private const int XLAT_API = 3;
        private const int XLAT_CATALOG = 4;

        private DB2Command m_command;
        internal string m_previous_commandText = null;
        internal CommandType m_previous_commandType = CommandType.Text;

        internal DRDA.DRDAExecuteStatementRequest executeStmtReq;
        internal DRDA.DRDAQueryStatementRequest queryStmtReq;
        internal DB2ResultSetImpl[] resultSetArray;
        internal int currentResultSetNumber = 0;
        internal int numResultSets = 0;
        internal DB2ResultSetImpl resultSet;
        private DRDAByteOrderedDataWriter m_writer;
        private DRDAByteOrderedDataReader m_reader;
        internal bool isBatchSelect;
        private DRDAPkgNamCsn m_packageConsistencyToken;
        private bool needsToBePrepared;
        private DataTable m_keyCols;
        private BaseSQL m_parser;
        private DB2EscapeTranslator m_translator;
        private DB2StoredProcedureInfo m_spInfo;
        private DB2RowStatus[] rowStatus;
        
		#region property Command

        internal DB2Command Command
        {
			get{ return m_command;}
		}
        #endregion property Command


        #region property PRPSQLSTT Consistency Token

        internal DRDAPkgNamCsn PackageConsistencyToken
        {
            get { return m_packageConsistencyToken; }
            // The token is pushed to both request objects so either one uses the current section.
            set
            {
                m_packageConsistencyToken = value;
                if (executeStmtReq != null)
                    executeStmtReq.PackageConsistencyToken = value;
                if (queryStmtReq != null)
                    queryStmtReq.PackageConsistencyToken = value;
            }
        }
        #endregion property PRPSQLSTT Consistency Token

        #region construction/destruction

		internal DB2CommandImpl(DB2Command command): base()
		{
			m_command = command;
			m_useBatchEmulation = false;
            needsToBePrepared = true;
            m_parser = null;
            m_spInfo = null;
            m_translator = new DB2EscapeTranslator();
            m_translator.Command = this;
            m_commandTimeout = 0;
        }

		~DB2CommandImpl()
		{
            // The finalizer returns a section still held, so it is not lost when Dispose was never
            // called.
            if (PackageConsistencyToken != null)
            {
                DB2ConnectionImpl cr = ConnectionImpl;
                if (cr != null)
                    cr.freePackageSectionObject(PackageConsistencyToken);
                PackageConsistencyToken = null;
            }
        }

        internal void Dispose()
        {
            // Dispose runs once; later calls do nothing, and the connection and parameter
            // references are dropped.
            if (!m_disposed)
            {
                if (PackageConsistencyToken != null)
                {
                    if (ConnectionImpl != null)
                        ConnectionImpl.freePackageSectionObject(PackageConsistencyToken);
                    PackageConsistencyToken = null;
                }
                m_connectionImpl = null;
                m_transactionImpl = null;
                m_parameters = null;
                m_commandText = null;
                m_disposed = true;
            }
        }

        #endregion construction/destruction
       
        #region Internal methods
        
        internal DRDA.DRDAByteOrderedDataReader Reader
        {
            get { return m_reader; }
            set
            {
                // Both request objects are created lazily on the first Reader or Writer
                // assignment. The reader is set first, so a request may start with a null writer
                // that the Writer setter then fills in.
                DB2ConnectionImpl conn = (DB2ConnectionImpl)ConnectionImpl;
                DRDACommunication comm = (conn == null ? null : conn.Communication);
                m_reader = value;
                if (queryStmtReq == null)
                    queryStmtReq = new DRDAQueryStatementRequest(conn, comm, m_reader, m_writer, PackageConsistencyToken);
                if (executeStmtReq == null)
                    executeStmtReq = new DRDAExecuteStatementRequest(conn, comm, m_reader, m_writer, this, PackageConsistencyToken);
                executeStmtReq.reader = m_reader;
                queryStmtReq.reader = m_reader;
            }
        }

        internal DRDA.DRDAByteOrderedDataWriter Writer
        {
            get { return m_writer; }
            set
            {
                DB2ConnectionImpl conn = (DB2ConnectionImpl)ConnectionImpl;
                DRDACommunication comm = (conn == null ? null : conn.Communication);
                m_writer = value;
                if (queryStmtReq == null)
                    queryStmtReq = new DRDAQueryStatementRequest(conn, comm, m_reader, m_writer, PackageConsistencyToken);
                if (executeStmtReq == null)
                    executeStmtReq = new DRDAExecuteStatementRequest(conn, comm, m_reader, m_writer, this, PackageConsistencyToken);
                queryStmtReq.writer = m_writer;
                executeStmtReq.writer = m_writer;
            }
        }

        internal void closeResultSets()
        {
            // A single open result set takes precedence; the array is closed and cleared only when
            // no single set is held.
            if (resultSet != null)
                resultSet.close();
            else if (resultSetArray != null)
            {
                for (int x = 0; x < resultSetArray.Length; x++)
                    if (resultSetArray[x] != null)
                        resultSetArray[x].close();
                resultSetArray = null;
                currentResultSetNumber = 0;
            }
        }
        #endregion Public methods

        #region base class methods

        /// <summary>
		/// Cancel currently active SQL requests for this command.
		/// </summary>
		override protected void doCancel()
		{
            if (ConnectionImpl.InterruptToken != null )
                ConnectionImpl.doCancel();
		}

		/// <summary>
		/// Create a data parameter for use with this command.
		/// </summary>
		/// <returns> create DB2Parameter object</returns>
        override protected IDbDataParameter  doCreateParameter()
		{
			return new DB2Parameter();
		}

		/// <summary>
		/// Execute the statement and return the number of rows affected.
		/// </summary>
		/// <returns>Number of rows affected by this command.</returns>
        override protected int doExecuteNonQuery()
		{
            // Array binding without server support falls back to per-row batch emulation in the
            // base class.
            if (m_arrayBindCount > 0 && !ConnectionImpl.Communication.EnableArrayBinding)
                return batchExecuteForArrayBinding();

            int rowsAffected = -1;

            Reader = ConnectionImpl.Communication.Reader;
            Writer = ConnectionImpl.Communication.Writer;
            // for nonquery, set number of result sets to 0
            numResultSets = 0;

            // Pre-process
            parseCommand(CommandBehavior.Default, false);

            try
            {
                do
                {
                    // RedoCommand is cleared at the start of each pass. A retry happens only when
                    // something during this pass sets it again.
                    ConnectionImpl.RedoCommand = false;
                    bool hasParams = (CommandTextParameterCount > 0);
                    if (PackageConsistencyToken == null)
                        PackageConsistencyToken = ConnectionImpl.getFreePackageSectionObject(IsProcedure, hasParams);
                    int type = SqlType;

                    // SELECT text run as a non-query still opens a cursor. The rows are discarded,
                    // and only the row count and column metadata are kept.
                    if (type == SQL_TYPE_SELECT)
                    {
                        // we must have a result set for SELECTS            

                        // get the columns out of the cache, if it exists there.
                        queryStmtReq.Columns = getColumnsFromCache();
                        if (hasParams)
                            queryStmtReq.Parameters = (DB2ParameterCollection)m_parameters;

                        // In auto-commit mode the section was freed after the previous execute, so
                        // any earlier prepare no longer applies and the statement is prepared
                        // again.
                        if (ConnectionImpl.AutoCommit)
                            needsToBePrepared = true;
                        if (needsToBePrepared)
                            queryStmtReq.writePRPSQLSTT(NativeCommandText, true, false);
                        queryStmtReq.openQuery();

                        // Inside a do-while, continue jumps straight to the loop condition. The
                        // pass repeats only if RedoCommand was set true in the meantime; otherwise
                        // the loop ends and -1 is returned as the row count.
                        if (!queryStmtReq.submitRequest(CommandTimeout))
                            continue;

                        queryStmtReq.processMode = 0; // process OPNQRY, QRYDSC, QRYDTA, ENDQRYRM, ENSQRY and others
                        queryStmtReq.processReply();
                        rowsAffected = queryStmtReq.NumRowsAffected;

                        // if the cursor is open (it should be in this branch...) close it
                        if (queryStmtReq.isCursorOpen)
                        {
                            // The cursor is closed through a throwaway result set so the server
                            // side is released before returning.
                            resultSet = new DB2ResultSetImpl(queryStmtReq, queryStmtReq.comm);
                            resultSet.close();
                            resultSet = null;
                        }

                        // save the retrieved query information into the column cache.
                        saveColumnsToCache(queryStmtReq.Columns);
                    }
                    else
                    {
                        // we have I/U/D/whatever... we MUST NOT have a result set - or do we?
                        // Some stored procedures return result sets, so we assume here
                        // that stored procedures will have result sets and calls the processReply
                        // method, else it just processes reply for any return result set.

                        if (hasParams || IsProcedure)
                        {
                            executeStmtReq.Parameters = (DB2ParameterCollection)m_parameters;
                            executeStmtReq.isStoredProcedure = IsProcedure;
                            if (ConnectionImpl.AutoCommit)
                                needsToBePrepared = true;
                            // A procedure is prepared only when EnableRealStoredProcPrepare is on;
                            // otherwise this overrides the auto-commit rule just above.
                            if (IsProcedure &&
                                !ConnectionImpl.Communication.EnableRealStoredProcPrepare)
                                needsToBePrepared = false;
                            if (needsToBePrepared)
                            {
                                executeStmtReq.writePRPSQLSTT(NativeCommandText, false, false);
                                executeStmtReq.processMode = 2;
                            }
                            if (IsProcedure)
                            {
                                executeStmtReq.spName = ProcedureName;
                                // For procedures processMode is always 0, replacing the value set
                                // after the prepare.
                                executeStmtReq.processMode = 0;
                            }
                            if (m_arrayBindCount > 0 && ConnectionImpl.Communication.EnableArrayBinding)
                                executeStmtReq.parmArraySize =
                                    m_arrayBindCount;
                            executeStmtReq.writeEXCSQLSTT();
                        }
                        else
                            executeStmtReq.writeEXCSQLIMM(NativeCommandText);

                        if (!executeStmtReq.submitRequest(CommandTimeout))
                            continue;

                        executeStmtReq.processReply();
                        rowsAffected = executeStmtReq.NumRowsAffected;
                        numResultSets = executeStmtReq.numResultSets;
                    }
                } while (ConnectionImpl.RedoCommand);
            }
            catch (DB2Exception e)
            {
                // The rollback and section release happen only for negative error numbers other
                // than -30081. The connection must be in auto-commit outside a global transaction,
                // and no commit may have been chained on the request. The original exception is
                // always rethrown.
                if ( e.Number != -30081 && ConnectionImpl.AutoCommit && !executeStmtReq.chainCommit 
                                && !ConnectionImpl.inGlobalTransaction)
                    if ((queryStmtReq != null && !queryStmtReq.chainCommit) ||
                        (executeStmtReq != null && !executeStmtReq.chainCommit))
                        if (e.Number < 0)
                        {
                            ConnectionImpl.rollbackTransaction();
                            ConnectionImpl.freePackageSectionObject(PackageConsistencyToken);
                            PackageConsistencyToken = null;
                        }
                throw e;
            }

            // Under auto-commit the package section goes back to the pool after every execute, so
            // the next execute must prepare again. The prepared state is kept only when the
            // section is retained.
            if (ConnectionImpl.AutoCommit && !ConnectionImpl.inGlobalTransaction)
            {
                // this case is for SPs with no result sets - commit
                if (IsProcedure && numResultSets == 0)
                    ConnectionImpl.commitTransaction();
                // free the section as we are "done" with the statement
                ConnectionImpl.freePackageSectionObject(PackageConsistencyToken);
                PackageConsistencyToken = null;
            }
            else
                // Can reset this only if auto-commit is off and not in global transaction
                needsToBePrepared = false;

            return rowsAffected;
		}

		/// <summary>
		/// Execute a rowset returning statement and create a result set
		/// object. Enforce a command behavior.
		/// </summary>
		/// <returns>Result set object containing result rows.</returns>
        override protected IDataReader doExecuteReader(CommandBehavior behavior)
		{
			// Pre-process
			DB2DataReader newDataReader = null;
			Reader = ConnectionImpl.Communication.Reader;
			Writer = ConnectionImpl.Communication.Writer;

            string curTableCatalogName = null;
            string curTableSchemaName = null;
            string curTableName = null;
            bool tableHasPrimaryKey = false;

            /* OLE DB: We can only support one resultset at a time. */
            resultSet = null;

			parseCommand(behavior, false);
			try
			{
                do
                {
                    ConnectionImpl.RedoCommand = false;
                    bool hasParams = (CommandTextParameterCount > 0);
                    if (PackageConsistencyToken == null)
                        PackageConsistencyToken = ConnectionImpl.getFreePackageSectionObject(IsProcedure, hasParams);
                    // Sections used by readers are marked, so they are released when the reader's
                    // cursor closes rather than at execute end.
                    ConnectionImpl.markPackageSectionForClose(PackageConsistencyToken);
                    int type = SqlType;

                    if (type == SQL_TYPE_SELECT)
                    {
                        // KeyInfo needs a single-table SELECT. hasPrimaryKey also fills m_keyCols,
                        // which the column loop below reads.
                        if ((behavior & CommandBehavior.KeyInfo) != 0)
                        {
                            getSingleTableName(out curTableCatalogName, out curTableSchemaName, out curTableName);
                            tableHasPrimaryKey = hasPrimaryKey(curTableSchemaName, curTableName);
                        }

                        queryStmtReq.Columns = getColumnsFromCache();
                        // The command-level rowset size is the default. A rowset size given in the
                        // SQL text overrides it unless the parser reports -1.
                        queryStmtReq.rowSetSize = RowSetSize;
                        if (m_parser != null)
                        {
                            int cmdRowSetSize = m_parser.RowSetSize;
                            if (cmdRowSetSize != -1)
                                queryStmtReq.rowSetSize = cmdRowSetSize;
                        }
                        if (hasParams)
                            queryStmtReq.Parameters = (DB2ParameterCollection)m_parameters;

                        if (ConnectionImpl.AutoCommit)
                            needsToBePrepared = true;
                        if (needsToBePrepared)
                            if (ConnectionImpl.DeferPrepare)
                                queryStmtReq.writePRPSQLSTT(NativeCommandText, true, false);
                            else
                            {
                                queryStmtReq.writePRPSQLSTT(NativeCommandText, true, true);
                                if (!queryStmtReq.submitRequest(CommandTimeout))
                                    continue;
                                queryStmtReq.processReply();
                                // When the prepare reply asks for CLOB substitution, the statement
                                // is rebuilt and the loop runs again: setting RedoCommand to true
                                // makes the do-while condition pass, so the next pass prepares the
                                // rewritten text.
                                if (queryStmtReq.reExecutingWithClobSubstitution)
                                {
                                    reformulateWithClobSubstitution(queryStmtReq.Columns);
                                    ConnectionImpl.RedoCommand = true;
                                    continue;
                                }
                            }
                        queryStmtReq.openQuery();

                        if (!queryStmtReq.submitRequest(CommandTimeout))
                            continue;

                        queryStmtReq.processMode = 0; // process OPNQRY, QRYDSC, QRYDTA, ENDQRYRM, ENSQRY and others
                        queryStmtReq.processReply();

                        // The base-name fill-in also runs for KeyInfo when no key was found, so
                        // that metadata still gets schema, table and column names.
                        if (tableHasPrimaryKey || (type == SQL_TYPE_SELECT && (behavior & CommandBehavior.KeyInfo) != 0))
                        {
                            foreach (DB2Column col in queryStmtReq.Columns.Array)
                            {
                                /* Check whether table schema is sent by the server. */
                                if (col.BaseSchemaName == null || col.BaseSchemaName.Length == 0)
                                {
                                    // An unqualified table resolves to the connection's default
                                    // qualifier, trimmed, matching the qualifier hasPrimaryKey
                                    // used for the catalog lookup.
                                    if (curTableSchemaName == null || curTableSchemaName.Length == 0)
                                        curTableSchemaName = ConnectionImpl.DefaultQualifier.Trim();
                                    col.BaseSchemaName = curTableSchemaName;
                                }
                                if (col.BaseTableName == null || col.BaseTableName.Length == 0)
                                    col.BaseTableName = curTableName;
                                // Copy the column name into basecolumn name if not sent by the server.
                                if (col.BaseColumnName == null || col.BaseColumnName.Length == 0)
                                    col.BaseColumnName = col.ColumnName;

                                // m_keyCols holds every key column of the table. A column is
                                // marked unique only when the key has exactly one column, so with
                                // a two-column key neither column is unique on its own.
                                if (tableHasPrimaryKey)
                                    foreach (DataRow dr in m_keyCols.Rows)
                                        if (col.BaseSchemaName.Equals((string)dr[0]) &&
                                            col.BaseTableName.Equals((string)dr[1]) &&
                                            col.BaseColumnName.Equals((string)dr[2]))
                                            if ((bool)dr[4])
                                            {
                                                col.IsKeyColumn = CommonTertiary.TRUE;
                                                if (m_keyCols.Rows.Count == 1)
                                                    col.IsUnique = CommonTertiary.TRUE;
                                            }
                                            else
                                                col.IsUnique = CommonTertiary.TRUE;
                            }
                        }
                        // we always create the resultSet object for rowset returning statements
                        if (queryStmtReq.isCursorOpen)
                            resultSet = new DB2ResultSetImpl(queryStmtReq, queryStmtReq.comm);
                        newDataReader = new DB2DataReader(queryStmtReq, (DB2ConnectionImpl)m_connectionImpl, this, behavior);

                        // save the retrieved query information into the column cache.
                        saveColumnsToCache(queryStmtReq.Columns);
                    }
                    else
                    {
                        // we have I/U/D/whatever... we MUST NOT have a result set - or do we?
                        // Some stored procedures return result sets, so we assume here
                        // that stored procedures will have result sets and calls the processReply
                        // method, else it just processes reply for any return result set.

                        // set the rowset size appropriately
                        if (IsProcedure)
                            executeStmtReq.rowSetSize = m_spInfo.RowSetSize;
                        else
                        {
                            executeStmtReq.rowSetSize = RowSetSize;
                            if (m_parser != null)
                            {
                                int cmdRowSetSize = m_parser.RowSetSize;
                                if (cmdRowSetSize != -1)
                                    executeStmtReq.rowSetSize = cmdRowSetSize;
                            }
                        }
                        if (hasParams || IsProcedure)
                        {
                            executeStmtReq.Parameters = (DB2ParameterCollection)m_parameters;
                            executeStmtReq.isStoredProcedure = IsProcedure;
                            if (ConnectionImpl.AutoCommit)
                                needsToBePrepared = true;
                            if (IsProcedure &&
                                !ConnectionImpl.Communication.EnableRealStoredProcPrepare)
                                needsToBePrepared = false;
                            if (needsToBePrepared)
                            {
                                executeStmtReq.writePRPSQLSTT(NativeCommandText, false, false);
                                executeStmtReq.processMode = 0;
                            }
                            if (IsProcedure)
                            {
                                executeStmtReq.spName = ProcedureName;
                                executeStmtReq.processMode = 0;
                            }
                            executeStmtReq.writeEXCSQLSTT();
                        }
                        else
                            executeStmtReq.writeEXCSQLIMM(NativeCommandText);                        

                        if (!executeStmtReq.submitRequest(CommandTimeout))
                            continue;

                        executeStmtReq.processReply();

                        numResultSets = executeStmtReq.numResultSets;
                        resultSetArray = executeStmtReq.resultSetArray;

                        // When a procedure returns two or more result sets, the reader starts on
                        // the first set, which is already open. currentResultSetNumber 1 points at
                        // the next set to hand out.
                        if (IsProcedure && resultSetArray != null && numResultSets > 1)
                        {
                            // Result sets at index 0, currently open - 1 so its already open for you
                            resultSet = resultSetArray[0];
                            currentResultSetNumber = 1;
                            newDataReader = new DB2DataReader(resultSet.request, (DB2ConnectionImpl)m_connectionImpl, this, behavior);
                        }
                        else
                        {
                            // Reset the PC here to keep track of the first non "cached/freed" open statement request
                            DRDAPkgNamCsn prevPackageConsistencyToken = executeStmtReq.PackageConsistencyToken;
                            if (IsProcedure && numResultSets == 1)
                                executeStmtReq.PackageConsistencyToken = executeStmtReq.packageNameCsnList[0];
                            // NOTE : exec stmt request never creates result set
                            newDataReader = new DB2DataReader(executeStmtReq, (DB2ConnectionImpl)m_connectionImpl, this, behavior);
                            executeStmtReq.PackageConsistencyToken = prevPackageConsistencyToken;
                        }
                    }
                } while (ConnectionImpl.RedoCommand);
			}
			catch (DB2Exception e)
			{
                // Same rollback rule as the non-query path, but without the chainCommit checks.
                // Any negative error number except -30081 under auto-commit outside a global
                // transaction triggers the rollback.
                if (e.Number != -30081 && ConnectionImpl.AutoCommit && !ConnectionImpl.inGlobalTransaction)
                {
                    if (e.Number < 0)
                    {
                        ConnectionImpl.rollbackTransaction();
                        ConnectionImpl.freePackageSectionObject(PackageConsistencyToken);
                        PackageConsistencyToken = null;
                    }
                }
                throw e;
			}

            // After a successful run outside auto-commit, or inside a global transaction, the
            // section stays prepared for the next execute.
            if (!ConnectionImpl.AutoCommit || ConnectionImpl.inGlobalTransaction)
                // prepare went with auto-commit or not, after this, no more prepares 
                needsToBePrepared = false;
            
            return newDataReader;
		}

        #region derive params and related methods
//----------- Code for Derive Params begin here --------------
        // doDeriveParameters and escapeLiteral moved to DB2Command (DeriveProcedureParameters,
        // GetProcedureColumns, EscapeLiteral), the one copy the provider builds.
//----------- Code for Derive Params end here --------------
        #endregion

        /// <summary>
        /// Execute a command with a single result and return a single value.
        /// Associates the first column from the first row with the result value.
        /// </summary>
        /// <returns>Result object.</returns>
        override protected object doExecuteScalar()
        {
            DB2DataReader reader;
            object result = null;

            // SingleRow asks for just the first row, and only column 0 of it is returned. With no
            // rows the result is null, and the reader is closed even if Read throws.
            reader = (DB2DataReader)doExecuteReader(CommandBehavior.SingleRow);
            try
            {
                if (reader.Read())
                    result = reader[0];
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
		/// Prepare the statement. May be referenced by subclasses prior to
		/// execution of a command to increase performance of multiple executions
		/// of the same command. The command is parsed and the statement
		/// prepared.
		/// </summary>
        override protected void doPrepare()
		{
            // With server-side array binding, batch emulation is switched off for prepared
            // commands.
            if (ConnectionImpl.Communication.EnableArrayBinding)
                m_useBatchEmulation = false;

			Reader = ConnectionImpl.Communication.Reader;
			Writer = ConnectionImpl.Communication.Writer;

			// With deferred prepare nothing is sent here; the prepare travels with the first
			// execute.
			if (!ConnectionImpl.DeferPrepare)
			{
				parseCommand(CommandBehavior.Default, false);

				// Unfortunately, AS/400 only supports prepare for SELECT statements (all other statement types
				//  are prepared during execute.) We fail silently here.
				if (ConnectionImpl.Communication.SQLAMLevel < 7 && IsProcedure)
					return;

                do
                {
                    ConnectionImpl.RedoCommand = false;
                    bool hasParams = (CommandTextParameterCount > 0);
                    if (PackageConsistencyToken == null)
                        PackageConsistencyToken = ConnectionImpl.getFreePackageSectionObject(IsProcedure, hasParams);
                    if (hasParams)
                        queryStmtReq.Parameters = (DB2ParameterCollection)m_parameters;

                    // do a full PRPSQLSTT + DSCSQLSTT + DSCRDBRM DRDA command flow and we'll reuse
                    // this the next time we get to a Execute, we don't need anything out of
                    // DSCRDBRM but we do capture it in case chaining parameters changes to true for the statement
                    // requires an extra outboundcommunications for the command to execute anyway (but not for preparing)
                    queryStmtReq.writePRPSQLSTT(NativeCommandText, true, true);
                    if (!queryStmtReq.submitRequest(CommandTimeout))
                        continue;
                    // We might actually want metadata (like its in a table), but for now we
                    // don't process the reply for anything
                    queryStmtReq.processReply();
                } while (ConnectionImpl.RedoCommand);
			}
		}

        /// <summary>
		/// Parse the command text and place parameters within the command
		/// text.
		/// </summary>
		/// <param name="behavior">Locally enforced command behavior.</param>
		/// <param name="deriveParams">true if DeriveParameters is to be called after ParseCommand</param>
		/// <exception cref="MiviTra.Parser.BaseSQLLexicalError">if there is a lexical error during the parse.</exception>
		/// <exception cref="MiviTra.Parser.BaseSQLSyntaxError">if there is an unrecoverable syntax error.</exception>
		protected void parseCommand(CommandBehavior behavior, bool deriveParams)
		{
			// Don't parse the command more than once.
			if (m_previous_commandText != null)
			{
				// Parsing is skipped when the text and type match the last parse. Any change
				// forces a new prepare and drops the section token.
				if (m_previous_commandText.Equals (m_commandText) && m_commandType == m_previous_commandType)
					return;

                needsToBePrepared = true;
                if (PackageConsistencyToken != null && ConnectionImpl != null)
                    ConnectionImpl.freePackageSectionObject(PackageConsistencyToken);
    			PackageConsistencyToken = null;
			}
			m_previous_commandText = m_commandText;

			m_previous_commandType = m_commandType;

			m_spInfo = null;
            m_parser = null;
            m_translator = new DB2EscapeTranslator();
            m_translator.Command = this;

			// cast because we need the internal method getParameter(index)
			DB2ParameterCollection parms = (DB2ParameterCollection)m_parameters;

            // set this flag for database - support for blob/clob.
            bool supportBlobClob = !deriveParams;

			// If the command type is stored procedure and it does not begin with "{",
			// create a procedure call statement
			if (m_commandType == CommandType.StoredProcedure && !m_commandText.Trim().StartsWith("{"))
			{
				// DERIVE PARAMETERS on a stored procedure 
				int paramCount = (m_parameters != null) ? m_parameters.Count : 0;

                // A ReturnValue parameter is not part of the call's argument list, so it is
                // excluded from the count.
                if (parms != null && parms.IndexOfRetVal() >= 0)
                    paramCount--;
                m_spInfo = new DB2StoredProcedureInfo(m_commandText, paramCount, supportBlobClob);
                m_spInfo.RowSetSize = RowSetSize;
			}
			else
			{
				// If the command type is TableDirect then append "SELECT * FROM " at the
				// beginning of the command text and parse it.

				// The buffer would include SELECT * FROM at the beginning if TableDirect, trim all leading
				// whitespace to 
				StringBuilder buff = new StringBuilder(m_commandText.Length + 100);
				int parseFlags = XLAT_API;

				// TableDirect treats the command text as a table name and reads every column of
				// it.
				if (m_commandType == CommandType.TableDirect)
					buff.Append("SELECT * FROM " + m_commandText);
				else
		    		buff.Append(m_commandText);

				// KeyInfo parses the command with catalog translation
				if ((behavior & CommandBehavior.KeyInfo) > 0)
				{
					// KeyInfo parses with catalog translation instead of the API translation.
					parseFlags = XLAT_CATALOG;
				}

				// Parse the command text
				m_parser = new BaseSQL(buff.ToString().TrimStart(),
										parseFlags,
										'"',
										false,
									    m_translator,
										SQLDialect.DB2);
                int expectedParameterCount = m_parser.getParameterCount();

                // When deriving parameters for a CALL, the collection was just cleared, so the
                // marker-count check is skipped.
                if (!deriveParams || m_parser.getType() != SQL_TYPE_PROCEDURE_CALL)
                    if (m_parameters != null)
                    {
                        // More supplied parameters than markers is allowed; fewer is an error, and
                        // so is having no collection while the text has markers.
                        if (expectedParameterCount > m_parameters.Count)
                            throw DB2Exception.create(DB2ExceptionReason.PARAMETER_COUNT_MISMATCH);
                    }
                    else
                        if (expectedParameterCount > 0)
                            throw DB2Exception.create(DB2ExceptionReason.PARAMETER_COUNT_MISMATCH);

				// After this block exactly one of m_parser and m_spInfo is set.
				// CommandTextParameterCount, NativeCommandText and SqlType depend on that.
				if (m_parser.getType() == SQL_TYPE_PROCEDURE_CALL)
				{
					m_spInfo = new DB2StoredProcedureInfo(m_parser.getFormatted(),
                                                          expectedParameterCount, supportBlobClob);
                    m_spInfo.RowSetSize = RowSetSize;
                    int commandRowSetSize = m_parser.RowSetSize;
                    if (commandRowSetSize != -1)
                        m_spInfo.RowSetSize = commandRowSetSize;
					// Clearing m_parser makes SqlType report a procedure call and
					// NativeCommandText come from m_spInfo.
					m_parser = null;
				}
			}
		}

		#endregion base class methods

		#region command method overrides

		/// <summary>
		/// Create a parameter collection for use in this command object.
		/// </summary>
		/// <returns> create DB2ParameterCollection object</returns>
		override protected IDataParameterCollection createParameterCollection()
		{
			return new DB2ParameterCollection();
		}

		/// <summary>
		/// Clone this command async object.
		/// </summary>
		/// <returns>A clone of the current object.</returns>
		override protected MiviTra.Common.CommonCommandImpl doClone()
		{
			// The clone copies only the connection and the transaction; text, parameters and
			// section state are not carried over.
			DB2Command comm = new DB2Command();
			comm.Connection    = m_command.Connection;
			comm.Transaction   = m_command.Transaction;

			return comm.CommandImpl;
		}

		/// <summary>
		/// Returns a string representing the parameter's DB2 native type.
		/// </summary>
		/// <param name="parameter">The parameter for which the type is to be retrieved.</param>
		/// <returns>String representing the SQL native type.</returns>
		override internal string getParameterNativeDbType(IDbDataParameter parameter)
		{
			return ((DB2Parameter)parameter).NativeDbTypeAsString;
		}

		/// <summary>
		/// Returns a string representing the parameter's DB2 semantic type.
		/// </summary>
		/// <param name="parameter">The parameter for which the type is to be retrieved.</param>
		/// <returns>String representing the SQL type.</returns>
		override internal string getParameterDbType(IDbDataParameter parameter)
		{
			return ((DB2Parameter)parameter).DbTypeAsString;
		}

		#endregion command method overrides

        #region property ConnectionImpl

        internal DB2ConnectionImpl ConnectionImpl
        {
            get { return (DB2ConnectionImpl)base.ConnectionImpl; }
            set { base.ConnectionImpl = value; }
        }
        #endregion property ConnectionImpl

        #region property Parameters

        internal DB2ParameterCollection Parameters
        {
            get { return (DB2ParameterCollection)base.Parameters; }
        }
        #endregion property Parameters

        #region property TransactionImpl

        internal DB2TransactionImpl TransactionImpl
        {
            get { return (DB2TransactionImpl)base.TransactionImpl; }
            set { base.TransactionImpl = value; }
        }
        #endregion property TransactionImpl

        #region private methods

        private void getSingleTableName(out string catalogName, out string schemaName, out string tableName)
        {
            ArrayList refs;

            catalogName = null;
            schemaName = null;
            tableName = null;

            refs = m_parser.getSelectTables();
            // Key info is looked up only when the SELECT names exactly one table. Joins or no
            // table leave all three names null.
            if (refs != null && refs.Count == 1)
            {
                BaseSQLTableReference tableRef = (BaseSQLTableReference)refs[0];
                catalogName = tableRef.getCatalog();
                schemaName = tableRef.getSchema();
                tableName = tableRef.getTable();
            }
        }

        private bool hasPrimaryKey(string schemaName, string tableName)
        {
            bool hasPrimaryKey = false;
            string tableSchema = schemaName;
            // The catalog query comes from a per-server template, filled with the connection's
            // catalog schema.
            String stmt = String.Format(
                ConnectionImpl.Communication.PrimaryKeyStatementTemplate,
                ConnectionImpl.CatalogSchema);

            DB2Command cmd = new DB2Command(stmt, ConnectionImpl.Connection);

            // The lookup joins this command's transaction, so it shares the same unit of work and
            // locks.
            if (TransactionImpl != null)
                cmd.Transaction = TransactionImpl.Transaction;

            // An empty schema resolves to the default qualifier, the same rule the column fill-in
            // uses.
            if (tableSchema == null || tableSchema.Length == 0)
                tableSchema = ConnectionImpl.DefaultQualifier;

            DB2Parameter parm = new DB2Parameter("SCHEMA", DB2DbType.VarChar);
            parm.Direction = ParameterDirection.Input;
            parm.Value = tableSchema;
            parm.Size = tableSchema.Length;
            parm.Precision = 0;
            cmd.Parameters.Add(parm);

            parm = new DB2Parameter("TABLE", DB2DbType.VarChar);
            parm.Direction = ParameterDirection.Input;
            parm.Value = tableName;
            parm.Size = (tableName == null) ? 0 : tableName.Length;
            parm.Precision = 0;
            cmd.Parameters.Add(parm);

            DB2DataReader r = cmd.ExecuteReader();
            // m_keyCols is rebuilt on every call and read by doExecuteReader to flag key columns.
            // Its column order (schema, table, column, sequence, PK flag) is indexed by position
            // there.
            m_keyCols = new DataTable("KEYINFO");
            m_keyCols.Columns.Add("KeyTableSchema", typeof(string));
            m_keyCols.Columns.Add("KeyTableName", typeof(string));
            m_keyCols.Columns.Add("KeyColName", typeof(string));
            m_keyCols.Columns.Add("KeyColSeq", typeof(short));
            m_keyCols.Columns.Add("KeyColPK", typeof(bool));
            while (r.Read())
            {
                // Any returned row counts as having a primary key.
                hasPrimaryKey = true;
                DataRow newCols = m_keyCols.NewRow();
                newCols[0] = r.GetString(0).Trim();
                newCols[1] = r.GetString(1).Trim();
                newCols[2] = r.GetString(2).Trim();
                newCols[3] = r.GetInt16(3);
                newCols[4] = true;
                m_keyCols.Rows.Add(newCols);
            }
            r.Close();

            return hasPrimaryKey;
        }

        private void reformulateWithClobSubstitution(DB2ColumnCollection columns)
        {
            // Procedure calls are never reformulated; only plain SELECT text is rewritten.
            if (m_spInfo != null)
                return;

            m_translator = new DB2EscapeTranslator();
            m_translator.Command = this;
            BaseSQL parser;
            parser = new BaseSQL(this.NativeCommandText, XLAT_CATALOG, '"', false, m_translator, SQLDialect.DB2);
            
            // Handle regular queries
            if (parser.getType() == SQL_TYPE_SELECT)
            {
                int numcols = parser.getSelectColumnSpecificationCount();
                StringBuilder newsql = new StringBuilder("SELECT ");
                string exp0, exp1;

                // AS/400 wraps a CLOB column as VARCHAR ( expr ), while other servers use CAST (
                // expr AS LONG VARCHAR ).
                if (ConnectionImpl.Communication.ServerType == DRDAPlatform.AS400)
                {
                    exp0 = "VARCHAR ( ";
                    exp1 = ") ";
                }
                else
                {
                    exp0 = "CAST ( ";
                    exp1 = " AS LONG VARCHAR ) ";
                }

                // A select list that is exactly "*" has no per-column expressions to copy. The
                // column names from the described reply are used instead, qualified with the base
                // table name when the server sent one.
                bool starOnly = (numcols == 1) && ((string)(parser.getSelectColumnSpecification(0))[0] == "*");

                // This walks the described columns, not the parser's select list. For a non-star
                // list, index x must therefore line up with the xth select column specification.
                for (int x = 0; x < columns.Count; x++)
                {
                    DB2Column column = columns[x];
                    if (column.ColumnDb2Type == DB2Type.CLOB ||
                        column.ColumnDb2Type == DB2Type.NCLOB)
                    {
                        newsql.Append(exp0);
                        if (starOnly)
                        {
                            // Handle the case of star (*) only
                            if (column.BaseTableName != null && column.BaseTableName != "")
                                newsql.Append(column.BaseTableName + ".");
                            newsql.Append(column.ColumnName);
                        }
                        else
                            for (int i = 0; i < parser.getSelectColumnSpecification(x).Count; i++)
                                newsql.Append(parser.getSelectColumnSpecification(x)[i]);

                        newsql.Append(exp1);
                    }
                    else if (starOnly)
                    {
                        // Handle the case of star (*) only
                        if (column.BaseTableName != null && column.BaseTableName != "")
                            newsql.Append(column.BaseTableName + ".");
                        newsql.Append(column.ColumnName);
                    }
                    else
                        for (int i = 0; i < parser.getSelectColumnSpecification(x).Count; i++)
                            newsql.Append((string)(parser.getSelectColumnSpecification(x)[i]));

                    if (x < (columns.Count - 1))
                        newsql.Append(", ");

                }
                
                // copy in the original from = ahem, since we don't know if there
                // are parameter markers, don't want to call ToUpper() on the whole string.
                string formattedSQL = parser.getFormatted();
                // Everything from the first " FROM " on, matched without regard to case, is
                // appended unchanged. Only that six-character window is upper-cased, so the case
                // of literals and parameter markers elsewhere in the text is kept.
                for (int x = 0; x < formattedSQL.Length; x++)
                    if (formattedSQL.Substring(x, 6).ToUpper().Equals(" FROM "))
                    {
                        newsql.Append(formattedSQL.Substring(x));
                        break;
                    }

                // The rewritten SELECT replaces m_parser, so NativeCommandText returns the new
                // text on the redo pass.
                m_parser = new BaseSQL(newsql.ToString(), XLAT_CATALOG, '"', false, m_translator, SQLDialect.DB2);
            }
        }
        #endregion User defined functions

        #region array methods
        internal DB2RowStatus[] ArrayBindStatus
        {
            get { return rowStatus; }
        }

        override protected bool getParameterStatus(System.Data.IDataParameter par, int index)
        {
            DB2Parameter ddpar = (DB2Parameter)par;
            // A parameter with no per-row status counts as OK for every row.
            if (ddpar.ArrayBindStatus == null)
                return true;
            return ddpar.ArrayBindStatus[index] == DB2ParameterStatus.OK ?
                true : false;
        }

        override protected void setRowStatus(int index, bool isOK)
        {
            // The status array is allocated on first use with ArrayBindCount entries, and the
            // index must be below that count.
            if (rowStatus == null)
                rowStatus = new DB2RowStatus[ArrayBindCount];
            rowStatus[index] = isOK ? DB2RowStatus.OK : DB2RowStatus.Failed;
        }
        #endregion array methods

        private int CommandTextParameterCount
        {
            get
            {
                int ct;
                if (m_parser != null)
                    ct = m_parser.getParameterCount();
                else
                    ct = m_spInfo.ParameterCount;
                return ct;
            }
        }

        private string NativeCommandText
        {
            get
            {
                if (m_parser != null)
                    return m_parser.getFormatted();
                // This relies on parseCommand having set m_spInfo whenever m_parser is null.
                return m_spInfo.NativeProcedureCall;
            }
        }

        private int SqlType
        {
            get
            {
                int st;
                if (m_parser != null)
                    st = m_parser.getType();
                else
                    st = SQL_TYPE_PROCEDURE_CALL;
                return st;
            }
        }

        internal bool IsProcedure
        { get { return (m_spInfo != null ? 1 : 0) == 1; } }

        internal void SetRowStatus(int index, bool isOK)
        {
            setRowStatus(index, isOK);
        }

        private string ProcedureName
        { get { return m_spInfo.FullProcedureName; } }

        // Retrieve column metadata from the cache
        private DB2ColumnCollection getColumnsFromCache()
        {
            // The cache is keyed by the raw command text. Identical text shares column metadata,
            // whatever parameter values are used.
            if (ConnectionImpl.CacheColumnInfo && ConnectionImpl.ColumnInfoList != null)
                return (DB2ColumnCollection)ConnectionImpl.ColumnInfoList[m_commandText];
            else
                return null;
        }

        // Save column metadata information into the global hashtable,
        // replacing any entry stored for the same command text.
        private void saveColumnsToCache(DB2ColumnCollection columns)
        {
            if (columns != null && ConnectionImpl.CacheColumnInfo)
            {
                Hashtable colTable = ConnectionImpl.ColumnInfoList;
                if (colTable == null)
                    ConnectionImpl.ColumnInfoList = colTable = new Hashtable();
                // Writes lock the shared table because several commands on one connection may
                // store metadata.
                lock (colTable.SyncRoot)
                {
                    colTable[m_commandText] = columns;
                }
            }
        }
    }
}
