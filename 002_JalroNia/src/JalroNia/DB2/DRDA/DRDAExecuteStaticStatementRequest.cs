using System;
using System.Data;
using JalroNia.DB2;

namespace JalroNia.DB2.DRDA
{
	///<summary>
	///The DRDAExecuteStaticStatementRequest class is a subclass of DRDAStatementRequest.  It handles the
	///formatting of an execute static statement request and processing the reply from a DRDA Server.
	///</summary>
	internal class DRDAExecuteStaticStatementRequest : DRDAStatementRequest
	{
		private const string footprint = "$Revision:   1.2  $";

		// Instance variables which store the descriptors of parameters in the PROGRAMINTO list for CALL statements
		// For CALL statements, the parameters listed in the PROGRAM PARAMETERS would be stored by the Parameters property inherited
		// from DB2Command and for the parameters listed in the PROGRAM INTO list are stored in this variable

		protected DB2ParameterCollection m_intoParameterDescriptions;

		internal DB2ParameterCollection IntoParameters
		{
			get
			{
				return m_intoParameterDescriptions;
			}
			set
			{
				m_intoParameterDescriptions = value;
			}
		}

		/// <summary>
		/// Constructor for the DRDAExecuteStaticStatementRequest class.  Calls the base class (DRDAStatementRequest) constructor.
		/// </summary>
		/// <param name="implConn">The DB2ConnectionImpl object for the Connection to perform the statement</param>
		/// <param name="commObj">The DRDACommunication object to be used for the DRDA Communications T.C.P./I.P. port and streams</param>
		/// <param name="reader">The DRDAByteOrderedDataReader object to be used for the DRDA Communications T.C.P./I.P. input stream</param>
		/// <param name="writer">The DRDAByteOrderedDataWriter object to be used for the DRDA Communications T.C.P./I.P. output stream</param>
		/// <param name="pkgCsn">Attribute values from the command object needed to build the different DRDA information tokens</param>
		internal DRDAExecuteStaticStatementRequest(DB2ConnectionImpl implConn,
			DRDACommunication commObj,
			DRDAByteOrderedDataReader reader,
			DRDAByteOrderedDataWriter writer,
			DRDAPkgNamCsn pkgCsn) : base(implConn, commObj, reader, writer, pkgCsn)
		{
			m_intoParameterDescriptions = null;
		}

		/// <summary>
		/// Writes the EXCSQLSTT command to the output stream to the server with the supplied parameters.
		/// </summary>
		internal void writeEXCSQLSTT()
		{
			// On any failure the buffered output is discarded before rethrowing, so a half-built
			// request is never sent on a later flush.
			try
			{
				//For XA Connection outside a global transaction, an extra chained block is written first
				if (connImpl.IsXAConnection && !connImpl.inGlobalTransaction)
				{
					// The XA block is written as its own chained packet ahead of the EXCSQLSTT, so
					// it always reaches the server before the statement.
					int rdbcmmPktStart = writer.writePacketHeader(1, 0x40);
					int rdbcmmCodePtPos = writer.writeCodePoint(0x1055);
					writer.writeInt16(5);
					writer.writeInt16(0x1187);
					writer.writeInt8((sbyte)9);
					writer.writeInt16(8);
					writer.writeInt16(0x1801);
					writer.writeInt32(-1);
					writer.writeInt16(8);
					writer.writeInt16(0x1903);
					writer.writeInt32(0);
					writer.writeCodePointLength(rdbcmmCodePtPos);
					writer.writePacketLength(rdbcmmPktStart);
				}

				int excsqlsttPktStart = writer.writePacketHeader(1, 0x50);
                int excsqlsttCodePtPos = writer.writeCodePoint(0x200B);//EXCSQLSTT

				// Prepare the section link for PACKAGE NAMECSN
				writer.writePKGNAMCSN(PackageConsistencyToken);

				// Each parameter here is written as a two-byte length, a two-byte code point, then
				// the value; the length counts all of them, so 5 means a one-byte value.
				writer.writeInt16(5);
				writer.writeInt16(0x2111);
				writer.writeInt8(0xF1);

				// Prepare the section link for array input
				if (parmArraySize > 0)
				{
					// Length 8 covers the 2-byte length, the 2-byte code point and the 4-byte row
					// count.
					writer.writeInt16(8);
					writer.writeInt16(0x213A);
					writer.writeInt32(parmArraySize);

					writer.writeInt16(5);
					writer.writeInt16(0x2159);
					writer.writeInt8(Convert.ToInt32(true));
				}

				writer.writeCodePointLength(excsqlsttCodePtPos);
				writer.writePacketLength(excsqlsttPktStart);

				// The loop body runs at least once, so a non-array execute (parmArraySize 0) still
				// sends its single row of parameter data.
				int arrayCounter = 0;
				do
				{
					if (Parameters != null && Parameters.Count > 0)
					{
						int extendedDataPacketStart = 0;
						// Every row except the last is chained with the same-correlator flag; for
						// example, with parmArraySize 3, rows 0 and 1 take this branch and row 2
						// takes the else branch.
						if (arrayCounter < (parmArraySize-1))
						{
							extendedDataPacketStart = writer.writePacketHeader(3, 0x50); //50 for on last PARMCH query block
						}
						else
						{
                            // The last row carries the chain flag only when a commit block will
                            // follow; otherwise it ends the chain.
                            if(connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit && !isStoredProcedure)
							    extendedDataPacketStart = writer.writePacketHeader(3, 0x40); //40 for continue on error query block
                            else
                                extendedDataPacketStart = writer.writePacketHeader(3, 0);
						}

                        int sqldtaPos = writer.writeCodePoint(0x2412);//SQLDTA
						int queryDataDescPos = writer.writeCodePoint(0x0010);//QRYDSC

						// Array executes describe the row at arrayCounter; -1 selects the
						// single-row description.
						if(parmArraySize > 0)
							writeFDODSC(false, arrayCounter);
						else
							writeFDODSC(false, -1);

						writer.writeCodePointLength(queryDataDescPos);

                        int queryDataPos = writer.writeCodePoint(0x147A); //QRYDTA

						writeFDODTA();
						writer.writeCodePointLength(queryDataPos);
						writer.writeCodePointLength(sqldtaPos);

						// When LOB values follow as separate EXTDTA objects, the header is
						// rewritten so the query block is chained to the data streams that follow
						// it.
						if (lobInsertPos != 0)
						{	
							// This is a parameter INSERT with LOB values
							// Some or all the LOB are extended data so send query block (what we have so far) before writing extended
							// data stream
							writer.writeNewPacketHeaderWithLen(extendedDataPacketStart, 3, 0x50);  //Last-On-Query-Block
						}
						else
							writer.writePacketLength(extendedDataPacketStart);

						if (lobInsertPos != 0)
						{
							// We know we are inserting or updating LOB data so send binary data stream now
							for(int i = 0; i < lobInsertPos; i++)
							{
								// Each pending block is sent before its LOB stream so that the
								// stream follows it in order; the last LOB is flagged so the chain
								// ends there.
								writer.send(false);

								DB2Parameter parm = Parameters[lobColumns[i]];
								writeEXTDTA(parm, (i==(lobInsertPos-1)));
							}
						}    
					}
					arrayCounter++;
				} while (arrayCounter < parmArraySize);

                // A commit is chained only under autocommit outside a global transaction, and
                // never after a stored procedure call.
                if(connImpl.AutoCommit && !connImpl.inGlobalTransaction && chainCommit && !isStoredProcedure)
                    if (connImpl.IsXAConnection)
                    {
                        // Prepare the one phase commit block for the XA connection
                        int rdbcmmPktStart = writer.writePacketHeader(1, 0);
                        int rdbcmmCodePtPos = writer.writeCodePoint(0x1055);
                        writer.writeInt16(5);
                        writer.writeInt16(0x1187);
                        writer.writeInt8((sbyte)3);
                        writer.writeInt16(8);
                        writer.writeInt16(0x1801);
                        writer.writeInt32(-1);
                        writer.writeInt16(8);
                        writer.writeInt16(0x1903);
                        writer.writeInt32(0x10000000);
                        writer.writeCodePointLength(rdbcmmCodePtPos);
                        writer.writePacketLength(rdbcmmPktStart);
                    }
                    else
                    {
                        // Prepare the RDBCMM
                        int rdbcmmPktStart = writer.writePacketHeader(1, 0);
                        int rdbcmmCodePtPos = writer.writeCodePoint(0x200E);	//RDBCMM
                        writer.writeCodePointLength(rdbcmmCodePtPos);
                        writer.writePacketLength(rdbcmmPktStart);
                    }
			}
			catch (Exception Exception_ex)
			{
				try
				{
					writer.empty();
					System.Console.WriteLine(Exception_ex.StackTrace);
				}
				catch (MiviTra.Utility.UtilException)
				{
				}
					
				// Rethrowing the caught object resets its stack trace to this line; the trace is
				// printed first so it is not lost.
				throw Exception_ex;
			}
		}

		/// <summary>
		/// Builds one output parameter description per FDOCA triplet entry until fdoLen bytes are
		/// used up; each entry is 1 type byte plus 2 length bytes, or type, precision and scale
		/// bytes for decimals.
		/// </summary>
		internal override void updateParameterDescriptions(int fdoLen)
		{
			int remainingLen = fdoLen;
			int bytesToRead = 0;
			int colType = 0;
			int scale = 0;
            int ccsidTok = 0;

			// Descriptions accumulate across calls; the collection is created only on first use.
			if (m_intoParameterDescriptions == null)
			{
				m_intoParameterDescriptions = new DB2ParameterCollection();
			}

			// The body runs at least once, so fdoLen of zero or less still reads one entry.
			do
			{
				DB2Parameter newDbParm = new DB2Parameter();
				m_intoParameterDescriptions.Add(newDbParm);
				newDbParm.Direction = ParameterDirection.Output;

				ccsidTok = 0;
				//For each parameter, there should be :
				//1. 1 byte Protocol Type
				colType = reader.readUInt8();
				remainingLen -= 1;

				// With late descriptors the wire type is an index into fdocaMap, whose entries map
				// it to the real type and its CCSID.
				if (hasLateDesc)
				{
					for (int t = 0; t < fdocaMap.Count; t++)
					{
						if (((int[])fdocaMap[t])[0] == colType)
						{
							colType = ((int[])fdocaMap[t])[1];
							ccsidTok = ((int[])fdocaMap[t])[3];
							break;
						}
					}
				}
			
				//Derive the MapDb2Type from the colType.
				DB2DbType paramDbType = DRDAUtil.Drda2DB2DbType((DRDAType)colType);
				newDbParm.DB2DbType = paramDbType;
				newDbParm.IsNullable = DRDAUtil.IsNullableDRDAType((DRDAType)colType);
				// Value stays null until updateParameterData fills it from the reply.
				newDbParm.Value = null;					//Set it to null for now. This will cause a parameter to be treated as an Input Parameter.
				
				System.Text.Encoding enc = comm.ServerEncoding;
				switch(paramDbType)
				{
					//2. 1 byte PreciseLength
					//3. 1 byte scale
					case DB2DbType.Decimal:
						bytesToRead = reader.readInt8();
						remainingLen -= 1;
						scale = reader.readInt8();
						remainingLen -= 1;
						break;
					case DB2DbType.DbClob:
						scale = 0;
						bytesToRead = reader.readInt16();
						remainingLen -= 2;
						enc = comm.ServerDBCSEncoding;
						break;
					//2. 2 byte Length
					default:
						scale = 0;
						bytesToRead = reader.readInt16();
						remainingLen -= 2;
						break;
				}
				// A CCSID from the late descriptor overrides the encoding chosen above; a value
				// matching none of the server's three CCSIDs is looked up by its code page name.
				if (ccsidTok!=0)
				{
					if(ccsidTok == comm.ServerSBCS)
						enc = comm.ServerEncoding;
					else if( ccsidTok == comm.ServerMBCS)
						enc = comm.ServerMBCSEncoding;
					else if( ccsidTok == comm.ServerDBCS)
						enc = comm.ServerDBCSEncoding;
					else
						enc = MiviTra.Utility.UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ccsidTok));
				}
				newDbParm.m_drdaParam = new DRDAParameter(newDbParm, colType, bytesToRead, scale, true, enc);
			} while (remainingLen > 0);
		}

		/// <summary>
		/// Reads output parameter values in description order; the reader must be positioned at the
		/// row's leading indicator byte.
		/// </summary>
		internal override void updateParameterData()
		{
			int numParameters = IntoParameters.Count;
			bool bIsNull = false;
			
			// Check the Indicator byte for ALL_NULLS_INDICATOR
			int indByte = reader.readInt8();
			// An all-nulls indicator of -1 means no per-parameter indicators or values follow, so
			// every parameter is treated as null.
			if (indByte == -1)
				bIsNull = true;

			for(int i = 0; i < numParameters; i++)
			{
				//Loop through the parameter collection.
				//Check the QRYDAT for the following :
				//	1.) if the parameter is not nullable, we must read the parameter
				//	2.) if it is nullable, check the next byte.
				//		If it is 0x00, that means the parm is non-null, so read it.
				//		If it is 0xFF / NULL, then this parm is null.  Mark it null, and move to next parm.

				DB2Parameter dbParam = IntoParameters[i];
				dbParam.m_drdaParam.isNullable = dbParam.IsNullable;

				//Assume it is NOT null
				bool bParamIsNull = false;

				//Check if it is nullable
				if(dbParam.IsNullable)
				{
					//If it is, check the next byte for the indicator
					if (bIsNull == false)
					{
						int qrydatInd = reader.readUInt8();
						// 0x80 marks a parameter with no output value; it is treated as null and
						// its value is left untouched instead of being set to DBNull.
						if (qrydatInd == 0xFF || qrydatInd == 0x80)
							bParamIsNull = true;
						else
							bParamIsNull = false;
						if (qrydatInd == 0x80)
							dbParam.m_drdaParam.isOutParam = false;
					}
				}

				if (bParamIsNull == false && bIsNull == false)
				{
					//Read based on drda type
					switch(dbParam.DB2DbType)
					{
						//Character
						case DB2DbType.Char:
							dbParam.Value = reader.readEncodedString(dbParam.m_drdaParam.fdocaLen, dbParam.m_drdaParam.enc);
							break;
						//VarChar
						case DB2DbType.LongVarChar:
						case DB2DbType.VarChar:
							int len = reader.readInt16();
							dbParam.Value = reader.readEncodedString(len, dbParam.m_drdaParam.enc);
							break;

						//LOBs
						case DB2DbType.Clob:
							// LOB values arrive later as EXTDTA; only the length is read here and
							// processCodePoint fetches the data.
							dbParam.m_drdaParam.lobLength = reader.readUInt32();
							dbParam.m_drdaParam.hasExtendedData = true;
							break;
						case DB2DbType.DbClob:
							dbParam.m_drdaParam.lobLength = reader.readUInt32();
							dbParam.m_drdaParam.hasExtendedData = true;
							break;
						case DB2DbType.Blob:
							dbParam.m_drdaParam.lobLength = reader.readUInt32();
							dbParam.m_drdaParam.hasExtendedData = true;
							break;

						//BigInt
						case DB2DbType.BigInt:
							// Not checking if the server is a Z server as this DB2DbType is not applicable for Z/OS and iSeries currently
							// The following line in the else condition might need to be changed if support for Big Int are made available
							// on these platforms

							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							dbParam.Value = reader.readInt64();
							break;

						//SmallInt
						case DB2DbType.SmallInt:
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							dbParam.Value = reader.readInt16();
							break;

						//Integer
						case DB2DbType.Integer:
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							dbParam.Value = reader.readInt32();
							break;
						
						//Double can be 2 types of binary big-endian
						//IEEE 64-bit - all platforms
						//IBM 64-bit - IBM Z/OS, IBM OS/390, IBM P-Series
						case DB2DbType.Double:
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							
							// MVS servers may send IBM hexadecimal floating point, which is
							// converted to IEEE here.
							if (comm.ServerType == DRDAPlatform.MVS)	
							{
								byte[] doubleBytes = new byte[8];
								reader.readBytes(doubleBytes, 0, 8);								
								dbParam.Value = DRDAUtil.ibm2IeeeDoubleFloat(doubleBytes);
							}
							else 
							{
								dbParam.Value = reader.readIEEE64BitDouble();
							}
							break;

						//Float can be 2 types of binary big-endian
						//IEEE 32-bit - all platforms
						//IBM 32-bit - IBM Z/OS, IBM OS/390, IBM P-Series
						case DB2DbType.Real:
							reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
							
							if (comm.ServerType == DRDAPlatform.MVS)	
							{
								byte[] floatBytes = new byte[4];
								reader.readBytes(floatBytes, 0, 4);
								dbParam.Value = DRDAUtil.ibm2IeeeSingleFloat(floatBytes);
							}
							else
							{
								dbParam.Value = reader.readIEEE32BitFloat();
							}
							break;
						//Big decimal can be 2 types
						//ZONED - Z/OS, OS/390
						//PACKED - all servers.
						case DB2DbType.Decimal:
							// Types 0x10 and 0x11 are zoned decimal, one digit per byte; otherwise
							// the value is packed, two digits per byte plus a sign nibble, e.g.
							// precision 7 reads 7/2+1 = 4 bytes.
							if (dbParam.m_drdaParam.fdocaType == 0x10 || dbParam.m_drdaParam.fdocaType == 0x11)
								dbParam.Value = reader.readZonedDecimal(dbParam.m_drdaParam.fdocaLen, dbParam.m_drdaParam.fdocaScale);
							else
								dbParam.Value =  reader.readDecimal(((dbParam.m_drdaParam.fdocaLen)/2) + 1, dbParam.m_drdaParam.fdocaScale);
							break;

						//Date
						case DB2DbType.Date:
							dbParam.Value = reader.readDate(dbParam.m_drdaParam.enc);
							break;

						//Time
						case DB2DbType.Time:
							dbParam.Value =  reader.readTime(dbParam.m_drdaParam.enc);
							break;

						//Timestamp
						case DB2DbType.Timestamp:
							dbParam.Value = reader.readTimeStamp(dbParam.m_drdaParam.enc);
							break;
						//bytes
						case DB2DbType.Binary:
						{
							byte[] binBLOB = new byte[(int)dbParam.m_drdaParam.fdocaLen];
							reader.readBytes(binBLOB, 0, dbParam.m_drdaParam.fdocaLen);
							dbParam.Value = binBLOB;
						}
							break;
						//varbinary
					case DB2DbType.LongVarBinary:
					case DB2DbType.VarBinary:
						{
							int len2 = reader.readInt16();
							byte[] varBin = new byte[(int)len2];
							reader.readBytes(varBin, 0, len2);
							dbParam.Value = varBin;
						}
							break;
					}

					reader.interpretAsBigEndian = true;	//Reset to network order.
				}
				else 	//this is a null parameter
				{
					if (dbParam.m_drdaParam.isOutParam)	//Will happen if this parm is null for this exec
					{
						dbParam.Value = System.DBNull.Value;
					}
				}
			}
		}

		/// <summary>
		/// Returns false only to stop processing at query data in modes 0 and 1; all other handled
		/// code points return true.
		/// </summary>
		internal override bool processCodePoint(short length, short codePoint)
		{
			try
			{
				switch (codePoint)
				{
					case 0x0010: //QRYDSC
						processFDODSC(length, true);
						break;

					case 0x147A: //QRYDTA
						// An extended length of 4 bytes precedes the data
						if (((length) & 0x8000) == 0x8000)
						{
							int extLen = (length) & 0x7FFF;
							if (extLen == 4)
								reader.readInt32();
						}
						processSQLCA();
						updateParameterData();

						// Check each parameter - if it has extended data, read from the EXTDTA command in the reply
						for (int i = 0; i < m_intoParameterDescriptions.Count; i++)
						{
							DRDAParameter dbParm = m_intoParameterDescriptions[i].m_drdaParam;

							// Read the extended data individually - each EXTDTA will only have one parameter
							if ((dbParm.hasExtendedData) && (!dbParm.readExtendedData))
							{
								processEXTDTAParam(dbParm, false);
							}
						}
						break;
	
					case 0x211F:
                        if (reader.readUInt8() == 0xF1)
                            isCursorHeldOpen = true;
						break;

					case 0x2139:
						// Read the package name and consistency token of each returned result set
						numResultSets = 0;
						long endPosition = reader.CurrentReadPosition + length;
						// Capacity is fixed at 255 result sets; a reply listing more throws
						// instead of overflowing the array.
						packageNameCsnList = new DRDAPkgNamCsn[255];
						do
						{
							if (numResultSets >= packageNameCsnList.Length)
								throw new InvalidOperationException("The server returned more result sets than can be processed.");
							numResultSets++;
							int entryLen = reader.readInt16();
							// Each entry begins with a 2-byte length and a 2-byte code point, so
							// the package name and token take entryLen minus 4 bytes.
							if (entryLen < 4)
								throw new InvalidOperationException("The server returned an invalid result set package entry length.");
							reader.readAndDiscardBytes(2);
							packageNameCsnList[numResultSets - 1] = reader.readPKGNAMCSN(entryLen - 4, comm);
							packageNameCsnList[numResultSets - 1].QueryInstanceId = null;
						} while (reader.CurrentReadPosition < endPosition && reader.CurrentReadPosition != 0);
						break;

					case 0x215B:
						// Query instance id of the first result set
						if (length < 0)
							throw new InvalidOperationException("The server returned an invalid query instance id length.");
						// Without a result set list the instance id has no owner, so its bytes are
						// skipped to keep the reader in step.
						if (packageNameCsnList == null || packageNameCsnList[0] == null)
						{
							reader.readAndDiscardBytes(length);
							break;
						}
						packageNameCsnList[0].QueryInstanceId = new byte[length];
						reader.readBytes(packageNameCsnList[0].QueryInstanceId, 0, length);
						break;

					case 0x240B:
						processSQLCINRD();
						break;

					case 0x2219:
						//Reset the overrides.
						comm.ResetOverrides();
						break;

					case 0x2218:
						//Reset the overrides.
						comm.ResetOverrides();

						reader.readAndDiscardBytes(length);
						break;

					case 0x220F:
						//Reset the overrides.
						comm.ResetOverrides();

						reader.readAndDiscardBytes(length);
						//We hit an ERROR, so the cursor is not open
						isCursorOpen = false;
						break;

                    case 0x2413:
                        // Skip the extended length bytes if present
                        if(((length) & 0x8000) == 0x8000)
                        {
                            int totalSqlLen = (length) & 0x7FFF;
                            reader.readAndDiscardBytes(totalSqlLen);
                        }
                        break;

					case 0x240E:
						reader.readAndDiscardBytes(length);
						break;

					case 0x241A:
						processFDODSC(length, false);
						break;

					case 0x241B:
						// Record where the query data ends
						if (((length) & 0x8000) == 0x8000)
						{
							int extLen = (length) & 0x7FFF;
							if (extLen == 4)
							{
								int dataLen = reader.readInt32();
								queryDataEndPosition = reader.CurrentReadPosition + dataLen;
								queryDataLen = dataLen;
							}
						}
						else
						{
							// queryDataEndPosition marks where query data ends; it is used when
							// reading rows.
							queryDataEndPosition = reader.CurrentReadPosition + length;
							queryDataLen = length;
						}
						if (processMode == 1 || processMode == 0)
							return false;
						break;
					
					default:
						return base.processCodePoint(length, codePoint);
				}
			}
			catch (MiviTra.Utility.UtilException Exception_ex)
			{
				throw Exception_ex;
			} 
			return true;
		}
	}
}
