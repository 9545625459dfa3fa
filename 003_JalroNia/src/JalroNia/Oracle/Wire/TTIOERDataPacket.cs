/*
 * Parses the status record that ends a server call: a fixed run of counters, cursor and
 * row-location fields, then, depending on retCode, an error message or a warning event. All fields
 * are public and are read by the caller after streamIn.
 */
namespace JalroNia.Oracle.Wire
{
	using System.Text;

	internal class TTIOERDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.16  $";

		internal TTIOERDataPacket(OracleSession session) : base(TTIPacketCode.TTIOER)
		{
			m_session = session;
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			// At ServerVersionNumber 1000000 or above an extra SB4 comes first. It is read and
			// dropped so that the fields after it stay aligned.
			if (m_session.ServerVersionNumber >= 1000000)
			{
				reader.readSB4();
			}

			curRowNumber	= reader.readSB4();
			retCode			= reader.readSB2();
			arrayElemWError = reader.readSB2();
			arrayElemErrNo	= reader.readSB2();
			currCursID		= reader.readSB2();
			errorPosition	= reader.readSB2();
			sqlType			= reader.readByte();
			oerFatal		= reader.readByte();
			flags			= reader.readSB2();
			userCursorOpt	= reader.readSB2();
			upiParam		= reader.readByte();
			warningFlag		= reader.readByte();
			rid_ti5_rba		= reader.readSB4();
			rid_ti5_partionID = reader.readSB2();
			rid_tableID		= reader.readByte();
			rid_blockNumber = reader.readSB4();
			rid_slotNumber	= reader.readSB2();
			osError			= reader.readSB4();
			stmtNumber		= reader.readByte();
			callNumber		= reader.readByte();
			pad1			= reader.readSB2();
			successIters	= reader.readSB4();

			// For retCode 1403 the trailing message is skipped. Any other nonzero code has its
			// message read, up to 1024 bytes, and decoded into errMsg with reader.Encoding. Code 0
			// reads no message.
			if (retCode == 1403)
			{
				reader.skipCLR();
			}
			else if (retCode != 0)
			{
				byte[]	temp	= reader.readCLR(1024);
				errMsg			= reader.Encoding.GetString(temp);
			}
			else if (warningFlag == 33)
			{
				switch(sqlType)
				{
					case 24:
					case 91:
					case 94:
					case 97:
						break;
	
					default:
						return;
				}
	
				OracleInfoMessageEventArgs	args = new OracleInfoMessageEventArgs(OracleStrings.ORACLE_COMPILATION_ERRORS, 24344, errorPosition);
				m_session.sendInfoMessageEvent(args);
			}
		}

		internal int		curRowNumber;
		internal short		retCode;
		internal short		arrayElemWError;
		internal short		arrayElemErrNo;
		internal short		currCursID;
		internal short		errorPosition;
		internal byte		sqlType;
		internal byte		oerFatal;
		internal short		flags;
		internal short		userCursorOpt;
		internal byte		upiParam;
		internal byte		warningFlag;
		internal int		rid_ti5_rba;
		internal short		rid_ti5_partionID;
		internal byte		rid_tableID;
		internal int		rid_blockNumber;
		internal short		rid_slotNumber;
		internal int		osError;
		internal byte		stmtNumber;
		internal byte		callNumber;
		internal short		pad1;
		internal int		successIters;
		internal string		errMsg;

		private OracleSession	m_session;
	}
}
