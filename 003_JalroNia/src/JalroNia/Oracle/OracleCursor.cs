/*
 * Runs one server-side cursor over the session's shared packet channel. It opens or reuses a
 * cursor handle and sends execute calls in one of two formats, OALL7 or OALL8. It then pulls
 * result rows in batches into a shared client buffer and hands them out one at a time through
 * Read. Execute picks the format from the prepared state, the statement kind and the
 * column-description cache. The execute methods reset all fetch state and either fetch in the same
 * round trip or leave defining the fetch to Prefetch. The packet's Cursor property marks which
 * cursor still has unread reply bytes on the wire: ProcessFetchReply sets it, ProcessRow clears it
 * on end-of-data, status or error, and ClearWire drains whatever is left.
 */
namespace JalroNia.Oracle
{
	using System;
	using System.Text;
	using System.Data;
	using JalroNia.Oracle.Wire;
	using MiviTra.Common;
	using MiviTra.Parser;

	internal sealed class OracleCursor
	{
		internal const String footprint = "$Revision:   1.44  $";

		//
		// A cursor's state can be thought of as a continuum that looks like this:
		//   CLOSED....PARSED....EXECUTED....FETCHING....EXHAUSTED....CLOSED
		// A cursor is in the CLOSED state if cursorHandle is 0 and in the FETCHING state if m_cursorVarsDefined
		// is true.

		private short						m_cursorHandle = 0;
		/// <summary>
		/// Taken from the session, so every request from this cursor is appended, submitted and
		/// read back through the same packet the session's other cursors use.
		/// </summary>
		private OracleNSPTDAPacket			m_NSPTDAPacket;
		private OracleSession				m_session;
		private OracleColumnCollection		m_columns;

		/// <summary>
		/// Both call objects are kept across executions so that BoundDataTypes from the previous
		/// run can be compared with the new parameters when deciding whether the prepared state
		/// still holds.
		/// </summary>
		private TTIFUN_OALL7				m_oall7;
		private TTIFUN_OALL8				m_oall8;
		private TTIFUN_OFETCH				m_ofetch;
		
		// m_oActive is the offical way to know who sent what and who owns the socket.  In a way its a critical section.
		private TTIFUNDataPacket			m_oActive;

		/// <summary>
		/// Each RXH header read here passes its SentMask to m_fetchrows before the row data that
		/// follows is decoded.
		/// </summary>
		private TTIRXHDataPacket			m_fetchheader;
		private TTIRXDDataPacket			m_fetchrows;
		/// <summary>
		/// Created only by DefineFirstFetchOAll8 when the server version number is at least 920000;
		/// a TTISCV reply arriving while it is still null is not handled here.
		/// </summary>
		private TTISCVDataPacket			m_sentColumnVector = null;
		private TTIDCBDataPacket			m_describe = null;
		/// <summary>
		/// Every execute resets this to Int32.MaxValue, and ProcessFetchReply sets it to -1 so the
		/// first Read after a batch lands on buffer slot 0.
		/// </summary>
		private int							m_currentRow = Int32.MaxValue;
		/// <summary>
		/// Number of rows decoded into the fetch buffer for the current batch; ProcessRow uses it
		/// as the slot for the next row before incrementing it.
		/// </summary>
		private int							m_rowsInBuffer = 0;
		/// <summary>
		/// Rows requested per fetch, set by SetFetchArraySize and kept between 1 and 32767 so it
		/// survives the short cast in Prefetch.
		/// </summary>
		private int							m_arrayFetchSize = 0;
		/// <summary>
		/// Set only by the DefineFirstFetch methods and cleared by every execute and UseRefCursor;
		/// Prefetch uses it to tell the first fetch from a continuation fetch.
		/// </summary>
		private bool						m_cursorVarsDefined = false;
		private bool						m_allRowsFetched = false;
		/// <summary>
		/// Counts rows handed out by Read since the last execute; it enforces m_rowsetSize and lets
		/// HasRows answer without a round trip.
		/// </summary>
		private int							m_totalRowsFetched = 0;
		/// <summary>
		/// True after an execute whose server cursor may still hold rows. NODATA or an error clears
		/// it, and while it is false Prefetch treats the end of the current reply as the end of all
		/// rows instead of sending OFETCH.
		/// </summary>
		private bool						m_needsCancel = false;
		/// <summary>
		/// Zero means no limit on the number of rows Read returns.
		/// </summary>
		private int							m_rowsetSize;

		/// <summary>
		/// A handle of 0 leaves the cursor in the CLOSED state; ExecuteOAll7 opens one on demand,
		/// while ExecuteOAll8 takes the handle from its reply.
		/// </summary>
		internal OracleCursor(OracleSession session, short cursorHandle)
		{
			m_session = session;
			m_NSPTDAPacket = session.NSPTDAPacket;
			m_oall7 = new TTIFUN_OALL7(session);
			m_oall8 = new TTIFUN_OALL8(session);
			m_ofetch = new TTIFUN_OFETCH();
			m_fetchheader = new TTIRXHDataPacket();
			m_cursorHandle = cursorHandle;
		}

		internal OracleSession Connection
		{
			get { return m_session; }
		}

		/// <summary>
		/// Passed to every submit and to fetch-buffer allocation, including the helper cursors used
		/// for key-column lookups.
		/// </summary>
		internal int Timeout
		{
			get { return m_timeout; }
			set { m_timeout = value; }
		}

		internal bool PrimaryCursor
		{
			get { return m_primaryCursor; }
			set { m_primaryCursor = value; }
		}

		internal OracleColumnCollection Columns
		{
			get { return m_columns; }
			set { m_columns = value; }
		}

		internal short CursorHandle
		{
			get { return m_cursorHandle; }
		}

		internal bool NeedsCursorCancel
		{
			get { return m_needsCancel; }
			set { m_needsCancel = value; }
		}

        internal bool AllRowsFetched
        {
            get { return m_allRowsFetched; }
            set { m_allRowsFetched = value; }
        }

        /// <summary>
        /// Answers from counters when a row is buffered or was already read. Otherwise it may call
        /// Prefetch, which fetches the first batch without advancing m_currentRow, so the next Read
        /// still returns that first row.
        /// </summary>
        internal bool HasRows
        {
            get {
                if (m_rowsInBuffer != 0 || m_totalRowsFetched != 0)
                    return true;
                if (m_columns == null || m_allRowsFetched)
                    return false;
                return Prefetch();
            }
        }

        /// <summary>
        /// After the close reply the handle is zeroed, so the cursor reads as CLOSED and the next
        /// ExecuteOAll7 opens a fresh handle.
        /// </summary>
        internal void CloseCursorHandle()
        {
            if (m_cursorHandle != 0)
            {
                TTIFUN_OCLOSE oclose = new TTIFUN_OCLOSE(m_cursorHandle);
                m_NSPTDAPacket.appendTTISubPacket(oclose);
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(oclose, true);
                m_cursorHandle = 0;
            }
        }

		/// <summary>
		/// Unread rows are drained first so the cancel request is not sent while this cursor's
		/// fetch reply is still on the wire. The cancel itself is sent only when the server may
		/// still hold open fetch state.
		/// </summary>
		internal void CancelCursor()
		{
			if (m_cursorHandle != 0)
			{
				ClearWire();
				if (m_needsCancel)
				{
					TTIFUN_OCANCEL ocancel = new TTIFUN_OCANCEL(m_cursorHandle);
					m_NSPTDAPacket.appendTTISubPacket(ocancel);
					m_NSPTDAPacket.submit(m_timeout);
					m_NSPTDAPacket.processReply(ocancel, true);
					m_needsCancel = false;
				}
			}
		}


		/// <summary>
		/// Adopts a handle and column list produced by another statement and resets all fetch
		/// state. Setting m_oActive to m_oall8 makes the first Prefetch take the OALL8 define path
		/// with the ref-cursor options. m_needsCancel starts true because the server holds the
		/// cursor open.
		/// </summary>
		internal void UseRefCursor(OracleRefCursorInfo refCursorInfo, int rowsetSize)
		{
			m_rowsetSize = rowsetSize;
			m_cursorHandle = refCursorInfo.CursorHandle;
			m_oall8.CursorID = m_cursorHandle;
			m_oActive = m_oall8;
			m_cursorVarsDefined = false;
			m_allRowsFetched = false;
			m_totalRowsFetched = 0;
			m_rowsInBuffer = 0;
			m_currentRow = Int32.MaxValue;
			m_refCursor = true;
			m_needsCancel = true;

			m_columns = refCursorInfo.Columns;
		}

        internal OracleColumnCollection GatherColumnInfo()
        {
            // A describe request is sent only when no column list is known yet. Return codes 900
            // and 1003 are tolerated and leave m_columns null instead of throwing.
            if (m_columns == null)
            {
                TTIFUN_ODNY odny = new TTIFUN_ODNY(m_session, CursorHandle);
                m_NSPTDAPacket.appendTTISubPacket(odny);
                m_NSPTDAPacket.submit(m_timeout);
                TTIPacketCode TTIPacket = m_NSPTDAPacket.processReply(odny, false);
                if (TTIPacket == TTIPacketCode.TTIOER)
                {
                    int retCode = m_NSPTDAPacket.ErrorPacket.retCode;
                    if (retCode != 900 && retCode != 1003)
                        throw OEM.Native(m_NSPTDAPacket.ErrorPacket);
                }
                m_columns = odny.Columns;
            }
            // With no column description, the cursor is marked as exhausted so HasRows and
            // Prefetch return false without any further round trip.
            if (m_columns == null)
            {
                m_needsCancel = false;
                m_allRowsFetched = true;
            }
            else if (m_selectTableName != null)
            {
                OracleTableNameParser tableParser = new OracleTableNameParser(m_session);
                if (tableParser.initialize(m_selectTableName) && !m_columns.IncludesKeyInfo)
                {
                    String tableName = tableParser.TableName;
                    String schemaName = tableParser.SchemaName;
                    int keyInfoQuery = 0;
                    // Every column is reset to non-key and non-unique before the dictionary
                    // queries mark the real key columns; only columns with a base column name get
                    // the table and schema stamped on them.
                    foreach (OracleColumn column in m_columns.Array)
                    {
                        if (column.BaseColumnName != null)
                        {
                            column.BaseTableName = tableName;
                            column.BaseSchemaName = schemaName;
                        }
                        column.IsKeyColumn = MiviTra.Common.CommonTertiary.FALSE;
                        column.IsUnique = MiviTra.Common.CommonTertiary.FALSE;
                    }
                    // The caller appended a ROWID column to the select, so the last column is
                    // hidden when its name matches exactly.
                    if (m_rowidAddedToSelect)
                    {
                        OracleColumn lastColumn = m_columns[(m_columns.Count - 1)];
                        if (String.Equals(lastColumn.ColumnName, "ROWID"))
                            lastColumn.IsHidden = true;
                    }
                    if (keyInfoQuery == 0)
                    {
                        String actualSchemaName;
                        String actualTableName;
                        // The synonym lookup runs first, so the key queries search the table the
                        // name resolves to rather than the synonym itself.
                        MapSynonymToActualName(schemaName, tableName, out actualSchemaName, out actualTableName);
                        // The unique-index lookup runs only when no primary-key column matched a
                        // column of this result.
                        if (!setPrimaryKeyInfo(actualSchemaName, actualTableName))
                            setUniqueIndexKeyInfo(actualSchemaName, actualTableName);
                    }
                    // Set even when no key column was found, so repeated calls on the same
                    // collection skip the dictionary queries.
                    m_columns.IncludesKeyInfo = true;
                }
            }
            return m_columns;
        }

		/// <summary>
		/// While this cursor owns the wire, each remaining reply row is decoded until ProcessRow
		/// releases ownership. Those rows overwrite buffer slots, so the column collection is
		/// pointed back at m_currentRow afterwards.
		/// </summary>
		internal void ClearWire()
		{
			if (m_NSPTDAPacket.Cursor == this)
			{
				do
				{
					TTIPacketCode ttipacket = m_NSPTDAPacket.processReply(m_oActive, false);
					ProcessRow(ttipacket);
				}
				while (m_NSPTDAPacket.Cursor == this);

				m_columns.setCurrentRow(m_currentRow);
			}
		}

		/// <summary>
		/// The four parts come from the status of the last execute and are zeroed at the start of
		/// each one; all four at zero means no row id was reported.
		/// </summary>
		internal bool IsRowidAvailable
		{
			get
			{
				if (m_rowidObjectNumber == 0 && m_rowidRelativeFNO == 0 && m_rowidBlockNumber == 0 && m_rowidRowNumber == 0)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Prefetch guarantees a row exists at m_currentRow + 1 before the index is advanced and
		/// the columns are pointed at that slot.
		/// </summary>
		internal bool Read()
		{
			if (!Prefetch())
				return false;
			m_currentRow++;
			m_columns.setCurrentRow(m_currentRow);
			m_totalRowsFetched++;
			return true;
		}

		/// <summary>
		/// Returns whether another row can be read and fetches a new batch when the buffer is used
		/// up. For example, with m_rowsetSize 10 it returns false after the tenth Read even if the
		/// server has more rows.
		/// </summary>
		internal bool Prefetch()
		{
			if (m_allRowsFetched)
				return false;

			if (m_rowsetSize != 0 && m_totalRowsFetched >= m_rowsetSize)
				return false;

			// A fetch is needed on the first call after an execute, or when the next index passes
			// the buffer. For example, with 5 rows buffered and m_currentRow at 4, 5 >= 5 triggers
			// a fetch.
			if (!m_cursorVarsDefined || (m_currentRow + 1) >= m_rowsInBuffer)
			{
				TTIPacketCode ttipacket;
				if (m_cursorVarsDefined)
				{
					// We are already in fetch mode, we are reading a packet that contains a row then we need to get a new packet
					if (m_NSPTDAPacket.Cursor == this)
					{
						ttipacket = m_NSPTDAPacket.processReply(m_oActive, false);
						if (ProcessRow(ttipacket))
							return true;
					}

					// Once NODATA has cleared m_needsCancel the server has nothing left, so no
					// OFETCH is sent; otherwise a continuation fetch reuses the computed array
					// size.
					if (!m_needsCancel)
					{
						m_allRowsFetched = true;
						return false;
					}

					m_ofetch.ArraySize = (short) m_arrayFetchSize;
					m_ofetch.CursorID = m_cursorHandle;
					m_oActive = m_ofetch;
				}
				else if (m_oActive == m_oall8)
				{
					DefineFirstFetchOAll8();
					if (m_refCursor)
					{
						m_oall8.Options = 32832;
						m_oall8.IsSelect = 1;
					}
					else
					{
						m_ofetch.ArraySize = (short) m_arrayFetchSize;
						m_ofetch.CursorID = m_oall8.CursorID;
						m_oActive = m_ofetch;
					}
				}
				else
				{
					m_oall7.Options = 32768;
					DefineFirstFetchOAll7();
				}

				m_NSPTDAPacket.appendTTISubPacket(m_oActive);
				m_NSPTDAPacket.submit(m_timeout);
				ttipacket = m_NSPTDAPacket.processReply(m_oActive, false);
				// ProcessFetchReply returns false when the reply held no row, which also marks the
				// cursor exhausted.
				if (!ProcessFetchReply(ttipacket))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Runs an internal query with caller-supplied column info, so ExecuteOAll7 defines and
		/// fetches in the same round trip. Behavior is reset, so no key info or single-row sizing
		/// applies, and no rowset limit is set. Reusing the same text keeps the prepared state.
		/// </summary>
		internal int ExecuteQuery(String nativeCommandText, OracleColumnInfo[] columnsInfo)
		{
			m_behavior = CommandBehavior.Default;
			m_rowidAddedToSelect = false;
			m_rowsetSize = 0;
			if (m_commandText == null || (!m_commandText.Equals(nativeCommandText)))
			{
				m_commandText = nativeCommandText;
				m_preparedState = OraclePreparedState.NotPrepared;
				m_columns = null;
			}
			m_plsql = false;
			m_select = true;
			m_isDDL = false;
			int rowsAffected = ExecuteOAll7(null, null, columnsInfo);
			return rowsAffected;
		}


		/// <summary>
		/// The only statement classification done here is that text ending in ";" counts as PL/SQL.
		/// m_select stays false, so OALL8 sends no defines and no rows are fetched.
		/// </summary>
		internal int Execute(String nativeCommandText)
		{
			m_behavior = CommandBehavior.Default;
			m_rowidAddedToSelect = false;
			m_select = false;
			if (m_commandText == null || (!m_commandText.Equals(nativeCommandText)))
			{
				m_commandText = nativeCommandText;
				m_plsql = m_commandText.EndsWith(";");
				m_preparedState = OraclePreparedState.NotPrepared;
				m_columns = null;
			}
			return ExecuteOAll8(null, null);
		}
		
		/// <summary>
		/// A null parser yields false, so the statement is then run as a non-select.
		/// </summary>
		static internal bool IsSelect(BaseSQL parser)
		{
			if (parser != null)
			{
				if (parser.getType() == BaseSQL.SQL_DML_SELECT || parser.Verb.Equals("with"))
					return true;
			}
			return false;
		}

		/// <summary>
		/// A null parser yields false.
		/// </summary>
		static internal bool IsDDL(BaseSQL parser)
		{
			if (parser != null)
			{
				int type = parser.getType();
				if (type == BaseSQL.SQL_DDL_CREATE_TABLE || type == BaseSQL.SQL_DDL_UNKNOWN_CREATE_STMT || parser.Verb.Equals("truncate"))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Classification is recomputed only when the text changes; otherwise the cached flags and
		/// prepared state are reused.
		/// </summary>
		internal int Execute(String nativeCommandText, OracleInternalParameterCollection parameters, BaseSQL parser, CommandBehavior behavior, bool rowidAddedToSelect, int rowsetSize)
		{
			int rowsAffected = 0;
			m_behavior = behavior;
			m_rowidAddedToSelect = rowidAddedToSelect;
			m_rowsetSize = rowsetSize;
			if (m_commandText == null || (!m_commandText.Equals(nativeCommandText)))
			{
				m_commandText = nativeCommandText;
				m_select = false;
				m_isDDL = false;
				m_plsql = m_commandText.EndsWith(";");
				if (!m_plsql)
					m_select = IsSelect(parser);
				if (!m_select)
					m_isDDL = IsDDL(parser);
				m_preparedState = OraclePreparedState.NotPrepared;
				m_columns = null;
			}
			// DDL is always re-sent as unprepared, so the prepared state never drops bit 1 for it.
			if (m_isDDL)
				m_preparedState = OraclePreparedState.NotPrepared;

			// A prepared statement keeps its call format. An unprepared select uses OALL7 in V33
			// mode or when cached column info allows fetching within the execute; everything else
			// uses OALL8.
			switch (m_preparedState)
			{
			case OraclePreparedState.OAll7Prepared:
				rowsAffected = ExecuteOAll7(parameters, parser, null);
				break;
			case OraclePreparedState.OAll8Prepared:
				rowsAffected = ExecuteOAll8(parameters, parser);
				break;
			case OraclePreparedState.NotPrepared:
				bool cursorDescriptionCache = m_session.CursorDescriptionCache;
				OracleColumnInfo[] columnInfo = null;
				if (cursorDescriptionCache && m_select)
					columnInfo = m_session.ColumnInfoCache.GetColumnsInfo(nativeCommandText);
				if (m_select)
				{
					if (m_session.WireProtocolMode == (short) WireProtocolMode.V33 || columnInfo != null)
						rowsAffected = ExecuteOAll7(parameters, parser, columnInfo);
					else
						rowsAffected = ExecuteOAll8(parameters, parser);
				}
				else
					rowsAffected = ExecuteOAll8(parameters, parser);

				// After an OALL8 select, the columns are described and cached under the statement
				// text, so the next unprepared run can take the OALL7 fetch-now path.
				if (m_select)
				{
					if (cursorDescriptionCache && columnInfo == null)
					{
						GatherColumnInfo();
						if (m_columns != null)
							m_session.ColumnInfoCache.Add(nativeCommandText, m_columns.ColumnsInfo);
					}
				}
				break;
			}
			// Zero rows affected is reported as -1 for selects and DDL.
			if (rowsAffected == 0)
			{
				if (m_select || m_isDDL)
					rowsAffected = -1;
			}
			return rowsAffected;
		}

		// Returns rowsAffected
		private int ExecuteOAll7(OracleInternalParameterCollection parameters, BaseSQL parser, OracleColumnInfo[] columnsInfo)
		{
			// Options start at 33 for PL/SQL and 32801 otherwise. Since 32801 = 32768 + 33, the
			// two differ only in bit 32768, which decides below whether bind addresses are
			// requested.
			int options;
			bool fetchNow = false;
			TTIPacketCode ttipacket;
			int inputParamCount = 0;
			int outputParamCount = 0;
			int rowsAffectedOAll7 = -1;
			// Fetch state is cleared so rows from a previous execution cannot be read from this
			// one.
			m_cursorVarsDefined = false;
			m_allRowsFetched = false;
			m_totalRowsFetched = 0;
			m_rowsInBuffer = 0;
			m_currentRow = Int32.MaxValue;
			m_selectTableName = null;
			m_needsCancel = false;
			m_oall7.ArraySize = 1;
			// OALL7 needs an open handle before it is sent.
			if (m_cursorHandle == 0)
				OpenCursorHandle();
			m_oall7.CursorID = m_cursorHandle;
			m_oActive = m_oall7;
			// With a known column list, defines go out with the execute and the first rows come
			// back in its reply.
			if (m_columns == null && columnsInfo != null)
				m_columns = new OracleColumnCollection(m_session, columnsInfo);
			if (m_columns != null)
				fetchNow = true;
			m_rowidObjectNumber = 0;
			m_rowidRelativeFNO = 0;
			m_rowidBlockNumber = 0;
			m_rowidRowNumber = 0;

			if ((m_behavior & CommandBehavior.KeyInfo) > 0 && parser != null)
				m_selectTableName = parser.getSingleTableFromSpecification();

			if (m_plsql)
				options = 33;
			else
				options = 32801;

			bool bindAddrOutput = false;

			// Parameters add bind bit 8. Bit 1024 is added only when bit 32768 is clear, which
			// with the starting values above means only for PL/SQL; that case needs a separate
			// round trip for the IOV reply before bind values are sent.
			if (parameters != null && parameters.Count != 0)
			{
				options += 8;
				if ((options & 32768) == 0)
				{
					options += 1024;
					bindAddrOutput = true;
				}
			}

			// Bit 1 is always set at this point, so subtracting 1 clears it for a statement
			// already prepared with OALL7, e.g. 32801 + 8 = 32809 becomes 32808.
			if (m_preparedState == OraclePreparedState.OAll7Prepared)
			{
				options--;
				if ((options & 16) != 0)
					options -= 16;
			}

			m_oall7.Options = options;
			m_oall7.CommandText = m_commandText;

			// DefineFirstFetchOAll7 adds its bits to m_oall7.Options, so it must run after the
			// options are assigned.
			if (fetchNow)
				DefineFirstFetchOAll7();

			if ((options & 8) != 0)
			{
				int[] boundDataTypes = null;
				bool isTypeMatch = true;

				// A prepared statement stays prepared only if the previous bind types match in
				// count and in each position; otherwise bit 1 is restored on the call.
				if (m_preparedState == OraclePreparedState.OAll7Prepared)
				{
					boundDataTypes = m_oall7.BoundDataTypes;
					if (boundDataTypes == null || boundDataTypes.Length != parameters.Count)
					{
						boundDataTypes = null;
						isTypeMatch = false;
					}
				}

				m_oall7.SetBindArraySize(parameters.Count);
				for (int i = 0; i < parameters.Count; i++)
				{
					OracleInternalParameter parameter = parameters.at(i);
					if (boundDataTypes != null && boundDataTypes[i] != parameter.BindType)
						isTypeMatch = false;
					m_oall7.bindParam(i, (int) parameter.BindType, (int) parameter.BindPrecision, (int) parameter.BindScale, parameter.BindMaxLength, parameter.BindCharSetId, parameter.BindCharSetForm, parameter.BindMaxAssocArrayCount);
				}

				if (!isTypeMatch)
				{
					m_preparedState = OraclePreparedState.NotPrepared;
					if ((m_oall7.Options & 1) == 0)
						m_oall7.Options += 1;
				}

				// For an array bind the call's array size becomes the row count, and one RXD per
				// row is appended below.
				if (parameters.ArrayBindCount > 0)
					m_oall7.ArraySize = parameters.ArrayBindCount;
			}

			m_NSPTDAPacket.appendTTISubPacket(m_oall7);
			// For PL/SQL binds, the call is submitted alone and the IOV reply supplies the input
			// and output counts and the native direction of each parameter before any values are
			// sent.
			if (bindAddrOutput)
			{
				m_NSPTDAPacket.submit(m_timeout);

				ttipacket = m_NSPTDAPacket.processReply(m_oall7, true);
				TTIIOVDataPacket iov = new TTIIOVDataPacket();
				m_NSPTDAPacket.getNextNextTTISubpacket(iov);
				inputParamCount = iov.InputParams;
				outputParamCount = iov.OutputParams;

				parameters.setNativeDirection(iov.Direction);
			}
			// Test the bind option rather than parameters != null to know we really wanted to
			// add bind parameters.
			else if ((options & 8) != 0)
			{
				inputParamCount = parameters.Count;
				outputParamCount = 0;
			}

			// Each array-bind row is appended as its own RXD after moving the parameters' current
			// row, and the row is reset to 0 afterwards. A single bind sends one RXD.
			if (inputParamCount != 0)
			{
				TTIRXDDataPacket rxd = new TTIRXDDataPacket(m_session, parameters);
				rxd.SetExecuteMode(false);
				int count = parameters.ArrayBindCount;
				if (count == 0)
					count = 1;
				for (int i = 0; i < count; i++)
				{
					if (count > 1)
						parameters.setCurrentRow(i);
					m_NSPTDAPacket.appendTTISubPacket(rxd);
				}
				if (count > 1)
					parameters.setCurrentRow(0);
			}
			
			// False if we have already flushed this above as part of bindAddrOutput
			if (!bindAddrOutput || inputParamCount != 0)
				m_NSPTDAPacket.submit(m_timeout);

			ttipacket = m_NSPTDAPacket.processReply(m_oall7, false);

			// With defines already sent, the reply starts with rows; ProcessFetchReply decodes the
			// first one and takes ownership of the wire.
			if (fetchNow)
			{
				m_needsCancel = true;
				ProcessFetchReply(ttipacket);
			}
			else
			{
				// Otherwise an error is thrown, and the row id parts are saved from the status for
				// getRowID. Output values arriving as an RXD are read before the final status.
				if (ttipacket == TTIPacketCode.TTIOER)
					throw OEM.Native(m_NSPTDAPacket.ErrorPacket);

				m_needsCancel = true;
				m_rowidObjectNumber = m_NSPTDAPacket.ErrorPacket.rid_ti5_rba;
				m_rowidRelativeFNO = m_NSPTDAPacket.ErrorPacket.rid_ti5_partionID;
				m_rowidBlockNumber = m_NSPTDAPacket.ErrorPacket.rid_blockNumber;
				m_rowidRowNumber = m_NSPTDAPacket.ErrorPacket.rid_slotNumber;
				if (outputParamCount != 0 && ttipacket == TTIPacketCode.TTIRXD)
				{
					TTIRXDDataPacket rxd = new TTIRXDDataPacket(m_session, parameters);
					rxd.SetExecuteMode(false);
					m_NSPTDAPacket.getNextNextTTISubpacket(rxd);
					ttipacket = m_NSPTDAPacket.processReply(m_oall7, true);
				}
				// The status packet's row number becomes the rows-affected result; the fetch-now
				// path keeps -1.
				rowsAffectedOAll7 = m_NSPTDAPacket.ErrorPacket.curRowNumber;
			}
			// The next execute of the same text sees OAll7Prepared and subtracts bit 1.
			m_preparedState = OraclePreparedState.OAll7Prepared;
			return rowsAffectedOAll7;
		}

		// Returns RowsAffected
		private int ExecuteOAll8(OracleInternalParameterCollection parameters, BaseSQL parser)
		{
			// Uses the same starting options and bind bit as ExecuteOAll7, but bit 1024 is added
			// only when there is at most one array-bind row.
			int options;
			int rowsAffectedOAll8 = -1;
			TTIPacketCode ttipacket;
			m_cursorVarsDefined = false;
			m_allRowsFetched = false;
			m_totalRowsFetched = 0;
			m_rowsInBuffer = 0;
			m_currentRow = Int32.MaxValue;
			m_selectTableName = null;
			m_needsCancel = false;
			// ArraySize is reset to 1 so values from a previous array bind or fetch do not carry
			// over.
			m_oall8.ArraySize = 1;
			m_oall8.CursorID = m_cursorHandle;
			m_oActive = m_oall8;
			m_rowidObjectNumber = 0;
			m_rowidRelativeFNO = 0;
			m_rowidBlockNumber = 0;
			m_rowidRowNumber = 0;

			if ((m_behavior & CommandBehavior.KeyInfo) > 0 && parser != null)
				m_selectTableName = parser.getSingleTableFromSpecification();

			if (m_plsql)
				options = 33;
			else
				options = 32801;
			if (parameters != null && parameters.Count != 0)
			{
				options += 8;
				if ((options & 32768) == 0 && parameters.ArrayBindCount <= 1)
					options += 1024;
			}
			// Bit 1 is set at this point, so subtracting 1 clears it for a statement already
			// prepared with OALL8.
			if (m_preparedState == OraclePreparedState.OAll8Prepared)
				options--;
			m_oall8.Options = options;
			m_oall8.CommandText = m_commandText;
			if ((options & 8) != 0)
			{
				int[] boundDataTypes = null;
				bool isTypeMatch = true;

				if (m_preparedState == OraclePreparedState.OAll8Prepared)
				{
					boundDataTypes = m_oall8.BoundDataTypes;
					if (boundDataTypes == null || boundDataTypes.Length != parameters.Count)
					{
						boundDataTypes = null;
						isTypeMatch = false;
					}
				}
				
				m_oall8.SetBindArraySize(parameters.Count);
				for (int i = 0; i < parameters.Count; i++)
				{
					OracleInternalParameter parameter = parameters.at(i);
					if (boundDataTypes != null && boundDataTypes[i] != parameter.BindType)
						isTypeMatch = false;
					m_oall8.bindParam(i, (int) parameter.BindType, (int) parameter.BindPrecision, (int) parameter.BindScale, parameter.BindMaxLength, parameter.BindCharSetId, parameter.BindCharSetForm, parameter.BindMaxAssocArrayCount);
				}

				if (!isTypeMatch)
				{
					m_preparedState = OraclePreparedState.NotPrepared;
					if ((m_oall8.Options & 1) == 0)
						m_oall8.Options += 1;
				}

				if (parameters.ArrayBindCount > 0)
					m_oall8.ArraySize = parameters.ArrayBindCount;
			}
			// While bit 1 is still set (not prepared, or bind types changed), array size 0 makes
			// the execute return only a description, and Prefetch defines and sends OFETCH later.
			// A prepared select sends its defines now.
			if (m_select)
			{
				m_oall8.IsSelect = 1;
				if (m_oall8.IsOptionOn(1))
					m_oall8.ArraySize = 0;
				else
					DefineFirstFetchOAll8();
			}
			else
				m_oall8.IsSelect = 0;

			m_NSPTDAPacket.appendTTISubPacket(m_oall8);
			// Bind values for every array row go in the same submit as the call, without the
			// separate IOV round trip OALL7 uses.
			if ((options & 8) != 0)
			{
				TTIRXDDataPacket rxd = new TTIRXDDataPacket(m_session, parameters);
				rxd.SetExecuteMode(true);
				int count = parameters.ArrayBindCount;
				if (count == 0)
					count = 1;
				for (int i = 0; i < count; i++)
				{
					if (count > 1)
						parameters.setCurrentRow(i);
					m_NSPTDAPacket.appendTTISubPacket(rxd);
				}
				if (count > 1)
					parameters.setCurrentRow(0);
			}
			m_NSPTDAPacket.submit(m_timeout);
			// Reply subpackets are read until rows start (RXH or NODATA) or a status ends the
			// call. DCB replaces the column list, IOV sets parameter directions, RXD reads output
			// values, and any other code is a protocol error.
			bool doneLooping = false;
			do
			{
				ttipacket = m_NSPTDAPacket.processReply(m_oall8, false);
				switch(ttipacket)
				{
				default:
					throw OEM.WireProtocolError();

				case TTIPacketCode.TTIOER:
					throw OEM.Native(m_NSPTDAPacket.ErrorPacket);

				case TTIPacketCode.TTIDCB:
					if (m_describe == null)
						m_describe = new TTIDCBDataPacket(m_session);
					m_NSPTDAPacket.getNextNextTTISubpacket(m_describe);
					m_columns = m_describe.Columns;
					break;
				case TTIPacketCode.TTIRXH:
				case TTIPacketCode.NODATA:
					m_needsCancel = true;
					ProcessFetchReply(ttipacket);
					doneLooping = true;
					break;
				case TTIPacketCode.TTIIOV:
					TTIIOVDataPacket iov1 = new TTIIOVDataPacket();
					m_NSPTDAPacket.getNextNextTTISubpacket(iov1);
					int outputParamCount = iov1.OutputParams;
					parameters.setNativeDirection(iov1.Direction);
					break;
				case TTIPacketCode.TTIRXD:
					TTIRXDDataPacket rxd1 = new TTIRXDDataPacket(m_session, parameters);
					rxd1.SetExecuteMode(true);
					m_NSPTDAPacket.getNextNextTTISubpacket(rxd1);
					break;
				case TTIPacketCode.NOERROR:
					m_rowidObjectNumber = m_NSPTDAPacket.ErrorPacket.rid_ti5_rba;
					m_rowidRelativeFNO = m_NSPTDAPacket.ErrorPacket.rid_ti5_partionID;
					m_rowidBlockNumber = m_NSPTDAPacket.ErrorPacket.rid_blockNumber;
					m_rowidRowNumber = m_NSPTDAPacket.ErrorPacket.rid_slotNumber;
					rowsAffectedOAll8 = m_NSPTDAPacket.ErrorPacket.curRowNumber;
					m_needsCancel = true;
					doneLooping = true;
					break;
				}

			} while (!doneLooping);

			// The handle is read back from the call after the reply, which is how a cursor
			// starting with handle 0 gets one here.
			m_cursorHandle = m_oall8.CursorID;
			m_preparedState = OraclePreparedState.OAll8Prepared;
			return rowsAffectedOAll8;
		}

		/// <summary>
		/// Sends an open request and waits for its reply before storing the handle the server
		/// assigned.
		/// </summary>
		private void OpenCursorHandle()
		{
			TTIFUN_OOPEN oopen = new TTIFUN_OOPEN();
			m_NSPTDAPacket.appendTTISubPacket(oopen);
			m_NSPTDAPacket.submit(m_timeout);
			m_NSPTDAPacket.processReply(oopen, true);
			m_cursorHandle = oopen.cid;
		}

		/// <summary>
		/// Takes ownership of the wire and restarts the buffer at slot 0. If no row was decoded the
		/// cursor is marked exhausted.
		/// </summary>
		private bool ProcessFetchReply(TTIPacketCode TTIPacket)
		{
			m_NSPTDAPacket.Cursor = this;
			m_rowsInBuffer = 0;
			m_currentRow = -1;
			bool result = ProcessRow(TTIPacket);
			if (m_rowsInBuffer == 0)
				m_allRowsFetched = true;
			return result;
		}

		// return value indicates whether there are wire bytes for the current row or not.
		// It doesn't return whether the row was processed or not.
		private bool ProcessRow(TTIPacketCode TTIPacket)
		{
			// Header and column-vector subpackets only update the row decoder's SentMask, and
			// reading continues until a row or a terminal code. NODATA and status codes release
			// the wire; NODATA and errors also clear m_needsCancel, and an error marks all rows
			// fetched before throwing.
			while (true)
			{
				switch (TTIPacket)
				{
				case TTIPacketCode.TTIRXD:
					m_columns.setCurrentRow(m_rowsInBuffer);
					m_NSPTDAPacket.getNextNextTTISubpacket(m_fetchrows);
					m_rowsInBuffer++;
					return true;
				case TTIPacketCode.TTIRXH:
					m_NSPTDAPacket.getNextNextTTISubpacket(m_fetchheader);
					m_fetchrows.SentMask = m_fetchheader.SentMask;
					break;
				case TTIPacketCode.TTISCV:
					m_NSPTDAPacket.getNextNextTTISubpacket(m_sentColumnVector);
					m_fetchrows.SentMask = m_sentColumnVector.SentMask;
					break;
				case TTIPacketCode.NODATA:
					m_needsCancel = false;
					m_NSPTDAPacket.Cursor = null;
					return false;
				case TTIPacketCode.NOERROR:
				case TTIPacketCode.TTISTA:
					m_NSPTDAPacket.Cursor = null;
					return false;
				case TTIPacketCode.TTIOER:
					m_needsCancel = false;
					m_allRowsFetched = true;
					m_NSPTDAPacket.Cursor = null;
					throw OEM.Native(m_NSPTDAPacket.ErrorPacket);
				default:
					throw OEM.WireProtocolError();
				}
				TTIPacket = m_NSPTDAPacket.processReply(m_oActive, false);
			}
		}

		/// <summary>
		/// Adds 80 to the options, builds the row decoder and writes each column's define size into
		/// the call. The shared buffer is sized to the larger of rowSize × array size and the
		/// session fetch size, e.g. 100 × 50 = 5000 against the session value, and is reused when
		/// already large enough.
		/// </summary>
		private void DefineFirstFetchOAll7()
		{
			m_oall7.Options += 80;
			m_fetchrows = new TTIRXDDataPacket(m_session, m_columns);
			m_fetchrows.SetExecuteMode(false);
			m_oall7.SetDefineArraySize(m_columns.Count);

			int rowSize = m_columns.DefineSizes(m_oall7);
			SetFetchArraySize(rowSize);

			int maxSize = Math.Max(rowSize * m_arrayFetchSize, m_session.FetchArraySize);
			if (m_data == null || m_data.Length < maxSize)
				m_data = new Byte[maxSize];

			m_oall7.ArraySize = m_arrayFetchSize;
			m_columns.allocateArrayFetchBuffers(m_arrayFetchSize, m_data, m_timeout);
			m_cursorVarsDefined = true;
		}

		/// <summary>
		/// Same sizing as the OALL7 variant, but define sizes are computed without a call object
		/// and 64 is added to the options.
		/// </summary>
		private void DefineFirstFetchOAll8()
		{
			m_oall8.Options += 64;
			m_fetchrows = new TTIRXDDataPacket(m_session, m_columns);
			m_fetchrows.SetExecuteMode(true);

			if (m_session.ServerVersionNumber >= 920000)
			{
				m_sentColumnVector = new TTISCVDataPacket();
				m_sentColumnVector.SetNumColumns(m_columns.Count);
			}

			int rowSize = m_columns.DefineSizes(null);
			SetFetchArraySize(rowSize);

			int maxSize = Math.Max(rowSize * m_arrayFetchSize, m_session.FetchArraySize);
			if (m_data == null || m_data.Length < maxSize)
				m_data = new Byte[maxSize];

			m_oall8.ArraySize = m_arrayFetchSize;
			m_columns.allocateArrayFetchBuffers(m_arrayFetchSize, m_data, m_timeout);
			m_cursorVarsDefined = true;
		}

		/// <summary>
		/// Long data forces 1 row per fetch and SingleRow forces 2. Otherwise the session fetch
		/// size is divided by the row size, capped at the rowset size and clamped to 1..32767. For
		/// example, 65536 / 200 = 327, capped to 100 for a rowset of 100; a row size of 1 gives
		/// 65536, clamped to 32767.
		/// </summary>
		private void SetFetchArraySize(int rowSize)
		{
			if (m_columns.ContainsLongData)
			{
				m_arrayFetchSize = 1;
				return;
			}

			if ((m_behavior & CommandBehavior.SingleRow) > 0)
			{
				m_arrayFetchSize = 2;
				return;
			}

			// scale the arraysize to get the fetch buffer size that we want
			if (rowSize == 0)
				rowSize = 1;
			m_arrayFetchSize = m_session.FetchArraySize / rowSize;

			// If the number of rows in the rowset has been set, then set the fetch
			// size to this value if the rowset size is smaller than the fetch buffer size
			// This gaurantees that the fetch buffer won't grow larger than the rowset size.
			if (m_rowsetSize != 0 && m_arrayFetchSize > m_rowsetSize)
				m_arrayFetchSize = m_rowsetSize;

			if (m_arrayFetchSize < 1)
				m_arrayFetchSize = 1;
			else if (m_arrayFetchSize > 32767)
				m_arrayFetchSize = 32767;
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside the SQL string literal it is
		/// appended to.
		/// </summary>
		private static String EscapeLiteral(String value)
		{
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}

		/// <summary>
		/// A null schema restricts the constraint owner to the current user. The result is true
		/// only if a returned key column matched a column of this result.
		/// </summary>
		private bool setPrimaryKeyInfo(String schemaName, String tableName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT C.COLUMN_NAME FROM ALL_CONS_COLUMNS C, ALL_CONSTRAINTS K WHERE K.TABLE_NAME = '");
			sb.Append(EscapeLiteral(tableName));
			sb.Append("' AND k.constraint_type = 'P'");
			if (schemaName != null)
			{
				sb.Append(" AND K.OWNER = '");
				sb.Append(EscapeLiteral(schemaName));
				sb.Append("'");
			}
			else
				sb.Append("AND K.OWNER = USER");
			sb.Append(" AND k.constraint_name = c.constraint_name AND k.table_name = c.table_name AND k.owner = c.owner");
			return executeKeyInfoQuery(sb.ToString());
		}

		/// <summary>
		/// Its result is ignored because it is the last lookup tried.
		/// </summary>
		private void setUniqueIndexKeyInfo(String schemaName, String tableName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT C.COLUMN_NAME FROM ALL_INDEXES I, ALL_IND_COLUMNS C WHERE I.TABLE_NAME = '");
			sb.Append(EscapeLiteral(tableName));
			sb.Append("' and i.index_name = c.index_name and i.table_owner = c.table_owner and ");
			sb.Append("i.table_name = c.table_name and i.owner = c.index_owner ");
			if (schemaName != null)
			{
				sb.Append("AND I.TABLE_OWNER = '");
				sb.Append(EscapeLiteral(schemaName));
				sb.Append("'");
			}
			else
				sb.Append("AND I.TABLE_OWNER = USER");
			executeKeyInfoQuery(sb.ToString());
		}

		/// <summary>
		/// Private synonyms sort before PUBLIC, so the first row wins. The remaining rows are read
		/// through so the helper cursor leaves nothing on the wire before it is released. With no
		/// match the input names are returned unchanged.
		/// </summary>
		private void MapSynonymToActualName(String schemaName, String tableName, out String actualSchemaName, out String actualTableName)
		{
			StringBuilder sb = new StringBuilder(256);
			sb.Append("SELECT TABLE_OWNER, TABLE_NAME FROM ALL_SYNONYMS WHERE OWNER ");
			if (schemaName != null)
			{
				sb.Append("= '");
				sb.Append(EscapeLiteral(schemaName));
				sb.Append("'");
			}
			else
				sb.Append("IN ('PUBLIC', USER)");
			sb.Append(" AND SYNONYM_NAME = '");
			sb.Append(EscapeLiteral(tableName));
			sb.Append("' ORDER BY DECODE(OWNER, 'PUBLIC', 2, 1)");

			OracleColumnInfo[] columns = new OracleColumnInfo[2];
			columns[0] = new OracleColumnInfo("TABLE_OWNER", m_session, 30);
			columns[1] = new OracleColumnInfo("TABLE_NAME", m_session, 30);
			OracleCursor cursor = m_session.GetCursor();
			cursor.Timeout = m_timeout;
			try
			{
				cursor.ExecuteQuery(sb.ToString(), columns);
				if (cursor.Read())
				{
					actualSchemaName = cursor.Columns[0].getString();
					actualTableName = cursor.Columns[1].getString();
					while (cursor.Read());
				}
				else
				{
					actualSchemaName = schemaName;
					actualTableName = tableName;
				}
			}
			finally 
			{
				m_session.ReleaseCursor(cursor);
			}
		}

		/// <summary>
		/// Marks each returned name found in this column list as a key column. Only when exactly
		/// one row came back and it matched is that column also marked unique. The helper cursor
		/// goes back to the session even on failure.
		/// </summary>
		private bool executeKeyInfoQuery(String sql)
		{
			int resultCount = 0;
			int keyInfoCount = 0;
			OracleColumnInfo[] columns = new OracleColumnInfo[1];
			columns[0] = new OracleColumnInfo("COLUMN_NAME", m_session, 4000);
			OracleCursor cursor = m_session.GetCursor();
			cursor.Timeout = m_timeout;
			try
			{
				cursor.ExecuteQuery(sql, columns);
				while (cursor.Read())
				{
					String keyColumnName = (String) cursor.Columns[0].getData();
					resultCount++;
					int index = m_columns.IndexOf(keyColumnName);
					if (index != -1)
					{
						OracleColumn column = m_columns[index];
						if (column != null)
						{
							column.IsKeyColumn = CommonTertiary.TRUE;
							keyInfoCount++;
						}
					}
				}
				if (keyInfoCount == 1 && resultCount == 1)
				{
					foreach (OracleColumn column in m_columns.Array)
					{
						if (column.IsKeyColumn == CommonTertiary.TRUE)
							column.IsUnique = CommonTertiary.TRUE;
					}
				}
			}
			finally 
			{
				m_session.ReleaseCursor(cursor);
			}

			if (keyInfoCount <= 0)
				return false;
			return true;
		}
		
		/// <summary>
		/// Runs a one-off PL/SQL call on this cursor's handle to build a row id string from the
		/// four parts saved by the last execute. The prepared state is reset because the handle now
		/// holds a different statement.
		/// </summary>
		internal String getRowID()
		{
			m_preparedState = OraclePreparedState.NotPrepared;
			TTIFUN_OALL7 oall7 = new TTIFUN_OALL7(m_session);
			oall7.CursorID = m_cursorHandle;
			oall7.Options = 1065;
			oall7.CommandText = "begin :rtn := dbms_rowid.rowid_create(1, :v1, :v2, :v3, :v4); end;";

			oall7.SetBindArraySize(5);
			// The first bind receives the 18-byte result; the other four carry the parts as
			// 22-byte values.
			oall7.bindParam(0, 1, 0, 0, 18);
			oall7.bindParam(1, 6, 0, 0, 22);
			oall7.bindParam(2, 6, 0, 0, 22);
			oall7.bindParam(3, 6, 0, 0, 22);
			oall7.bindParam(4, 6, 0, 0, 22);

			m_NSPTDAPacket.appendTTISubPacket(oall7);;
			m_NSPTDAPacket.submit(m_timeout);;

			TTIRXDDataPacket rxd = new TTIRXDDataPacket(m_session);;
			rxd.SetExecuteMode(false);;

			m_NSPTDAPacket.appendTTISubPacket(rxd);;
			Byte[] bytes = new Byte[22];;

			// Each part is encoded into the same 22-byte scratch array, and offset is the length
			// written for that part.
			int offset = OracleVNU.convertInt32ToVNU(bytes, 0, m_rowidObjectNumber);;
			rxd.appendRXDData(bytes, 0, offset);;
			offset = OracleVNU.convertInt32ToVNU(bytes, 0, m_rowidRelativeFNO);;
			rxd.appendRXDData(bytes, 0, offset);;
			offset = OracleVNU.convertInt32ToVNU(bytes, 0, m_rowidBlockNumber);;
			rxd.appendRXDData(bytes, 0, offset);;
			offset = OracleVNU.convertInt32ToVNU(bytes, 0, m_rowidRowNumber);;
			rxd.appendRXDData(bytes, 0, offset);;
			m_NSPTDAPacket.submit(m_timeout);;

			TTIRXDDataPacket rxdreply = new TTIRXDDataPacket(m_session);;
			rxdreply.SetExecuteMode(false);;
			// The reply is read without a call object, and 18 bytes of the following RXD are
			// decoded into the result string by the session.
			m_NSPTDAPacket.processReply(null, true);;
			m_NSPTDAPacket.getNextNextTTISubpacket(rxdreply);;
			return m_session.GetString(rxdreply.readRXDData(18));

		}

        /// <summary>
        /// Filled from the status of the last execute and zeroed at the start of each one.
        /// </summary>
        private int m_rowidObjectNumber = 0;
		private int m_rowidRelativeFNO = 0;
		private int m_rowidBlockNumber = 0;
		private int m_rowidRowNumber = 0;

		/// <summary>
		/// When true, GatherColumnInfo hides the trailing column if it is named exactly ROWID.
		/// </summary>
		private bool				m_rowidAddedToSelect = false;
		private bool				m_primaryCursor = false;
		private String				m_commandText = null;
		private String				m_selectTableName = null;
		/// <summary>
		/// Records which call format last prepared the current text, so the next execute of the
		/// same text reuses that format and drops bit 1.
		/// </summary>
		private OraclePreparedState	m_preparedState = OraclePreparedState.NotPrepared;
		private int					m_timeout = 0;
		private bool				m_plsql;
		private bool				m_select;
		private CommandBehavior		m_behavior;
		/// <summary>
		/// Set by UseRefCursor; tells Prefetch to re-send OALL8 with the ref-cursor options instead
		/// of switching to OFETCH.
		/// </summary>
		private bool				m_refCursor = false;
		private bool				m_isDDL = false;

		// client buffer in which to store fetch data (needs to be large enough to hold rowsize * max fetch rows).
		private Byte[]				m_data;
	}
}
