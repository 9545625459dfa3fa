namespace JalroNia.Oracle.Wire
{
	using System;

	/// <summary>
	/// The request/reply driver of a session: TTC messages are appended to a request (each
	/// written at once, so a message appended several times with different current rows goes
	/// out several times), submit sends the request as DATA packets and receives the first
	/// packet of the reply, and the caller then reads the reply one TTC code at a time. A new
	/// request first lets the cursor that still owns the wire (Cursor) read the rest of its rows.
	/// A DATA packet carries two bytes of data flags before its messages.
	/// </summary>
	internal class OracleNSPTDAPacket : OracleNSPTxxPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private const int NSPTDA = OracleNet8Define.NSPTDA;
		private const int NSPTMK = OracleNet8Define.NSPTMK;
		private const short ORA_NO_DATA_FOUND = 1403;

		private readonly OracleSession m_session;
		private readonly TTIOERDataPacket m_errorPacket;
		private bool m_requestStarted;
		private bool m_replyPending;
		private OracleCursor m_cursor;

		internal OracleNSPTDAPacket(OracleSession session, OracleCommunication commArg) : base(commArg)
		{
			m_session = session;
			m_errorPacket = new TTIOERDataPacket(session);
		}

		/// <summary>The status and error of the last call, read from its TTIOER message.</summary>
		internal TTIOERDataPacket ErrorPacket
		{
			get { return m_errorPacket; }
		}

		/// <summary>The cursor whose fetch reply is still being read, or null.</summary>
		internal OracleCursor Cursor
		{
			get { return m_cursor; }
			set { m_cursor = value; }
		}

		/// <summary>True when no reply is outstanding (nothing to cancel).</summary>
		internal bool IsReaderIdle
		{
			get { return !m_replyPending; }
		}

		internal void appendTTISubPacket(TTIDataPacket packet)
		{
			if (!m_requestStarted)
			{
				// The rest of a fetch reply that a cursor has not read yet comes first.
				if (m_cursor != null)
					m_cursor.ClearWire();
				comm.NSPTPacketType = NSPTDA;
				writer.writeBigEndianInt16(0);		// data flags
				m_requestStarted = true;
			}
			writer.writeByte((byte)packet.TTCCode);
			packet.streamHeader(writer);
			packet.streamOut(writer);
		}

		/// <summary>
		/// Sends the request and waits for the first packet of the reply; timeout is in seconds
		/// (0 waits for ever).
		/// </summary>
		internal void submit(int timeout)
		{
			m_requestStarted = false;
			comm.ReceiveTimeout = timeout;
			m_replyPending = true;
			writer.send();
			receiveDataPacket();
		}

		private void receiveDataPacket()
		{
			reader.receivePacket();
			// A marker (the answer to a break) is followed by the reply of the broken call.
			while (reader.NSPacketType == NSPTMK)
			{
				reader.skipBytes(reader.BytesRemainingForCurrentPacket);
				reader.receivePacket();
			}
			if (reader.NSPacketType != NSPTDA)
				throw OEM.WireProtocolError();
			reader.skipBytes(2);		// data flags
		}

		/// <summary>The TTC code of the next message of the reply.</summary>
		internal TTIPacketCode getNextTTCCode()
		{
			byte code;
			try
			{
				code = reader.readByte();
			}
			catch (OracleMarkerException)
			{
				reader.skipBytes(reader.BytesRemainingForCurrentPacket);
				receiveDataPacket();
				code = reader.readByte();
			}
			return (TTIPacketCode)code;
		}

		/// <summary>Reads the body of the message whose code was just read.</summary>
		internal void getNextNextTTISubpacket(TTIDataPacket packet)
		{
			packet.streamIn(reader);
		}

		/// <summary>
		/// Reads the reply up to the next message the caller has to handle. Reply parameters
		/// (TTIRPA) go to packet.streamIn and warnings to the connection's InfoMessage. A status
		/// message (TTIOER) ends the reply: it is returned as NOERROR, NODATA (no more rows) or
		/// TTIOER (an error, which is thrown when throwOnError is set). Any other code (rows,
		/// describe, ...) is returned with its body unread.
		/// </summary>
		internal TTIPacketCode processReply(TTIDataPacket packet, bool throwOnError)
		{
			while (true)
			{
				TTIPacketCode code = getNextTTCCode();
				switch (code)
				{
					case TTIPacketCode.TTIRPA:
						if (packet != null)
							packet.streamIn(reader);
						break;

					case TTIPacketCode.TTICWARN:
						readWarning();
						break;

					case TTIPacketCode.TTIOER:
						m_errorPacket.streamIn(reader);
						m_replyPending = false;
						if (m_errorPacket.retCode == 0)
							return TTIPacketCode.NOERROR;
						if (m_errorPacket.retCode == ORA_NO_DATA_FOUND)
							return TTIPacketCode.NODATA;
						if (throwOnError)
							throw OEM.Native(m_errorPacket);
						return TTIPacketCode.TTIOER;

					default:
						return code;
				}
			}
		}

		/// <summary>
		/// A warning: its number, then its text as a length-prefixed string; it reaches the
		/// connection's InfoMessage event.
		/// </summary>
		private void readWarning()
		{
			int number = reader.readSB2();
			int length = reader.readSB2();
			string message = length > 0 ? m_session.GetString(reader.Encoding, reader.readCLR(length)) : String.Empty;
			m_session.sendInfoMessageEvent(new OracleInfoMessageEventArgs(message, number, 0));
		}
	}
}
