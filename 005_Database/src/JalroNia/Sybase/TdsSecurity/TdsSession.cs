using System.Collections.Generic;
using System.Data.Common;
using Database.Common;
using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	internal partial class TdsSession
	{
		internal const string RevisionTag = "$Revision:   1.74.1.0  $";

		protected int TdsVersion;
		internal TdsConnection Transport;
		protected global::Sybase.Client.TdsConnection Connection;
		internal int RowCount;
		private int _elapsedSeconds;
		private bool _lookAhead;
		internal int ReturnCode;
		internal SybaseParameterCollection Parameters;
		internal TdsOption Mode;
		internal int CommandTimeout;

		// Session level
		protected TdsReader Reader;
		protected TdsWriter Writer;
		/// <summary>
		/// SQL (or language) for this command.
		/// </summary>
		internal string CommandText;

		internal ItemGroup CurrentResult;

		protected SybaseErrorCollection Errors;
		protected SybaseErrorCollection InfoMessages;

		internal int ReturnStatus;
		internal string ExtraText;
		private int _resultIndex;
		internal volatile bool IsCancelled;
		internal volatile bool IsSent;

		internal TdsSession( TdsConnection transport, int tdsVersion)
		{
			Attach(transport);
			TdsVersion = tdsVersion;
			RowCount = 0;
			_elapsedSeconds = 0;
			_lookAhead = false;
			ReturnCode = -1;
			Parameters = null;
			Mode = TdsOption.Option0;
			CommandTimeout = 30;
		}

		protected int GetParameterCount()
		{
			if (Parameters == null || Parameters.TypeInfos == null)
			{
				return 0;
			}
			return Parameters.TypeInfos.Length;
		}

		internal virtual void Run()
		{
		}

		protected virtual void SendRequest()
		{
			lock (Transport)
			{
				if (IsCancelled)
				{
					throw SybaseExceptionFactory.CreateBulkCopyUndefinedColumnMapping();
				}
				// The request body and its preparation are written under the transport lock so a
				// concurrent Interrupt cannot slip an attention packet between them; IsSent is set
				// only once the whole message is out.
				WriteRequest();
				PrepareRequest();
				Writer.EndMessage();
				Transport.SetReceiveTimeout(CommandTimeout);
				IsSent = true; // indicates that we can now cancel the Command
			}
			// Reading the first response packet happens outside the lock, so a cancel can be
			// issued while the server is still working.
			Reader.ReadNextPacket();
		}

		/// <summary>
		/// Returns true only when a row or DONE token is seen in Option1 look-ahead mode, with that
		/// token pushed back for the caller; false means the stream ended.
		/// </summary>
		internal bool ReadResponse()
		{
			// Errors is cleared per call so that only errors from this response are raised by the
			// finally block.
			Errors = null;
			try
			{
				byte token;
				while (true)
				{
					token = NextToken();
					if (token == 0)
					{
						// end of response stream
						return false;
					}

					// In look-ahead mode the loop stops before a DONE, DONEPROC, DONEINPROC or ROW
					// token and unreads it, leaving the reader positioned on it for ReadRowset or
					// TryReadRow.
					if (Mode == TdsOption.Option1 && _lookAhead)
					{
						switch (token)
						{
							case 253:
							case 254:
							case 255:
							case 209:
								Reader.Unread();
								return true; 
						}
					}
					ReadRowToken(token);
				}
			}
			finally
			{
				// When exiting the method with state still in the SqlError
				// collection, it is time to raise an exception
				if (Errors != null)
				{
					throw new SybaseException(Errors);
				}
				// But when exiting the method with state in SqlInfo, it
				// is just time to send an informational event
				if(InfoMessages != null)
				{
					SybaseInfoMessageEventArgs e = new SybaseInfoMessageEventArgs( InfoMessages );
					// Each message is raised once.
					InfoMessages = null;
					Connection.FireInfoMessage( e );
				}
			}
		}

		internal void SkipToken()
		{

			byte token = Reader.ReadByteDirect();
			int numRows;
			// DONE-family tokens have a fixed 8-byte body; every other token is preceded by a
			// 2-byte length.
			if (token == 253 || token == 254 || token == 255)
			{
				numRows = 8;
			}
			else
			{
				numRows = Reader.ReadUInt16();
			}
			Reader.SkipBytes(numRows);
		}

		internal bool TryReadRow()
		{
			// A nonzero RowCount means a row was already read; otherwise, in look-ahead mode, the
			// next token is peeked and unread so the stream is left unchanged.
			if (RowCount != 0)
			{
				// we have data, return the row to the user
				return true;
			}
			else if (!_lookAhead)
			{
				return false;
			}
			else
			{
				byte token = NextToken();
				if (token == 0)
				{
					// Server failed to return correctly
					return false;
				}
				Reader.Unread();
				// We must be returning data back to the user
				return (token==209);
			}
		}

		/// <summary>
		/// Fields are read in the fixed wire order of the message token and must all be consumed,
		/// including unused ones, to keep the reader aligned.
		/// </summary>
		internal void ReadErrorToken(byte token)
		{
			Reader.ReadUInt16();							// token length
			int number = Reader.ReadInt32();				// message number
			Reader.ReadByteDirect();						// state
			int severity = Reader.ReadByteDirect();			// class
			int stateLength = Reader.ReadByteDirect();
			string sqlState = Reader.ReadString(stateLength);
			int status = Reader.ReadByteDirect();
			Reader.ReadUInt16();							// transaction state
			int messageLength = Reader.ReadUInt16();
			string message = Reader.ReadString(messageLength);
			int serverLength = Reader.ReadByteDirect();
			Reader.ReadString(serverLength);				// server name
			int procLength = Reader.ReadByteDirect();
			string procName = Reader.ReadString(procLength);
			int lineNumber = Reader.ReadUInt16();

			// Severity 10 or lower is treated as informational unless the number-specific mapping
			// below overrides it.
			bool informational = severity <= 10;
			bool suppressed = false;

			// Known server message numbers map to fixed SQL states; any other number falls to the
			// default, which gives 01000 for informational messages and HY000 for errors.
			switch (number)
			{
				case 102:
				case 156:
				case 2812:
				case 4604:
					sqlState = "42000";
					break;
				case 207:
				case 2760:
					sqlState = "42S22";
					break;
				case 208:
				case 1906:
				case 3701:
				case 4902:
					sqlState = "42S02";
					break;
				case 213:
					sqlState = "21S01";
					break;
				case 233:
				case 546:
				case 2601:
					sqlState = "23000";
					break;
				case 247:
				case 3606:
					sqlState = "22003";
					break;
				case 257:
					sqlState = "22018";
					break;
				case 911:
					sqlState = "08004";
					break;
				case 1205:
					sqlState = "40001";
					break;
				case 1805:
				case 2403:
				case 2409:
				case 2411:
				case 4023:
					sqlState = "01000";
					informational = true;
					break;
				case 1913:
					sqlState = "42S11";
					break;
				case 2705:
				case 4901:
				case 11049:
					sqlState = "42S21";
					break;
				case 2714:
					sqlState = "42S01";
					break;
				case 3607:
					sqlState = "22012";
					break;
				case 4002:
					sqlState = "28000";
					break;
				case 4501:
				case 4502:
					sqlState = "21S02";
					break;
				case 5701:
				case 5703:
				case 5704:
					// These numbers produce no error or message entry at all, but any trailing
					// parameter data flagged by status is still read.
					suppressed = true;
					break;
				case 5702:
					suppressed = false;
					// 5702 is always raised as an error regardless of its severity.
					informational = false;
					break;
				default:
					sqlState = informational ? "01000" : "HY000";
					break;
			}

			if (!suppressed)
			{
				SybaseError error = new SybaseError(number, message, severity, lineNumber, procName, sqlState);
				SybaseTrace.Trace(error);
				if (informational)
				{
					if (InfoMessages == null)
					{
						InfoMessages = new SybaseErrorCollection();
					}
					InfoMessages.Add(error);
				}
				else
				{
					if (Errors == null)
					{
						Errors = new SybaseErrorCollection();
					}
					Errors.Add(error);
				}
			}

			// Status bit 1 means parameter formats and values follow the message and must be read
			// before the next token.
			if ((status & 1) != 0)
			{
				byte format = Reader.ReadByte();
				TdsTypeInfo[] infos = ReadParameterFormats(format);
				Reader.ReadByte();
				ReadParameterValues(infos);
			}
		}

		internal string GetTokenName(byte token)
		{
			switch (token)
			{
				case 120:
					return "OFFSET";
				case 121:
					return "RETURNSTATUS";
				case 164:
					return "TABNAME";
				case 165:
					return "COLINFO";
				case 170:
					return "ERROR";
				case 171:
					return "INFO";
				case 172:
					return "RETURNVALUE";
				case 173:
					return "LOGINACK";
				case 209:
					return "ROW";
				case 211:
					return "ALTROW";
				case 227:
					return "ENVCHANGE";
				case 253:
					return "DONE";
				case 254:
					return "DONEPROC";
				case 255:
					return "DONEINPROC";
				default:
					return "Unknown token: 0x" + MiviTra.Utility.UtilDataConversions.byteToHex(token);
			}
		}

		private void ReadResultFormat(short format)
		{
			CurrentResult = new ItemGroup(ReadColumnFormats(format));
		}

		private void ReadColumnNames()
		{
			int length = Reader.ReadUInt16();
			if (length == 0)
			{
				return;
			}
			List<string> names = new List<string>();
			int consumed = 0;
			// The 2-byte length covers all entries, each being a 1-byte length plus the name; for
			// example names "a" and "bc" give a total of 5.
			while (consumed < length)
			{
				int nameLength = Reader.ReadByteDirect();
				string name = Reader.ReadString(nameLength);
				names.Add(name);
				consumed += 1 + nameLength;
			}
			CurrentResult.Names = names;
		}

		private void ReadReturnFormats(short format)
		{
			Parameters.ReturnTypeInfos = ReadParameterFormats(format);
		}

		private void ReadReturnStatus()
		{
			ReturnStatus = Reader.ReadInt32();
			// The first return parameter without an assigned value receives the status; later
			// return parameters are left untouched.
			if (Parameters == null)
			{
				return;
			}
			foreach (SybaseParameter parameter in Parameters)
			{
				if (parameter.IsReturn && !parameter.ValueAssigned)
				{
					parameter.Value = ReturnStatus;
					parameter.ValueAssigned = true;
					return;
				}
			}
		}

		internal virtual bool ReadRowset()
		{
			byte token = Reader.ReadByteDirect();
			// Non-row tokens are processed until a ROW token arrives; a DONE or DONEINPROC ends
			// the rowset with false, while DONEPROC does not.
			while (token != 209)
			{
				ReadRowToken(token);
				// Errors are checked after each token so a server error stops row reading
				// immediately.
				if (Errors != null)
				{
					throw new SybaseException(Errors);
				}
				if (token == 253 || token == 255)
				{
					return false;
				}
				token = Reader.ReadByteDirect();
			}
			foreach (ColumnValue column in CurrentResult.Items)
			{
				column.Descriptor.Read(column, Reader);
			}
			RowCount++;
			return true;
		}

		protected void WriteParameters()
		{
			if (GetParameterCount() == 0)
			{
				// No params; don't send anything
				return;
			}
			WriteRpcParameters(Parameters.TypeInfos);
			WriteParameterValues(Parameters.TypeInfos);
		}

		protected void WriteRpcParameters(TdsTypeInfo[] infos)
		{
			// Cancel requests do not determine parameter lengths when computing sizes.
			bool fDetermine = !(this is CancelRequest);

			byte tdsType = 236;
			// The initial 2 accounts for the parameter count field written after the length.
			int totalLength = 2;

			// Initial calculation
			for (int i=0; i<infos.Length; ++i)
			{
				totalLength += infos[i].GetParameterLength(fDetermine);
			}

			if (Connection.SupportsCapability(59))
			{
				tdsType = 32; // use our extended format if server supports it
			}

			Writer.WriteByte((int)tdsType);

			if (tdsType == 32)
			{
				// The extended format adds 3 bytes per parameter to the length and uses a 4-byte
				// length field; for example 2 parameters add 6 bytes.
				totalLength += infos.Length * 3;
				Writer.WriteInt32(totalLength);
			}
			else
			{
				Writer.WriteInt16(totalLength);
			}

			// write out the parameter count
			Writer.WriteInt16(infos.Length);

			for (int i=0; i<infos.Length; ++i)
			{
				infos[i].WriteParameter(Writer, tdsType, fDetermine);
			}
		}

		protected void WriteParameterValues( TdsTypeInfo[] infos )
		{
			Writer.WriteByte( 215 );

			for ( int i = 0; i < infos.Length; ++i )
			{
				infos[ i ].WriteValue( Writer );
			}
		}

		private TdsTypeInfo[] ReadParameterFormats(short format)
		{
			// Formats 32 and 97 carry a 4-byte length prefix; all others carry a 2-byte one. The
			// length is read only to skip it.
			if (format == 32 || format == 97)	// Handle extended data types
			{
				Reader.ReadInt32();
			}
			else
			{
				Reader.ReadUInt16();
			}

			int count = Reader.ReadUInt16();
			TdsTypeInfo[] infos = new TdsTypeInfo[count];

			for (int i=0; i < count; ++i)
			{
				infos[i] = new TdsTypeInfo(Connection);
				infos[i].ReadFormat(Reader, format);
			}
			return infos;
		}

		private ColumnValue[] ReadColumnFormats(short format)
		{
			if (format == 32 || format == 97) // Handle extended data types
			{
				Reader.ReadInt32();
			}
			else
			{
				Reader.ReadUInt16();
			}

			int numParams = Reader.ReadUInt16();
			ColumnValue[] columns = new ColumnValue[numParams];

			for (int i = 0; i < numParams; ++i)
			{
				columns[i] = new ColumnValue(Connection);
				columns[i].ReadFormat(Reader, format);
			}
			return columns;
		}

		private void ReadParameterValues(TdsTypeInfo[] infos)
		{
			for (int i=0; i < infos.Length; ++i)
			{
				infos[i].ReadValue(Reader);
			}
		}

		internal void DrainReader()
		{
			Reader.SkipToPacketEnd();
		}

		internal virtual void PrepareRequest()
		{
		}

		private byte NextToken()
		{
			// Once cancelled, no further tokens are read; the request fails instead.
			if (IsCancelled)
			{
				throw SybaseExceptionFactory.CreateBulkCopyUndefinedColumnMapping();
			}
			
			bool eos;
			byte tokenType = Reader.ReadByteOrEnd(out eos);
			
			// End of stream is reported as token 0, which callers treat as the end of the
			// response.
			if (eos) 
			{
				tokenType = 0;
			}

			return tokenType;
		}

		internal global::Sybase.Client.TdsConnection OwnerConnection
		{
			get { return Connection;}
		}

		internal virtual void Finish()
		{
			Release();
		}

		internal void AttachReader()
		{
			Reader = Transport.TakeCachedReader();
		}

		internal void Interrupt(bool cancel)
		{
			lock (this)
			{
				// Only one attention may be outstanding per transport; a second request is
				// ignored.
				if (Transport.PendingAttention != null)
				{
					// An attention is already pending
					return;
				}
				// A cancel before the request has been sent is ignored, since there is nothing on
				// the server to interrupt.
				if (cancel && !IsSent)
				{
					// Can't cancel a command that's not executing
					return;
				}
				TdsAttentionRequest attention = new TdsAttentionRequest(Transport);
				
				attention.Run();
				
				// The transport records which session owns the pending attention so its
				// acknowledgement can be matched to it.
				Transport.PendingAttention = this; 
				
				// Let the command know it has been cancelled
				if (cancel)
				{
					IsCancelled = true; 
				}
			}
		}
	}
}
