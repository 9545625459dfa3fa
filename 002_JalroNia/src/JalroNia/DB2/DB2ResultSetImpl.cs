/*
 * Wraps a DRDA result set request and tracks whether it is closed and whether its rows come from a
 * client-side cache. One constructor wraps an existing request. Another copies a statement
 * request's cursor state into a new DRDAResultSetRequest, and the parameterless one yields an
 * already closed placeholder. makeResultSetCached swaps in a request that reads from a temporary
 * buffer. close drains the remaining rows, finishes the reply and closes the server cursor if it
 * is still open.
 */
using System.Data.Common;
using MiviTra.Utility;
using JalroNia.DB2.DRDA;
namespace JalroNia.DB2
{	
	internal class DB2ResultSetImpl
	{
		//Methods are not Thread Safe; caller must synchronize.
       	internal const string footprint = "$Revision:   1.17  $";
		/// <summary>
		/// Column data is read through this request. makeResultSetCached replaces it with a new
		/// instance.
		/// </summary>
		internal DRDAResultSetRequest request;
		internal bool isClosed;
		internal DRDACommunication comm = null;
        internal bool isCachedResultSet;

        internal DB2ResultSetImpl(DRDAResultSetRequest request, DRDACommunication comm)
        {
            this.request = request;
            isClosed = false;
            isCachedResultSet = false;
            this.comm = comm;
        }

        internal DB2ResultSetImpl(DRDAStatementRequest stmtRequest, DRDACommunication comm)
        {
            // Reply position and cursor state (queryDataEndPosition, queryDataLen, isCursorOpen)
            // are copied so the new request continues reading where the statement request stopped.
            request = new DRDAResultSetRequest(stmtRequest.connImpl, stmtRequest.comm, stmtRequest.reader, stmtRequest.writer, stmtRequest.PackageConsistencyToken);
			// we don't wanna set DRDALid since that is for the Original stmtRequest LID.
            request.Columns = stmtRequest.Columns;
            request.Parameters = stmtRequest.Parameters;
            request.chainCommit = stmtRequest.chainCommit;
            request.lobLocParam = stmtRequest.lobLocParam;
            request.useOUTOVRlob = stmtRequest.useOUTOVRlob;
            request.queryDataEndPosition = stmtRequest.queryDataEndPosition;
            request.queryDataLen = stmtRequest.queryDataLen;
            request.isCursorOpen = stmtRequest.isCursorOpen;

            isClosed = false;
            // A statement that was itself served from cache marks this result set as cached too.
            isCachedResultSet = stmtRequest.isCachedRequest;
            this.comm = comm;
            request.rowSetSize = stmtRequest.rowSetSize;
            request.hasLobCols = stmtRequest.hasLobCols;
            request.hasRows = stmtRequest.hasRows;
            request.NumRowsAffected = stmtRequest.NumRowsAffected;
        }
		
		internal DB2ResultSetImpl()
		{
			// Starts closed with request null, so close does nothing, while getData would throw.
			isClosed = true;
		}

		internal object getData(int columnIndex)
		{
			object data;
			data = request.getColumnDataObject(columnIndex);
			return data;
		}

		/*
			This method buffers in all Cursor results from the given temporary buffer.
		*/
		internal void makeResultSetCached(UtilPagedTempBuffer tempBuffer, int length, 
			DB2ColumnCollection colDescriptions, DB2ParameterCollection parmDescriptions,
            DRDAPkgNamCsn packageConsistencyToken, bool isStoredProcRS)
		{
			try
			{
				isCachedResultSet = true;

                // The new request reuses the old request's connection, communication and writer
                // but reads from tempBuffer up to length. The old request must therefore be
                // non-null.
                request = new DRDAResultSetRequest(request.connImpl, request.comm, comm.createReader(tempBuffer, length), request.writer, packageConsistencyToken);
                request.Parameters = parmDescriptions;
                request.isStoredProcedureRS = isStoredProcRS;

				request.chainCommit = false;
                request.Columns = colDescriptions;

				// The request is marked cached with its cursor closed and processMode 0 before
				// processReply, which runs immediately, so any parse error surfaces from this
				// call.
				request.isCachedRequest = true;
				request.processMode = 0;
				request.isCursorOpen = false;
               	request.processReply();
			}
			catch (UtilException e)
			{
				// We should notify the user (OR whoever calls the API!) 
				// that the Cursor results cannot be buffered in.
                throw e;
			}
        }

        public void close()
        {
            try
            {
                // The order matters here. Remaining rows are discarded and any unread reply is
                // parsed before closeQuery is sent, and the close is submitted and its reply read
                // before returning. A second call does nothing.
                if ( !isClosed)
                {
                    request.discardRemainingRows();

                    if (!request.reader.atEndOfReply())
                        request.processReply();

                    if (request.isCursorOpen)
                    {
                        request.closeQuery();
                        request.submitRequest(-1);
                        request.processReply();
                    }
                    else if (request.connImpl.AutoCommit &&
                        !request.connImpl.inGlobalTransaction && !request.explicitlyClosedCursor)
                    {
                        // The cursor was auto closed; no extra commit is needed here.
                    }
                    isClosed = true;
                }
            }
            catch (UtilException e)
            {
                // A failure still marks the result set closed before rethrowing, so a later close
                // does not retry.
                isClosed = true;  // ignore exception...and just set the DB2ResultSetImpl isClosed to true
                throw e;
            }
        }

	}


} // end namespace
