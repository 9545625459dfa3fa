using System.Collections.Generic;
using Database.Common;
using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// The request and token half of TdsSession: the request body (a language command with its
	/// parameters), the dispatch of every response token, and the hand-back of the reader once
	/// the response is read.
	/// </summary>
	internal partial class TdsSession
	{
		/// <summary>
		/// Rows affected, summed over the DONE tokens that carry a count and end a statement that
		/// returned no result set; -1 while none did.
		/// </summary>
		internal int RecordsAffected = -1;

		/// <summary>
		/// Set once the current result set's rows are all read (its DONE seen).
		/// </summary>
		internal bool ResultDone;

		private bool _formatSinceDone;

		internal void Attach(TdsConnection transport)
		{
			Transport = transport;
			Connection = transport.SybaseSession;
			Writer = transport.Writer;
		}

		/// <summary>
		/// The request body: TDS_LANGUAGE with the command text, status 1 when parameter
		/// formats and values follow.
		/// </summary>
		protected virtual void WriteRequest()
		{
			BeginRequest();
			byte[] text = Writer.Encoding.GetBytes(CommandText);
			Writer.WriteByte(ProtocolConstants.TokenLanguage);
			Writer.WriteInt32(text.Length + 1);
			Writer.WriteByte(GetParameterCount() == 0 ? 0 : 1);
			Writer.WriteBytes(text);
			WriteParameters();
		}

		/// <summary>
		/// Starts the message in this session's packet type and takes the transport's reader;
		/// in look-ahead mode the response is read one result at a time.
		/// </summary>
		protected void BeginRequest()
		{
			Transport.CurrentCommand = this;
			Writer.BeginMessage(TdsVersion);
			AttachReader();
			_lookAhead = Mode == TdsOption.Option1;
			RowCount = 0;
			RecordsAffected = -1;
			ResultDone = false;
			_formatSinceDone = false;
		}

		/// <summary>
		/// Handles one token of the response. Returns true for the DONE tokens, which end a
		/// statement.
		/// </summary>
		internal virtual bool ReadRowToken(byte token)
		{
			switch (token)
			{
				case ProtocolConstants.TokenRowFormat:
				case ProtocolConstants.TokenRowFormat2:
					ReadResultFormat(token);
					_resultIndex++;
					_formatSinceDone = true;
					ResultDone = false;
					RowCount = 0;
					return false;
				case 160:		// COLNAME
					ReadColumnNames();
					return false;
				case ProtocolConstants.TokenRow:
					foreach (ColumnValue column in CurrentResult.Items)
					{
						column.Descriptor.Read(column, Reader);
					}
					RowCount++;
					return false;
				case ProtocolConstants.TokenParamFormat:
				case ProtocolConstants.TokenParamFormat2:
					if (Parameters == null)
					{
						Parameters = new SybaseParameterCollection();
					}
					ReadReturnFormats(token);
					return false;
				case ProtocolConstants.TokenParams:
					ReadParameterValues(Parameters.ReturnTypeInfos);
					Parameters.AssignReturnValues();
					return false;
				case ProtocolConstants.TokenReturnStatus:
					ReadReturnStatus();
					return false;
				case 170:
				case 171:
				case ProtocolConstants.TokenEed:
					ReadErrorToken(token);
					return false;
				case ProtocolConstants.TokenEnvChange:
					ReadEnvironmentChange();
					return false;
				case ProtocolConstants.TokenCapability:
					int capLength = Reader.ReadUInt16();
					byte[] capabilities = new byte[capLength];
					Reader.ReadBytes(capabilities, 0, capLength);
					Connection.SetCapabilities(capabilities);
					return false;
				case ProtocolConstants.TokenLoginAck:
					ReadLoginAck();
					return false;
				case ProtocolConstants.TokenDone:
				case ProtocolConstants.TokenDoneProc:
				case ProtocolConstants.TokenDoneInProc:
					int status = Reader.ReadUInt16();
					int transactionState = Reader.ReadUInt16();
					int count = Reader.ReadInt32();
					if ((status & ProtocolConstants.DoneCount) != 0 && !_formatSinceDone && token != ProtocolConstants.TokenDoneProc)
					{
						RecordsAffected = RecordsAffected < 0 ? count : RecordsAffected + count;
					}
					if ((status & ProtocolConstants.DoneAttention) != 0)
					{
						Transport.PendingAttention = null;
					}
					Connection.TransactionState = transactionState;
					_formatSinceDone = false;
					ResultDone = true;
					return true;
				default:
					// ORDERBY, CONTROL, TABNAME, COLINFO, DYNAMIC and the other tokens with a
					// two-byte length carry nothing the provider uses.
					Reader.SkipBytes(Reader.ReadUInt16());
					return false;
			}
		}

		/// <summary>
		/// ENVCHANGE: type, new value and old value, repeated; database (1), character set (3) and
		/// packet size (4) are kept by the session.
		/// </summary>
		private void ReadEnvironmentChange()
		{
			int length = Reader.ReadUInt16();
			int consumed = 0;
			while (consumed < length)
			{
				int type = Reader.ReadByteDirect();
				int newLength = Reader.ReadByteDirect();
				string newValue = Reader.ReadString(newLength);
				int oldLength = Reader.ReadByteDirect();
				Reader.ReadString(oldLength);
				consumed += 3 + newLength + oldLength;
				Connection.OnEnvironmentChange(type, newValue);
			}
		}

		/// <summary>
		/// LOGINACK: status (5 accepted, 6 refused), TDS version, server program name and
		/// version.
		/// </summary>
		private void ReadLoginAck()
		{
			Reader.ReadUInt16();
			int status = Reader.ReadByteDirect();
			Reader.SkipBytes(4);
			string program = Reader.ReadString(Reader.ReadByteDirect());
			int major = Reader.ReadByteDirect();
			int minor = Reader.ReadByteDirect();
			int sub1 = Reader.ReadByteDirect();
			int sub2 = Reader.ReadByteDirect();
			Connection.OnLoginAck(status, program, major * 10000 + minor * 100 + sub1, major + "." + minor + "." + sub1 + "." + sub2);
		}

		/// <summary>
		/// Moves to the next result set of the response: true when one starts (its format read,
		/// the reader on its first row or its DONE), false at the end of the response.
		/// </summary>
		internal bool NextResultSet()
		{
			while (true)
			{
				if (!ReadResponse())
				{
					return false;
				}
				byte token = Reader.ReadByteDirect();
				Reader.Unread();
				if (token == ProtocolConstants.TokenRow)
				{
					return true;
				}
				bool formatSeen = _formatSinceDone;
				ReadRowToken(Reader.ReadByteDirect());
				if (formatSeen)
				{
					// A result set with no rows: it has its columns and is done.
					return true;
				}
			}
		}

		/// <summary>
		/// Reads the rest of the response, then hands the reader back.
		/// </summary>
		internal void EndRequest()
		{
			try
			{
				if (Reader != null)
				{
					bool lookAhead = _lookAhead;
					_lookAhead = false;
					try
					{
						ReadResponse();
					}
					finally
					{
						_lookAhead = lookAhead;
					}
				}
			}
			finally
			{
				Release();
			}
		}

		internal void Release()
		{
			if (Reader != null)
			{
				Transport.ReturnReader(Reader);
				Reader = null;
			}
			if (Transport.CurrentCommand == this)
			{
				Transport.CurrentCommand = null;
			}
		}
	}
}
