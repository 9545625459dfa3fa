using System;
using JalroNia.DB2;
using MiviTra.Utility;
using MiviTra.Common;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// DRDA Result set request, reads result sets
	/// </summary>
    internal class DRDAResultSetRequest : DRDAStatementRequest
    {
        private const string footprint = "$Revision:   1.29  $";

        /// <summary>
        /// Set when the cursor closes during row processing or the reply runs out of data. Cleared
        /// each time a new row is started.
        /// </summary>
        private bool lastRowReturned; // last row has been returned

        // if data from a query has already been read in (for a lob), this is set to true to avoid rereading it.
        private bool processedBaseDataForRow;
        /// <summary>
        /// Set only by closeQuery, after the close request and any chained commit have been written
        /// without error.
        /// </summary>
        internal bool explicitlyClosedCursor;

        /// <summary>
        /// Counts the rows started by getNextRow. Zero means there is no previous row, so there is
        /// no leftover lob data or trailing columns to drain. It is also checked against
        /// rowSetSize.
        /// </summary>
        int numRowsFetched;


        // this variable is here to record that this request (DRDAResultSetRequest) is processing a
        // stored procedure's result set.  This distinction is important because stored procedure result sets
        // can be different in their datastream parameters than 'normal' select result sets.

        public bool isStoredProcedureRS;

        // this number tells us how many columns we've processed for a certain row.
        // This allows us to incrementally get the data for blobs and other large pieces, improving
        // performance.
        internal int lastColumnProcessedForCurrentRow;

        // private data for SQLAM6 LOB streaming
        internal DRDAByteOrderedDataReader SQLAM6LOBReader;
        /// <summary>
        /// Allocated on first use at EXTDTA_READ_SIZE and reused for every EXTDTA read by this
        /// request. Each chunk is copied into a paged temp buffer before the next read overwrites
        /// it.
        /// </summary>
        private byte[] lobByteArray; // buffer holding bytes of LOB


        /// <summary>
        /// Holds the reader that was in use before processEXTDTA switches to SQLAM6LOBReader, so
        /// that reader can be put back once the lob is read.
        /// </summary>
        private DRDAByteOrderedDataReader originalReader;

		internal DRDAResultSetRequest(
			DB2ConnectionImpl connImpl,
			DRDACommunication commObj,
			DRDAByteOrderedDataReader reader,
			DRDAByteOrderedDataWriter writer,
			DRDAPkgNamCsn pkgCsn) : base(connImpl,commObj, reader, writer, pkgCsn)
		{
            processedBaseDataForRow = false;
            explicitlyClosedCursor = false;
        }

		/// <summary>
		/// Gets whether there are more rows for this result set, or whether we're at the end of the reply
		/// buffer.
		/// </summary>
		private bool moreRowsToProcess()
		{
            // if the cursor isn't open anymore, no more rows
            if (!isCursorOpen)
            {
                hasRows = false;
                return false;
            }
            // The current block counts as used up when the reader sits exactly at
            // queryDataEndPosition, has not moved from 0, or the reply has no bytes left.
            if ((reader.CurrentReadPosition == base.queryDataEndPosition)
				|| (reader.CurrentReadPosition == 0)
				|| ( reader.atEndOfReply())) // not even a row/sqlca indicator
			{
				// Bytes left after the row data are reply objects such as the SQLCA. Processing
				// them may close the cursor, which ends the result set here.
				if (!reader.atEndOfReply())
                {
                    processReply();  // deal with the SQLCA, leaving us at end of reply
                    // if the cursor is closed, we're at the last row.
                    if (!isCursorOpen)
                    {
                        lastRowReturned = true;
                        m_resultType = DRDAResultType.RESULT_NO_MORE_RESULTS;
                        hasRows = false;
						return false;
                    }
                }
                // A CNTQRY is sent only once the reply is fully consumed. True is then returned,
                // and the caller reads the SQLCA and row indicator from the new reply.
                if (reader.atEndOfReply())
                {
                    continueQuery();
                    submitRequest(-1);
                    processReply();
                }
            }
            hasRows = true;
            return true;
		}

		/// <summary>
		/// discard any remaining rows for this result set by reading them
		/// and throwing them away.
		/// </summary>
		internal void discardRemainingRows()
		{
            // Position 0 means nothing has been read yet, so there is nothing to skip. Otherwise
            // the reader moves to queryDataEndPosition of the current block.
            try
            {
                // The logic here is that if we've already read a row, then 
                // we just need to go to the end of the current row's data.
                if (reader.CurrentReadPosition != 0)
                    reader.readAndDiscardBytes(((int)queryDataEndPosition) - reader.CurrentReadPosition);
            }
            // we don't need to do anything here, since that exception means we're at the end of the reply
            // buffer.
            catch (MiviTra.Utility.UtilException ue)
            {
                // Running out of reply data means there is nothing left to discard. Any other
                // reason is passed on.
                if (ue.Reason != UtilExceptionReason.NO_MORE_DATA_TO_READ)
                    throw ue;
            }
        }

        /// <summary>
        /// Skips to the next result row.  Discards or calls send method for any
        /// extended data that we try to skip.
        /// 
        /// Parameters, from spec.
        /// 10.6.1     Fetch Data 
        ///The server returns a row of data by returning an QRYDTA DDM object that contains 
        ///zero or more instances of the FDODSC (FD:OCA) description followed by SQLCARD, 
        ///SQLCINRD, or EXTDTA DDM objects. If all the rows associated with the result set are 
        ///returned, an ENDQRYRM DDM object is sent after the SQLCARD or SQLCINRD DDM object. 
        ///Extended column data follows the last EXTDTA DDM object. Following the EXTDTA and 
        ///ENDQRYRM DDM objects is an SQLCARD or SQLCINRD DDM object.
        
        /// </summary>
        internal bool getNextRow()
        {
            try
            {

                // This first check may send a CNTQRY when the block is used up, before any state
                // for the new row is touched.
                if (!moreRowsToProcess())
                {
                    hasRows = false;
                    return false;
                }

                // Cleared so that getColumnDataObject reads the whole new row once before pulling
                // EXTDTA for it.
                processedBaseDataForRow = false;

                // if rowset size exceeded, no more rows.
                if (rowSetSize > 0 && numRowsFetched >= rowSetSize)
                {
                    hasRows = false;
                    return false;
                }

                // because we're using stream reads for BLOBs, we have to process all the lob columns for a 
                // row before we move on to the next. In the unblocked case, move back one row to see if there's
                // something to process.
                // - if there's a SQLCA, we don't have to do anything.
                // - if there's a row indicator, process those
                // - if there's an EXTDTA, process the lob.
                if ((comm.SQLAMLevel >= 7) && (hasLobCols))
                {
                    // At SQLAM 7 and above, the previous row's lob data follows that row in the
                    // stream. Every lob column the caller did not read must be parsed and its
                    // EXTDTA discarded before the next row indicator can be reached.
                    int numColumns = Columns.Count;
                    for (int i = 0; i < numColumns; ++i)
                    { // start after the lob column the current row is on
                        DB2Column col = Columns[i];
                        if (numRowsFetched > 0) // not the first row, need to check for lobs
                        {
                            if (col.ColumnDb2DbType == DB2DbType.Clob || col.ColumnDb2DbType == DB2DbType.Blob ||
                                col.ColumnDb2DbType == DB2DbType.DbClob)
                            {
                                // getColumnDataForRow takes a 1-based count, so i + 1 reads up to
                                // and including this column. Columns already processed are not
                                // read again.
                                getColumnDataForRow(i + 1); // add one for 1 based
                                // here we need to discard or read the lob data itself                                                   
                                if (col.hasExtendedData && !col.readExtendedData)
                                    processEXTDTA(col, true);
                            }
                        }
                    }
                }
                 
                    

                // make sure cursor is still open
                if (!isCursorOpen)
                {
                    hasRows = false;
                    return false;
                }

                // Passing 0 reads the previous row from its last processed column to the end,
                // leaving the reader at the next row's data.
                if (numRowsFetched > 0) // not the first row
                    getColumnDataForRow(0); // last column of last row

                // if there are more rows (ie we're not at the end of the result reply buffer), 
                // we don't have to go fetch the EXTDTA to finish processing it.
                if (!moreRowsToProcess())
                {
                    hasRows = false;
                    return false;
                }

                // check for SQLCA
                processSQLCA();

				// SQLCODE 100 is the end-of-data condition, so no row follows.
				if (sqlCode == 100)
				{
					hasRows = false;
					return false; // all done
				}

                // cursor might have been closed when we processed SQLCA
                if (!isCursorOpen)
                {
                    hasRows = false;
                    lastRowReturned = true;
                    return false;
                }

                // check for row indicator (row or PRPSQLSTT object)
                // QRYDTA   -- because we ran a continue if we were at the
                //              end of the reply buffer.
                ensureBytes(1);
                // The indicator byte must be consumed so the reader sits at the first column. Its
                // value does not change the path taken here.
                if (reader.readInt8() == 1)
                {
                    // get the row indicator -- route based on that?
                    // we might not care since we know it's a row.
                    // we could have the 'no rows' case, too.
                }

                // Must be reset before the row is read, because getColumnDataForRow starts from
                // this counter.
                lastColumnProcessedForCurrentRow = 0; // always need to process this clean for a new row.
                ++numRowsFetched;
				lastRowReturned = false;
                
                // at this point, we're where we need to be to actually read the data.
                getColumnDataForRow(Columns.Count);

				if (!isCursorOpen && reader.atEndOfReply())
				{
					hasRows = false;
					return false;
				}

                hasRows = true;

                return true;
            }
            catch (MiviTra.Utility.UtilException ue)
            {
                // Running out of reply data is taken as the end of the result set. Other reasons
                // are passed on.
                if (ue.Reason == UtilExceptionReason.NO_MORE_DATA_TO_READ)
                {
                    // This means we're at the end, so we aren't in the 
                    //middle of a multi-block set of data.
                    lastRowReturned = true;
                    m_resultType = DRDAResultType.RESULT_NO_MORE_RESULTS;
                    hasRows = false;
                    return false;
                }
                else
                    throw ue;

            }

        }


#region read row data

		/// <summary>
		/// This method overrides the base class version so that we handle
		/// EXTDTA.
		/// </summary>
		internal override bool processCodePoint(short length, short codePoint)
		{
			try
			{
                switch (codePoint)
                {
                    // The 2-byte length and 2-byte code point have already been read. Moving back
                    // 4 bytes lets processEXTDTA read the DSS header itself. The data always goes
                    // to Columns[0].
                    case CodePoint.EXTDTA:
                        // If we have an EXTDTA here, back up to the start, put the nativecolumn
                        // length back into the input stream, and ask the column to process it.
                        // this should only occur on the case where we have a single lob column.  
                        reader.CurrentReadPosition -= 4;
                        processEXTDTA(Columns[0], false);
                        // Returning false tells the caller this code point was already consumed
                        // here.
                        return false; // don't process this one, we've already cut ahead
                }
				return base.processCodePoint(length, codePoint);
			}
			catch( MiviTra.Utility.UtilException e)
			{
				throw e;
			}
		}

		/// <summary>
		/// This returns a data object for the passed columnNum, and tries to 
		/// process extended data.
		/// 
		/// columnNum is a 1 based column number.
		/// </summary>
		internal object getColumnDataObject(int columnNum)
		{
			getColumnDataForRow(columnNum);

            DB2Column col = Columns[columnNum - 1];
            if (col.hasExtendedData && !col.readExtendedData)
            {
                // if we accessed this column before - we can do this - but we can't
                // do the getExtendedData twice, we need to keep track of whether we
                // actually did that or not.

                // we need to process the rest of the row if we haven't, because that will
                // actually get the data from the processEXTDTA call.
                if (!processedBaseDataForRow)
                {
                    // EXTDTA objects follow the base data of the row, so the rest of the row is
                    // read first, once per row.
                    getColumnDataForRow(Columns.Count);
                    processedBaseDataForRow = true;
                }
                // Getting a column data object will get the extended data for this column, 
                // plus the extended data for all of the columns before it.
                for (int i = 0; i < columnNum; ++i)
                {
                    // Extended data arrives in column order. Every earlier lob column not yet read
                    // must be consumed before this column's data can be reached.
                    DB2Column Column = Columns[i];
                    if (Column.hasExtendedData && !Column.readExtendedData)
                        processEXTDTA(Column, false);
                }
            }
            return col.dataObj;
		}

        /// <summary>
        /// go and get the data for the current row, from the first column in the row
        /// to the passed column.  This method is used to be careful about the number of columns
        /// we are processing, which allows us to do the streaming thing with BLOBs.
        /// 
        /// This method uses a 1 based index, unless you pass 0.  0 means work from the current
        /// last processed column to the end of the row.
        /// </summary>
        /// <param name="lastColumnToProcess"></param>
        private void getColumnDataForRow(int lastColumnToProcess)
        {
            try
            {
                // if we've already fetched past the column, don't process it.
                if ((0 < lastColumnToProcess) && (lastColumnToProcess <= lastColumnProcessedForCurrentRow))
                    return;

                // With 5 columns and 2 already processed, passing 3 reads only column 3, passing 0
                // reads columns 3 to 5, and passing 2 returns at once.
                int numColumns = Columns.Count;

                // process the row data by looking at each native column in turn and 
                // calling the appropriate method.
                int columnsToProcess = (lastColumnToProcess == 0) ?
                    numColumns :
                    lastColumnToProcess;

                // Starts after the last processed column, so each column of a row is parsed at
                // most once.
                for (int i = lastColumnProcessedForCurrentRow; i < columnsToProcess; ++i)
                {
                    DB2Column Column = Columns[i];
					bool isNull = false;

					// Only nullable columns carry a one-byte null indicator. A value of 255 means
					// null, and no data bytes follow for that column.
					if (Column.AllowDBNull == CommonTertiary.TRUE)
					{
						ensureBytes(1);
                    	byte nullInd = reader.readUInt8();
                	    if (nullInd == 255) // null indicator
						{
							isNull = true;
						}
						else
							isNull = false;
					}

					if (!isNull)
					{

                    switch ((Column).ColumnDb2DbType)
                    {
                        case DB2DbType.Blob:
							// With OUTOVR lob, the row holds a 4-byte pointer instead of the data
							// or its length. The pointer is kept in the lob object.
							if ((useOUTOVRlob)   )  // used for lob columns of length greater than 32k.
							{
								// We don't support the case where they want data back on these columns - the protocol
								// just won't handle it.
								byte[] extPointer = new byte[4]; // extended data pointer
								reader.readBytes(extPointer, 0, 4); // this gets the data pointer
								// ready for future use in reporting errors.
								Column.dataObj = new DB2BlobImpl (connImpl, extPointer);

							}
							else 
							{
								// Below SQLAM 7 without lob streaming, dataObj receives the lob
								// length as a long, not the lob contents.
								if ((comm.SQLAMLevel < 7)  && !(comm.EnableLobStreamingAtSQLAM6))
								{
									// we won't get any extended data after this data, so just get the integer
									// representing the length of the blob and return that.
								    long lobLen = reader.readInt32();

                                    Column.dataObj = lobLen;
								}

								else
								{
									// store the length of the blob, and set a flag.  When we read the next chunk of 
									// EXTDTA, we will treat it like one long set of data, reading the length out of 
									// the data.  This will allow us to safely read it in chunks in GetBytes.
									Column.lobLength = reader.readInt32();
									// These two flags mark the column for processEXTDTA, which
									// later reads the extended data using lobLength.
									Column.hasExtendedData = true;
									Column.readExtendedData = false; 
								}
							}
                            break;
                        case DB2DbType.Char:
                            ensureBytes(Column.fdocaLen); // guard exception
                            Column.dataObj = reader.readEncodedString(
                                Column.fdocaLen, Column.ColumnEncoding);
                            break;
                        case DB2DbType.Graphic:
                            // Graphic data takes two bytes per character, so an fdocaLen of 10
                            // means 20 bytes.
                            ensureBytes(Column.fdocaLen * 2); // guard exception
                            Column.dataObj = reader.readEncodedString(
                                Column.fdocaLen * 2, Column.ColumnEncoding);
                            break;
                        case DB2DbType.LongVarChar:
                        case DB2DbType.VarChar:
                            {
                                ensureBytes(2);
                                // The 2-byte prefix gives the length in bytes, and the string
                                // follows directly.
                                int varCharLen = reader.readInt16();
                                ensureBytes(varCharLen); // guard exception
                                Column.dataObj = reader.readEncodedString(varCharLen, Column.ColumnEncoding);
                            }
                            break;
                        case DB2DbType.LongVarGraphic:
                        case DB2DbType.VarGraphic:
                            {
                                ensureBytes(2);
                                // The prefix counts characters, so a prefix of 6 means 12 bytes.
                                int varGraphicLen = reader.readInt16() * 2;
                                ensureBytes(varGraphicLen); // guard exception
                                Column.dataObj = reader.readEncodedString(
                                    varGraphicLen, Column.ColumnEncoding);
                            }
                            break;
                        case DB2DbType.Clob:
							// Without EnableFullSizeLobs, a Clob arrives inline with a 2-byte
							// length prefix and is read like VarChar.
							if ((comm.EnableFullSizeLobs))
							{
								if ((useOUTOVRlob)   )  // used for lob columns of length greater than 32k.
								{
									byte[] extPointer = new byte[4]; // extended data pointer
									reader.readBytes(extPointer, 0, 4); // this gets the data pointer
									//store extended pointer for error messages on non rerun requests
									Column.dataObj = new DB2ClobImpl (connImpl, extPointer, Column.ColumnEncoding);
							}						
								else 
								{
									if ((comm.SQLAMLevel < 7) && !(comm.EnableLobStreamingAtSQLAM6))
									{
										// we won't get any extended data after this data, so just get the integer
										// representing the length of the blob and return that.
										long lobLen = reader.readInt32();

                                        Column.dataObj = lobLen;
									}

									else
									{
										// store the length of the blob, and set a flag.  When we read the next chunk of 
										// EXTDTA, we will treat it like one long set of data, reading the length out of 
										// the data.  This will allow us to safely read it in chunks in GetBytes.
										Column.lobLength = reader.readInt32();
										Column.hasExtendedData = true;
										Column.readExtendedData = false; 
									}
								}
							
							}
							else
							{
								ensureBytes(2);
								int varCharLen = reader.readInt16();
								ensureBytes(varCharLen); // guard exception
								Column.dataObj = reader.readEncodedString(
									varCharLen, Column.ColumnEncoding);

							}
							if (comm.ServerType == DRDAPlatform.MVS )
								Column.IsKeyColumn = CommonTertiary.FALSE;
                            break;

						case DB2DbType.DbClob:
							if ((comm.EnableFullSizeLobs))
							{
								if ((useOUTOVRlob)   )  // used for lob columns of length greater than 32k.
								{
									byte[] extPointer = new byte[4]; // extended data pointer
									reader.readBytes(extPointer, 0, 4); // this gets the data pointer
									//store extended pointer for error messages on non rerun requests
									Column.dataObj = new DB2DbClobImpl (connImpl, extPointer, Column.ColumnEncoding);
							}						
								else 
								{
									if ((comm.SQLAMLevel < 7) && !(comm.EnableLobStreamingAtSQLAM6))
									{
										// we won't get any extended data after this data, so just get the integer
										// representing the length of the blob and return that.
										long lobLen = reader.readInt32();

                                        Column.dataObj = lobLen;
									}

									else
									{
										// store the length of the blob, and set a flag.  When we read the next chunk of 
										// EXTDTA, we will treat it like one long set of data, reading the length out of 
										// the data.  This will allow us to safely read it in chunks in GetBytes.
										Column.lobLength = reader.readInt32();
										Column.hasExtendedData = true;
										Column.readExtendedData = false; 
									}
								}
							
							}
							else
							{
								ensureBytes(2);
								int varCharLen = reader.readInt16();
								// The prefix counts double-byte characters, so it is doubled into
								// a byte count.
								varCharLen *= 2;
								ensureBytes(varCharLen); // guard exception
								Column.dataObj = reader.readEncodedString(
									varCharLen, Column.ColumnEncoding);

							}
							if (comm.ServerType == DRDAPlatform.MVS )
								Column.IsKeyColumn = CommonTertiary.FALSE;
							break;
                        case DB2DbType.BigInt:
                            ensureBytes(8);
                            // Numeric byte order follows the server. The flag is set back to true
                            // after each non-null column.
                            reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
                            Column.dataObj = reader.readInt64();
                            break;
                        case DB2DbType.SmallInt:
                            ensureBytes(2);
                            reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
                            Column.dataObj = reader.readInt16();
                            break;
                        case DB2DbType.Integer:
                            ensureBytes(4);
                            reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
                            Column.dataObj = reader.readInt32();
                            break;
                        case DB2DbType.Double:
                            ensureBytes(8);
                            reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							// On MVS servers the eight bytes are taken raw and converted by
							// ibm2IeeeDoubleFloat, instead of being read as an IEEE double.
							if (comm.ServerType == DRDAPlatform.MVS )
							{
								byte[] ibmDouble = new byte[8];
								reader.readBytes(ibmDouble, 0, 8);
								Column.dataObj = DRDAUtil.ibm2IeeeDoubleFloat(ibmDouble);
								Column.IsKeyColumn = CommonTertiary.FALSE;
							}
							else
								Column.dataObj = reader.readIEEE64BitDouble();
                            break;
                        case DB2DbType.Real:
                            ensureBytes(4);
                            reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							// Same as Double, with four bytes and ibm2IeeeSingleFloat.
							if (comm.ServerType == DRDAPlatform.MVS )
							{
								byte[] ibmSingle = new byte[4];
								reader.readBytes(ibmSingle, 0, 4);
								Column.dataObj = DRDAUtil.ibm2IeeeSingleFloat(ibmSingle);
								Column.IsKeyColumn = CommonTertiary.FALSE;
							}
							else
								Column.dataObj = reader.readIEEE32BitFloat();
                            break;
                        case DB2DbType.Decimal:
                            ensureBytes(Column.fdocaLen); 
							// Zoned (ZD, NZD) and other decimal layouts are told apart by
							// fdocaType. Both read fdocaLen bytes and apply the column's Scale.
							if (Column.fdocaType == DRDAType.NZD || Column.fdocaType == DRDAType.ZD)
	                            Column.dataObj = reader.readZonedDecimal(Column.fdocaLen, Column.Scale);
							else
								Column.dataObj = reader.readDecimal(Column.fdocaLen, Column.Scale);
                           break;
                        case DB2DbType.Date:
                            ensureBytes(Column.fdocaLen); 
                            Column.dataObj = reader.readDate(Column.ColumnEncoding); 
                            break;
                        case DB2DbType.Time:
                            ensureBytes(Column.fdocaLen); 
                            Column.dataObj = reader.readTime(Column.ColumnEncoding);     
                            break;
                        case DB2DbType.Timestamp:
                            ensureBytes(Column.fdocaLen); 
                            Column.dataObj = reader.readTimeStamp(Column.ColumnEncoding);
                            break;
                        case DB2DbType.Binary:
							ensureBytes(Column.fdocaLen); 
							// When the server names an encoding for bit data, binary columns come
							// back as strings. Otherwise they come back as raw byte arrays.
							if (comm.ServerBitDataEncoding !=null)
								Column.dataObj = reader.readEncodedString(Column.fdocaLen,
									comm.ServerBitDataEncoding);
							else
							{
								byte[] buff = new byte[(int)Column.fdocaLen ];
								reader.readBytes(buff, 0, (int)Column.fdocaLen);
								Column.dataObj = buff;
							}
                            break;
						case DB2DbType.RowID:
						{
							ensureBytes(2); 
							int varCharLen = reader.readInt16();
							ensureBytes(varCharLen); // guard exception
							byte [] buff = new byte[(int)varCharLen];
							reader.readBytes(buff, 0, (int)varCharLen);
							Column.dataObj = buff;
							Column.IsUnique = CommonTertiary.TRUE;
							Column.IsRowVersion = CommonTertiary.TRUE;
							Column.IsReadOnly = CommonTertiary.TRUE;

							break;
						}
                        case DB2DbType.LongVarBinary:
                        case DB2DbType.VarBinary:
                            {
                                ensureBytes(2);
                                int varCharLen = reader.readInt16();
                                ensureBytes(varCharLen); // guard exception
								if (comm.ServerBitDataEncoding !=null)
									Column.dataObj = reader.readEncodedString(varCharLen,
										comm.ServerBitDataEncoding);
								else
								{
									byte[] buff = new byte[(int)varCharLen ];
									reader.readBytes(buff, 0, (int)varCharLen);
									Column.dataObj = buff;
								}

								if (comm.ServerType == DRDAPlatform.MVS )
									Column.IsKeyColumn = CommonTertiary.FALSE;
	                        }
                            break;
                    }
					reader.interpretAsBigEndian = true; // back to default for next iteration
					}
					else
						Column.dataObj = DBNull.Value;  // null in this column

				    // Reset after every column, and again in finally, so a failed read never
				    // leaves the reader reading from the byte array.
				    reader.ReadFromByteArray = false;
                    ++lastColumnProcessedForCurrentRow;
                }
            }
            catch (MiviTra.Utility.UtilException ue)
            {
                throw ue;
            }
            finally
            {
                // make sure we don't leave reader set to read from the byte array
                reader.ReadFromByteArray = false;
            }
        }


        /// <summary>
        /// This method processed EXTDTA, for a BLOB (as from a query), or a lob return from a call to 
        /// SQLGetSubString.
        /// 
        /// The spec says that the data after this command is one long stream of data.  When we dis/accept
        /// the extended data, we would expect to do so treating the stream of data after this point
        /// as one big pile of data.
        /// 
        /// If this isn't being called from a LOB, just discard any possible lob data.
        /// </summary>
        internal void processEXTDTA(DB2Column nativeColumn, bool discardData)
        {
            try
            {
                // lobLength was stored while the row was read. Zero means no EXTDTA is read and an
                // empty lob object is built instead.
                int lobLen = nativeColumn.lobLength;
                bool isnull = false;
                bool isString = false;
                if (nativeColumn.ColumnDb2DbType == DB2DbType.Clob || nativeColumn.ColumnDb2DbType == DB2DbType.DbClob)
                    isString = true;

                if (lobLen != 0)
                {
					//////////////
					// Support for the backwards compatible and deeded StreamLOBs at SQLAM 6
					//
					// if we are to use a new reader, only create it once for the entire connection.
					//////////////
                    bool useOriginalReader = true;
					// For SQLAM 6 streaming, a separate reader is created on first use and kept in
					// SQLAM6LOBReader for later EXTDTA of this request.
					if (comm.EnableLobStreamingAtSQLAM6)
					{
                        if (SQLAM6LOBReader == null)
                        {
                            SQLAM6LOBReader = comm.createReader();
                            SQLAM6LOBReader.interpretAsBigEndian = true;
                        }

                        // set and save our reader
                        originalReader = reader;
                        useOriginalReader = false;


						// preread the LOB DSS header if it is there.
						if ((queryDataEndPosition == reader.CurrentReadPosition)
								&& (reader.RemainingBytes > 4))
						{
							short LOBDSSLength, LOBDSSType;
							LOBDSSLength = reader.readInt16();
							LOBDSSType = reader.readInt16();

							reader.CurrentReadPosition -= 4;
							if (LOBDSSType == CodePoint.EXTDTA)
								useOriginalReader = true;
						}

						// switch to the LOB reader for this EXTDTA
						if (!useOriginalReader)
							reader = SQLAM6LOBReader;
					}

                    // With nothing left to read, a CNTQRY fetches the next reply before the EXTDTA
                    // header is read.
                    if (reader.RemainingBytes == 0)
					{
                    	continueQuery();
						submitRequest(-1);
					}

					int remainingBytesInEXTDTA = 0;
					short length = reader.readInt16();
					reader.readAndDiscardBytes(2); // codepoint
					// 0x8008 means a 4-byte length follows, and 0x8004 means none follows, so
					// lobLength is used. Otherwise the length includes the 4 header bytes, so 104
					// leaves 100 data bytes.
					if ((ushort) length == 0x8008) // DSS length indicates presence of CP_LEN later in parameter
						remainingBytesInEXTDTA = reader.readInt32(); // overload int16 to get int32 length - SQLAM 6
					else if ((ushort) length == 0x8004) // not CP_LEN, not meaningful
						remainingBytesInEXTDTA = lobLen; // LOB length we already know
					else
						remainingBytesInEXTDTA = length - 4; // subtract one for the length, one for the codepoint
				
					// At SQLAM 7 and above, a nullable lob's extended data starts with a null
					// indicator byte that is counted in the length, so one is taken off.
					if (nativeColumn.AllowDBNull == CommonTertiary.TRUE
						&& (comm.SQLAMLevel >= 7)) // null indicator
					{
						isnull = false;
						byte nullInd = reader.readUInt8();
							isnull = (nullInd == 255); // get rid of signedness
						--remainingBytesInEXTDTA;
						// Stays DBNull when the data is discarded. Otherwise a lob object replaces
						// it below.
						nativeColumn.dataObj = DBNull.Value; // there's always a chance
					}

					/////////////////////////////////////////////////////////////////
					// if it's not needed, discard it, if it is needed, figure out what we're
					// supposed to do with it, lob or string.
					//
					/////////////////////////////////////////////////////////////////

					if (discardData)
						reader.readAndDiscardBytes(remainingBytesInEXTDTA);
					else
					{
						///////////////////////////////////////////////////////
						// read each chunk of EXTDTA into a temp buffer, and make a 
						// paged temp buffer out of the collection of chunks.
						// Then create a lob object with that temp buffer and wrap
						// it in the lob implementation appropriately.
						///////////////////////////////////////////////////////
						if (!isnull)  // 
						{
							if (isString)
							{
								int chunkLength = 0;
								int bytesRead = 0;
                                if (lobByteArray == null)
                                    lobByteArray = new byte[EXTDTA_READ_SIZE];
								///////////////////////
								// read all of the data into a list of buffers, each size EXTDTA_BUF_SIZE
								///////////////////////
								PagedTempBuffer buf = new PagedTempBuffer();
								// readBytes may return fewer bytes than asked. bytesRead is both
								// the running total and the write offset in the paged buffer.
								while (remainingBytesInEXTDTA > 0)
								{
									chunkLength = reader.readBytes(lobByteArray, 0, 
										Math.Min(EXTDTA_READ_SIZE, remainingBytesInEXTDTA));
									
									// copy the data into the buffer
									buf.WriteRange(bytesRead, lobByteArray, 0, chunkLength);

									bytesRead += chunkLength;
									remainingBytesInEXTDTA -= chunkLength;
								}
								///////////////////////
								// create a lob impl of the appropriate type and return it as
								// the data object..
								///////////////////////
								if (nativeColumn.ColumnDb2DbType == DB2DbType.Clob)
								{
									DB2ClobImpl ClobImpl = new DB2ClobImpl(connImpl, bytesRead, buf, nativeColumn.ColumnEncoding);
									nativeColumn.dataObj = ClobImpl;

								}
								else
								{
									DB2DbClobImpl dbClobImpl = new DB2DbClobImpl(connImpl, bytesRead, buf, nativeColumn.ColumnEncoding);
									nativeColumn.dataObj = dbClobImpl;
								}
							}
							else // BLOB
							{
								int chunkLength = 0;
								int bytesRead = 0;
								if (lobByteArray == null)
									lobByteArray = new byte[ EXTDTA_READ_SIZE ];
								///////////////////////
								// read all of the data into a list of buffers, each size EXTDTA_BUF_SIZE
								///////////////////////
								PagedTempBuffer buf = new PagedTempBuffer();

								while (remainingBytesInEXTDTA > 0)
								{
									chunkLength = reader.readBytes(lobByteArray, 0, 
										Math.Min(EXTDTA_READ_SIZE, remainingBytesInEXTDTA));
									
									// copy the data into the buffer
									buf.WriteRange(bytesRead, lobByteArray, 0, chunkLength);
									bytesRead += chunkLength;
									remainingBytesInEXTDTA -= chunkLength;
								}
								//////////////////////
								// read it actually into a lob
								/////////////////////
								DB2BlobImpl blobImpl = new DB2BlobImpl (connImpl, bytesRead, buf);
						nativeColumn.dataObj = blobImpl;
							}
						}
						else // IS null
						{
							// A null lob still gets a zero-length lob object, which replaces the
							// DBNull set above.
							PagedTempBuffer buf = new PagedTempBuffer();
							switch (nativeColumn.ColumnDb2DbType)
							{
								case DB2DbType.Blob:
									DB2BlobImpl blobImpl = new DB2BlobImpl(connImpl, 
										0, buf);
									nativeColumn.dataObj = blobImpl;
									break;
								case DB2DbType.Clob:
									DB2ClobImpl ClobImpl = new DB2ClobImpl(connImpl, 
										0, buf, nativeColumn.ColumnEncoding);
									nativeColumn.dataObj = ClobImpl;
									break;
								case DB2DbType.DbClob:
									DB2DbClobImpl dbClobImpl = new DB2DbClobImpl(connImpl, 
										0, buf, nativeColumn.ColumnEncoding);
									nativeColumn.dataObj = dbClobImpl;
									break;
							}
						}
					}
				}
                else
                {
                    // length 0 is handled here - one 0 length column in the middle
					PagedTempBuffer buf = new PagedTempBuffer();
					switch (nativeColumn.ColumnDb2DbType)
					{
						case DB2DbType.Blob:
							DB2BlobImpl blobImpl = new DB2BlobImpl(connImpl, 
								0, buf);
							nativeColumn.dataObj = blobImpl;
							break;
						case DB2DbType.Clob:
							DB2ClobImpl ClobImpl = new DB2ClobImpl(connImpl, 
								0, buf, nativeColumn.ColumnEncoding);
							nativeColumn.dataObj = ClobImpl;
							break;
						case DB2DbType.DbClob:
							DB2DbClobImpl dbClobImpl = new DB2DbClobImpl(connImpl, 
								0, buf, nativeColumn.ColumnEncoding);
							nativeColumn.dataObj = dbClobImpl;
							break;
					}
                }

				// originalReader was saved under the same condition, so this restores the reader
				// in use on entry, even if it was never switched.
				if ((comm.EnableLobStreamingAtSQLAM6) && (lobLen != 0))
					reader = originalReader; // put back the original reader.
                // Set even when the data was discarded, so a column's EXTDTA is never consumed
                // twice.
                nativeColumn.readExtendedData = true;

            }
            catch (MiviTra.Utility.UtilException ue)
            {
                throw ue;
            }
        }


#endregion


        /// <summary>
        /// Issue a continue query request to the server to ask it for
        /// the data query's next block.  If we're on the blocked fetch case, form
        /// the CNTQRY request properly.
        /// </summary>
        internal override void continueQuery()
        {
            try
            {
                // if we're closed already, don't try to write any more data.
                if (!isCursorOpen)
                    return;

                continuingQuery = true;

                // start a new packet
                int len = 0;
				// The header differs when an OUTOVR object is chained after this CNTQRY. That
				// happens only on the first continue, tracked by alreadySentOUTOVRlob.
				if (useOUTOVRlob && !alreadySentOUTOVRlob)
					len = writer.writePacketHeader(1, 0x50);
                else
                    len = writer.writePacketHeader(1, 0);

                // Write DSS data
                int qryl = writer.writeCodePoint(CodePoint.CNTQRY); // 

                writer.writePKGNAMCSN(PackageConsistencyToken);

                // QRYBLKSZ is 32767 at every SQLAM level. From SQLAM 7 on, QRYINSID follows, with
                // a length of the instance id plus the 4-byte header, so an 8-byte id gives 12.
                writer.writeInt16(8); // rownumber
                writer.writeInt16(CodePoint.QRYBLKSZ); // write the same packet size
                if (comm.SQLAMLevel < 7)
                    writer.writeInt32(32767); // fixed in dnc at 32767
                else
                {
                    writer.writeInt32(32767); // same fixed size for sqlam 7
                    writer.writeInt16(PackageConsistencyToken.QueryInstanceId.Length + 4);
                    writer.writeInt16(CodePoint.QRYINSID);
                    writer.writeBytes(PackageConsistencyToken.QueryInstanceId);
                }


                // maxrowset integer 0 - use server's setting.  8 for explicitly setting this block fetch size
                writer.writeInt16(6);
                writer.writeInt16(CodePoint.MAXRSLCNT);
                writer.writeInt16(0);   // 0 here means we want getting max rsltset send what as much as will fit into one message buffer.
                                        // we don't recommend sending a nonzero value here, because
                                        // blobs screw it up.  With blobs, send a 0 always.

				if (hasLobCols && !useOUTOVRlob) // we can set this when we send a continue query
				{
					// The extended data return option is sent only with lob columns and no OUTOVR,
					// and to MVS servers only above major version 6.
					if ((comm.ServerType == DRDAPlatform.MVS && comm.ServerMajorVersion > 6)
						|| comm.ServerType != DRDAPlatform.MVS )
					{
						writer.writeInt16(5); // length of the option
						writer.writeInt16((short)0x2148); // extended data return option
						writer.writeUInt8(2); // option value
					}
				}

                // Lengths are filled in after the body is written: first the CNTQRY object, then
                // the packet.
                int qryAddr = writer.writeCodePointLength(qryl);
                writer.writePacketLength(len);

				if (useOUTOVRlob && !alreadySentOUTOVRlob)
				{
					// A second DSS carries the OUTOVR descriptor. alreadySentOUTOVRlob keeps later
					// continues from sending it again.
					int OVRlength = writer.writePacketHeader(3, 0);
					int codePoint = writer.writeCodePoint(CodePoint.OUTOVR);

					writeOUTOVRdesc();

					writer.writeCodePointLength(codePoint);
					writer.writePacketLength(OVRlength);
					alreadySentOUTOVRlob = true;
				}

            }
            catch (System.Exception e)
            {
                try
                {
                    // A failed request is emptied from the writer so its partial bytes are not
                    // sent with the next request. Errors while emptying are ignored so the
                    // original exception is rethrown.
                    writer.empty();
                }
                catch (UtilException)
                {
                }
                throw e;
            }
        }

        /// <summary>
        /// close the current query
        /// </summary>
        internal void closeQuery()
        {
            try
            {
                // Cleared even when the cursor is already closed and nothing is sent.
                continuingQuery = false;

                if (!isCursorOpen)
                    return;

                // write the CLSQRY message
                // start a new packet
                int len = 0;
                    // Same condition as the chained commit below. The header differs because a
                    // second DSS follows in the chain.
                    if (connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit)
                        len = writer.writePacketHeader(1, 0x40);
                    else
                        len = writer.writePacketHeader(1, 0);


                // Write DSS data
                int qryl = writer.writeCodePoint(CodePoint.CLSQRY); // 

                writer.writePKGNAMCSN(PackageConsistencyToken);

                if (comm.SQLAMLevel >= 7)
                {
                    writer.writeInt16(PackageConsistencyToken.QueryInstanceId.Length + 4);
                    writer.writeInt16(CodePoint.QRYINSID);
                    writer.writeBytes(PackageConsistencyToken.QueryInstanceId);
                }


                int qryAddr = writer.writeCodePointLength(qryl);
                writer.writePacketLength(len);

				// XA connections end the unit of work with SYNCCTL. Other connections use the
				// commit code point written below.
				if (connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit)
					if (connImpl.IsXAConnection)
                    // write the sync control commit for XA connections
					{
						// start a new packet
						int length = writer.writePacketHeader(1, 0);


						// Write DSS data
						int postQryCommandStart = writer.writeCodePoint(CodePoint.SYNCCTL); // 

					// SYNCCTL specification for XA connections
						writer.writeInt16(5); // length of abandon syncpt unchained, sync type and sync level
						writer.writeInt16((short)0x1187);
						writer.writeInt8(3); // Unit of work disposition (SQLCMTST(3) - commit or SQLRBKST(4) - rollback)
						writer.writeInt16(8);
						writer.writeInt16((short)0x1801);
						writer.writeInt32(-1);  // unit of work disposition code? ( force heuristic commit of logged data)
						writer.writeInt16(8); // length of sync level
						writer.writeInt16((short)0x1903);
						writer.writeInt32(0x10000000); // transaction resource sync level TRSYNCONLY

						int postQryCommandAddress = writer.writeCodePointLength(postQryCommandStart);
						writer.writePacketLength(length);
					}
					else
					{ // write additional commit to the chain written with close query
						// start a new packet
						int length = writer.writePacketHeader(1, 0);
						int postQryCommandStart = writer.writeCodePoint(0x200E); // commit
						writer.writeCodePointLength(postQryCommandStart);
						writer.writePacketLength(length);
					}
            }
            catch (System.Exception e)
            {
                try
                {
                    writer.empty();
                }
                catch (UtilException)
                {
                }
                throw e;
            }


            // Not reached when the cursor was already closed or writing failed.
            explicitlyClosedCursor = true;

        }

        /// <summary>
        /// Writes the OUTOVR descriptor.  It starts with a 3 byte array header, followed by
        /// 3 bytes for each column: 0x19, 0x1b or 0x1d and a length of 4 for BLOB, CLOB and DBCLOB
        /// columns, zeros for all other columns.
        /// 
        /// The header length byte is 3 * numColumns + 3 for up to 84 columns, otherwise 0xff.
        /// With more than 84 columns, a new array header is written before every 84 columns;
        /// its length byte is 0xff, or 3 * remainder + 3 for the last block.
        /// 
        /// The descriptor ends with a fixed closing block.
        /// </summary>
        internal void writeOUTOVRdesc()
        {
            int lengthBytes = 0;
            int blocks = 0;
            int remainder = 0;
            int numCols = Columns.Count;
            if (numCols > 84) 
            { 
	
                // For example, 200 columns give blocks 2 and remainder 32. The first header byte
                // is 0xff, another 0xff header is written at column 84, and one of 3 * 32 + 3 = 99
                // at column 168.
                blocks = numCols/84; // figure out how many 3 element blocks we will send
                remainder = numCols%84;
                if (remainder == 0) blocks--; // we create the final block manually
                lengthBytes = 0xff; // -
			} 
			else lengthBytes = numCols*3+3; // 3 bytes for each + 3 bytes as an array ender

            writer.writeInt8( lengthBytes);
            writer.writeInt8( 0x76); // - 4th byte
            writer.writeInt8( 0xd0); // - 3rd length byte

            for (int i=0;i<numCols; ++i)
            {
                // lay down 3 bytes for each column.
                // 1st byte is length indicator - 0x01 if length for this column's data type is
                // sent, 0 if not.
                // columns with length specified usually have a length of 0x04.
			
                // if you're at the 84'th, 169'th, 254'th item in the array, you need to be
                // finished sending the list of original lengths for that block.
                if ((blocks != 0) && ((i% 84) == 0) && i != 0) 
                {
                    int lastbytes = 0;

                    if (blocks > 1) lastbytes = 0xff;
                    else lastbytes = 3 * remainder + 3;

                    writer.writeInt8(lastbytes); // 84*3 + 3 ?
                    writer.writeInt8(0x7f); // - fourth length byte ( D5 D4 D3) (7f)
                    writer.writeInt8(0x00); // First data byte of QRYDSC @01
                    blocks--;
                }

                DB2Column col = Columns[i];
                if ((col).ColumnDb2DbType == DB2DbType.Blob)
                {
                    writer.writeUInt8(0x19);
                    writer.writeInt16(4);
                }
                else
                    if ((col).ColumnDb2DbType == DB2DbType.Clob)
                {
                    writer.writeUInt8(0x1b);
                    writer.writeInt16(4);
                }
                else
                    if ((col).ColumnDb2DbType == DB2DbType.DbClob)
                {
                    writer.writeUInt8(0x1D);
                    writer.writeInt16(4);
                }
                else
                    writer.writeFillerBytes(0, 3);
            }
            


            // The closing block is the same for every column count.
            writer.writeInt8( 0x09);
            writer.writeInt8( 0x71); // - 4th byte
            writer.writeInt8( 0xe0); // - 3rd byte
            // now the final array block.
            writer.writeInt8( 0x54); // 84, or 0x54 is always the number.

            writer.writeInt8( 0x00);//  - 84th length description byte
            writer.writeInt8( 0x01);//  - 85th length description byte
            writer.writeInt8( 0xd0);// - 86th
            writer.writeInt8( 0x00); // - 87th
            writer.writeInt8( 0x01);
            writer.writeInt8( 0x06); // - 89th
            writer.writeInt8( 0x71); // - 4th length byte
            writer.writeInt8( 0xf0); //97 4th length byte ( D5 D4 D3) (f0)
            writer.writeInt8( 0xe0); // - 3rd byte
            writer.writeInt8( 0x00); // First data byte of QRYDSC @01
            writer.writeInt8( 0x00); // Second data byte of QRYDSC @02
        }
    }
}
