/*
 * Runs a query as a server-side cursor over RPC. execute opens it with sp_cursoropen and marks it
 * open. getRow returns rows from the current reply, and when they run out it sends sp_cursorfetch
 * for the next batch. close sends sp_cursorclose once. m_requestType picks what formulateRequest
 * writes, so it is set before each submitRequest.
 */
namespace JalroNia.SQLServer.Tds
{
	using System.Data.Common;

	internal class SQLServerTDSCursorRequest : SQLServerTDSRPCRequest
	{
		internal const string footprint = "$Revision:   1.10  $";

		// ------------------------------------------
		// private members
		// ------------------------------------------
		enum RequestType
		{
			DECLARE,
			SET_FETCH_COUNT,
			FETCH,
			CLOSE
		}
		/// <summary>
		/// Selects the RPC that formulateRequest writes; each caller assigns it right before
		/// submitRequest.
		/// </summary>
		RequestType m_requestType;
		SQLServerCommand m_cmd;
		int m_cursorHandle;

		bool m_isOpen;
		/// <summary>
		/// Rows asked for on open and on each fetch; nothing here changes it from 1.
		/// </summary>
		int m_fetchSize = 1;

		// ------------------------------------------
		// constructors
		// ------------------------------------------

		internal SQLServerTDSCursorRequest(SQLServerTDSCommunication comm) : base(comm)
		{
		}

		// ------------------------------------------
		// methods
		// ------------------------------------------
		internal override void execute(SQLServerCommand cmd)
		{
			m_cmd = cmd;
			m_requestType = RequestType.DECLARE;
			submitRequest(cmd);
			processReply();
			m_isOpen = true;
		}

		internal override bool getRow()
		{
			// try to fetch in the current fetch
			if (base.getRow())
			{
				return true;
			}

			// Finishes reading the previous reply first, because a return status of 16 in it
			// clears m_isOpen and stops further fetches.
			processReply();

			// if we are open, send another fetch
			if (m_isOpen)
			{
				m_requestType = RequestType.FETCH;
				submitRequest(m_cmd);
				return base.getRow();
			}
			else // we are closed, were already in FETCH LAST
			{
				return false;
			}
		}

		internal override void close()
		{
			if (!m_isOpen)
			{
				return;
			}

			m_requestType = RequestType.CLOSE;
			// No command is needed; the close request carries only the cursor handle.
			submitRequest(null);
			processReply();
			m_isOpen = false;
			base.close();
		}

		
		internal override void processReturnValue()
		{
			// These header fields are read and discarded only to advance the reader to the
			// parameter's format and value.
			reader.readUInt16();  // ord
			reader.readUCS2String8(); // name
			reader.readUInt8(); // status
			
			rpcPar.readFormat(reader);
			rpcPar.readValue(reader);

			// The handle is kept only while still zero, so later returned values do not overwrite
			// it.
			if (m_cursorHandle == 0)
			{
				m_cursorHandle = (int)rpcPar.m_value;
			}
		}


		internal override bool processReplyToken(byte token)
		{
			int err;
			switch (token)
			{
				case 121: // return status
					err = reader.readInt32();
					if (err == 16) // no more rows in the cursor
					{
						m_isOpen = false;
					}
					break;
				default:
					return base.processReplyToken(token);
			}
			return true;
		}

		internal override void formulateRequest()
		{
			int numParams;

			switch (m_requestType)
			{
				case RequestType.DECLARE:
					numParams = getNumParameters();
					
					// prepare the paremeters for the request
					writer.MessageType = messageType;
					writeRpcBegin("sp_cursoropen", 0);
					writeInternalParameter(38, 4, 4, 0, 1);
					writeInternalParameter(99, sql.Length, sql.Length, sql, 0);				

					// fast forward, auto fetch, auto close
					int options = 0x6010;

					// With parameters, an extra option bit is set and their definitions and values
					// follow the fixed arguments.
					if (numParams > 0)
						options |= CURS_PARAMETERIZED_SQL;

					writeInternalParameter(38, 4, 4, options, 1);

					// READ_ONLY
					writeInternalParameter(38, 4, 4, 1, 1);

					// rowcount
					writeInternalParameter(38, 4, 4, m_fetchSize, 1);

					if (numParams > 0)
					{
						writeParametersDefinition(0, numParams);
						writeParameters(0, numParams);
					}
					break;

				case RequestType.FETCH:
					writer.MessageType = messageType;
					writeRpcBegin("sp_cursorfetch", 2);
					// Uses the handle captured from the sp_cursoropen reply.
					writeInternalParameter(38, 4, 4, m_cursorHandle, 0);
					writeInternalParameter(38, 4, 4, 2, 0);
					writeInternalParameter(38, 4, 4, 1, 0);
					writeInternalParameter(38, 4, 4, m_fetchSize, 0);
					break;

				case RequestType.CLOSE:
					writer.MessageType = messageType;
					writeRpcBegin("sp_cursorclose", 0);
					writeInternalParameter(38, 4, 4, m_cursorHandle, 0);
					break;
			}
		}
	}
}
