/*
 * Holds Oracle connection settings and implements the cursor, data reader and transaction types
 * that fetch rows and end transactions over a shared wire packet. Both cursor kinds send a fetch
 * through m_NSPTDAPacket and read the reply codes that come back. The immediate cursor takes in a
 * whole fetch reply at once. The deferred cursor takes one row per call and records itself as the
 * packet's Cursor until the reply ends, so ClearWire must drain it before the packet is reused.
 * The reader reads either its main cursor or one reusable cursor that steps through a list of ref
 * cursor handles.
 */
using MiviTra.Common;
using MiviTra.Utility;
using JalroNia.Oracle.Wire;
using JalroNia.Oracle.TNS;

namespace JalroNia.Oracle
{
    /// <summary>
    /// Connection parameters class
    /// </summary>
    internal class OracleConnectionInfo: CommonConnectionInfo
    {
        /// <summary>
        /// Each property below reads and writes its own private field, with no validation and no
        /// defaults beyond the fields' initial null, zero or false.
        /// </summary>
        internal string Host
        {
            get { return m_host;}
            set { m_host = value;}
        }
        internal int Port
        {
            get { return m_port;}
            set { m_port = value;}
        }
        internal string SID
        {
            get { return m_sid;}
            set { m_sid = value;}
        }
        internal string ServiceName
        {
            get { return m_serviceName;}
            set { m_serviceName = value;}
        }
        internal string UserID
        {
            get { return m_userID;}
            set { m_userID = value;}
        }
        internal string Password
        {
            get { return m_password;}
            set { m_password = value;}
        }
        internal int FetchArraySize
        {
            get { return m_fetchArraySize;}
            set { m_fetchArraySize = value;}
        }
        internal int PacketBufferSize
        {
            get { return m_packetBufferSize;}
            set { m_packetBufferSize = value;}
        }
        internal bool CursorDescriptionCache
        {
            get { return m_cursorDescriptionCache;}
            set { m_cursorDescriptionCache = value;}
        }
        internal bool NumberAsDouble
        {
            get { return m_numberAsDouble;}
            set { m_numberAsDouble = value;}
        }
        internal int WorkArounds
        {
            get { return m_workArounds;}
            set { m_workArounds = value;}
        }
        internal string ServerName
        {
            get { return m_serverName;}
            set { m_serverName = value;}
        }
        internal string TNSNamesFile
        {
            get { return m_tnsnamesFile;}
            set { m_tnsnamesFile = value;}
        }
        internal string ServerType
        {
            get { return m_serverType;}
            set { m_serverType = value;}
        }
        internal TnsDescriptionList DescriptionList
        {
            get { return m_descriptionList;}
            set { m_descriptionList = value;}
        }
        internal int ConnectionTimeout
        {
            get { return m_connectionTimeout;}
            set { m_connectionTimeout = value;}
        }
        internal int ConnectionRetryCount
        {
            get { return m_connectionRetryCount;}
            set { m_connectionRetryCount = value;}
        }
        internal int ConnectionRetryDelay
        {
            get { return m_connectionRetryDelay;}
            set { m_connectionRetryDelay = value;}
        }

        private string m_host;
        private int    m_port;
        private string m_sid;
        private string m_serviceName;
        private string m_userID;
        private string m_password;
        private int    m_fetchArraySize;
        private int    m_packetBufferSize;
        private bool   m_cursorDescriptionCache;
        private bool   m_numberAsDouble;
        private int    m_workArounds;
        private string m_serverName;
        private string m_tnsnamesFile;
        private string m_serverType;
        private TnsDescriptionList m_descriptionList;
        private int m_connectionTimeout;
        private int m_connectionRetryCount;
        private int m_connectionRetryDelay;
    }


    /// <summary>
    /// Reads every row of a fetch reply into the column buffer before returning, so no rows are
    /// left pending on the shared packet.
    /// </summary>
    internal class OracleCursorImmediate: OracleCursor
    {
        internal OracleCursorImmediate(OracleConnectionImpl connection): base (connection)
        {
		}

		/// <summary>
		/// override to return using wire desription
		/// and column descriptions if they were set
		/// than to fetch the rows and return that
		/// </summary>
		internal override bool HasRows()
		{
            // Returns false once all rows are fetched or the rowset limit is reached. A round trip
            // happens only before the first fetch or when the buffer is used up: with 10 buffered
            // rows and m_currentRow at 9, 9+1 >= 10 triggers a new fetch.
            if (m_fAllRowsFetched)
                return false;
            if (m_totalRowsFetched >= m_rowsetSize)
                return false;
            if (!m_fCursorVarsDefined || m_currentRow+1 >= m_rowsInBuffer)
            {
                // When m_needsCancel is false, as processFetchReply leaves it after a NODATA or
                // error reply, the server has no more rows, so no request is sent.
                if (m_fCursorVarsDefined && !m_needsCancel)
                {
                    m_fAllRowsFetched = true;
                    return false;
                }
                
                // Later fetches reuse the variables already defined and send one option value. The
                // first fetch sends another value and also defines the output variables through
                // defineFirstFetchOAll7.
                if (m_fCursorVarsDefined)
                    m_oall7.Options = 32832;
                else {
                    m_oall7.Options = 32768;
                    defineFirstFetchOAll7();
                }

                m_NSPTDAPacket.appendTTISubPacket(m_oall7);
                m_NSPTDAPacket.submit(m_timeout);
                // Only the first reply code is read here; processFetchReply reads the rest of the
                // reply.
                TTIPacketCode TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                if (!processFetchReply(TTIPacket))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the row count, then reads subpackets until an ending code arrives. A header is
        /// checked against the known column count. Each data subpacket fills buffer slot
        /// m_rowsInBuffer, which then goes up by one.
        /// </summary>
        protected override bool processFetchReply(TTIPacketCode TTIPacket)
        {
            bool fEndLoop = false;
            this.m_rowsInBuffer = 0;

            do
            {
                switch (TTIPacket)
                {
                case TTIPacketCode.TTIRXH:
                    m_NSPTDAPacket.getNextNextTTISubpacket(m_fetchheader);

                    if (m_columns.Count !=  m_fetchheader.NumColumns)
                        throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);

                    TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                    break;

                case TTIPacketCode.TTIRXD:
                    // The column buffer writes into the slot selected here, so this call must come
                    // before the row data is read.
                    m_columns.setCurrentRow(m_rowsInBuffer);
                    m_NSPTDAPacket.getNextNextTTISubpacket(m_fetchrows);
                    m_rowsInBuffer++;
                    TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                    break;

                case TTIPacketCode.NODATA:
                    // NODATA ends the server-side result, so later HasRows calls stop without
                    // another request.
                    this.m_needsCancel = false;
                    fEndLoop = true;
                    break;

                case TTIPacketCode.TTISTA:
                case TTIPacketCode.NOERROR:
                    fEndLoop = true;
                    break;

                case TTIPacketCode.TTIOER:
                    this.m_needsCancel = false;
                    // The cursor is marked finished before the error is thrown, so callers that
                    // catch the error see no further rows.
                    this.m_fAllRowsFetched = true;
                    throw OracleException.create(m_NSPTDAPacket.ErrorPacket);

                default:
                    throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);
				}

            } while (!fEndLoop);

			// An empty reply ends the cursor. Otherwise m_currentRow becomes -1 so that
			// m_currentRow+1 in HasRows points at row 0.
			if (m_rowsInBuffer == 0)
			{
				m_fAllRowsFetched = true;
				return false;
			}
			else
			{
				this.m_currentRow = -1;
				return true;
			}
		}

		/// <summary>
		/// Nothing is left on the wire after processFetchReply, so there is nothing to drain.
		/// </summary>
		internal override void ClearWire() {}
    }

    /// <summary>
    /// Takes one row per call from a fetch reply and leaves the rest of the reply on the shared
    /// packet. It marks itself as the packet's Cursor until processRow reaches an ending code.
    /// </summary>
    internal class OracleCursorDeferred: OracleCursor
    {
        internal OracleCursorDeferred(OracleConnectionImpl connection): base (connection) {}

        protected override bool processFetchReply(TTIPacketCode TTIPacket)
        {
            bool fResult;
            // Claims the packet so HasRows and ClearWire know that the rest of this reply belongs
            // to this cursor.
            m_NSPTDAPacket.Cursor = this;
            this.m_rowsInBuffer = 0;
            m_currentRow = -1;

            fResult = processRow(TTIPacket);
            if (m_rowsInBuffer == 0)
                m_fAllRowsFetched = true;
            return fResult;
        }

        internal override bool HasRows()
        {
            if (m_fAllRowsFetched)
                return false;
            if (m_totalRowsFetched >= m_rowsetSize)
                return false;
            if (!m_fCursorVarsDefined || m_currentRow+1 >= m_rowsInBuffer)
            {
                TTIPacketCode TTIPacket;

                if (m_fCursorVarsDefined)
                {
                    // While this cursor still owns the packet, the next row comes from the pending
                    // reply without a new request. Only when processRow finds the reply ended does
                    // control fall through to decide on a new fetch.
                    if (m_NSPTDAPacket.Cursor == this)
                    {
                        TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                        if (processRow(TTIPacket))
                            return true;
                    }

                    if (!m_needsCancel)
                    {
                        m_fAllRowsFetched = true;
                        return false;
                    }

                    m_oall7.Options = 32832;
                }
                else 
                {
                    m_oall7.Options = 32768;
                    defineFirstFetchOAll7();
                }

                m_NSPTDAPacket.appendTTISubPacket(m_oall7);
                m_NSPTDAPacket.submit(m_timeout);

                TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                if (!processFetchReply(TTIPacket))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the rest of this cursor's pending reply until processRow gives up ownership, so
        /// the packet is free for another request. The column buffer is then set back to
        /// m_currentRow, because each row read moves it.
        /// </summary>
        internal override void ClearWire()
        {
            if (m_NSPTDAPacket.Cursor == this)
            {
                do {
                    TTIPacketCode TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                    processRow(TTIPacket);
                } while (m_NSPTDAPacket.Cursor == this);
                m_columns.setCurrentRow(m_currentRow);
            }
        }

        /// <summary>
        /// Skips header subpackets, checking their column count, until it stores one row (returns
        /// true), hits an ending code (returns false) or hits an error (throws). Each non-row exit
        /// clears the packet's Cursor.
        /// </summary>
        private bool processRow(TTIPacketCode TTIPacket)
        {
            while (true)
            {
                switch (TTIPacket)
                {
                case TTIPacketCode.TTIRXH:
                    m_NSPTDAPacket.getNextNextTTISubpacket(m_fetchheader);

                    if (m_columns.Count !=  m_fetchheader.NumColumns)
                        throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);

                    TTIPacket = m_NSPTDAPacket.processReply(m_oall7, false);
                    break;

                case TTIPacketCode.TTIRXD:
                    m_columns.setCurrentRow(m_rowsInBuffer);
                    m_NSPTDAPacket.getNextNextTTISubpacket(m_fetchrows);
                    m_rowsInBuffer++;
                    return true;

                case TTIPacketCode.NODATA:
                    this.m_needsCancel = false;
                    m_NSPTDAPacket.Cursor = null;
                    return false;

                case TTIPacketCode.TTISTA:
                case TTIPacketCode.NOERROR:
                    m_NSPTDAPacket.Cursor = null;
                    return false;

                case TTIPacketCode.TTIOER:
                    this.m_needsCancel = false;
                    this.m_fAllRowsFetched = true;
                    m_NSPTDAPacket.Cursor = null;
                    throw OracleException.create(m_NSPTDAPacket.ErrorPacket);

                default:
                    throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);
                }
            }
        }
    }

	/// <summary>
	/// Implementation of OracleDataReader class
	/// </summary>
	internal class OracleDataReaderImpl : CommonDataReaderImpl
	{
		internal const string footprint = "$Revision:   1.10  $";
        private OracleCursor m_cursor;
        /// <summary>
        /// Handles of the ref cursors to read in order. When this is set, m_refCursor is reused for
        /// each handle through UseRefCursor, and m_currentRefCursorPosition is the index of the
        /// handle in use, or -1 when there are no ref cursors.
        /// </summary>
        private short[]      m_refCursors;
        private OracleCursor m_refCursor = null;
        private bool         m_userRequestCancel = false;
        private int          m_currentRefCursorPosition = -1;
        /// <summary>
        /// Stays -1 unless the constructor takes a count from the main cursor.
        /// </summary>
        private int          m_rowsAffected = -1;

		/// <summary>
		/// Without ref cursors, the columns come from the main cursor, and null columns (no result
		/// set) mean the row count is taken instead. With ref cursors, a new cursor opens handle 0
		/// to give the first result, and the row count comes from the main cursor.
		/// </summary>
		internal OracleDataReaderImpl(OracleCursor cursor, short[] refCursors, OracleConnectionImpl connection, OracleCommandImpl command, System.Data.CommandBehavior behavior, int rowsetSize): base (connection, command, behavior)
		{
			m_cursor = cursor;
            m_refCursors = refCursors;
            if (refCursors == null)
            {
			    this.m_columns = m_cursor.GatherColumnInfo();
                if (m_columns == null)
                    m_rowsAffected = cursor.RecordsAffected;
            }
            else
            {
                m_refCursor = OracleCursor.Create(ConnectionImpl);
                m_refCursor.RowsetSize = rowsetSize;
                m_refCursor.UseRefCursor(refCursors[0]);
			    this.m_columns = m_refCursor.GatherColumnInfo();
                m_currentRefCursorPosition = 0;
                m_rowsAffected = cursor.RecordsAffected;
            }
		}

        private OracleCursor CurrentCursor
        {
            get {return m_refCursor == null ? m_cursor : m_refCursor;}
        }

		/// <summary>
		/// Closes the ref cursor handle in use and every handle not yet reached, then gives the
		/// main cursor back to the connection. Setting m_cursor to null makes later calls do
		/// nothing. On error 1013 the method returns before m_cursor is cleared.
		/// </summary>
		protected override void doClose()
		{
            if (m_cursor != null)
            {
                try
                {
                    if (m_refCursors != null)
                    {
                        m_refCursor.CloseCursorHandle();
                        // Moves past the handle just closed: with 3 handles at position 0, handle
                        // 0 is closed, then the loop closes handles 1 and 2.
                        m_currentRefCursorPosition++;

                        // Close all ref cursors not yet read.
                        while (m_currentRefCursorPosition < m_refCursors.Length)
                        {
                            m_refCursor.UseRefCursor(m_refCursors[m_currentRefCursorPosition]);
                            m_refCursor.CloseCursorHandle();
                            m_currentRefCursorPosition++;
                        }
                        m_refCursors = null;
                        m_refCursor = null;
                    }

                    ConnectionImpl.ReleaseCursor(m_cursor);
                    m_cursor = null;
                }
                catch (OracleException e)
                {
                    if (e.Number == 1013)   // User requested cancel of current operation.
                        return;
                    throw e;
                }
            }
		}

		/// <summary>
		/// With 2 ref cursors at position 0, a call closes handle 0, opens handle 1 and returns
		/// true. The next call moves to position 2 and returns false with m_columns null. Without
		/// ref cursors, the main cursor is marked fully fetched and false is returned.
		/// </summary>
		protected override bool doNextResult()
		{
            bool moreResults = false;

            m_columns = null;

            // If we are doing results with ref cursors...
            if (m_refCursors != null)
            {
                CurrentCursor.CloseCursorHandle();
                m_currentRefCursorPosition++;
                if (m_currentRefCursorPosition < m_refCursors.Length)
                {
                    m_refCursor.UseRefCursor(m_refCursors[m_currentRefCursorPosition]);
			        this.m_columns = m_refCursor.GatherColumnInfo();
                    moreResults = true;
                }
            }
            else if (m_cursor != null)
                m_cursor.AllRowsFetched = true;

            return moreResults;
		}

        protected override bool doRead()
        {
            // A cancel request set through UserRequestCancel fails only the next Read or HasRows
            // call with error 1013. The flag is cleared first, so the calls after that run
            // normally.
            if (m_userRequestCancel)
            {
                m_userRequestCancel = false;
                throw OracleException.createFakeServerException(1013, OracleExceptionReason.USER_CANCELED_OPERATION);
            }
            return CurrentCursor.Read();
        }

        protected override int getRecordsAffected()
        {
            return m_rowsAffected;
        }

        protected override bool getHasRows()
        {
            if (m_userRequestCancel)
            {
                m_userRequestCancel = false;
                throw OracleException.createFakeServerException(1013, OracleExceptionReason.USER_CANCELED_OPERATION);
            }
            return CurrentCursor.HasRows();
        }

        /// <summary>
        /// doClose runs only on the disposing path. base.Dispose sits in finally, so it runs even
        /// when closing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                try
                {
                    if (disposing)
                        doClose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        internal bool UserRequestCancel
        {
            get { return m_userRequestCancel;}
            set { m_userRequestCancel = value;}
        }

        internal OracleConnectionImpl ConnectionImpl
        {
            get {return (OracleConnectionImpl)m_connectionImpl;}
        }
	}

	internal class OracleTransactionImpl: CommonTransactionImpl
	{
		internal const string footprint = "$Revision:   1.3  $";
		private OracleTransaction m_transaction;

		internal OracleTransactionImpl(OracleTransaction transaction, OracleConnectionImpl connectionImpl, System.Data.IsolationLevel level): base(connectionImpl, level)
		{
            m_transaction = transaction;
		}

		/// <summary>
		/// Commits on the server, then marks the transaction inactive and leaves manual transaction
		/// mode. If the commit throws, neither later step runs and the transaction stays active.
		/// doRollback uses the same order.
		/// </summary>
		protected override void doCommit()
		{
            ConnectionImpl.commitTransaction();
			m_fActive = false;
            ConnectionImpl.stopManualTransactionMode();
		}

        protected override void doRollback()
        {
            ConnectionImpl.rollbackTransaction();
            m_fActive = false;
            ConnectionImpl.stopManualTransactionMode(); 
        }

        internal OracleTransaction Transaction
        {
            get {return m_transaction;}
        }

        /// <summary>
        /// Returns the same OracleTransaction object as Transaction, typed as the interface.
        /// </summary>
        internal override System.Data.IDbTransaction DbTransaction
        {
            get {return m_transaction;}
        }

        internal OracleConnectionImpl ConnectionImpl
        {
            get { return (OracleConnectionImpl)base.ConnectionImpl; }
        }
	}
}
