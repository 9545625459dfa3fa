/*
 * Builds the byte streams for executing a prepared statement, an immediate SQL string or a SET
 * statement, and parses the reply code points that come back. Each write method follows the same
 * order. When the connection is XA but not in a global transaction, it first writes an extra block
 * under code point 4181. Then it writes the command packet, one or more data packets, and, when
 * autocommit chaining applies, a trailing block that is either the XA form of 4181 or an empty
 * 8206. The base class calls processCodePoint for each reply code point. When a reply holds more
 * than one result set, createResultSetCaches reads them all at once into paged buffers through
 * cacheCodePoint. Parameters, lobInsertPos, numResultSets and packageNameCsnList are the state
 * these methods share.
 */
using System;
using System.Data.Common;
using MiviTra.Utility;
using MiviTra.Common;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Request object for one execution; isStoredProcedure, set in the constructor, decides most of
	/// the packet layout in writeEXCSQLSTT.
	/// </summary>
	internal class DRDAExecuteStatementRequest : DRDAStatementRequest {
		private const string footprint = "$Revision:   1.29  $";

		/// <summary>
		/// May be null, in which case the request is treated as not being a stored procedure.
		/// </summary>
		internal DB2CommandImpl cmdImpl;
		/// <summary>
		/// Written under code point 8504 only for stored procedures and only when
		/// comm.EnableRealStoredProcPrepare is false.
		/// </summary>
		internal string spName;

		/*
		 * The execute statement EXCSQLSTR command using generic 
		 * SQLDA to execute a prepared statement and transfer input data 
		 * variables from the application
		 */
		internal DRDAExecuteStatementRequest (DB2ConnectionImpl implConn, DRDACommunication commObj, DRDAByteOrderedDataReader reader, DRDAByteOrderedDataWriter writer, DB2CommandImpl commandImpl, DRDAPkgNamCsn pkgCsn) : base (implConn, commObj, reader, writer, pkgCsn) { 
			cmdImpl = commandImpl;
			if (cmdImpl != null )
				isStoredProcedure = commandImpl.IsProcedure;
			else
				isStoredProcedure = false;
		}


		/// <summary>
		/// Writes the execute command, one data packet per array row (or one packet when
		/// parmArraySize is 0), any LOB data, and an optional commit. Catches any failure, calls
		/// writer.empty, then rethrows it.
		/// </summary>
		internal void writeEXCSQLSTT() {
			try {
				int packetStart, dssStart;

				// Prefix block: 4181 carrying a byte 9, an Int32 of -1 and an Int32 of 0; the
				// trailing XA commit block below reuses the same layout with 3 and 268435456.
				if (connImpl.IsXAConnection && (!connImpl.inGlobalTransaction)) // this is the case where we have used up our occurs and we need to call Begin XATrans
				{
					packetStart = writer.writePacketHeader(1, 64);
					dssStart = writer.writeCodePoint (4181);
					writer.writeInt16(5);
					writer.writeInt16((short)4487);
					writer.writeInt8((sbyte)9);
					writer.writeInt16(8);
					writer.writeInt16((short)6145);
					writer.writeInt32(-1);
					writer.writeInt16(8);
					writer.writeInt16((short)6403);
					writer.writeInt32(0);
					writer.writeCodePointLength (dssStart);
					writer.writePacketLength (packetStart);
				}

				// Header flag 80 is used when a data packet follows. A stored procedure whose only
				// parameter is the return value (Count == 1 and IndexOfRetVal() != -1) gets 0,
				// because the data loop below then writes nothing.
				if (!isStoredProcedure) {
					packetStart = writer.writePacketHeader (1, 80);
				}
				else {
					if (Parameters != null && (Parameters.Count > 1 || (Parameters.Count == 1 && (Parameters.IndexOfRetVal() == -1) ) ) ) 
						packetStart = writer.writePacketHeader (1, 80);
					else
						packetStart = writer.writePacketHeader (1, 0);
				}

				dssStart = writer.writeCodePoint (8203);
				writer.writePKGNAMCSN(PackageConsistencyToken);
				writer.writeInt16(5);
				writer.writeInt16((short)8465);


				// Byte 241 when there is a LOB locator parameter or a stored procedure with real
				// input parameters, otherwise 240.
				if ((lobLocParam != null) || ((Parameters != null) && isStoredProcedure && (Parameters.Count > 1 || (Parameters.Count == 1 && (Parameters.IndexOfRetVal() == -1) ) )))
					writer.writeInt8(241);
				else
					writer.writeInt8(240);

				// Array execution adds the row count as an Int32 field and a one-byte field set to
				// 1.
				if (parmArraySize > 0) { // array operation
					writer.writeInt16(8);
					writer.writeInt16((short)8506);
					writer.writeInt32(parmArraySize);
				
					writer.writeInt16(5);
					writer.writeInt16((short)8537);
					writer.writeInt8(1);
				}

			    int dssStart2;
				// Stored procedures add the optional name plus three more fixed fields; both
				// SQLAMLevel branches write the same 32767.
				if (isStoredProcedure) {
					if (!comm.EnableRealStoredProcPrepare) {
						dssStart2 = writer.writeCodePoint (8504);
						writer.writeString(spName);
						writer.writeCodePointLength(dssStart2);
					}
					writer.writeInt16(5);
					writer.writeInt16((short)8453);
					writer.writeInt8(241);
						
					writer.writeInt16(8);
					writer.writeInt16((short)8468);
					if (comm.SQLAMLevel < 7)
						writer.writeInt32(32767);
					else
						writer.writeInt32(32767);

					writer.writeInt16(6);
					writer.writeInt16((short)8512);
					writer.writeInt16(-1);
				
					writer.writeInt16(5);
					writer.writeInt16((short)8514);
					writer.writeInt8(192);
				}
				// The command length can only be backfilled after every nested field is written,
				// then the packet length after it.
				writer.writeCodePointLength (dssStart);
				writer.writePacketLength (packetStart);
				// do-while runs the body at least once, so a non-array execute (parmArraySize 0)
				// still sends one data packet. With parmArraySize 3, rows 0 and 1 get header 80
				// and row 2 takes the final-operation branch.
				int i = 0;
				do {

					if (Parameters != null) if (Parameters.Count > 1 || (Parameters.Count == 1 && (Parameters.IndexOfRetVal() == -1) ) ) 
					{
						int dssStart3 = 0;
						if (i < parmArraySize - 1) 
							dssStart3 = writer.writePacketHeader (3, 80);
						else { // final operation
							// The final packet gets 64 exactly when the trailing commit below will
							// be written, as both use the same condition.
							if (connImpl.AutoCommit && !connImpl.inGlobalTransaction &&  chainCommit && !isStoredProcedure)
								dssStart3 = writer.writePacketHeader (3, 64);
							else
								dssStart3 = writer.writePacketHeader (3, 0);
						}

						int dssStart4 = writer.writeCodePoint(9234);
						int fdodscStart = writer.writeCodePoint(16);
						// For arrays the current row index goes to writeFDODSC; -1 is passed for a
						// single execution.
						if (parmArraySize > 0) // array. index of parameter call with index = 0 will send FDODSC 
							writeFDODSC (false, i);						
						else
							writeFDODSC (false,-1);
						writer.writeCodePointLength (fdodscStart);
						int dssStart5 = writer.writeCodePoint (5242);
						writeFDODTA();
						writer.writeCodePointLength (dssStart5);
						writer.writeCodePointLength (dssStart4);

						// When writeFDODTA leaves LOB columns queued (lobInsertPos nonzero), the
						// header is rewritten with 80 so the EXTDTA packets chain after it;
						// otherwise only the length is filled in.
						if (lobInsertPos != 0) {
							writer.writeNewPacketHeaderWithLen(dssStart3, 3, 80);
						}
						else
							writer.writePacketLength (dssStart3);

						if (lobInsertPos != 0) {
							// The buffer is sent before each LOB so the value streams separately;
							// the last LOB is flagged by passing true.
							for (int k=0; k < lobInsertPos; k++) {
								writer.send(false);
								DB2Parameter paramObj = (DB2Parameter) Parameters[lobColumns[k]];
								writeEXTDTA(paramObj, (k == lobInsertPos -1));
							}
						}

					}
					i++;
					// Reset per row so the next array row starts with no queued LOBs.
					lobInsertPos = 0; 
				} while (i < parmArraySize);

				// Trailing commit only for autocommit outside a global transaction with
				// chainCommit set, and never for stored procedures here.
				if ( connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit  && !isStoredProcedure) 
				{
					if (connImpl.IsXAConnection)
					{
						packetStart = writer.writePacketHeader (1, 0);						
						dssStart = writer.writeCodePoint (4181);
						writer.writeInt16(5);
						writer.writeInt16((short)4487);
						writer.writeInt8((sbyte)3);
						writer.writeInt16(8);
						writer.writeInt16((short)6145);
						writer.writeInt32(-1);
						writer.writeInt16(8);
						writer.writeInt16((short)6403);
						writer.writeInt32(268435456);
						writer.writeCodePointLength (dssStart);
						writer.writePacketLength (packetStart);
					}
					else
					{
						packetStart = writer.writePacketHeader (1, 0);
						dssStart = writer.writeCodePoint (8206);
						writer.writeCodePointLength (dssStart);
						writer.writePacketLength (packetStart);
					}

				}
			} catch (Exception e) {
				// A UtilException from writer.empty is swallowed so the original exception is the
				// one rethrown.
				try {
					writer.empty();
					System.Console.WriteLine (e.StackTrace);
				} catch (UtilException) {
				}

				throw e;
			}
		}

		/// <summary>
		/// Sends SQL text for immediate execution: command 8202 with the package name, then a data
		/// packet carrying the statement.
		/// </summary>
		internal void writeEXCSQLIMM (String sql) {
			
			try {
				int packetStart, dssStart;
				
				if (connImpl.IsXAConnection && (!connImpl.inGlobalTransaction)) // this is the case where we have used up our occurs and we need to call Begin XATrans
				{
					packetStart = writer.writePacketHeader(1, 64);
					dssStart = writer.writeCodePoint (4181);
					writer.writeInt16(5);
					writer.writeInt16((short)4487);
					writer.writeInt8((sbyte)9);
					writer.writeInt16(8);
					writer.writeInt16((short)6145);
					writer.writeInt32(-1);
					writer.writeInt16(8);
					writer.writeInt16((short)6403);
					writer.writeInt32(0);
					writer.writeCodePointLength (dssStart);
					writer.writePacketLength (packetStart);
				}

				// Always 80 because the SQL packet always follows.
				packetStart = writer.writePacketHeader (1, 80);

				dssStart = writer.writeCodePoint (8202);

				// Write the package name
				writer.writePKGNAMCSN (PackageConsistencyToken);
				writer.writeCodePointLength (dssStart);
				writer.writePacketLength (packetStart);
					
				packetStart = 0;
				// Unlike writeEXCSQLSTT, this commit condition does not exclude stored procedures.
				if (connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit) 
					packetStart = writer.writePacketHeader (3, 64);				
				else 
					packetStart = writer.writePacketHeader (3, 0);

				writer.writeSQLStatement (sql);
				writer.writePacketLength (packetStart);

				if (connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit)
				{
					if (connImpl.IsXAConnection)
					{
						packetStart = writer.writePacketHeader (1, 0);						
						dssStart = writer.writeCodePoint (4181);
						writer.writeInt16(5);
						writer.writeInt16((short)4487);
						writer.writeInt8((sbyte)3);
						writer.writeInt16(8);
						writer.writeInt16((short)6145);
						writer.writeInt32(-1);
						writer.writeInt16(8);
						writer.writeInt16((short)6403);
						writer.writeInt32(268435456);
						writer.writeCodePointLength (dssStart);
						writer.writePacketLength (packetStart);
						
					}
					else 
					{

						packetStart = writer.writePacketHeader (1, 0);
						dssStart = writer.writeCodePoint (8206);
						writer.writeCodePointLength (dssStart);
						writer.writePacketLength (packetStart);
					}
				}
			} catch (Exception e) {
				try {
					writer.empty();
				} catch (UtilException) {
				}

				if (e is UtilException) throw e;
			
				throw e;
			}
		}
				
		/// <summary>
		/// Same layout as writeEXCSQLIMM except that command 8212 carries no package name.
		/// </summary>
		internal void writeEXCSQLSET (String sql) {
			
			int packetStart;

			try {
				int dssStart;
				
				if (connImpl.IsXAConnection && (!connImpl.inGlobalTransaction)) // this is the case where we have used up our occurs and we need to call Begin XATrans
				{
					packetStart = writer.writePacketHeader(1, 64);
					dssStart = writer.writeCodePoint (4181);
					writer.writeInt16(5);
					writer.writeInt16((short)4487);
					writer.writeInt8((sbyte)9);
					writer.writeInt16(8);
					writer.writeInt16((short)6145);
					writer.writeInt32(-1);
					writer.writeInt16(8);
					writer.writeInt16((short)6403);
					writer.writeInt32(0);
					writer.writeCodePointLength (dssStart);
					writer.writePacketLength (packetStart);
				}

				packetStart = writer.writePacketHeader (1, 80);

				dssStart = writer.writeCodePoint (8212);
				writer.writeCodePointLength (dssStart);
				writer.writePacketLength (packetStart);
					
				packetStart = 0;
				if (connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit) 
					packetStart = writer.writePacketHeader (3, 64);				
				else 
					packetStart = writer.writePacketHeader (3, 0);

				writer.writeSQLStatement(sql);
				writer.writePacketLength (packetStart);

				if (connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit)
				{
					if (connImpl.IsXAConnection)
					{
						packetStart = writer.writePacketHeader (1, 0);						
						dssStart = writer.writeCodePoint (4181);
						writer.writeInt16(5);
						writer.writeInt16((short)4487);
						writer.writeInt8((sbyte)3);
						writer.writeInt16(8);
						writer.writeInt16((short)6145);
						writer.writeInt32(-1);
						writer.writeInt16(8);
						writer.writeInt16((short)6403);
						writer.writeInt32(268435456);
						writer.writeCodePointLength (dssStart);
						writer.writePacketLength (packetStart);
						
					}
					else 
					{

						packetStart = writer.writePacketHeader (1, 0);
						dssStart = writer.writeCodePoint (8206);
						writer.writeCodePointLength (dssStart);
						writer.writePacketLength (packetStart);
					}
				}
			} catch (Exception e) {
				try {
					writer.empty();
				} catch (UtilException) {
				}

				if (e is UtilException) throw e;
			
				throw e;
			}
		}

		/// <summary>
		/// Returns true to keep reading reply code points and false to stop. It stops at 8709 when
		/// more than one result set was announced (after caching them all) and at 9243 when
		/// processMode is 0 or 1. Unknown code points go to the base class.
		/// </summary>
		internal override bool processCodePoint(short length, short codePoint)  {
			try {
				switch (codePoint) {											
					case 16:	
						processFDODSC(length, true); 
						break;	
				
					case 5242:						
						int endByte=0;
						// A high length bit means an extended length. The low 15 bits give the
						// count of length bytes, and only a 4-byte Int32 length is read.
						if ( ((ushort)length & 32768) == 32768 )
						{
							int CP_WITH_LEN = (ushort)length & 32767;
							if(CP_WITH_LEN == 4)
							{
								int segLen = reader.readInt32();
								endByte = reader.CurrentReadPosition + segLen;
							}
						}
						else
							endByte = reader.CurrentReadPosition + length;
						// SQLCA first, then parameter values. After that, every stored-procedure
						// parameter that has extended data not yet read has it read now.
						processSQLCA();
						updateParameterData();

						for (int i = 0; i < storedProcedureParams.Count; i++) {
						    DRDAParameter sp = (DRDAParameter)storedProcedureParams[i];
						    if ((sp.hasExtendedData)
						        	&& (!sp.readExtendedData)) {
								    processEXTDTAParam(sp,false);
							    }
						} 
					break;
					
					case 8479:
						if (reader.readUInt8() == 241) {
							isCursorHeldOpen = true;
						}
						break;
					// One package entry per result set. Each entry is a 2-byte length, 2 discarded
					// bytes and pkgLen-4 bytes of package data. The array starts at 255 and
					// doubles, so the 256th entry grows it to 510. Reading stops at the list end
					// or when the read position is 0.
					case 8505:
						numResultSets = 0;
						long pkgListEnd = reader.CurrentReadPosition + length;
						packageNameCsnList = new DRDAPkgNamCsn[255];
						do {
							numResultSets++;
							if (numResultSets > packageNameCsnList.Length) {
								DRDAPkgNamCsn[] grownList = new DRDAPkgNamCsn[packageNameCsnList.Length * 2];
								Array.Copy(packageNameCsnList, grownList, packageNameCsnList.Length);
								packageNameCsnList = grownList;
							}
							int pkgLen = reader.readInt16();
							reader.readAndDiscardBytes(2);
							packageNameCsnList[numResultSets - 1] = reader.readPKGNAMCSN(pkgLen - 4, comm);
							packageNameCsnList[numResultSets - 1].QueryInstanceId = null;
						} while (reader.CurrentReadPosition < pkgListEnd && reader.CurrentReadPosition != 0);
						break;
					case 8539:
						// Applies to the first entry only; later entries get theirs in
						// createResultSetCaches.
						packageNameCsnList[0].QueryInstanceId = new byte[length];
						reader.readBytes(packageNameCsnList[0].QueryInstanceId, 0, length);
						break;
					case 8709:
						comm.ResetOverrides();
						// With several result sets, all of them are read now and stored in
						// resultSetArray before returning false.
						if (numResultSets > 1) {
							resultSetArray = new DB2ResultSetImpl[numResultSets];
							createResultSetCaches();
						}
						isCursorOpen = true;
						m_resultType = DRDAResultType.RESULT_RESULTSET;
						if (numResultSets > 1)
							return false;
						break;
					case 9227: 
						processSQLCINRD();
						break;
					case 8728: 
						comm.ResetOverrides();
						reader.readAndDiscardBytes(length);
						break;
					case 8719: 
						comm.ResetOverrides();
						reader.readAndDiscardBytes(length);	
						isCursorOpen = false;
						break;
					case 8729:
						comm.ResetOverrides();
						break;
					case 9235:
						// Only an extended length is discarded here: the low 15 bits count the
						// length bytes that are skipped.
						if ( ((ushort)length & 32768) == 32768 ) {
							int extLen = (ushort)length & 32767;
							reader.readAndDiscardBytes(extLen);
						}
						break;
					case 9230:
						reader.readAndDiscardBytes(length);
						break;
					case 9242:
						processFDODSC(length, false);
						break;
					case 9243:
						// Records where the query data ends and its size, reading a 4-byte
						// extended length when the high bit is set. For example, length 0x8004
						// means an Int32 length follows.
						if ( ((ushort)length & 32768) == 32768 ) {
							int qryLenLen = (ushort)length & 32767;
							if (qryLenLen == 4) {
								int qryLen = reader.readInt32();
								queryDataEndPosition = reader.CurrentReadPosition + qryLen;
								queryDataLen = qryLen;
							}
						}
						else {
							queryDataEndPosition = reader.CurrentReadPosition + length;
							queryDataLen = length;
						}
						if (processMode == 1 || processMode == 0)
							return false;
						break;
					default: return base.processCodePoint (length, codePoint);
				}
			} catch (UtilException ue) {
				throw ue;
			}
			return true;
		}
		
		/*
		 * Read all the result sets and put them in ResultSetCache objects.
		 */
		private void createResultSetCaches() {
			// Scratch chunk buffer; 32800 matches the largest read in cacheCodePoint.
			byte [] dataCache = new byte [32800];
			short length, codePoint;

			// Each pass reads code points until an 8709 or a 9243 block has been consumed, then
			// builds a cached result set from the bytes copied so far.
			for (int i = 0; i < numResultSets; i++) {
				UtilPagedTempBuffer cachedData = new UtilPagedTempBuffer ();

				int currentInsertPos = 0;
				bool done1 = false;
				while (!done1 && !reader.atEndOfReply()) {
					length = reader.readInt16();
					codePoint = reader.readInt16();
					// The 4 header bytes are already consumed, so length is the body size; the
					// 9243 case adds them back because cacheCodePoint stores the header too.
					length -= 4;  //map length is what's left.
					switch (codePoint) {
						case 8539:
							packageNameCsnList[i].QueryInstanceId = new byte[length];
							reader.readBytes(packageNameCsnList[i].QueryInstanceId,0,length);
							done1 = false;
							break;
						case 8709:
							comm.ResetOverrides();
							done1 = true;
							break;
						case 9243:
							currentInsertPos = cacheCodePoint (length+4, 9243, cachedData, currentInsertPos,dataCache, false);
							bool done2 = false;
							bool atEnd = (reader.RemainingBytes == 0);
							// Inner loop copies everything up to the next 8709 or the end of the
							// reply. Continuation 9243 blocks store only their data, so it joins
							// the first block's data.
							while (!done2 && !atEnd) {
								int innerLength = reader.readInt16();
								int innerCp = reader.readInt16();
								switch (innerCp) {
									case 8709 :
										comm.ResetOverrides();
										done2 = true;
										break;
									case 9243 :
										currentInsertPos = cacheCodePoint(innerLength, innerCp , cachedData, currentInsertPos, dataCache, true);
										break;
									default :
										currentInsertPos = cacheCodePoint(innerLength, innerCp , cachedData, currentInsertPos, dataCache, false);
										break;
								}
								if (reader.RemainingBytes == 0)
									atEnd = true;
							}
							done1 = true;
							break;
							
						default:
							// Other code points such as descriptors go through the normal
							// dispatcher, which can fill Columns for this set.
							processCodePoint (length, codePoint);
							done1 = false;
							break;
				
						}
				}
					
				resultSetArray[i] = new DB2ResultSetImpl((DRDAStatementRequest) this, comm);
				resultSetArray[i].makeResultSetCached (cachedData, currentInsertPos, Columns, Parameters, packageNameCsnList[i], true);
				// Only the last cached result set's request gets chainCommit.
				if ((i+1) == numResultSets)
					resultSetArray[i].request.chainCommit = true;
				// Cleared so the next result set is built only from columns described after this
				// point.
				Columns = null;

			}
		}

		
		/// <summary>
		/// Reads one type descriptor per existing column into Columns, which is indexed from 1.
		/// colDescLen is not read.
		/// </summary>
		internal void updateColumnDescriptions (int colDescLen) {						
			int numCols = Columns.Count;
			for (int i = 0; i < numCols; i++) {
				// Every 84 columns, 3 bytes are discarded before the next descriptor; for example
				// at i = 84, before the 85th column.
				if (i%84 == 0 && i != 0){ 
					reader.readAndDiscardBytes(3);
				} 
				
				DB2Column column = (DB2Column)Columns[i+1];
				column.fdocaType = (DRDAType) reader.readUInt8 ();
				column.ColumnDb2DbType = DRDAUtil.Drda2DB2DbType (column.fdocaType);
				column.ColumnDb2Type = DRDAUtil.Drda2DB2Type (column.fdocaType);

				// Nullability comes from the type byte's parity: even means not nullable, odd
				// means nullable.
				if (((short)column.fdocaType % 2) == 0)
					column.AllowDBNull = CommonTertiary.FALSE;
				else
					column.AllowDBNull = CommonTertiary.TRUE;

				switch (column.ColumnDb2DbType) {
					// binary
					case DB2DbType.LongVarBinary:
					case DB2DbType.VarBinary:
					case DB2DbType.Binary:

						if (column.ColumnDb2DbType == DB2DbType.LongVarBinary ||
						    column.ColumnDb2DbType == DB2DbType.VarBinary)
							column.setLongDataBuffer ();

						column.fdocaLen = reader.readInt16 ();  
						column.Precision = (byte) column.fdocaLen;
						break;			
					
					// decimal
					case DB2DbType.Decimal:
						column.Precision = reader.readUInt8 ();
						column.Scale = reader.readInt8 ();
						// Length is derived, not read: precision 7 gives 7/2+1 = 4 bytes,
						// precision 10 gives 6.
						column.fdocaLen = (column.Precision / 2) + 1;

						break;

					//integer
					case DB2DbType.SmallInt:
						column.fdocaLen = reader.readInt16 ();
						column.Precision = 5;
						break;
					case DB2DbType.Integer:
						column.fdocaLen = reader.readInt16 ();
						column.Precision = 10;
						break;
					
					// floating point
					case DB2DbType.Real:
						column.fdocaLen = reader.readInt16 ();
						column.Precision = 7;
						break;
					case DB2DbType.Double:
						column.fdocaLen = reader.readInt16 ();
						column.Precision = 15;
						break;

					// characters
					case DB2DbType.LongVarChar:
					case DB2DbType.VarChar:
					case DB2DbType.Graphic:						
					case DB2DbType.LongVarGraphic:
					case DB2DbType.RowID:
					case DB2DbType.Time:
					case DB2DbType.Timestamp:  
					// Everything not matched above also lands here, including VarGraphic and
					// DbClob. Those two still get the DBCS encoding through the check below.
					default:

						if (column.ColumnDb2DbType == DB2DbType.LongVarChar ||
						    column.ColumnDb2DbType == DB2DbType.VarChar)
							column.setLongDataBuffer ();

						column.fdocaLen = reader.readInt16 ();
						column.Precision = (byte) column.fdocaLen;
						column.fdocaScale = 0;
						column.Scale = (short) column.fdocaScale;
						column.ColumnEncoding = comm.ServerEncoding;

						if (column.ColumnDb2DbType == DB2DbType.Graphic ||
						    column.ColumnDb2DbType == DB2DbType.VarGraphic ||
						    column.ColumnDb2DbType == DB2DbType.LongVarGraphic ||
						    column.ColumnDb2DbType == DB2DbType.DbClob)
							column.ColumnEncoding = comm.ServerDBCSEncoding;
						// Timestamp scale is fixed at 6 regardless of what was read.
						if (column.ColumnDb2DbType == DB2DbType.Timestamp)
							column.Scale = 6;
						break;
				}
			}  
		}

		/// <summary>
		/// Decides whether to cache the codePoint into UtilPagedTempBuffer along with this codePoint or there is some other way for the data to be cached.
		/// </summary>
		private int cacheCodePoint(int length, int codePoint, UtilPagedTempBuffer cachedData, int currentInsertPos, byte[] dataCache, bool cacheDataOnly)
		{
			int segLen    = 0;			
			// A length of 32776 means a four-byte segment length follows; this length then sets
			// how much data is copied.
			if ((ushort)length == 32776)
				segLen = reader.readInt32();
			if (!cacheDataOnly)
			{
				// The header is stored big-endian. For example, length 0x1234 is stored as 0x12
				// then 0x34, followed by the code point and any segment length.
				cachedData.write (currentInsertPos++,(byte)((length >> 8) & 0xff));
				cachedData.write (currentInsertPos++,(byte)((length)      & 0xff));
				cachedData.write (currentInsertPos++,(byte)((codePoint >> 8) & 0xff));
				cachedData.write (currentInsertPos++,(byte)((codePoint)      & 0xff));
				if (segLen != 0)
				{
					cachedData.write (currentInsertPos++,(byte)((segLen >> 24) & 0xff));
					cachedData.write (currentInsertPos++,(byte)((segLen >> 16) & 0xff));
					cachedData.write (currentInsertPos++,(byte)((segLen >> 8) & 0xff));
					cachedData.write (currentInsertPos++,(byte)(segLen & 0xff));

				}
			}
			int dataLength = 0 ;
			if (segLen != 0)
				dataLength = segLen;
			else
				dataLength = length - 4;
			int totalRead = 0;
			// Data is copied in chunks of at most 32800 bytes, and each step advances by what
			// readBytes actually returned. A segment of 70000 takes at least three reads, such as
			// 32800, 32800 and 4400. The returned position is where the next copy starts.
			while (dataLength > 0)
			{
				totalRead = reader.readBytes(dataCache, 0, ((32800 < dataLength) ? 32800 : dataLength));
				cachedData.write (currentInsertPos, dataCache, 0, totalRead);
				currentInsertPos += totalRead;
				dataLength -= totalRead;
			}
			return currentInsertPos;
		}
	}
}
