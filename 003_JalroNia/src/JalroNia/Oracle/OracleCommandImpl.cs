using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Text;

using MiviTra.Common;
using MiviTra.Parser;

namespace JalroNia.Oracle
{
    // the implementation of the OracleCommand class.
    internal class OracleCommandImpl : CommonCommandImpl
    {
        internal const string footprint = "$Revision:   1.23  $";

        #region Private fields
        // the internal OracleCommand instance
        private OracleCommand m_command;

        // the flag as to whether to add Rowid to the select list
        private bool m_addRowid = false;

        // array of group of parameters
        private OracleRowStatus[] m_bindStatus = null;

        // rows affected
        private int m_rowsAffected = 0;

        // the prepared information
        private OraclePreparedInfo m_preparedInfo = null;
        #endregion

        #region Constructor
        internal OracleCommandImpl(OracleCommand command) 
        {
            this.m_command = command;
        }
        #endregion

        #region Properties
        internal OracleCommand Command {get {return this.m_command;}}
        #endregion

        #region Override methods
        // cancel a command.
        protected override void doCancel()
        {
            // If the server-side cancel does not go through, the open reader is flagged instead so
            // it stops fetching on its own side.
            if (! this.ConnectionImpl.CancelExecute())
            {
                OracleDataReaderImpl dataReader = (OracleDataReaderImpl)OpenReader;
                if (dataReader != null)
                    dataReader.UserRequestCancel = true;
            }
        }

        // create the provider's parameter object
        protected override IDbDataParameter doCreateParameter()
        {
            return new OracleParameter();
        }

        // execute a query without returning records.
        protected override int doExecuteNonQuery()
        {
            // An IOException is taken as a lost connection: the command is retried exactly once
            // after a successful reconnect, and the original exception is rethrown if reconnecting
            // fails. A second IOException on the retry propagates unchanged.
            try
            {
                execute(false, 0, false);
            }
            catch (System.IO.IOException)
            {
                if (ConnectionImpl.Reconnect())
                    execute(false, 0, false);
                else
                    throw;
            }
            // Holds the count set by the last execute call; it is reset to zero at the start of
            // every execution.
            return m_rowsAffected;
        }

        // execute a query and return a reader object.
        protected override IDataReader doExecuteReader(CommandBehavior behavior)
        {
            IDataReader reader;
            try
            {
                reader = execute(false, behavior, true);
            }
            catch (System.IO.IOException)
            {
                if (ConnectionImpl.Reconnect())
                    reader = execute(false, behavior, true);
                else
                    throw;
            }
            return reader;
        }

        // execute the query and returns only the first row and first column of the resultset
        protected override object doExecuteScalar()
        {
            // doExecuteReader already retries once after a lost connection, so this outer retry
            // can lead to a further reconnect attempt.
            OracleDataReader reader;
            try
            {
                reader = (OracleDataReader)doExecuteReader(CommandBehavior.SingleRow);
            }
            catch (System.IO.IOException)
            {
                if (ConnectionImpl.Reconnect())
                    reader = (OracleDataReader)doExecuteReader(CommandBehavior.SingleRow);
                else
                    throw;
            }
            
            object retval;
            // The reader is always closed, even when Read or the indexer throws, so its cursor
            // goes back to the connection.
            try
            {
                // Returns null, not DBNull, when the query yields no rows.
                if (reader.Read())
                    retval = reader[0];
                else
                    retval = null;
            }
            finally
            {
                reader.Close();
            }

            return retval;
        }

        // prepare the statement on the server
        protected override void doPrepare()
        {
            try
            {
                execute(true, 0, false);
            }
            catch (System.IO.IOException)
            {
                if (ConnectionImpl.Reconnect())
                    execute(true, 0, false);
                else
                    throw;
            }
        }
        
        // create the ParameterCollection
        protected override IDataParameterCollection createParameterCollection()
        {
            return new OracleParameterCollection();
        }
        
        // Clone the command.  This method is a not-public one.  ICloneable.Clone is
        // the public one, and it is expected to be implemented in the child class
        // (in this case, OracleCommand) because the return type must be OracleCommand.
        protected override CommonCommandImpl doClone()
        {
            // Only the connection and transaction are carried over; command text, parameters and
            // settings start from defaults on the clone.
            OracleCommand cmd = new OracleCommand();
            cmd.Connection = m_command.Connection;
            cmd.Transaction = m_command.Transaction;

            return cmd.CommandImpl;
        }

        // get the parameter's provider type
        internal override string getParameterNativeDbType(IDbDataParameter parameter)
        {
            return ((OracleParameter)parameter).NativeDbTypeAsString;
        }

        // get the parameter's DB type
        internal override string getParameterDbType(IDbDataParameter parameter)
        {
            return ((OracleParameter)parameter).DbTypeAsString;
        }

        #endregion

        #region Private methods
        // This function is used as a centralized point for all command executions
        // parseOnly - this method is called from Prepare() but is also called from
        //             ExecuteNonQuery as well
        private OracleDataReader execute(bool parseOnly, CommandBehavior behavior, bool needReader)
        {
            OracleParameterCollection commandParams = null;
            OracleInternalParameterCollection bindParams = null;
            int cursorCount = 0;
            OracleConnectionImpl connectionImpl = this.ConnectionImpl;
            OracleParameter returnValueParam = null;
            OracleCursor oracleCursor = null;
            OracleDataReader dataReader = null;
            short[] refCursors = null;
            CommandType commandType = m_commandType;
            BaseSQL parser = null;
      
            // Both values are reset first so that a failed execution never leaves the counts or
            // statuses of an earlier run behind.
            m_rowsAffected = 0;
            m_bindStatus = null;
            // this may be conservative, but if we are doing array bind,
            // let's assume failure first.
            if (m_arrayBindCount != 0)
            {
                // Every row starts as Failed and is only set to OK after the whole execution
                // succeeds, so an exception leaves all rows marked Failed.
                m_bindStatus = new OracleRowStatus[m_arrayBindCount];
                for(int i = 0; i < m_arrayBindCount; i++)
                    m_bindStatus[i] = OracleRowStatus.Failed;
            }
            commandParams = this.Parameters;
      
            try
            {
                // The cursor is released in the finally block unless it has been handed to a data
                // reader, which then owns it.
                oracleCursor = ConnectionImpl.GetCursor();

                //set the rowsetSize property
                oracleCursor.RowsetSize = m_rowsetSize;
                oracleCursor.Timeout = m_commandTimeout;

                if (m_preparedInfo != null)
                {
                    // A cached preparation is reused only when text, type, behavior and the rowid
                    // flag all match; any change forces a fresh parse.
                    if (! m_preparedInfo.IsSameCommand(m_commandText, m_commandType, behavior, m_addRowid))
                        m_preparedInfo = null;
                }
                
                if (m_preparedInfo == null)
                {
                    // start - prepare cursor
                    OracleSPInfo spInfo = null;
                    bool rowIdAdded = false;
                    string nativeSql = null;
                    // KeyInfo is treated as a request to parse the statement for update.
                    bool forUpdate = (behavior & CommandBehavior.KeyInfo) > 0;

                    // Stored procedure text already written in escape form, starting with "{", is
                    // parsed like plain SQL below instead of being resolved by name.
                    if (commandType == CommandType.StoredProcedure
                            && ! m_commandText.Trim().StartsWith("{"))
                    {
                        // CommandText will always have 
                        // schema.packageName.procedureName format and the command type
                        // will be CommandType.StoredProcedure.
                        spInfo = new OracleSPInfo(connectionImpl, oracleCursor);
                        // When the procedure cannot be resolved, no native SQL is produced, so an
                        // error is raised before execution.
                        if (spInfo.initialize(m_commandText))
                        {
                            bindParams = spInfo.createInternalParameterCollection(
                                commandParams, ArrayBindCount);
                            nativeSql = spInfo.generateNativeProcedureCall();
                            cursorCount = spInfo.CursorCount;
                            if (cursorCount > 0)
                            {
                                refCursors = new short[cursorCount];
                                for(int i=0; i<refCursors.Length; i++)
                                    refCursors[i] = -1;
                            }
                        }
                        else
                            throw OEM.ProcedureNotFound();
                    }
                    else
                    {
                        // parse the sql string
                        string sql;
                        OracleEscapeTranslator translator = new OracleEscapeTranslator();
                        translator.Command = this;

                        //Check if command type is Table Name, if so select the 
                        //whole table
                        if (commandType == CommandType.TableDirect)
                        {
                            sql = "select * from " + m_commandText;
                            // After wrapping the table name in a select, the statement runs as
                            // plain text.
                            commandType = CommandType.Text;
                        }
                        else 
                            sql = m_commandText;

                        // construct the proper flags we need to invoke the parser
                        // with based on the various arguments
                        int flags = forUpdate ? 8 : 6;

                        // parse the SQL.
                        parser = new BaseSQL(sql, flags, '"', false, translator, SQLDialect.Oracle);
                      
                        int paramCount = parser.getParameterCount();
                        // Extra user parameters beyond the placeholders are allowed; too few is an
                        // error, except when only preparing, where no values are needed.
                        if (paramCount > commandParams.Count && ! parseOnly)
                            throw OracleException.create(OracleExceptionReason.ORACLE_PARAMETER_COUNT_MISMATCH);

                        // Parser type 3 marks an EXEC or EXECUTE statement, which is rerouted
                        // through the stored procedure path.
                        if(parser.getType() == 3)
                        {
                            // this means the command type was EXEC or EXECUTE
                            spInfo = new OracleSPInfo(connectionImpl, oracleCursor);
                            if (spInfo.initialize(parser.getFormatted()))
                            {
                                // we should no longer call the stored procedure as if it
                                // is a DML in the sense that EXECUTE <atomic-sp-name>
                                // will now be the same as EXECUTE { call <atomic-sp-name> }
                                bindParams = spInfo.createInternalParameterCollection(
                                    commandParams, ArrayBindCount);
                                nativeSql = spInfo.generateNativeProcedureCall();
                                cursorCount = spInfo.CursorCount;
                                if (cursorCount > 0)
                                {
                                    refCursors = new short[cursorCount];
                                    for(int i=0; i<refCursors.Length; i++)
                                        refCursors[i] = -1;
                                }
                                // From here on output parameters are copied back as for a stored
                                // procedure call.
                                commandType = CommandType.StoredProcedure;
                            }
                            else
                                throw OEM.ProcedureNotFound();
                        }
                        else
                        {
                            // construct bind parameters
                            if (paramCount>0)
                            {
                                if (parseOnly)
                                    bindParams = new OracleInternalParameterCollection(paramCount);
                                else
                                {
                                    bindParams = commandParams.createInternalParameterCollection(connectionImpl,
                                        paramCount, parser.getType(), ArrayBindCount);
                                    // For parser type 4 the server returns a rowid, which is later
                                    // written into the command's return value parameter.
                                    if (parser.getType() == 4)
                                    {
                                        // we need to set the return value param later
                                        returnValueParam = commandParams.ReturnValueParameter;
                                    }
                                }

                                // bind names
                                int count = bindParams.Count;
                                for (int i=0; i<count; i++)
                                {
                                    OracleInternalParameter bindParam = bindParams.at(i);
                                    // Placeholders are renamed by position, e.g. the third one
                                    // becomes ":v2", so binding never depends on names the user
                                    // wrote.
                                    string holderName = ":v"+i;
                                    parser.setParameter(i, holderName);
                                    bindParam.ParameterName = holderName;
                                }
                            }

                            // modify the SQL to retrieve ROWID
                            if (m_addRowid)
                            {
                                // Rowid is only appended when the query reads a single table; the
                                // flag is kept so the cursor knows about the extra column.
                                rowIdAdded = addRowIdToSelectList(parser);
                            }

                            nativeSql = parser.getFormatted();
                        }
                    }
                    
                    // execute
                    try
                    {
                        nativeSql = nativeSql.Trim();
                        // Bind statuses are attached to the error so callers can see which rows of
                        // an array bind are marked Failed.
                        m_rowsAffected = oracleCursor.Execute(nativeSql.Trim(), parseOnly, commandType, bindParams, parser, behavior, rowIdAdded);
                    }
                    catch (OracleException e)
                    {
                        e.setBindStatus(m_bindStatus);
                        throw e;
                    }

                    // save information about command executed
                    m_preparedInfo = new OraclePreparedInfo();
                    m_preparedInfo.AddRowid = m_addRowid;
                    m_preparedInfo.CommandBehavior = behavior;
                    m_preparedInfo.CommandText = m_commandText;
                    m_preparedInfo.CommandType = m_commandType;
                    m_preparedInfo.NativeSQL = nativeSql;
                    m_preparedInfo.Parser = parser;
                    m_preparedInfo.RowidAddedToSelectList = rowIdAdded;
                    m_preparedInfo.SPInfo = spInfo;
                    // end - prepare cursor
                }
                else
                {
                    // On reuse the cached parser supplies placeholders and format; only the bind
                    // collection is rebuilt from the current parameter values.
                    parser = m_preparedInfo.Parser;

                    if (m_preparedInfo.SPInfo != null)
                    {
                        bindParams = m_preparedInfo.SPInfo.createInternalParameterCollection(
                            commandParams, ArrayBindCount);
                        cursorCount = m_preparedInfo.SPInfo.CursorCount;
                        if (cursorCount > 0)
                        {
                            refCursors = new short[cursorCount];
                            for(int i=0; i<refCursors.Length; i++)
                                refCursors[i] = -1;
                        }
                        commandType = CommandType.StoredProcedure;
                    }
                    else
                    {
                        int paramCount = parser.getParameterCount();
                        if (paramCount > commandParams.Count && ! parseOnly)
                            throw OracleException.create(OracleExceptionReason.ORACLE_PARAMETER_COUNT_MISMATCH);

                        // construct bind parameters
                        if (paramCount>0)
                        {
                            if (parseOnly)
                                bindParams = new OracleInternalParameterCollection(paramCount);
                            else
                            {
                                bindParams = commandParams.createInternalParameterCollection(connectionImpl,
                                    paramCount, parser.getType(), ArrayBindCount);
                                if (parser.getType() == 4)
                                {
                                    // we need to set the return value param later
                                    returnValueParam = commandParams.ReturnValueParameter;
                                }
                            }

                            // bind names
                            int count = bindParams.Count;
                            for (int i=0; i<count; i++)
                            {
                                OracleInternalParameter bindParam = bindParams.at(i);
                                string holderName = ":v"+i;
                                // The cached parser already holds these placeholder names, so only
                                // the bind side is renamed here, matching the first run.
                                bindParam.ParameterName = holderName;
                            }
                            commandType = m_preparedInfo.CommandType;
                        }
                    }

                    // execute
                    try
                    {
                        m_rowsAffected =oracleCursor.Execute(m_preparedInfo.NativeSQL, 
                            parseOnly, commandType, bindParams, parser, behavior, 
                            m_preparedInfo.RowidAddedToSelectList);
                    }
                    catch (OracleException e)
                    {
                        e.setBindStatus(m_bindStatus);
                        throw e;
                    }
                }

                // get refcursors if any
                if (refCursors != null)
                    bindParams.getRefCursors(ConnectionImpl, refCursors);

                // Output and input-output values are copied back only for stored procedure calls,
                // including those rerouted from EXECUTE.
                if (commandType == CommandType.StoredProcedure)
                {
                    // we need to check for OUT or INOUT parameters and copy the 
                    // values back to the collection specified by the user.
                    if (commandParams != null && bindParams != null)
                        bindParams.copyBackOutputParams(connectionImpl, commandParams);
                }
                else if (returnValueParam != null)
                {
                    // set the returned Rowid as the return value of the param.
                    if (oracleCursor.IsRowidAvailable == true)
                    {
                        string returnValue = oracleCursor.getRowID();
                        returnValueParam.Value = returnValue;
                    }
                }

                // Reached only when the execution did not throw, so all rows are marked OK
                // together.
                if (m_arrayBindCount != 0)
                    for(int i = 0; i < m_arrayBindCount; i++)
                        m_bindStatus[i] = OracleRowStatus.OK;

                //if we had created any temporary LOBs we need to free them
                if(bindParams != null)
                    bindParams.freeTemporaryLOBs(connectionImpl);

                if(needReader)
                    dataReader = new OracleDataReader(oracleCursor, refCursors, ConnectionImpl, this, behavior, m_rowsetSize);
                else
                {
                    // Without a reader, cursor cancel is no longer needed, except for parser type
                    // 1 statements.
                    if(parser == null || parser.getType() != 1)
                        oracleCursor.NeedsCursorCancel = false;
                }
            }
            finally
            {
                // When a reader was created it owns the cursor; otherwise the cursor is returned
                // here on both success and failure.
                if (dataReader == null && oracleCursor != null)
                    ConnectionImpl.ReleaseCursor(oracleCursor);
            }
            return dataReader;
        }

        internal OracleConnectionImpl ConnectionImpl
        {
            get {return (OracleConnectionImpl)base.ConnectionImpl;}
            set {base.ConnectionImpl = value;}
        }
        internal OracleParameterCollection Parameters
        {
            get {return (OracleParameterCollection)base.Parameters;}
        }
        internal OracleTransactionImpl TransactionImpl
        {
            get {return (OracleTransactionImpl)base.TransactionImpl;}
            set {base.TransactionImpl = value;}
        }
        internal bool AddRowid
        {
            get{return m_addRowid;}
            set{m_addRowid = value;}
        }

        internal OracleRowStatus[] ArrayBindStatus
        {
            get{return m_bindStatus;}
        }

        // add ROWID to the selecdt list ONLY if this query involves a single table
        private bool addRowIdToSelectList(BaseSQL parser)
        {
            string table = parser.getSingleTableFromSpecification();
            if (table == null)
                return false;
            // Only the last select column specification is changed.
            int selListIndex = parser.getSelectColumnSpecificationCount() - 1;
            ArrayList arr = parser.getSelectColumnSpecification(selListIndex);

            // A bare "*" is expanded to the real column list because "*, ROWID" cannot be selected
            // without a table qualifier.
            if (selListIndex == 0
                    && parser.selectColumnSpecificationContainsValue(arr, "*"))
            {
                // "*" was specified in select list - we need to get the column
                // list for the table and append ROWID to it.
                parser.setSelectColumnSpecification(selListIndex, getColumnList(table)
                    + ", ROWID");
            }
            else
            {
                // we still need to double check just in case using "*" (with other
                // columns) or using ROWID
                if (parser.selectColumnSpecificationContainsValue(arr, "ROWID"))
                    return false;

                int cnt = arr.Count;
                StringBuilder buf = new StringBuilder();
                for(int i=0; i<cnt; i++)
                {
                    buf.Append((string)arr[i]);
                }
                buf.Append(", ");
                buf.Append("ROWID");
                parser.setSelectColumnSpecification(selListIndex, buf.ToString());
            }
            return true;
        }

        // gets the list of column names of the table by running a query
        // that returns no rows and reading its column information.
        private string getColumnList(string table)
        {
            StringBuilder buf = new StringBuilder();

            OracleCursor cursor = ConnectionImpl.GetCursor();
            cursor.Timeout = m_commandTimeout;

            try
            {
                // The always-false filter returns no rows, so only column metadata is read.
                string sql = "SELECT * FROM " + table + " WHERE 0=1";
                cursor.Execute(sql);

                // construct OracleColumn objects and define columns
                cursor.GatherColumnInfo();

                OracleColumnCollection cols = cursor.Columns;
                bool first = true;
                foreach (OracleColumn col in cols.Array)
                {
                    if (! first)
                        buf.Append(", ");

                    buf.Append(col.ColumnName);
                    first = false;
                }
            }
            finally
            {
                ConnectionImpl.ReleaseCursor(cursor);
            }
            return buf.ToString();
        }
        #endregion
    }
}
