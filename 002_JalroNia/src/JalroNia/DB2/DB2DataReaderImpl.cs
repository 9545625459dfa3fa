/*
 * Reads rows for a DB2 command by delegating to the command's current DB2ResultSetImpl and its
 * DRDA request. The constructor makes sure the command has a result set, and doRead fetches one
 * row at a time from it. doNextResult steps through the command's resultSetArray. doClose closes
 * the cursor and the command's result sets, then commits when the connection is in auto-commit
 * mode. The reader and its command share resultSet, resultSetArray and currentResultSetNumber, so
 * the command must stay attached until the reader is closed.
 */
using System;
using System.Data;
using System.Data.Common;
using JalroNia.DB2.DRDA;
using MiviTra.Common;
using MiviTra.Utility;
namespace JalroNia.DB2
{
    internal class DB2DataReaderImpl : CommonDataReaderImpl
    {
        internal const string footprint = "$Revision:   1.15  $";

        internal const string isSearchable = "IsSearchable";

        internal const string nativeTypeName = "NativeTypeName";

        internal const string sqlTypeName = "SqlTypeName"; 

        private DRDAStatementRequest m_request;

        private DB2CommandImpl m_command;

        /// <summary>
        /// The cancel flag is set from outside through UserRequestCancel. m_recordsAffected stays
        /// -1 when no request is held.
        /// </summary>
        private bool m_userRequestCancel = false;
        private int m_recordsAffected = -1;

        internal DB2DataReaderImpl(DRDAStatementRequest request, DB2ConnectionImpl connection, DB2CommandImpl command, CommandBehavior behavior)
            : base(connection, command, behavior)
        {
           
            m_columns = request.Columns;
            m_command = command;
            m_request = request;

            // The statement request is wrapped only when the command has no result set yet, so a
            // result set already installed on the command is kept.
            if (m_command.resultSet == null)
                m_command.resultSet = new DB2ResultSetImpl( request, request.comm);     
            if (m_request != null)
                m_recordsAffected = m_request.NumRowsAffected;

        }

        protected override void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                try
                {
                    // Managed cleanup runs only on an explicit Dispose. base.Dispose sits in
                    // finally so the base state is still torn down if doClose throws.
                    if (disposing)
                    {
                        doClose();
                        m_command = null;
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        protected override void doClose()
        {
            // The cursor is closed first, then the command's result sets, and then the commit runs
            // under AutoCommit, whether or not any rows were read.
            if (m_request != null)
                m_request.closeCursor();
            m_request = null;
            if (m_command != null)
                m_command.closeResultSets();
            if (m_connectionImpl != null)
            {
                if (((DB2ConnectionImpl)m_connectionImpl).AutoCommit)
                    ((DB2ConnectionImpl)m_connectionImpl).commitTransaction();
            }
        }

        protected override bool doNextResult()
        {
            bool returnValue = false;

            // currentResultSetNumber is 1-based here. For example, if it is 1 and numResultSets is
            // 3, it becomes 2 and resultSetArray[1] becomes current. Once it passes numResultSets,
            // the method returns false and the previous set stays closed.
            if (m_command.resultSetArray != null)
            {
                if (m_command.resultSet != null)
                    m_command.resultSet.close();
                m_command.currentResultSetNumber++;
                if (m_command.numResultSets >= m_command.currentResultSetNumber)
                {
                    m_command.resultSet = m_command.resultSetArray[m_command.currentResultSetNumber - 1];
                    m_columns = m_command.resultSet.request.Columns;
                    returnValue = true;
                }               
            }
            else
            {
                // A command without resultSetArray has no further sets: the current one is closed,
                // the columns are cleared and false is returned.
                if (m_command.resultSet != null)
                    m_command.resultSet.close();
                m_columns = null;
            }

            return returnValue;
        }

         protected override bool doRead()
        {
            // A pending cancel turns the next read into an exception and is then reset, so each
            // cancel request fails only one read.
            if (m_userRequestCancel)
            {
                m_userRequestCancel = false;
                throw DB2Exception.create(DB2ExceptionReason.SQLE00952);
            }

            // Rows come from the command's current result set, not from m_request, so after
            // doNextResult the newly selected set is read.
            bool returnValue = m_command.resultSet.request.getNextRow();

            return returnValue;
        }

         protected override int getRecordsAffected()
        {
            // After doClose clears m_request, the last captured count is returned.
            if (m_request != null)
                m_recordsAffected = m_request.NumRowsAffected;
            return m_recordsAffected;
        }
        protected override bool getHasRows()
         {
             // The command's current result set itself must be non-null here; only a missing
             // request yields false.
             if (m_command.resultSet.request != null)
                 return (m_command.resultSet.request.hasRows);
             else
                 return false;
         }

        // !!! Do not remove must be used by driver for automatic client rerouting support !!!
        internal bool UserRequestCancel
        {
            get { return m_userRequestCancel; }
            set { m_userRequestCancel = value; }
        }

        internal TimeSpan GetTimeSpan(int i)
        {
            int __traceId = CommonTrace.writeEnter("DataReader::GetTimeSpan", this, i);

            // The cast throws InvalidCastException when the column value is not a TimeSpan,
            // including when it is DBNull.
            TimeSpan retVal = (TimeSpan)getData(i);

            CommonTrace.writeExit("DataReader::GetTimeSpan", this, retVal, __traceId);

            return retVal;
        }
    }
}
