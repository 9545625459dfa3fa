/*
 * Builds the DRDA requests that prepare, describe and execute an SQL statement, and parses the
 * replies that describe its columns, parameters and output values. On the request side,
 * writePRPSQLSTT and writeDSCSQLSTT emit prepare and describe requests. writeFDODSC emits one
 * FDOCA descriptor per parameter. writeFDODTA emits the matching values, and writeEXTDTA sends LOB
 * bodies in segments. writeFDODSC must run before writeFDODTA, because it fills each parameter's
 * m_arrayCurrentValue and the fdoca type, length and scale that writeFDODTA reads. On the reply
 * side, processCodePoint dispatches on code points: SQLDARD feeds processSQLDA to build Columns,
 * processFDODSC builds either column descriptions or the storedProcedureParams list, and
 * updateParameterData and processEXTDTAParam then fill output parameter values. The reader,
 * writer, comm and connImpl objects come from the DRDARequest base, and reset or setToPrepared
 * clear per-execution state between uses.
 */
namespace JalroNia.DB2.DRDA
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Globalization;
	using System.Text;
	using System.IO;

	using MiviTra.Utility;
	using MiviTra.Common;

	/// <summary>
	/// Statement-level DRDA request; it keeps the descriptor and LOB bookkeeping that must survive
	/// between writing a request and reading its reply.
	/// </summary>
	internal class DRDAStatementRequest : DRDARequest
	{
		private const String footprint = "$Revision:   1.64  $";

		/// <summary>
		/// Replaced by a new paged buffer on every processEXTDTAParam call, so it only holds the
		/// most recently read LOB body.
		/// </summary>
		internal UtilPagedTempBuffer lobBuffer;
		/// <summary>
		/// Backing field for Columns; filled by processSQLDA or processSQLCINRD and then refined by
		/// updateColumnDescriptions.
		/// </summary>
		protected DB2ColumnCollection m_columnDescriptions;
		/// <summary>
		/// Backing field for Parameters; the write methods walk it in index order, skipping the
		/// return-value entry.
		/// </summary>
		protected DB2ParameterCollection m_parameterDescriptions;

		/// <summary>
		/// Entries are int[7] arrays added by processFDODSC for FDOGRP late descriptors; consumers
		/// match index 0 against a type byte, take index 1 as the replacement type and index 3 as a
		/// CCSID.
		/// </summary>
		internal System.Collections.ArrayList fdocaMap;
		/// <summary>
		/// Set by processFDODSC when at least one late-descriptor entry was added to fdocaMap; it
		/// gates the fdocaMap lookups in both update methods.
		/// </summary>
		internal bool hasLateDesc;

		internal int numResultSets;
		internal DRDAPkgNamCsn[] packageNameCsnList;
		internal DB2ResultSetImpl[] resultSetArray;
		/// <summary>
		/// Cleared by reset; reExecutingWithClobSubstitution is also cleared at the start of
		/// processSQLDA and set there for CLOB columns on older servers.
		/// </summary>
		internal bool reExecutingWithParamInfos;
		internal bool reExecutingWithClobSubstitution;
		/// <summary>
		/// Indexes into Parameters of the parameters that carry a Clob, DbClob or Blob value,
		/// recorded by writeFDODSC in order, starting at lobInsertPos.
		/// </summary>
		internal int[] lobColumns;
		/// <summary>
		/// Next free slot in lobColumns; writeFDODSC advances it by one for each non-null LOB
		/// parameter it describes.
		/// </summary>
		internal int lobInsertPos;
		/// <summary>
		/// When non-null, the LOB and binary cases of writeFDODSC describe the parameter with this
		/// object's fdoca type and length, and writeFDODTA writes a coerced int instead of a LOB
		/// length.
		/// </summary>
		internal DRDAParameter lobLocParam;
		/// <summary>
		/// Set by updateColumnDescriptions when a column's body will arrive outside the row data.
		/// </summary>
		internal bool hasLobCols;
		/// <summary>
		/// Set when a QRYDTA reply is seen and cleared when the query is closed or the request is
		/// reset.
		/// </summary>
		internal bool hasRows;

		internal int parmArraySize = 0;
		internal int parmArrayIndex = 0;
		
		/// <summary>
		/// Built by updateParameterDescriptions in the same order as the described parameters, then
		/// read in that order by updateParameterData.
		/// </summary>
		internal ArrayList storedProcedureParams;
		internal bool isStoredProcedure;
		/// <summary>
		/// queryDataLen and queryDataEndPosition are set from a QRYDTA header and tell later row
		/// readers where the row data ends.
		/// </summary>
		internal int queryDataLen;
		internal long queryDataEndPosition;
		/// <summary>
		/// Together with auto-commit, no global transaction and not being a stored procedure, this
		/// decides whether the EXTDTA writers add the DSS_EXDDI flag.
		/// </summary>
		internal bool chainCommit;
		/// <summary>
		/// Filled with a 16-bit value read from one reply code point in processCodePoint.
		/// </summary>
		internal short queryProtocol;
		internal int rowSetSize;

		internal DB2ColumnCollection Columns
		{
			get{return m_columnDescriptions;}
			set{m_columnDescriptions = value;}
		}

		internal DB2ParameterCollection Parameters
		{
			get{return m_parameterDescriptions;}
			set{m_parameterDescriptions = value;}
		}

		/// <summary>
		/// Taken from the current culture, which Decimal.ToString also uses, so the decimal-digit
		/// count in writeFDODSC finds the same separator character.
		/// </summary>
		private String decpoint = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

		/////////////////////////////////////////////////////////////////////////
		
		internal DRDAStatementRequest(DB2ConnectionImpl connImpl, DRDACommunication commObj, DRDAByteOrderedDataReader reader, DRDAByteOrderedDataWriter writer, DRDAPkgNamCsn pkgCsn) : base (connImpl, commObj, reader, writer)
		{

			// Room for 84 LOB parameter indexes; reset replaces the array with a fresh one of the
			// same size.
			lobColumns = new int[84];
			lobInsertPos = 0;
			// The package name and consistency token written into each request by writePKGNAMCSN;
			// a QRYINSID reply stores its query instance id here.
			this.PackageConsistencyToken = pkgCsn;
			// Starts true so that, with auto-commit on, the EXTDTA writers flag their objects with
			// DSS_EXDDI.
			this.chainCommit = true;
			this.hasLobCols = false;
			this.hasRows = false;
			this.rowSetSize = 0;
			parmArraySize = 0;
			parmArrayIndex = 0;
			// Start of Statement processing
			sqlCASequenceNr = 0;
			// No exception has been recorded yet for the new statement.
			firstException = null;
		}
		/////////////////////////////////////////////////////////////////////////
		internal void setToPrepared() 
		{
			// Clears only per-execution state; Columns, Parameters, the package token and
			// isStoredProcedure are kept so the prepared statement can be executed again.
			try
			{
				if(storedProcedureParams != null) {
					storedProcedureParams.Clear();
				}
				// Discards any request bytes still buffered in the writer from a previous, unsent
				// request.
				writer.empty();
				lobLocParam = null;
				// Back to zero so that the next writeFDODSC records LOB parameter indexes from the
				// first slot again.
				lobInsertPos = 0;
				hasRows = false;
				if(fdocaMap != null) {
					fdocaMap.Clear();
				}
				// The update count and the flag for additional counts start over, so counts from
				// the last execution do not carry into the next one.
				m_numRowsAffected = 0;
				checkingForAdditionalUpdateCounts = false;
				for(int i = 0; i < lobColumns.Length - 1; i++)
					lobColumns[i] = 0;
			}
			catch(UtilException e)
			{
				throw e;
			}
		}
		/////////////////////////////////////////////////////////////////////////
		internal void reset() {

			// Full reset for reuse with a different statement: descriptions, stored-procedure
			// state, result sets and LOB bookkeeping are all dropped.
			try
			{
				chainCommit = true;
				// Dropping Columns makes the next writePRPSQLSTT ask for a full SQLDA, because it
				// requests one only when Columns is null or the server is old UDB.
				this.Columns = null;
				isStoredProcedure = false;
				lobLocParam = null;
				numResultSets = 0;
				packageNameCsnList = null;
				this.Parameters = null;
				queryDataEndPosition = 0;
				queryDataLen = 0;
				reExecutingWithClobSubstitution = false;
				reExecutingWithParamInfos = false;
				resultSetArray = null;
				if(storedProcedureParams != null)
					storedProcedureParams.Clear();
				// A new array is allocated rather than zeroing the old one, so any holder of the
				// previous array keeps its contents.
				lobColumns = new int[84];
				lobInsertPos = 0;
				if(fdocaMap != null) 
					fdocaMap.Clear();

				hasLateDesc = false;
				hasLobCols = false;
				hasRows = false;
				rowSetSize = 0;
				parmArraySize = 0;
				parmArrayIndex = 0;
				// Start of Statement processing
				sqlCASequenceNr = 0;
				firstException = null;
			}
			catch(UtilException e)
			{
				throw e;
			}

		}
		/////////////////////////////////////////////////////////////////////////
		internal void writePRPSQLSTT(String sql,
								   bool returnSQLDA, 
								   bool describeOnly)
		{
			// Up to three DSS segments are written: an optional XA error-reporting object, the
			// PRPSQLSTT request with its options, and an object carrying the SQL text. Each
			// segment writes a header, then its content, and then back-patches the length fields
			// at the returned positions.
			try
			{
				int svrcod_pos, cp_1, pkgnamcsn_pos, cp_2;
				// Taken only for an XA connection that is outside a global transaction; the extra
				// FDODTA object goes ahead of the prepare request.
				if (connImpl.IsXAConnection && !connImpl.inGlobalTransaction)
				{
					// FDODSC XAER_RMERR
					svrcod_pos = writer.writePacketHeader(
						DRDAConstants.DSS_RQSDSS, 0x40);
					cp_1 = writer.writeCodePoint(DRDAConstants.FDODTA_CONSTANT);
					writer.writeInt16(5);
					writer.writeInt16(DRDAConstants.SVRCOD_FOR_XA);
					writer.writeInt8(9);
					writer.writeInt16(8);
					writer.writeInt16(DRDAConstants.FDOCA_XA);
					writer.writeInt32(-1);
					writer.writeInt16(8);
					writer.writeInt16(
						DRDAConstants.FDOCA_SQLCODE);
					writer.writeInt32(0);
					// Lengths are patched innermost first: the code point length, then the DSS
					// packet length that encloses it.
					writer.writeCodePointLength(cp_1);
					writer.writePacketLength(svrcod_pos);
				}
				svrcod_pos = writer.writePacketHeader(
					DRDAConstants.DSS_RQSDSS, 0x50);
				cp_1 = writer.writeCodePoint(DRDAConstants.PRPSQLSTT_CONSTANT);
				// PKGNAMCSN comes directly after the PRPSQLSTT code point and before the optional
				// parameters.
				pkgnamcsn_pos = writer.writePKGNAMCSN(PackageConsistencyToken);
				// optional SQLDTAGRP
				writer.writeInt16(5);
				writer.writeInt16(
					DRDAConstants.CP_WITHOPT_SQLDA_CONSTANT);
				// A full SQLDA is asked for only when the caller wants one and the columns are not
				// yet known, or when the server is old UDB; in every other case the light form is
				// requested.
				if (returnSQLDA &&
					(m_columnDescriptions == null ||
					comm.ServerIsOldUDB)) {
					writer.writeUInt8(DRDAConstants.TYPSQLDA_X_OUTPUT);
					// Spec required with SQLAM 7
					//don't send for AS400 as it has it's own process for this
					if (comm.SQLAMLevel >= 7 && comm.ServerType != 
					    DRDAPlatform.MVS)
					{
						// Extra QRYBLKCTL option; with returnSQLDA and no Columns, it is sent only
						// for SQLAM 7 or higher and a non-MVS server.
						writer.writeInt16(5);
						writer.writeInt16
							(DRDAConstants.CP_QRYBLKCTL_CONSTANT);
						writer.writeUInt8(4);
					}
				} else
					writer.writeUInt8
						(DRDAConstants.TYPSQLDA_LIGHT_OUTPUT);

				writer.writeCodePointLength(cp_1);
				writer.writePacketLength(svrcod_pos);
				// The header flag of the SQL-text object depends on describeOnly: default flags
				// for a describe-only request, otherwise 0x40.
				int svrcod_pos2 = 0;
				// SQL STATEMENT
				if (describeOnly)
					svrcod_pos2 = writer.writePacketHeader(
						DRDAConstants.DSS_OBJDSS, 
						(short)DRDAConstants.DSS_DEFAULT);
				else
					svrcod_pos2 = writer.writePacketHeader(
						DRDAConstants.DSS_OBJDSS, 
						0x40);
				// The statement text goes in its own object DSS after the request DSS, so the
				// request's lengths are already patched before this header is written.
				writer.writeSQLStatement(sql);
				writer.writePacketLength(svrcod_pos2);
			}
			catch(UtilException e)
			{
				throw e;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		internal void writeDSCSQLSTT()
		{
			// Writes a single DSCSQLSTT request DSS: a QRYBLKCTL option chosen by SQLAM level,
			// then PKGNAMCSN, then the back-patched lengths.
			try
			{
				int svrcod_pos = writer.writePacketHeader(
					DRDAConstants.DSS_RQSDSS, (short)DRDAConstants.DSS_DEFAULT);
				int cp_1 = writer.writeCodePoint(DRDAConstants.DSCSQLSTT_CONSTANT);
				writer.writeInt16(5);
				writer.writeInt16(DRDAConstants.CP_QRYBLKCTL_CONSTANT);
				// SQLAM 7 or higher selects the scrollable variable block value; lower levels get
				// the plain variable block value.
				if (comm.SQLAMLevel >= 7) {
					// SCROLLABLE
					writer.writeUInt8(
						DRDAConstants.VARIABLE_QRYBLK_SCROLL);
				} else {
					writer.writeUInt8(
						DRDAConstants.VARIABLE_QRYBLK);
				}
				writer.writePKGNAMCSN(PackageConsistencyToken);
				writer.writeCodePointLength(cp_1);
				writer.writePacketLength(svrcod_pos);
			}
			catch(UtilException e)
			{
				throw e;
			}
		}
		/////////////////////////////////////////////////////////////////////////        
		private static int readFully(Stream s, byte[] buf, int len)
		{
			// Keeps calling Read until len bytes arrive or the stream returns zero or less. A
			// short result therefore means end of stream; for example, len 100 served as 60 then
			// 40 returns 100, while a stream that returns 0 first yields 0.
			int total = 0;
			while (total < len)
			{
				int n = s.Read(buf, total, len - total);
				if (n <= 0)
					break;
				total += n;
			}
			return total;
		}

		internal void streamBlobEXTDTA(DB2Parameter lobparm, bool lastExtdta)
		{
			// Sends a Blob parameter held as a Stream in EXTDTA segments. Full chunks go out as
			// continued segments until a read comes back short, and the remaining bytes close the
			// object.
			int ddmlen_pos = 0;
			int pkt_pos = 0;
			int ddmlen = 0;
			int totalLen = 0;
			bool firstExtdta = true;
			short flagByte =(short)DRDAConstants.DSS_DEFAULT;
			bool sendExtPtrLiteral = false;
			byte [] ba = new byte[DRDAConstants.EXTDTA_MAX_WRITE_LENGTH];

			// DSS_EXDDI is added only for an auto-commit connection outside a global transaction,
			// with chainCommit set, and for a statement that is not a stored procedure.
			if((connImpl.AutoCommit)  &&
			   (!connImpl.inGlobalTransaction) &&
			   (chainCommit) &&
			   (!isStoredProcedure))
			{
				flagByte = (short)((byte)flagByte|(byte)DRDAConstants.DSS_EXDDI);
			}
			// Any object but the last is also chained, so the server expects another DSS after
			// this one.
			if(!lastExtdta)
			{
				flagByte = (short)((byte)flagByte| 
					(byte)DRDAConstants.DSS_CHAINED |
					(byte)DRDAConstants.DSS_EXDDI );
			}
            
			ddmlen_pos  = writer.writePacketHeader(DRDAConstants.DSS_OBJDSS, flagByte);
			// SQLAM 7 or higher adds a one-byte indicator after the object header, so the first
			// chunk carries one data byte less.
			if (connImpl.Communication.SQLAMLevel >= 7)
				sendExtPtrLiteral = true;
			ddmlen = DRDAConstants.EXTDTA_MAX_CHARS_WRITE_LENGTH;
			if (sendExtPtrLiteral)
				ddmlen--;
			pkt_pos = writer.Position;
			// pkt_pos marks the 2-byte object length field written here; the Blob path leaves it
			// as written.
			writer.writeUInt16(0x8004);
			writer.writeInt16(DRDAConstants.FDODTA_OBJ);
			// writeEXTDTA routes here only when Value is a Stream and the type is Blob, so this
			// cast holds for calls made through it.
			Stream lobStream = (Stream)lobparm.Value;
			int readLen = readFully(lobStream, ba, ddmlen);
			// A chunk that exactly fills ddmlen means more data may follow, so it is sent as a
			// continued segment; the loop ends on the first short read, including a zero-byte one
			// at end of stream.
			while(readLen == ddmlen)
			{
				// For the first full chunk, the header's length slot is overwritten with
				// DSS_NOPAYLOADCONT_CONST, and the indicator byte is written after the object
				// header.
				if (firstExtdta)
				{
					int pos = writer.Position;
					writer.Position = ddmlen_pos;
					writer.writeUInt16(DRDAConstants.DSS_NOPAYLOADCONT_CONST);
					writer.Position = pos;
					if (sendExtPtrLiteral)
						writer.writeInt8(0);
				}
				else
					writer.writeUInt16(DRDAConstants.DSS_NOPAYLOADCONT_CONST);
				writer.writeBytes(ba, 0, readLen);
				writer.send(false);
				// Continuation segments give 2 bytes to their leading length field, so each later
				// chunk is 2 bytes shorter than EXTDTA_MAX_WRITE_LENGTH.
				ddmlen = DRDAConstants.EXTDTA_MAX_WRITE_LENGTH - 2;//2 used up q-bytes
				firstExtdta = false;   
				readLen = readFully(lobStream, ba, ddmlen);
			}// while 
			// Nothing was sent yet, so the object fits in one segment. The indicator byte is
			// written and the DSS length is patched to data plus header and overhead, plus 1 for
			// the indicator; a 10-byte stream at SQLAM 7 gives 10 + DSS_HDR_ONLY +
			// OBJDSSMGR_OVERHEAD + 1.
			if (firstExtdta)
			{
				if (sendExtPtrLiteral)
					writer.writeInt8(0);
				int curpos = writer.Position;
				writer.Position = ddmlen_pos;
				if(sendExtPtrLiteral)
					writer.writeUInt16((ushort)(readLen + DRDAConstants.DSS_HDR_ONLY +
						DRDAConstants.OBJDSSMGR_OVERHEAD + 1)); 
				else
					writer.writeUInt16((ushort)(readLen + DRDAConstants.DSS_HDR_ONLY + 
						DRDAConstants.OBJDSSMGR_OVERHEAD)); 
				writer.Position = curpos;
			}
			else
				writer.writeUInt16((ushort)(readLen + DRDAConstants.DELETE_OBJ_LEN)); 
			writer.writeBytes(ba, 0, readLen);
		} 
		/////////////////////////////////////////////////////////////////////////        
		internal void streamClobEXTDTA(DB2Parameter lobparm, 
			bool lastExtdta) 
		{
			// Text counterpart of streamBlobEXTDTA: characters are read from a TextReader and each
			// chunk is encoded with ClientEncoding before it is written.
			int ddmlen_pos = 0;
			int pkt_pos = 0;
			int ddmlen = 0;
			int totalLen = 0;
			bool firstExtdta = true;
			short flagByte =(short)DRDAConstants.DSS_DEFAULT;
			bool sendExtPtrLiteral = false;
			byte [] ba;
			char [] ca = new char[DRDAConstants.EXTDTA_MAX_WRITE_LENGTH];
			if((connImpl.AutoCommit)  &&
			   (!connImpl.inGlobalTransaction) &&
			   (chainCommit) &&
			   (!isStoredProcedure))
			{
				flagByte = (short)((byte)flagByte|(byte)DRDAConstants.DSS_EXDDI);
			}
			if(!lastExtdta)
			{
				flagByte = (short)((byte)flagByte| 
					(byte)DRDAConstants.DSS_CHAINED |
					(byte)DRDAConstants.DSS_EXDDI );
			}

			ddmlen_pos  = writer.writePacketHeader(DRDAConstants.DSS_OBJDSS, flagByte);
			if (connImpl.Communication.SQLAMLevel >= 7)
				sendExtPtrLiteral = true;
			ddmlen = DRDAConstants.EXTDTA_MAX_CHARS_WRITE_LENGTH;
			if (sendExtPtrLiteral)
				ddmlen--;
			pkt_pos = writer.Position;
			writer.writeUInt16(0x8004);
			writer.writeInt16(DRDAConstants.FDODTA_OBJ);
			// writeEXTDTA routes here only for a TextReader value whose type is Clob.
			TextReader lobStream = (TextReader)lobparm.Value;
			// The chunk size counts characters, while the lengths written below use ba.Length, the
			// encoded byte count of the chunk.
			int readLen = lobStream.Read(ca, 0, ddmlen);
			if (readLen > 0)
				ba = connImpl.Communication.ClientEncoding.GetBytes(ca, 0, readLen);
			else
				ba = new byte[0];
			// Continues while the reader fills the whole character buffer; a shorter read ends the
			// loop and becomes the final segment.
			while(readLen == ddmlen)
			{
				if (firstExtdta)
				{
					int curPos = writer.Position;
					writer.Position = ddmlen_pos;
					writer.writeUInt16(DRDAConstants.DSS_NOPAYLOADCONT_CONST);
					writer.Position = curPos;
					if (sendExtPtrLiteral)
						writer.writeInt8(0);
				}
				else
					writer.writeUInt16(DRDAConstants.DSS_NOPAYLOADCONT_CONST);
				writer.writeBytes(ba);
				writer.send(false);
				// Each later chunk reads 2 fewer characters because continuation segments reserve
				// 2 bytes for their length field.
				ddmlen = DRDAConstants.EXTDTA_MAX_WRITE_LENGTH - 2;//2 used up q-bytes
				firstExtdta = false;   
				readLen = lobStream.Read(ca, 0, ddmlen);
				if (readLen > 0)
					ba = connImpl.Communication.ClientEncoding.GetBytes(ca, 0, readLen);
				else
					ba = new byte[0];
			}// while 
			// Single-segment case: the header length is patched from the encoded byte count, plus
			// 1 when the indicator byte is present.
			if (firstExtdta)
			{
				if (sendExtPtrLiteral)
					writer.writeInt8(0);
				int curpos = writer.Position;
				writer.Position = ddmlen_pos;
				if(sendExtPtrLiteral)
					writer.writeUInt16((ushort)(ba.Length + DRDAConstants.DSS_HDR_ONLY +
						DRDAConstants.OBJDSSMGR_OVERHEAD + 1)); 
				else
					writer.writeUInt16((ushort)(ba.Length + DRDAConstants.DSS_HDR_ONLY + 
						DRDAConstants.OBJDSSMGR_OVERHEAD)); 
				writer.Position = curpos;
			}
			else
				writer.writeUInt16((ushort)(ba.Length + DRDAConstants.DELETE_OBJ_LEN)); 
			writer.writeBytes(ba);
		}

		internal void streamDbClobEXTDTA(DB2Parameter lobparm, 
			bool lastExtdta) 
		{
		}
		/////////////////////////////////////////////////////////////////////////        
		internal void writeEXTDTA(DB2Parameter lobparm, 
			bool lastExtdta) 
		{
			// Sends one LOB parameter as an EXTDTA object. Reader and Stream values are handed to
			// the streaming writers; any other value is first turned into a byte array and then
			// cut into segments here.
			int ddmlen_pos = 0;
			int pkt_pos = 0;
			int ddmlen = 0;
			int totalLen = 0;
			bool firstExtdta = true;
			short flagByte =(short)DRDAConstants.DSS_DEFAULT;
			bool sendExtPtrLiteral = false;
			byte [] ba;
			// The three checks pair the value's runtime type with the declared type, so a
			// TextReader with a Blob type, for example, is not routed to a streaming writer.
			if ((lobparm.Value is System.IO.TextReader) && 
				(lobparm.DB2DbType == DB2DbType.Clob))
			{
				// given a reader streamClob
				this.streamClobEXTDTA(lobparm, lastExtdta);
				return;
			}
			if ((lobparm.Value is System.IO.TextReader) &&
				(lobparm.DB2DbType == DB2DbType.DbClob))
			{
				// given a reader streamDBClob

				this.streamDbClobEXTDTA(lobparm, lastExtdta);
				return;
			}
			if ((lobparm.Value is System.IO.Stream) && 
				(lobparm.DB2DbType == DB2DbType.Blob))
			{
				// given a stream streamBlob
				this.streamBlobEXTDTA(lobparm, lastExtdta);
				return;
			}
			if((connImpl.AutoCommit)  &&
			   (!connImpl.inGlobalTransaction) &&
			   (chainCommit) &&
			   (!isStoredProcedure))
			{
				flagByte = (short)((byte)flagByte|(byte)DRDAConstants.DSS_EXDDI);
			}
			if(!lastExtdta)
			{
				flagByte = (short)((byte)flagByte| 
					(byte)DRDAConstants.DSS_CHAINED |
					(byte)DRDAConstants.DSS_EXDDI );
			}

			ddmlen_pos  = writer.writePacketHeader(DRDAConstants.DSS_OBJDSS, flagByte);
			// A null or DBNull value becomes zero bytes; the indicator written further down is
			// then 0xFF.
			if (lobparm.Value == null || lobparm.Value == DBNull.Value)
				ba = new byte[0];
			else
			{
				// Blob expects a byte array, Clob is encoded with ClientEncoding and DbClob with
				// ClientDBCSEncoding; any other type is sent as its ToString text in
				// ClientEncoding.
				if (lobparm.DB2DbType ==DB2DbType.Blob)
					ba = (byte[])lobparm.Value;
				else 
					if (lobparm.DB2DbType == DB2DbType.Clob)
					ba = connImpl.Communication.ClientEncoding.GetBytes((String) lobparm.Value);
				else 
					if (lobparm.DB2DbType == DB2DbType.DbClob)
					ba = connImpl.Communication.ClientDBCSEncoding.GetBytes((String) lobparm.Value);
				else
					ba = connImpl.Communication.ClientEncoding.GetBytes(lobparm.Value.ToString());
			}

			totalLen = ba.Length;

			if (connImpl.Communication.SQLAMLevel >= 7)
				sendExtPtrLiteral = true;
			// The first segment holds 14 bytes less than EXTDTA_MAX_WRITE_LENGTH, and one more is
			// taken when the indicator byte is sent.
			ddmlen = DRDAConstants.EXTDTA_MAX_WRITE_LENGTH - 14;
			if (sendExtPtrLiteral)
				ddmlen--;
			// pkt_pos is kept so that a single-segment object can have its 2-byte object length
			// patched later.
			pkt_pos = writer.Position;
			writer.writeUInt16(0x8008);
			writer.writeInt16(DRDAConstants.FDODTA_OBJ);
			int start = 0;
			// Loops while more than one chunk's worth remains; start counts the bytes already
			// written from ba.
			while(totalLen - start > ddmlen)
			{
				if (firstExtdta)
				{
					int pos = writer.Position;
					writer.Position = ddmlen_pos;
					writer.writeUInt16(DRDAConstants.DSS_NOPAYLOADCONT_CONST);
					writer.Position = pos;
					// The first of several segments carries a 4-byte length ahead of the data: the
					// byte count, halved for DbClob, and with SQLAM 7 or higher plus 1, followed
					// by the null indicator. For example, a 40000-byte DbClob at SQLAM 7 writes
					// 20001.
					if (sendExtPtrLiteral)
					{
						if (lobparm.DB2DbType ==DB2DbType.DbClob)
							writer.writeInt32((totalLen / 2) + 1); 
						else
							writer.writeInt32(totalLen + 1); 
						if (lobparm.Value == null || lobparm.Value == DBNull.Value)	
							writer.writeInt8(0xFF);
						else
							writer.writeInt8(0);
					}
					else 
					{
						if (lobparm.DB2DbType ==DB2DbType.DbClob)
							writer.writeInt32(totalLen / 2); 
						else
							writer.writeInt32(totalLen); 
					}
				}
				else 
					writer.writeUInt16(DRDAConstants.DSS_NOPAYLOADCONT_CONST);
				// writeBytes returns the count it wrote, and that count advances start.
				start += writer.writeBytes(ba, start, ddmlen);
				writer.send(false);
				ddmlen = DRDAConstants.EXTDTA_MAX_WRITE_LENGTH - 2;//2 used up q-bytes
				firstExtdta = false;
			}// while 
			// totalLen now holds only the bytes still unsent, which the last segment carries.
			totalLen = totalLen - start;
			// The whole value fits in the first segment. Both the DSS length at ddmlen_pos and the
			// object length at pkt_pos are patched; for 100 bytes at SQLAM 7 they become 100 +
			// DSS_HDR_ONLY + OBJDSSMGR_OVERHEAD + 1 and 100 + DSS_HDR_ONLY + 1.
			if (firstExtdta)
			{
				if (sendExtPtrLiteral)
				{
					if (lobparm.Value == null || lobparm.Value == DBNull.Value)	
						writer.writeInt8(0xFF);
					else
						writer.writeInt8(0);
				}
				int curpos = writer.Position;
				writer.Position = ddmlen_pos;
				if(sendExtPtrLiteral)
				{
					writer.writeUInt16((ushort)(totalLen + DRDAConstants.DSS_HDR_ONLY +
						DRDAConstants.OBJDSSMGR_OVERHEAD + 1)); 
					writer.Position = pkt_pos;
					writer.writeUInt16((ushort)(totalLen + DRDAConstants.DSS_HDR_ONLY + 1)); 
				}
				else
				{
					writer.writeUInt16((ushort)(totalLen + DRDAConstants.DSS_HDR_ONLY + 
						DRDAConstants.OBJDSSMGR_OVERHEAD)); 
					writer.Position = pkt_pos;
					writer.writeUInt16((ushort)(totalLen + DRDAConstants.DSS_HDR_ONLY)); 
				}
				writer.Position = curpos;
			}
			else
				writer.writeUInt16((ushort)(totalLen + DRDAConstants.DELETE_OBJ_LEN)); 
			start += writer.writeBytes(ba, start, totalLen);
		}
		/////////////////////////////////////////////////////////////////////////
		internal void writeFDODSC(bool isStoredProcedure) {

			// An arrayIndex of -1 makes each parameter's own Value the current value, not an
			// element of an array-bound value.
			this.writeFDODSC(isStoredProcedure,-1);
		}
		/////////////////////////////////////////////////////////////////////////
		internal void writeFDODSC(bool isStoredProcedure,
						   int arrayIndex) {

			// Writes one FDOCA descriptor per parameter, skipping the return value, and prepares
			// each parameter for writeFDODTA. Values are converted, truncated or padded into
			// m_arrayCurrentValue, DB2DbType and DbType may be changed, LOB indexes are recorded,
			// and the type, length and scale sent are kept in m_drdaParam.
			int numSQLVARs = Parameters.Count;
			int idOfReturnParamIndex = Parameters.IndexOfRetVal();
			int fdodsccnt = 0;
			int fdodsclenPos = 0;
			bool isIn = false;
			Encoding orgEnc = writer.Encoding;
			bool orgEncodeInBigEndian =
				writer.encodeInBigEndian;
			// Descriptors are written big-endian in EBCDIC; the caller's settings are restored at
			// the end.
			writer.encodeInBigEndian = true;
			writer.Encoding = comm.EbcdicEncoding;
			fdodsclenPos = writer.writeFDOTripletsStart();
			writer.writeInt8(DRDAConstants.FDODSC_CONSTANT);
			writer.writeInt8(0xD0);
			for (int i = 0; i < numSQLVARs; i++) 
			{
				if(i == idOfReturnParamIndex)
					continue;
				// After 84 descriptors the current triplet's length is patched and a continuation
				// triplet (FDODSCECT) is opened; for example, 100 parameters give one triplet of
				// 84 and one of 16.
				if (fdodsccnt == 84) {
					writer.writeFDOTripletsLength(fdodsclenPos);
					fdodsccnt = 0;
					fdodsclenPos = writer.writeFDOTripletsStart();
					writer.writeInt8(DRDAConstants.FDODSCECT_CONSTANT);
					writer.writeInt8(DRDAConstants.FDODSCECT_COUNT);
				}

				isIn = false;
				DB2Parameter parm = (DB2Parameter)Parameters[i];
				// isIn is set for InputOutput and Output directions; a null value in one of these
				// directions still gets a real descriptor length rather than the default.
				if(parm.Direction == 
					ParameterDirection.InputOutput ||
					parm.Direction == ParameterDirection.Output)
					isIn = true;
				// With array binding, the element at arrayIndex becomes the current value, and an
				// ArrayBindStatus of Null makes it DBNull.
				if(arrayIndex < 0)
					parm.m_arrayCurrentValue = parm.Value;
				else
				{
					if(parm.ArrayBindStatus != null &&
						parm.ArrayBindStatus[arrayIndex] == DB2ParameterStatus.Null) 
						parm.m_arrayCurrentValue = DBNull.Value;
					else
						parm.m_arrayCurrentValue = ((Array)parm.Value).GetValue(arrayIndex);
				}
				// Created on first use with placeholder values; the fdoca fields are overwritten
				// at the end of each pass through this loop.
				if (parm.m_drdaParam == null)
					parm.m_drdaParam = new DRDAParameter(parm,0,-1,0,
						false,null);

				int drdaLength = -1;
				int drdaScale = -1;
				int drdaType = 0;
				bool byteType = false;
				int scale = 0;
				// A negative Scale is treated as 0.
				if(parm.Scale < 0)
					scale = 0;
				else
					scale = parm.Scale;
				// Old UDB servers get a Clob parameter described as VarChar; the parameter's
				// DB2DbType itself is changed, so this lasts past the call.
				if(this.comm.ServerIsOldUDB) {
					if(parm != null && parm.DB2DbType == DB2DbType.Clob)
						parm.DB2DbType = DB2DbType.VarChar;
				}
				if (parm != null) 
				{
					switch (parm.DB2DbType) 
					{
                        case DB2DbType.Char:
                        case DB2DbType.VarChar:
                        case DB2DbType.LongVarChar:
							long dataMemory = 0;
							bool nullItem = false;
							if (parm.m_arrayCurrentValue != null
								&& parm.m_arrayCurrentValue != DBNull.Value) 
							{
								// Non-string values are replaced by their ToString text, then cut
								// to Size characters when 0 < Size < length.
								Type valueType = parm.m_arrayCurrentValue.GetType();
								if (valueType != typeof(string))
									parm.m_arrayCurrentValue =
										parm.m_arrayCurrentValue.ToString();
								if (parm.Size > 0 &&parm.Size < ((String)parm.m_arrayCurrentValue).Length) 
										parm.m_arrayCurrentValue = ((String)parm.m_arrayCurrentValue).Substring(0, parm.Size);
								// An empty Char becomes blanks of length Size, or a single blank
								// when Size is 0; for example, Size 5 turns "" into five spaces.
								if (parm.DB2DbType == DB2DbType.Char
                                    && parm.Size >= 0
									&& ((String)parm.m_arrayCurrentValue).Length == 0)
								{
									int blankLen = 1;
									if (parm.Size > 0)
										blankLen = parm.Size;
									parm.m_arrayCurrentValue = 
										new String(' ', blankLen);
								}
								// The descriptor length is the byte count in ClientEncoding, not
								// the character count, so multibyte characters make it larger than
								// the string length.
								dataMemory = comm.ClientEncoding.GetByteCount((String) parm.m_arrayCurrentValue);
								parm.DbType = DbType.String;
							}
							else
								if (!isIn)
								nullItem = true;

							// AdjustTypeIfNeeded may change the type based on the byte length and
							// the server type; the descriptor is then built from the adjusted
							// type.
							parm.DB2DbType = DRDAUtil.AdjustTypeIfNeeded(
								parm.DB2DbType, 
								(int)dataMemory,
								comm.ServerType);
							if(isStoredProcedure) 
							{
								// For stored procedures, an InputOutput or Output parameter with
								// zero bytes is also described with the type's default length.
								if(isIn && dataMemory == 0)
									nullItem = true;
							}
							drdaType = (int)DRDAUtil.DB2DbType2DrdaType(parm.DB2DbType,
								true);
							if (nullItem)
								drdaLength = DRDAUtil.DB2DbTypeDefaultLength(parm.DB2DbType, 
									comm.ServerType);
							else
								drdaLength = (int) dataMemory;
							byteType = true;
							break;
                        case DB2DbType.Clob:
                        case DB2DbType.DbClob:
                            dataMemory = 0;
                            bool nullItem4Clob = false;
                            // A TextReader value is kept as is, and a string is cut to Size; the
                            // descriptor length is the fixed value 32772 whatever the value's
                            // size, and writeFDODTA sends only a length for it.
                            if (parm.m_arrayCurrentValue != null
                                && parm.m_arrayCurrentValue != DBNull.Value)
                            {
                                Type valueType = parm.m_arrayCurrentValue.GetType();
                                if ((valueType != typeof(string)) &&
                                    !(parm.m_arrayCurrentValue is TextReader))
                                    parm.m_arrayCurrentValue =
                                        parm.m_arrayCurrentValue.ToString();
                                //chop of the data we don't want
                                if (parm.m_arrayCurrentValue is string &&
                                    parm.Size > 0 && parm.Size < ((String)parm.m_arrayCurrentValue).Length)
                                    parm.m_arrayCurrentValue = ((String)parm.m_arrayCurrentValue).Substring(0, parm.Size);
                                //keep track of columns we need to UPDATE for lobs
                                lobColumns[lobInsertPos++] = i;
                                parm.DbType = DbType.String;
                                dataMemory = 32772;
                                nullItem4Clob = false;
                            } else if (!isIn) 
                                nullItem4Clob = true;

                            if (isStoredProcedure) 
                            {
                                if (isIn && dataMemory == 0)
                                    nullItem4Clob = true;
                            }
                            drdaType = (int)DRDAUtil.DB2DbType2DrdaType(parm.DB2DbType,
                                true);
                            if (nullItem4Clob)
                                drdaLength = DRDAUtil.DB2DbTypeDefaultLength(parm.DB2DbType,
                                                                             comm.ServerType);
                            else
                                drdaLength = (int) dataMemory;

                            // With a locator parameter present, its fdoca type and length replace
                            // the computed ones, and the parameter turns into Binary, so
                            // writeFDODTA takes its Binary branch for it.
                            if (lobLocParam != null) 
                            {
                                drdaType = lobLocParam.fdocaType;
                                drdaLength = lobLocParam.fdocaLen;
                                parm.DB2DbType = DB2DbType.Binary;
                                parm.DbType = DbType.Binary;
                            } 
                            byteType = true;
                            break;
                        case DB2DbType.Binary:
                        case DB2DbType.VarBinary:
                        case DB2DbType.LongVarBinary:
                            dataMemory = 0;
                            bool nullItem1 = false;
                            if (parm.m_arrayCurrentValue != null
                                && parm.m_arrayCurrentValue != DBNull.Value) 
                            {
                                Type valueType = parm.m_arrayCurrentValue.GetType();
                                if (valueType != typeof(byte[]))
                                    parm.m_arrayCurrentValue = (byte[])parm.m_arrayCurrentValue;
                                //chop of the data we don't want
                                if (parm.Size > 0 && parm.Size < ((byte[])parm.m_arrayCurrentValue).Length) 
                                {
                                    byte[] tempVal = new Byte[(int)parm.Size];
                                    System.Array.Copy((byte[])parm.m_arrayCurrentValue, 0, tempVal, 0, (int)parm.Size);
                                    parm.m_arrayCurrentValue = tempVal;
                                }
                                //pass back real length
                                dataMemory = ((byte[])parm.m_arrayCurrentValue).Length;
                                parm.DbType = DbType.Binary;
                            }
                            // A null value leaves dataMemory at 0, so outside stored procedures
                            // the descriptor length sent is 0.
                            parm.DB2DbType = DRDAUtil.AdjustTypeIfNeeded(
                                parm.DB2DbType, 
                                (int)dataMemory, 
                                comm.ServerType);
                            if (isStoredProcedure) 
                            {
                                if (isIn && dataMemory == 0)
                                    nullItem1 = true;
                            }
                            drdaType = (int)DRDAUtil.DB2DbType2DrdaType(parm.DB2DbType,
                                true);
                            if (nullItem1)
                                drdaLength = DRDAUtil.DB2DbTypeDefaultLength(
                                    parm.DB2DbType, comm.ServerType);
                            else
                                drdaLength = (int) dataMemory;
						
                            if (lobLocParam != null) 
                            {
                                drdaType = lobLocParam.fdocaType;
                                drdaLength = lobLocParam.fdocaLen;
                                parm.DB2DbType = DB2DbType.Binary;
                                parm.DbType = DbType.Binary;
                            } 
                            byteType = true;
                            break;
                        case DB2DbType.Blob:
                            dataMemory = 0;
                            bool nullItem2 = false;
                            // Same scheme as the Clob case: a Stream is kept as is, a byte array
                            // is cut to Size, the index is recorded and the descriptor length is
                            // fixed at 32772.
                            if (parm.m_arrayCurrentValue != null
                                && parm.m_arrayCurrentValue != DBNull.Value) 
                            {
                                Type valueType = parm.m_arrayCurrentValue.GetType();
                                if ((valueType != typeof(byte[])) &&
                                    !(parm.m_arrayCurrentValue is Stream))
                                    parm.m_arrayCurrentValue = (byte[])parm.m_arrayCurrentValue;
                                //chop of the data we don't want
                                if (parm.m_arrayCurrentValue is byte[] && 
                                    parm.Size > 0 && parm.Size < ((byte[])parm.m_arrayCurrentValue).Length) 
                                {
                                    byte[] tempVal = new Byte[(int)parm.Size];
                                    System.Array.Copy((byte[])parm.m_arrayCurrentValue, 0, tempVal, 0, (int)parm.Size);
                                    parm.m_arrayCurrentValue = tempVal;
                                }
                                //keep track of columns we need to UPDATE for lobs
                                lobColumns[lobInsertPos++] = i;
                                parm.DbType = DbType.Binary;
                                dataMemory = 32772;
                                nullItem2 = false;
                            } 
                            else if (!isIn) 
                                nullItem2 = true;

                            if (isStoredProcedure) 
                            {
                                if (isIn && dataMemory == 0)
                                    nullItem2 = true;
                            }
                            drdaType = (int)DRDAUtil.DB2DbType2DrdaType(parm.DB2DbType,
                                true);
                            if (nullItem2)
                                drdaLength = DRDAUtil.DB2DbTypeDefaultLength(parm.DB2DbType,
                                                                             comm.ServerType);
                            else
                                drdaLength = (int) dataMemory;

                            if (lobLocParam != null) 
                            {
                                drdaType = lobLocParam.fdocaType;
                                drdaLength = lobLocParam.fdocaLen;
                                parm.DB2DbType = DB2DbType.Binary;
                                parm.DbType = DbType.Binary;
                            } 
                            byteType = true;
                            break;
						
                        case DB2DbType.Decimal:
                            parm.DbType = DbType.Decimal;
                            drdaType = (int)DRDAUtil.DB2DbType2DrdaType(parm.DB2DbType,
                                true);
                            // A null Decimal in an InputOutput or Output parameter is described
                            // with its declared Precision and Scale; any other null gets 0 and 0,
                            // which also bypasses the default-length step below.
                            if (parm.m_arrayCurrentValue == null
                                || parm.m_arrayCurrentValue == DBNull.Value) 
                            {
                                if (isIn) 
                                {
                                    scale = parm.Scale;
                                    drdaLength = parm.Precision;
                                } 
                                else 
                                {
                                    scale = 0;
                                    drdaLength = 0;
                                }
                            } 
                            else 
                            {
                                // With no declared precision, precision and scale are counted from
                                // the value's text. For example, -123.45 has 7 characters;
                                // removing the '-' and the separator leaves precision 5, and the 2
                                // digits after the separator give scale 2.
                                if (parm.Precision == 0) 
                                {
                                    Type valueType = parm.m_arrayCurrentValue.GetType();
                                    Decimal logicalValue = 0;
                                    if (valueType
                                        != typeof(System.Decimal)) 
                                        logicalValue = Convert.ToDecimal(parm.m_arrayCurrentValue);
                                    else
                                        logicalValue = (Decimal) parm.m_arrayCurrentValue;

                                    StringBuilder numstr = new StringBuilder(logicalValue.ToString());
                                    bool decPointFound = false;
                                    drdaLength = 0;
                                    scale = 0;
                                    for (int j = 0; j < numstr.Length; j++) 
                                    {
                                        drdaLength++;
                                        if ((numstr[j]) == decpoint[0]) 
                                        {
                                            decPointFound = true;
                                            drdaLength--;
                                        } 
                                        else if ((numstr[j]) == '-') 
                                        {
                                            drdaLength--;
                                        } 
                                        else if (decPointFound) {
                                            scale++;
                                        }
                                    }
                                } 
                                else 
                                {
                                    // A declared Precision is used with the declared Scale as is.
                                    drdaLength = parm.Precision;
                                    scale = parm.Scale;
                                }
                            }
                            break;
                        // These types leave drdaLength at -1 and pick up the default length below;
                        // Real, Double and BigInt also force scale to 0.
                        case DB2DbType.Real:
                            scale = 0;
                            break;
                        case DB2DbType.Double:
                            scale = 0;
                            break;
                        case DB2DbType.BigInt:
                            scale = 0;
                            break;
                        case DB2DbType.Date:
                            break;
                        case DB2DbType.Time:
                            break;
                        case DB2DbType.SmallInt:
                            break;
                        case DB2DbType.Timestamp:
                            break;
					}
				}
				// Reached by every parameter still at -1, including Integer and all types the
				// switch does not name.
				if (drdaLength == -1) 
				{
					// only for unknown types 
					drdaType = (int)DRDAUtil.DB2DbType2DrdaType(parm.DB2DbType, true);
					drdaLength = DRDAUtil.DB2DbTypeDefaultLength(parm.DB2DbType,
						comm.ServerType);
				}			
				writer.writeInt8(drdaType);			
				// Variable-width types write a 16-bit length, Decimal writes precision then scale
				// as single bytes, and every other type writes scale then length as single bytes.
				if (byteType) 
				{
					writer.writeInt16(drdaLength);
				}
				else if (parm.DB2DbType == DB2DbType.Decimal) 
				{
					writer.writeInt8(drdaLength);
					writer.writeInt8(scale);
				}
				else 
				{
					writer.writeInt8(scale);
					writer.writeInt8(drdaLength);
				}				
				// writeFDODTA reads these saved values; the Decimal branch uses them to size the
				// packed value it writes.
				parm.m_drdaParam.fdocaLen = drdaLength;
				parm.m_drdaParam.fdocaScale = scale;
				parm.m_drdaParam.fdocaType = drdaType;
				fdodsccnt++;
			}
			// The count is zero here only when every parameter was skipped or there were none.
			if (fdodsccnt > 0)
				writer.writeFDOTripletsLength(fdodsclenPos);
			// Fixed trailer bytes follow the descriptor triplets.
			writer.writeInt8(DRDAConstants.FDOCA_GDSALELN_CONSTANT);
			writer.writeInt8(DRDAConstants.FDOCA_GDSALELN_RESERV2);
			writer.writeInt8(DRDAConstants.GDSALELN_CONST);
			writer.writeInt8(0xD0);
			writer.writeInt8(0);
			writer.writeInt8(1);
			writer.Encoding = orgEnc;
			writer.encodeInBigEndian =
				orgEncodeInBigEndian;
		}

		/////////////////////////////////////////////////////////////////////////
		internal void writeFDODTA()
		{
			// Writes the data row matching the descriptors from writeFDODSC, in the same parameter
			// order and with the same return-value skip. Byte order and encoding switch to the
			// client's while writing, and the finally block restores them even on failure.
			int numSQLVARs = Parameters.Count;
			int idOfReturnParamIndex = Parameters.IndexOfRetVal();
			bool orgEncodeInBigEndian = 
				writer.encodeInBigEndian;
			writer.encodeInBigEndian = false;
			Encoding orgEnc = writer.Encoding;
			writer.Encoding = comm.ClientEncoding;
			try 
			{
				// Leading zero byte in front of the parameter values.
				writer.writeInt8(0);
				for (int i = 0; i < numSQLVARs; i++) 
				{
					if(i == idOfReturnParamIndex)
						continue;
					DB2Parameter parm = (DB2Parameter)Parameters[i];
					if (parm != null) 
					{
						// A null value writes only the 255 indicator byte and no data.
						if (parm.m_arrayCurrentValue == DBNull.Value
							||parm.m_arrayCurrentValue == null) 
						{
							writer.writeInt8(255);
						} 
						else 
						{
							// With a locator parameter, the indicator byte is written only when
							// its fdoca type is odd, the form that carries nullability.
							if(lobLocParam != null)
							{
								if (lobLocParam.fdocaType%2 != 0)
									writer.writeInt8(0); 
							}
							else
								writer.writeInt8(0);
							switch (parm.DB2DbType) 
							{
								case DB2DbType.Blob:
									// Without a locator, the row carries only a 4-byte big-endian
									// length: -1 for a Stream, or the array length; the body goes
									// out later through writeEXTDTA.
									if(lobLocParam == null)
									{
										writer.encodeInBigEndian = true;
										if(parm.m_arrayCurrentValue is Stream)
											writer.writeInt32(-1);
										else
											writer.writeInt32(((byte[])parm.m_arrayCurrentValue).Length);
										writer.encodeInBigEndian = false;
									}
									else
									{
										writer.writeInt32((int)parm.coerceValue(typeof(int)));
									}
									break;
								case DB2DbType.Clob:
								case DB2DbType.DbClob:
									if(lobLocParam == null)
									{
										writer.encodeInBigEndian = true;
										// A TextReader gives -1; a string gives its byte count in
										// ClientEncoding, the same encoding streamClobEXTDTA and
										// writeEXTDTA use for Clob.
										if(parm.m_arrayCurrentValue is TextReader)
											writer.writeInt32(-1);
										else
											writer.writeInt32(this.comm.ClientEncoding.GetByteCount((String)parm.m_arrayCurrentValue));
										writer.encodeInBigEndian = false;
									}
									else
									{
										writer.writeInt32((int)parm.coerceValue(typeof(int)));
									}
									break;
								case DB2DbType.SmallInt:
									writer.writeInt16((short)parm.coerceValue(typeof(Int16)));
									break;
								case DB2DbType.Integer:
									writer.writeInt32((int)parm.coerceValue(typeof(Int32)));
									break;
								case DB2DbType.BigInt:
									// With EnableRealBigint off, a BigInt value is sent as an IEEE
									// 64-bit double.
									if(this.comm.EnableRealBigint)
										writer.writeInt64((long)parm.coerceValue(typeof(Int64)));
									else
										writer.writeIEEE64BitDouble((double)parm.coerceValue(typeof(Double)));
									break;
								case DB2DbType.Double:
									writer.writeIEEE64BitDouble((double)parm.coerceValue(typeof(Double)));
									break;
								case DB2DbType.Real:
									writer.writeIEEE32BitFloat((Single)parm.coerceValue(typeof(Single)));
									break;
								case DB2DbType.Decimal:
									// Uses the precision and scale saved by writeFDODSC, so the
									// packed bytes match the width announced in the descriptor.
									writer.writeFixedDecimal((decimal)parm.coerceValue(typeof(decimal)), parm.m_drdaParam.fdocaLen, parm.m_drdaParam.fdocaScale);
									break;
								case DB2DbType.Date:
                                    String s = ((DateTime)parm.coerceValue(typeof(DateTime))).ToString("yyyy-MM-dd");
									writer.writeString(s);
									break;
								case DB2DbType.Time:
									// TimeSpan.ToString gives an 8-character hh:mm:ss only for
									// values under a day with no fraction. Otherwise the 8
									// characters starting two before the first colon are parsed
									// again; for example, "1.02:03:04" becomes "02:03:04" and
									// "12:30:15.5000000" becomes "12:30:15".
									String s1 = ((System.TimeSpan)parm.coerceValue(typeof(System.TimeSpan))).ToString();
									if (s1.Length != 8)
									{
										System.TimeSpan ts = TimeSpan.Parse(s1.Substring(s1.IndexOf(":")-2,8));
										s1 = ts.ToString();
									}
									writer.writeString(s1);
									break;
								case DB2DbType.Timestamp:
									// DB2 timestamp text form, with dashes and dots as separators
									// and six fraction digits.
									String s2 = ((DateTime)parm.coerceValue(typeof(DateTime))).ToString("yyyy-MM-dd-HH.mm.ss.ffffff");
									writer.writeString(s2);
									break;
								case DB2DbType.Char:
									// Char is written without a length prefix; writeFDODSC already
									// truncated or padded it.
									writer.writeString((String)parm.m_arrayCurrentValue);
									break;
								case DB2DbType.LongVarChar:
								case DB2DbType.VarChar:
									writer.encodeInBigEndian = true;
									// VarChar and LongVarChar carry a 16-bit big-endian length
									// prefix.
									writer.writeStringWithLength16((String)parm.m_arrayCurrentValue);
									writer.encodeInBigEndian = false;
									break;
								case DB2DbType.Binary:
									writer.writeBytes((byte[])parm.m_arrayCurrentValue);
									break;
								case DB2DbType.LongVarBinary:
								case DB2DbType.VarBinary:
									// Variable binary likewise gets a 16-bit big-endian byte count
									// before the bytes.
									writer.encodeInBigEndian = true;
									writer.writeInt16(((byte[])parm.m_arrayCurrentValue).Length);
									writer.writeBytes((byte[])parm.m_arrayCurrentValue);
									writer.encodeInBigEndian = false;
									break;
							}
						}
					}
				}
			}
			finally 
			{
				writer.Encoding = orgEnc;
				writer.encodeInBigEndian = 
					orgEncodeInBigEndian;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		internal override bool processCodePoint (short length, short codePoint) 
		{
			// Handles one reply code point and reports whether reading should go on: a false
			// result tells the caller to stop with the reader at the current position. Code points
			// not listed are passed to the base class.
			try
			{
				switch (codePoint) 
				{
					// These numeric code points only reset the communication overrides, mark the
					// cursor or read a field; their bodies are left for the caller.
					case 8716:
						comm.ResetOverrides();
						break;
					case 8450:
						queryProtocol = reader.readInt16();
						break;
					case DRDAConstants.OPNQRYRM:
						comm.ResetOverrides();
						isCursorOpen = true;
						break;
					// A close while continuingQuery is set is an error; otherwise the body is
					// skipped.
					case DRDAConstants.CLSQRY:
						comm.ResetOverrides();
						isCursorOpen = false;
						hasRows= false;
						// For client this is an error as the cursor is already closed
						if (continuingQuery)
						{
							throw DB2Exception.create(DB2ExceptionReason.CURSOR_PREVIOUSLY_CLOSED);
						}
						
						reader.readAndDiscardBytes(length);
						break;
					case DRDAConstants.SQLDTARD:
						// A length field of 0x8004 is followed by 4 bytes that are skipped before
						// the SQLDARD body.
						if ((ushort)length == 0x8004)
							reader.readAndDiscardBytes(4);
						processSQLDARD();
						// Process mode 3 stops reading right after the descriptor has been
						// processed.
						if (this.processMode == 3)
							return false;
						else
							return true;
					case DRDAConstants.FDODSC:
						processFDODSC(length, false);
						break;
					case DRDAConstants.QRYDTA:
						// When the top bit of length is set, the real length follows as a 32-bit
						// value. Only the end position is recorded; the row bytes stay unread for
						// the result-set reader.
						if((length & 0x8000) == 0x8000) 
						{
							int eMpL = reader.readInt32();
							queryDataLen = eMpL;
							queryDataEndPosition = reader.CurrentReadPosition + eMpL;
						}
						else
						{
							queryDataLen = length;							
							queryDataEndPosition = 
								reader.CurrentReadPosition + length;
						}
						isCursorOpen = true;
						this.hasRows = true;
						// In these two read modes the caller stops here, with the reader
						// positioned at the start of the row data.
						if (this.processMode == DRDAConstants.PROCESS_MODE_PRPSQLSTT_QRYDSC_OPNQRY_READ ||
							this.processMode == DRDAConstants.PROCESS_MODE_CNTQRY_QRYDSC_QRYDTA_READ)
							return false;
						break;
					case DRDAConstants.QRYINSID:
						// The instance id is stored on the package token object, which
						// writePKGNAMCSN writes into later requests.
						PackageConsistencyToken.QueryInstanceId =
							new byte[length];
						reader.readBytes(PackageConsistencyToken.QueryInstanceId, 0,(int)length);
						break;
					case DRDAConstants.ENDQRYRM:
						comm.ResetOverrides();
						isCursorOpen = false;
						// Zeroing the end position means no row data is pending.
						queryDataEndPosition = 0;
						if (this.processMode == DRDAConstants.PROCESS_MODE_PRPSQLSTT_QRYDSC_OPNQRY_READ ||
							this.processMode == DRDAConstants.PROCESS_MODE_CNTQRY_QRYDSC_QRYDTA_READ)
							return false;
						break;
					case 8722:
						comm.ResetOverrides();
						isCursorOpen = false;
						break;
					case 8521:
					case 8528:
					case 8535:
					case 8543:
						reader.readAndDiscardBytes(length);
						break;
					case DRDAConstants.RDBCMTOK:
						// The cursor stays open only when the byte is 1, the cursor is held open,
						// and it was already open.
						int propagate = reader.readInt8();
						if (propagate != 1 || !isCursorHeldOpen || !isCursorOpen)
							isCursorOpen = false;
						break;


					case DRDAConstants.CP_SRVCLSNM:
						comm.ServerTypDefname = reader.readString(length);
						comm.OverridesAreInUse = true;
						break;


					case DRDAConstants.CP_EXTNAM:
						// Each entry is 6 bytes: 2 skipped, an id and a CCSID. The single-byte
						// CCSID is mapped to an encoding at once, while the other two only store
						// the CCSID; the loop also stops if the read position reads 0.
						int end_pos = reader.CurrentReadPosition + length;
						comm.OverridesAreInUse = true;
						do 
						{
							reader.readAndDiscardBytes(2);
							int id = reader.readInt16();
							int ccsid = reader.readInt16();
							switch(id)
							{
								case DRDAConstants.CP_SBCSCCSID:
									comm.ServerSBCS = ccsid;
									comm.ServerEncoding =
										MiviTra.Utility.UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ccsid));
									break;
								case DRDAConstants.CP_DBCSCCSID:
									comm.ServerDBCS = ccsid;
									comm.ServerDBCSEncoding = null; //make sure this is null so we will look it up later in DRDACommunication
									break;
								case DRDAConstants.CP_MIXEDCCSID:
									comm.ServerMBCS = ccsid;
									comm.ServerMBCSEncoding = null; //make sure this is null so we will look it up later in DRDACommunication
									break;
								default:
									break;
							}
						}while((reader.CurrentReadPosition < end_pos) && (reader.CurrentReadPosition != 0));
						break;


					default:
						return base.processCodePoint(length, codePoint);
				}
			}
			catch(UtilException e)
			{
				throw e;
			}
			// Every handled code point without its own return keeps the caller reading.
			return true;
		}
		/////////////////////////////////////////////////////////////////////////        
		internal void processEXTDTAParam(DRDAParameter nativeParam, bool discardData)
		{
			// Reads one EXTDTA object for an output LOB parameter whose length updateParameterData
			// already stored. The body is either skipped or copied into a new paged buffer and
			// wrapped as the parameter's Value.
			try
			{
				// A zero length means no object body is read; the parameter gets DBNull and an
				// empty buffer.
				int totalLength = (int)nativeParam.lobLength;
				bool isNull = false;
				nativeParam.readExtendedData = true;
				if (totalLength != 0)
				{
					int extLen = 0;
					ushort is16Bit = reader.readUInt16();
					// When the 16-bit field is 0x8008, the data length is taken from the 32-bit
					// field after two skipped bytes. Otherwise the field minus 4 is the data
					// length; for example, 100 leaves 96 bytes.
					if (is16Bit == 0x8008)
					{
						reader.readAndDiscardBytes(2);
						extLen = reader.readInt32();
					}
					else
					{
						reader.readAndDiscardBytes(2);
						extLen = is16Bit - 4; 
					}
					// A nullable (odd) fdoca type at SQLAM 7 or higher is preceded by an indicator
					// byte, where 0xFF means null, and that byte counts against extLen.
					if (nativeParam.fdocaType%2 != 0
						&& comm.SQLAMLevel >= 7)
					{
						isNull = reader.readUInt8() == 0xFF;
						extLen--;// one left for data Length
					}

					// When discarding, the LOB length from the row data, in bytes, is skipped, not extLen.
					if (discardData)
						reader.readAndDiscardBytes(nativeParam.db2Param.DB2DbType == DB2DbType.DbClob ? totalLength * 2 : totalLength);
					else
					{
						int numBytesRead = 0;
						int numBytesWritten = 0;
						lobBuffer = new UtilPagedTempBuffer();
						byte[] buf = new byte[EXTDTA_READ_SIZE];
						if (!isNull)
						{
							// Copied in pieces of at most EXTDTA_READ_SIZE bytes until extLen is
							// used up, with each piece appended at the running offset.
							while(extLen > 0)
							{
								numBytesRead = reader.readBytes(buf, 0, 
									Math.Min(EXTDTA_READ_SIZE, extLen));
								lobBuffer.write(numBytesWritten, buf, 0, numBytesRead);
								numBytesWritten += numBytesRead;
								extLen -= numBytesRead;
							}
							switch (nativeParam.db2Param.DB2DbType)
							{
								case DB2DbType.Clob :
									nativeParam.db2Param.Value =
										new DB2ClobImpl(connImpl,
										totalLength, lobBuffer, nativeParam.enc);
									break;
								// DbClob lengths count two-byte characters, so the byte length
								// given to the wrapper is doubled.
								case DB2DbType.DbClob :
									nativeParam.db2Param.Value =
										new DB2ClobImpl(connImpl,
										totalLength*2, lobBuffer, nativeParam.enc);
									break;
								case DB2DbType.Blob :
									nativeParam.db2Param.Value =		
										new DB2BlobImpl(connImpl,
										totalLength, lobBuffer);
									break;
								// Char values read this way leave the parameter's Value as it was.
								case DB2DbType.Char:
									break;
							}
						}
						else
							nativeParam.db2Param.Value = DBNull.Value;
					}
				} 
				else
				{
					lobBuffer = new UtilPagedTempBuffer();
					// empty LOB
					nativeParam.db2Param.Value = DBNull.Value;
				}
			}
			catch(UtilException e)
			{
				throw e;
			}
		}
		/////////////////////////////////////////////////////////////////////////
		internal void processFDODSC(int length, bool isSQLDTARD)
		{
			// Walks the descriptor triplets up to length bytes from the start, reading a length
			// byte and an id byte for each one. A fresh fdocaMap is built from any FDOGRP
			// triplets, and descriptor triplets are routed to parameter or column parsing
			// according to isSQLDTARD.
			fdocaMap = null;
			hasLateDesc = false;
			int baseRead = reader.CurrentReadPosition;
			int endRead = baseRead + length;
			do 
			{
				int curLen = reader.readUInt8();
				int curCpId = reader.readInt8();
				// curLen is what remains after the two header bytes.
				curLen -= 2;
				switch (curCpId) 
				{
					case DRDAConstants.FDODSC_CONSTANT: // data type
						reader.readAndDiscardBytes(1); // contains no nullable data
						curLen--;
						// Column parsing reads every column in one call, including the 3 bytes
						// skipped between groups, rather than stopping at curLen.
						if (isSQLDTARD)
							updateParameterDescriptions(curLen);
						else
							updateColumnDescriptions();
						break;
						// following are for reading continued FDODTAMGR's
					case DRDAConstants.FDODSCECT_CONSTANT:
						if (isSQLDTARD)
							updateParameterDescriptions(curLen);
						else
							updateColumnDescriptions();
						break;
					case DRDAConstants.FDOGRP:
						// When the first of the two following bytes is not 1, only a count byte is
						// read and nothing is added to fdocaMap.
						int locLid = reader.readInt16();
						byte[] b12 = new byte[2];
						reader.readBytes(b12, 0, b12.Length);
						if (b12[0] != 1) 
						{
							int numH = reader.readUInt8(); // number of hierarchies, discarded
						} 
						else 
						{ // get CCSID hierarchy
							int sbcsHier = reader.readUInt8();
							int dbcsHier = reader.readUInt8();
							int mbcsHier = reader.readUInt8();
							// The array is filled in read order: the byte after the three
							// hierarchy bytes goes to index 0, the first hierarchy byte to index
							// 1, and the 32-bit value to index 3, the slots the update methods
							// later read.
							int[] hierch = new int[7];
							hierch[0] = reader.readUInt8();
							hierch[1] = sbcsHier;
							hierch[2] = reader.readUInt8();
							hierch[3] = reader.readInt32();
							hierch[4] = reader.readUInt8();
							hierch[5] = reader.readUInt8();
							hierch[6] = reader.readUInt16();
							if (fdocaMap == null) 
								fdocaMap = new System.Collections.ArrayList();
							fdocaMap.Add(hierch);
							hasLateDesc = true;
						}
						break;
					case DRDAConstants.FDOCHR: // char data type
					case DRDAConstants.FDOVCH: // VARCHAR type
						reader.readAndDiscardBytes(curLen);
						// colname & schema discarded
						break;
					default:
						String s = Convert.ToString(curCpId, 16);
						// An unknown triplet id aborts parsing with its value in hex.
						throw DB2Exception.create(DB2ExceptionReason.INVALID_FDOCA_DESCRIPTOR, s);
				}
			} while (reader.CurrentReadPosition < endRead && reader.CurrentReadPosition != 0);
		}
		/////////////////////////////////////////////////////////////////////////
		internal void updateColumnDescriptions()
		{
			// Fills in FDOCA details for the columns already created from the SQLDA, so Columns
			// must hold at least as many entries as the descriptor describes. The type byte,
			// remapped through fdocaMap when late descriptors exist, decides nullability, encoding
			// and how many length bytes follow.
			int count = Columns.Count;
			bool found = false;
			int mapPos = -1;
			for (int i = 0; i < count; i++) 
			{
				found = false;
				mapPos = -1;
				// For example, columns 84 and 168 trigger the skip; column 0 does not.
				if (i%84 == 0 && i != 0) 
				{
					// each FDOCA string group is 85 columns, so this is the
					// start of such a group, thus skip what is reserved for the
					// next FDOCA string group:
					// skip past nullability and LID of next string group
					reader.readAndDiscardBytes(3);
				}
				DB2Column column = Columns[i];
				column.fdocaType = (DRDAType)reader.readUInt8();
				column.IsHidden = CommonTertiary.FALSE;
				// A type byte that matches a map entry's index 0 is replaced by that entry's index
				// 1, and the entry is kept for its CCSID below.
				if (hasLateDesc) 
				{
					for (int j = 0; j < fdocaMap.Count; j++) 
					{
						if ((((int[]) fdocaMap[j])[0])
							== (int) column.fdocaType) 
						{
							found = true;
							mapPos = j;
							column.fdocaType = (DRDAType)(short)((int[]) fdocaMap[j])[1];
							break;
						}
					}
				}
				column.ColumnDb2DbType = DRDAUtil.Drda2DB2DbType(column.fdocaType);
				column.ColumnDb2Type = DRDAUtil.Drda2DB2Type(column.fdocaType);
				column.fdocaScale = 0;
				column.IsMixed = DRDAUtil.IsMixedCharType(column.fdocaType);
				column.IsGraphic = DRDAUtil.IsGraphicType(column.fdocaType);
				column.setLongDataBuffer();
				// Even types are not nullable and odd types are; the same parity rule is used for
				// parameters.
				if ((short)column.fdocaType % 2 == 0)
					column.AllowDBNull = CommonTertiary.FALSE;
				else
					column.AllowDBNull = CommonTertiary.TRUE;
				// An encoding already set, for example from the SQLDA CCSID, is kept; otherwise
				// mixed, graphic or single-byte server encoding is chosen.
				if(column.ColumnEncoding == null)
				{
					if (column.IsMixed)
						column.ColumnEncoding = this.comm.ServerMBCSEncoding;
					else if(column.IsGraphic)
						column.ColumnEncoding =	this.comm.ServerDBCSEncoding;
					else
						column.ColumnEncoding = this.comm.ServerEncoding;
				}
				// A nonzero CCSID in the matched map entry overrides every other encoding choice.
				if (found && (((int[]) fdocaMap[mapPos])[3] != 0)) 
					column.ColumnEncoding =
						MiviTra.Utility.UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(((int[]) fdocaMap[mapPos])[3]));

				switch (column.ColumnDb2DbType) 
				{
					// The 2 length bytes of a Blob are skipped and the column is marked as having
					// its body sent outside the row data.
					case DB2DbType.Blob:
						useOUTOVRlob = true;
						reader.readAndDiscardBytes(2);
						hasLobCols = true;
						break;
					case DB2DbType.RowID:
					case DB2DbType.Binary:
					case DB2DbType.LongVarBinary:
					case DB2DbType.VarBinary:
						column.fdocaLen = reader.readInt16();
						column.Precision = (byte)column.fdocaLen;
						break;
                    case DB2DbType.Clob:
                        // With EnableFullSizeLobs, Clob and DbClob are handled like Blob; without
                        // it, their 16-bit length is kept as a fixed-width length.
                        if (comm.EnableFullSizeLobs) 
                        {
                            useOUTOVRlob = true;
                            reader.readAndDiscardBytes(2);
                            hasLobCols = true;
                        }
                        else 
                        {
                            column.fdocaLen = reader.readInt16();
                            column.Precision = (byte)column.fdocaLen;
                            column.Scale = (short)column.fdocaScale;
                        }
                        break;
                    case DB2DbType.DbClob:
                        if (comm.EnableFullSizeLobs) 
                        {
                            useOUTOVRlob = true;
                            reader.readAndDiscardBytes(2);
                            hasLobCols = true;
                        }
                        else 
                        {
                            column.fdocaLen = reader.readInt16();
                            column.Precision = (byte)column.fdocaLen;
                            column.Scale = (short)column.fdocaScale;
                        }
                        break;
					case DB2DbType.Decimal:
						column.Precision = reader.readUInt8();
						column.fdocaScale = reader.readInt8();
						column.Scale = (short) column.fdocaScale;
						// Zoned types use one byte per digit and packed types precision/2+1 bytes;
						// precision 7 gives 4 bytes and precision 8 gives 5.
						if (column.fdocaType == DRDAType.ZD
							|| column.fdocaType == DRDAType.NZD)
							column.fdocaLen = column.Precision;
						else
							column.fdocaLen = column.Precision/2 + 1;
						break;
					case DB2DbType.SmallInt:
						column.fdocaLen = reader.readInt16();
						column.Precision = 5;
						break;
					case DB2DbType.Integer:
						column.fdocaLen = reader.readInt16();
						column.Precision = 10;
						break;
					case DB2DbType.Real:
						column.fdocaLen = reader.readInt16();
						column.Precision = 7;
						break;
					case DB2DbType.Double:
						column.fdocaLen = reader.readInt16();
						column.Precision = 15;
						break;					
						// other non-data types.  Read their FDOCA info as the above sections
						// to arrive at correct offsets
					default:
						// Every other type still has its 16-bit length read, so the reader stays
						// aligned for the next column.
						column.fdocaLen = reader.readInt16();
						column.Precision = (byte)column.fdocaLen;
						if (column.ColumnDb2DbType == DB2DbType.Timestamp)
							column.Scale = 6;
						else
							column.Scale = (short)column.fdocaScale;
						break;
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////
		internal virtual void updateParameterDescriptions(int fdoLen) {
			// Rebuilds storedProcedureParams from a parameter descriptor, one DRDAParameter per
			// parameter except the return value, in Parameters order, with the type, length,
			// scale, direction and encoding from the descriptor.
			int paramCount = Parameters.Count;
			int idOfReturnParamIndex = Parameters.IndexOfRetVal();
			int drdaType = 0;
			int fdocaLen = 0;
			int scale = 0;
			int ccsid = 0;
			bool isOut = false;
			int count = 0;
			bool found = false;
			int ccsidindex = 0;
			if(storedProcedureParams != null) 
				storedProcedureParams.Clear();
			for (int i = 0; i < paramCount; i++) 
			{
				if(i == idOfReturnParamIndex)
					continue;
				// count counts only real descriptors, so the return value does not shift the
				// 84-descriptor group boundaries.
				if (count%84 == 0 && count != 0) 
				{
					// each FDOCA string group is 85 columns, so this is the
					// start of such a group, thus skip what is reserved for the
					// next FDOCA string group:
					// skip past nullability and LID of next string group
					reader.readAndDiscardBytes(3);
				}
				isOut = false;
				DB2Parameter parm = (DB2Parameter)Parameters[i];
				if(parm.Direction == 
					ParameterDirection.InputOutput ||
					parm.Direction == ParameterDirection.Output)
					isOut = true;
				ccsid = 0;
				drdaType = reader.readUInt8();
				// A matching map entry replaces the type with index 1 and takes index 3 as the
				// CCSID.
				if (hasLateDesc) 
				{
					ccsidindex = 0;
					for (; ccsidindex < fdocaMap.Count; ccsidindex++) 
					{
						if ((((int[]) fdocaMap[ccsidindex])[0])
							== drdaType) 
						{
							found = true;
							drdaType = ((int[]) fdocaMap[ccsidindex])[1];
							ccsid = ((int[]) fdocaMap[ccsidindex])[3];
							break;
						}
					}
				}
				DB2DbType db2Type = DRDAUtil.Drda2DB2DbType((DRDAType)(short)drdaType);
				Encoding enc = comm.ServerEncoding;
				switch (db2Type)
				{
					// Decimal has 1-byte precision and scale; every other type has a 16-bit
					// length, and DbClob defaults to the server's double-byte encoding.
					case DB2DbType.Decimal: // these have precision and scale
						fdocaLen = reader.readInt8();
						scale = reader.readInt8();
						break;
					case DB2DbType.DbClob:
                        scale = 0;
                        fdocaLen = reader.readInt16();
                        enc = comm.ServerDBCSEncoding;
                        break;
					default: // LOB and non-data types
						scale = 0;
						fdocaLen = reader.readInt16();
						break;					
				}
				if(storedProcedureParams == null)
					storedProcedureParams = new ArrayList();

				// A CCSID from the map selects the matching server encoding when one of the three
				// server CCSIDs equals it, and otherwise looks an encoding up by CCSID.
				if(ccsid != 0) 
				{
					if(ccsid == comm.ServerSBCS) 
						enc = comm.ServerEncoding;
					else if(ccsid == comm.ServerMBCS)
						enc = comm.ServerMBCSEncoding;
					else if(ccsid == comm.ServerDBCS)
						enc = comm.ServerDBCSEncoding;
					else
						enc = MiviTra.Utility.UtilTransliterator.GetEncoding(ccsid);
				}

				storedProcedureParams.Add(new DRDAParameter(parm,drdaType,fdocaLen,scale,
					isOut,enc));
				count++;
			}
		}
		/////////////////////////////////////////////////////////////////////////
		internal virtual void updateParameterData() 
		{
			// Reads the output parameter row for the entries built by updateParameterDescriptions,
			// in the same order. LOB entries get only their length here; processEXTDTAParam reads
			// their bodies later.
			int count = storedProcedureParams.Count;
			bool allNull = false;
			int presenceMask = reader.readInt8();
			// -1 marks the whole row null: no per-parameter bytes are read and every entry still
			// flagged as an out parameter gets DBNull.
			if (presenceMask == -1)
				allNull = true;
			for (int i = 0; i < count; i++) 
			{
				DRDAParameter np = (DRDAParameter)storedProcedureParams[i];
				np.isNullable = !((np.fdocaType % 2) == 0);
				bool curByteNull = false;
				// Only nullable (odd type) entries carry an indicator byte; 255 and 128 both mean
				// no value.
				if (np.isNullable && !allNull) 
				{
					int curRead = reader.readUInt8();
					if (curRead == 255 || curRead == 128)
						curByteNull = true;
					else
						curByteNull = false;
					if(curRead == 128) //output only parameter
						np.isOutParam = false;

				}
				// Numeric reads switch to the server's byte order, and the reader is set back to
				// big-endian after each value.
				if (!curByteNull && !allNull) 
				{
					byte[] bArray;
					int len;
					switch (DRDAUtil.Drda2DB2DbType((DRDAType)(short)np.fdocaType)) 
					{
						case DB2DbType.Char :
							np.db2Param.Value = reader.readEncodedString(np.fdocaLen, np.enc);
							break;
						case DB2DbType.VarChar :
						case DB2DbType.LongVarChar :
							len = reader.readInt16();
							np.db2Param.Value = reader.readEncodedString(len, np.enc);
							break;
						case DB2DbType.Clob :
							// Only the 32-bit length is in the row; hasExtendedData marks the
							// entry for processEXTDTAParam.
							np.lobLength = reader.readUInt32();
							np.hasExtendedData = true;
							break;
						case DB2DbType.DbClob :
							np.lobLength = reader.readUInt32();
							np.hasExtendedData = true;
							break;
						case DB2DbType.Blob :
							np.lobLength = reader.readUInt32();
							np.hasExtendedData = true;
							break;
						case DB2DbType.BigInt :
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							np.db2Param.Value = reader.readInt64();
							break;
						case DB2DbType.SmallInt:
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							np.db2Param.Value = reader.readInt16();
							break;
						case DB2DbType.Integer :
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							np.db2Param.Value = reader.readInt32();
							break;
						case DB2DbType.Double :
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							// MVS servers send floating point in IBM hex format, which is
							// converted to IEEE here.
							if(comm.ServerType == DRDAPlatform.MVS)
							{
								// MVS doesn't support IEEE 
								byte[] b2 = new byte[8];
								reader.readBytes(b2, 0, 8);
								np.db2Param.Value = DRDAUtil.ibm2IeeeDoubleFloat(b2);
							}
							else
								np.db2Param.Value = reader.readIEEE64BitDouble();
							break;
						case DB2DbType.Real :
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							if(comm.ServerType == DRDAPlatform.MVS)
							{
								// MVS doesn't support IEEE 
								byte[] b1 = new byte[4];
								reader.readBytes(b1, 0, 4);
								np.db2Param.Value = DRDAUtil.ibm2IeeeSingleFloat(b1);
							}
							else
								np.db2Param.Value = reader.readIEEE32BitFloat();
							break;
						case DB2DbType.Decimal :
							// Zoned decimals take fdocaLen bytes and packed ones fdocaLen/2+1;
							// precision 9 reads 5 bytes.
							if(np.fdocaType == (int)DRDAType.ZD || 
								np.fdocaType == (int)DRDAType.NZD)
								np.db2Param.Value = reader.readZonedDecimal(np.fdocaLen, np.fdocaScale);
							else
								np.db2Param.Value = reader.readDecimal((np.fdocaLen / 2) + 1, np.fdocaScale);
							break;
						case DB2DbType.Date :
							np.db2Param.Value = reader.readDate(np.enc);
							break;
						case DB2DbType.Time :
							np.db2Param.Value = reader.readTime(np.enc);
							break;
						case DB2DbType.Timestamp :
							np.db2Param.Value = reader.readTimeStamp(np.enc);
							break;
						case DB2DbType.Binary :
							bArray = new byte[np.fdocaLen];
							reader.readBytes(bArray, 0, np.fdocaLen);
							np.db2Param.Value = bArray;
							break;
						case DB2DbType.LongVarBinary :
						case DB2DbType.VarBinary :
							len = reader.readInt16();
							bArray = new byte[len];
							reader.readBytes(bArray, 0, len);
							np.db2Param.Value = bArray;
							break;
					}
					reader.interpretAsBigEndian = true;
				} 
				else if (np.isOutParam) 
				{
					np.db2Param.Value = DBNull.Value;
				}
			}
		}
		/////////////////////////////////////////////////////////
		internal void processSQLCINRD() 
		{
			// Reads the column information for an opened result set in the server's byte order and
			// restores the caller's byte order at the end. SQLAM 7 or higher uses the full SQLDA
			// path; older levels only get a name and label per column.
			bool saveIsBigEndian = reader.interpretAsBigEndian;
			reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
			if (comm.SQLAMLevel >= 7)
				processSQLDH();
			int columnCount = reader.readInt16();
			if (comm.SQLAMLevel >= 7)
				processSQLDA(columnCount);
			else 
			{
				Columns = new DB2ColumnCollection(columnCount);
				DB2Column[] colArray = Columns.Array;
				for (int i = 0; i < columnCount; i++)
				{
					DB2Column column = new DB2Column();
					// just the column number
					column.ColumnName = reader.readEncodedMutExStringWithLen16(
						(i+1).ToString());
					// label, name same here
					if (connImpl.UseColumnLabelAsName)
						column.ColumnName = reader.readEncodedMutExStringWithLen16(column.ColumnName);
					else
						column.ColumnLabel = reader.readEncodedMutExStringWithLen16(column.ColumnName);
					reader.readAndDiscardBytes(reader.readInt16()); // UPDNAM
					reader.readAndDiscardBytes(reader.readInt16()); // HEADING
					colArray[i] = column;
				}
			}
			reader.interpretAsBigEndian = saveIsBigEndian;
		}
		/////////////////////////////////////////////////////////////////////////
		internal void processSQLDARD() 
		{
			// The reply order is SQLCARD, then an SQLDH header at SQLAM 7 or higher, then the
			// column count, then one SQLDA entry per column; all of it is read in the server's
			// byte order.
			bool saveIsBigEndian = reader.interpretAsBigEndian;
			reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
			processSQLCARD();
			if (comm.SQLAMLevel >= 7)
				processSQLDH();
			int columnCount = reader.readInt16();
			processSQLDA(columnCount);
			reader.interpretAsBigEndian = saveIsBigEndian;
		}

		/////////////////////////////////////////////////////////////////////////
		internal void processSQLDA(int columnCount) 
		{ 
			// In PROCESS_MODE_PRPSQLSTT_QRYDSC_READ the existing Columns are kept: every entry is
			// still read to advance the reader, but it is not stored.
			if(this.processMode != DRDAConstants.PROCESS_MODE_PRPSQLSTT_QRYDSC_READ)
				Columns = new DB2ColumnCollection(columnCount);
			DB2Column[] colArray = Columns.Array;
			// Cleared before the loop so the flag reflects only the columns of this descriptor.
			this.reExecutingWithClobSubstitution = false;
			for (int i = 0; i < columnCount; i++) 
			{
				DB2Column column = new DB2Column();
				column.BaseTableName = null;
				column.BaseSchemaName = null;
				column.BaseColumnName = null; 
				column.IsAutoIncrement = CommonTertiary.FALSE;
				column.IsBinary = false;
				column.IsGraphic = false;
				column.IsExpression = CommonTertiary.FALSE;
				column.IsHidden = CommonTertiary.FALSE;
				column.IsIdentity = CommonTertiary.FALSE;
				column.IsKeyColumn = CommonTertiary.FALSE;
				column.IsLong = CommonTertiary.FALSE;
				column.IsReadOnly = CommonTertiary.FALSE;
				column.IsRowVersion = CommonTertiary.FALSE;
				column.IsUnique = CommonTertiary.FALSE;
				
				int prec = reader.readInt16();
				int scale = reader.readInt16();
				long len = 0;
				// The length field is 64-bit from SQLAM 6 and 32-bit below that.
				if (comm.SQLAMLevel >= 6) 
				{
					len = reader.readInt64();
				} 
				else 
				{
					len = reader.readInt32();
				}
				column.ColumnDb2Type = (DB2Type) reader.readInt16();
				// CCSID is 16-bit, so need to reverse bytes before we can check for binary.
				bool oldBE =
					reader.interpretAsBigEndian;
				// The CCSID is always read big-endian, whatever the server's byte order, and the
				// previous setting is restored right after.
				reader.interpretAsBigEndian = true;
				column.ColumnCCSID = reader.readInt16();
				reader.interpretAsBigEndian =
					oldBE;
				// CCSID 65535 marks the column binary only when the server has no encoding
				// configured for bit data.
				column.IsBinary =
					(column.ColumnCCSID & 0xFFFF)
					== 65535 && this.comm.ServerBitDataEncoding ==
					null;
				column.ColumnDb2DbType = DRDAUtil.DB2Type2DB2DbType(column.ColumnDb2Type, 
					column.IsBinary, (int)len);
				if(column.ColumnDb2DbType == DB2DbType.Unknown) // bug 26337
					column.ColumnDb2DbType = DB2DbType.VarChar;
				column.NativeTypeName = DRDAUtil.DB2Type2SQLTypeName(column.ColumnDb2Type, 
					column.IsBinary, (int)len);
				// The mask compares the 16-bit pattern, so a value read as a negative short still
				// matches 65535.
				if((column.ColumnCCSID & 0xFFFF) == 65535)
				{
					if (this.comm.ServerBitDataEncoding != null)
						column.ColumnEncoding = this.comm.ServerBitDataEncoding;
					else
						column.ColumnEncoding = null;
				}
				else if(column.ColumnCCSID > 0)
					column.ColumnEncoding =
						MiviTra.Utility.UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(column.ColumnCCSID));
				else
					column.ColumnEncoding = comm.ServerEncoding;
				// Same parity rule as for FDOCA types: an odd SQL type allows nulls.
				if ((short)column.ColumnDb2Type % 2 == 0)
					column.AllowDBNull = CommonTertiary.FALSE;
				else
					column.AllowDBNull = CommonTertiary.TRUE;
				switch (column.ColumnDb2DbType) 
				{
					// RowID gets row-version, unique and read-only flags, then shares the Binary
					// sizing.
					case DB2DbType.RowID :
						column.IsRowVersion = CommonTertiary.TRUE;
						column.IsUnique = CommonTertiary.TRUE;
						column.IsReadOnly = CommonTertiary.TRUE;
						goto case DB2DbType.Binary;
					// Blob is marked long and binary with no text encoding before the Binary
					// sizing.
					case DB2DbType.Blob :
						column.IsLong = CommonTertiary.TRUE;
						column.IsBinary = true;
						column.ColumnEncoding = null;
						goto case DB2DbType.Binary;
					case DB2DbType.Binary :
					case DB2DbType.LongVarBinary :
					case DB2DbType.VarBinary :
						column.fdocaLen = (int) len;
						column.Precision = 0;
						column.Scale = 0;
						column.ColumnSize = (int) len;
						column.ExposedType = typeof(byte[]);
						break;
					case DB2DbType.Decimal :
						column.Precision = (byte) prec;
						column.Scale = (short) scale;
						// NUMERIC and NNUMERIC are zoned, one byte per digit; others are packed,
						// precision/2+1 bytes, so precision 10 gives 6 bytes while ColumnSize
						// stays 10.
						if (column.ColumnDb2Type == DB2Type.NNUMERIC
							|| column.ColumnDb2Type == DB2Type.NUMERIC)
						{
							column.fdocaLen = prec;
							column.ColumnSize = prec;
						}
						else
						{
							column.fdocaLen = prec/2 + 1;
							column.ColumnSize = prec;
						}
						column.ExposedType = typeof(decimal);
						break;
					case DB2DbType.SmallInt :
						column.fdocaLen = (int) len;
						column.Precision = 5;
						column.Scale = 0;
						column.ExposedType = typeof(short);
						column.ColumnSize = 2;
						break;
					case DB2DbType.Integer :
						column.fdocaLen = (int) len;
						column.Precision = 10;
						column.Scale = 0;
						column.ExposedType = typeof(int);
						column.ColumnSize = 4;
						break;
					case DB2DbType.Real: 
						column.fdocaLen = (int) len; 
						column.Precision = 7; 
						column.Scale = 0; 
						column.ExposedType = typeof(Single); 
						column.ColumnSize = 4;
						break; 
					case DB2DbType.Double : 
						column.fdocaLen = (int) len; 
						column.Precision = 15; 
						column.Scale = 0; 
						column.ExposedType = typeof(double); 
						column.ColumnSize = 8;
						break;
					case DB2DbType.Clob:
					case DB2DbType.DbClob:
						column.IsLong = CommonTertiary.TRUE;
						// On servers before major version 8 that are neither AS400 nor MVS, a CLOB
						// column sets reExecutingWithClobSubstitution.
						if(this.comm.ServerMajorVersion<8 && this.comm.ServerType!=DRDAPlatform.AS400 && this.comm.ServerType!=DRDAPlatform.MVS)
							this.reExecutingWithClobSubstitution = true;
						goto case DB2DbType.LongVarChar;
					case DB2DbType.Char :
					case DB2DbType.LongVarChar :
					case DB2DbType.VarChar :
						column.fdocaLen = (int) len;
						column.Precision = 0;
						column.Scale = 0;
						column.ColumnSize = (int) len;
						column.ExposedType = typeof(String);
						break;
					case DB2DbType.Date:
						column.fdocaLen = (int) len;
						column.Precision = 0;
						column.Scale = 0;
						column.ExposedType = typeof(System.DateTime);
						column.ColumnSize = 4;
						break;
					case DB2DbType.Time:
						column.fdocaLen = (int) len;
						column.Precision = 0;
						column.Scale = 0;
						column.ExposedType = typeof(System.TimeSpan);
						column.ColumnSize = 3;
						break;
					case DB2DbType.Timestamp :
						column.fdocaLen = (int) len;
						column.Precision = 0;
						column.Scale = 6;
						column.ExposedType = typeof(DateTime);
						column.ColumnSize = 10;
						break;
					default :
						column.fdocaLen = (int) len;
						column.Precision = 0;
						column.Scale = 0;
						column.ExposedType = typeof(String);
						column.ColumnSize = (int) len;
						break;
				}
				// Start of SQLDA read

				if (comm.SQLAMLevel < 7) 
				{
					column.ColumnName = reader.readEncodedMutExStringWithLen16("");
					if (column.ColumnName.Length == 0) 
					{
						column.IsExpression = CommonTertiary.TRUE;
						column.ColumnName = (i+1).ToString();
					}
					if (connImpl.UseColumnLabelAsName)
						column.ColumnName = reader.readEncodedMutExStringWithLen16(column.ColumnName);
					else
						column.ColumnLabel = reader.readEncodedMutExStringWithLen16(column.ColumnName);
					reader.readAndDiscardBytes(reader.readInt16());
					reader.readAndDiscardBytes(reader.readInt16());
					// At SQLAM 6 a user-defined-type group follows the names.
					if (comm.SQLAMLevel >= 6) 
						processSQLUDT(column);
				} 
				else 
					processSQLDOPT(column, i);
				// Without a base column name from SQLDX, the trimmed column name is used.
				if (column.BaseColumnName == null)
					column.BaseColumnName = column.ColumnName.Trim();
				if (this.processMode == DRDAConstants.PROCESS_MODE_PRPSQLSTT_QRYDSC_READ) 
					continue;
				colArray[i] = column;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		internal void processSQLDH() 
		{
			// An indicator of 0xFF means the header group is absent; otherwise its fixed fields
			// and two variable strings are read past, so the reader lands on the column count.
			int indicator = reader.readUInt8();
			if (indicator != 0xFF) 
			{
				reader.readAndDiscardBytes(2);
				reader.readAndDiscardBytes(2);
				reader.readAndDiscardBytes(2);
				reader.readAndDiscardBytes(2);
				reader.readAndDiscardBytes(2);
				reader.readAndDiscardBytes(2);
				reader.readAndDiscardBytes(reader.readInt16());
				String rdbcollid = reader.readEncodedMutExStringWithLen16(connImpl.UserID);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		internal void processSQLDOPT(DB2Column column, int colNum) 
		{
			// An indicator of 0xFF means no optional group; in that case the name, label and base
			// names are not set here, and processSQLDA falls back to the column name.
			int indicator = reader.readUInt8();
			if (indicator != 0xFF) 
			{
				int expressionAttribute = reader.readInt16();
				// A nonzero expression attribute marks the column as an expression before its name
				// is read.
				if (expressionAttribute != 0)
					column.IsExpression = CommonTertiary.TRUE;
				column.ColumnName = reader.readEncodedMutExStringWithLen16(string.Empty);
				// empty strings have a chance to be valid expressions
				if (column.ColumnName.Length == 0) 
				{
					column.IsExpression = CommonTertiary.TRUE;
					column.ColumnName = (colNum+1).ToString();
				}
				if (connImpl.UseColumnLabelAsName)
					column.ColumnName = reader.readEncodedMutExStringWithLen16(column.ColumnName);
				else
					column.ColumnLabel = reader.readEncodedMutExStringWithLen16(column.ColumnName);
				reader.readAndDiscardBytes(reader.readInt16()); // UPDNAM
				reader.readAndDiscardBytes(reader.readInt16()); // HEADING

				// The user-defined-type group and the extended SQLDX group follow in that order,
				// each with its own null indicator.
				processSQLUDT(column);
				processSQLDX(column);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public void processSQLUDT(DB2Column column) 
		{
			// SQLUDT
			int indicator = reader.readUInt8();
			// Read only to move past it: at SQLAM 7 or higher, 4 bytes and five length-prefixed
			// fields; below that, two length-prefixed fields.
			if (indicator != 0xFF) 
			{
				if (this.comm.SQLAMLevel >= 7) 
				{
					// user defined type             
					reader.readAndDiscardBytes(4);
					reader.readAndDiscardBytes(reader.readInt16());
					reader.readAndDiscardBytes(reader.readInt16());
					reader.readAndDiscardBytes(reader.readInt16());
					reader.readAndDiscardBytes(reader.readInt16());
					reader.readAndDiscardBytes(reader.readInt16());
				} 
				else 
				{
					reader.readAndDiscardBytes(reader.readInt16());
					reader.readAndDiscardBytes(reader.readInt16());
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public void processSQLDX(DB2Column column) 
		{
			// SQLDX (not in result set or describe input
			int indicator = reader.readUInt8();
			// An indicator of 0xFF means no extended describe data, so the column keeps the
			// defaults set in processSQLDA.
			if (indicator != 0xFF) 
			{
				if (reader.readInt16() != 0)
					column.IsKeyColumn = CommonTertiary.TRUE;
				else
					column.IsKeyColumn = CommonTertiary.FALSE;

				if (reader.readInt16() != 0)
					column.IsReadOnly = CommonTertiary.FALSE;
				else
					column.IsReadOnly = CommonTertiary.FALSE;
				column.IsAutoIncrement = CommonTertiary.FALSE;
				column.IsIdentity = CommonTertiary.FALSE;
				// A code of 1 marks an expression, 2 an identity column and 3 a unique column;
				// other values change none of these.
				switch (reader.readInt16())
				{
					case 1 :
						column.IsExpression = CommonTertiary.TRUE;
						break;
					case 2 :
						column.IsIdentity = CommonTertiary.TRUE;
						break;
					case 3 :
						column.IsUnique = CommonTertiary.TRUE;
						break;
				}
				reader.readAndDiscardBytes(2); // indexType ignored
				bool saveIsBE = this.reader.interpretAsBigEndian;
				// The remaining length-prefixed fields are read big-endian, and the caller's byte
				// order is restored after the base names.
				this.reader.interpretAsBigEndian = true;
				reader.readAndDiscardBytes(reader.readInt16()); // key seq, swap lost with 32 bit
				String pgmName = reader.readEncodedMutExStringWithLen16(string.Empty);
				// Table, schema and column names are trimmed when present; a null default leaves
				// them null, so processSQLDA can fall back to the column name.
				column.BaseTableName = reader.readEncodedMutExStringWithLen16(null);
				if(column.BaseTableName != null)
					column.BaseTableName = column.BaseTableName.Trim();
				column.BaseSchemaName = reader.readEncodedMutExStringWithLen16(null);
				if(column.BaseSchemaName != null)
					column.BaseSchemaName = column.BaseSchemaName.Trim();
				column.BaseColumnName = reader.readEncodedMutExStringWithLen16(null);
				if(column.BaseColumnName != null)
					column.BaseColumnName = column.BaseColumnName.Trim();
				reader.interpretAsBigEndian = saveIsBE;
			}
		}
	}
}
