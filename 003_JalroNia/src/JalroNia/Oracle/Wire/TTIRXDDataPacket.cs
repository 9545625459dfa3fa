/*
 * Writes input bind values and reads either one result row or output bind values for an execute
 * call. An instance built with columns reads a row on each streamIn, repeating a column's previous
 * value when SentMask marks it unsent. An instance built with parameters writes input binds in
 * streamOut and reads output binds in streamIn. SetExecuteMode chooses the layout of cursor
 * outputs from the call kind and ServerVersionNumber. The last writer and reader are kept so the
 * append and read helpers can continue the same stream, so streamOut or streamIn must run before
 * them.
 */
namespace JalroNia.Oracle.Wire
{
	// The RXD packet

	internal class TTIRXDDataPacket : TTIDataPacket
	{
		internal const string footprint = "$Revision:   1.41  $";

		internal TTIRXDDataPacket(OracleSession session) : base(TTIPacketCode.TTIRXD)
		{
			m_session = session;
			m_mode = RxdMode.OALL7;
		}

		internal TTIRXDDataPacket(OracleSession session, OracleColumnCollection columns) : this(session)
		{
			m_columns = columns;
		}

		internal TTIRXDDataPacket(OracleSession session, OracleInternalParameterCollection parameters) : this(session)
		{
			m_parameters = parameters;
		}

		/// <summary>
		/// OALL8 calls pick one of two modes at ServerVersionNumber 920000. Any other call uses
		/// OALL7, which is also the constructor's default.
		/// </summary>
		internal void SetExecuteMode(bool usingOAll8)
		{
			if (usingOAll8)
			{
				if (m_session.ServerVersionNumber >= 920000)
				{
					m_mode = RxdMode.OALL8_92;
				}
				else
				{
					m_mode = RxdMode.OALL8_BEFORE_92;
				}
			}
			else
			{
				m_mode = RxdMode.OALL7;
			}
		}

		/* This is for outputting from the client */
		internal override void streamOut(OracleDataConsumer writer)
		{
			// Store the writer for later use by appendRXDData()
			m_writerInUse = writer;

			if (m_parameters != null)
			{
				// Parameters marked BindAtEndOfRxd are skipped in this pass and written in a
				// second pass after all the others, so their values come last.
				bool bindAtEnd = false;

				for (int j = 0; j < m_parameters.Count; j++)
				{
					OracleInternalParameter parameter = m_parameters.at(j);

					if (parameter.IsNativeDirectionIn)
					{
						int iterations = 0;

						// An associative array sends its element count first, then one value per
						// element while CurrentRow walks the elements. CurrentRow is reset to 0
						// after a multi-element array.
						if (parameter.AssocArrayCount != 0)
						{
							// Write the array size
							iterations = parameter.AssocArrayCount;
							writer.writeSB4(iterations);
						}
						else
						{
							iterations = 1;
						}

						for (int i = 0; i < iterations; i++)
						{
							if (iterations > 1)
								parameter.CurrentRow = i;

							// A parameter with BindMaxLength 0 writes nothing.
							if (parameter.BindMaxLength != 0)
							{
								if (parameter.BindAtEndOfRxd)
								{
									bindAtEnd = true;
								}
								else
								{
									// Bind types 112 and 113 are preceded by an SB4 of 86.
									if (parameter.BindType == 112 || parameter.BindType == 113)
									{
										writer.writeSB4(86);
									}
	
									// A null value is sent as a single zero byte.
									if (parameter.NativeDataIn == null || parameter.IsInNull)
									{
										writer.writeByte(0);
									}
									else
									{
										writer.writeCLR(parameter.NativeDataIn, parameter.NativeDataInOffset, parameter.NativeDataInLength);
									}
								}
							}
						}
	
						if (iterations > 1)
							parameter.CurrentRow = 0;
					}
				}

				if (bindAtEnd)
				{
					for (int j = 0; j < m_parameters.Count; j++)
					{
						OracleInternalParameter parameter = m_parameters.at(j);

						if (parameter.IsNativeDirectionIn)
						{
							if (parameter.BindAtEndOfRxd && parameter.BindMaxLength != 0)
							{
								if (parameter.NativeDataIn == null || parameter.IsInNull)
								{
									writer.writeByte(0);
								}
								else
								{
									writer.writeCLR(parameter.NativeDataIn, parameter.NativeDataInOffset, parameter.NativeDataInLength);
								}
							}
						}
					}
				}
			}
		}

		/* This is for inputting on the client */
		internal override void streamIn(OracleDataProvider reader)
		{
			// Store the reader for later use by readRXDData()
			m_readerInUse = reader;

			// When a mask is set, a column whose bit is clear takes the previous row's value
			// through DuplicatePrevious and reads nothing from the stream.
			if (m_columns != null)
			{
				for (int i = 0; i < m_columns.Count; i++)
				{
					OracleColumn column = m_columns[i];

					if (m_sentMask != null && SkipValue(i))
					{
						column.DuplicatePrevious();
					}
					else
					{
						column.ReadValue(reader);
					}
				}
			}
			else if (m_parameters != null)
			{
				for (int j = 0; j < m_parameters.Count; j++)
				{
					OracleInternalParameter parameter = m_parameters.at(j);

					if (parameter.IsNativeDirectionOut)
					{
						int oArrayVarSize;

						// When BindMaxAssocArrayCount is nonzero, the reply starts with an element
						// count. That count is stored in AssocArrayCount and sets how many values
						// follow.
						if (parameter.BindMaxAssocArrayCount == 0)
							oArrayVarSize = 1;
						else
						{
							oArrayVarSize = reader.readSB4();
							parameter.AssocArrayCount = oArrayVarSize;
						}

						for (int h = 0; h < oArrayVarSize; h++)
						{
 							parameter.CurrentRow = h;

							switch (parameter.BindType)
							{
								case 1:
								case 2:
								case 6:
								case 11:
								case 12:
								case 15:
								case 23:
								case 96:
								case 97:
								case 100:
								case 101:
								case 104:
								case 180:
								case 181:
								case 231:
								{
									// The value is read into the parameter's own buffer, capped at
									// BindMaxLength, and an SB2 indicator follows it. A nonzero
									// indicator sets NativeDataOutLength to int.MaxValue.
									parameter.NativeDataOutLength = reader.readCLRInBuf(parameter.NativeDataOut, parameter.NativeDataOutOffset, parameter.BindMaxLength);

									// Is this value NULL?
									short sIndicator = reader.readSB2();

									if (sIndicator == 0)
										continue;
									else
									{
										// mark field as invalid
										parameter.NativeDataOutLength = int.MaxValue;
										continue;
									}
								}

								case 8:
								case 24:
								{
									// These types are read into a new array of at most 4000 bytes
									// instead of the preallocated buffer.
									parameter.NativeDataOut = reader.readCLR(4000);
									parameter.NativeDataOutLength = parameter.NativeDataOut.Length;

									// Is this value NULL?
									short sIndicator = reader.readSB2();
	
									if (sIndicator == 0)
											continue;
									else
									{
										// mark field as invalid
										parameter.NativeDataOutLength = int.MaxValue;
										continue;
									}
								}

								case 112:
								case 113:
								case 114:
								{
 									// 32 bit piece header
									if (reader.readSB4() != 0)
									{
										// When the piece header is zero, no data is read and
										// NativeDataOutLength is left unchanged before the
										// indicator check.
										parameter.NativeDataOutLength = reader.readCLRInBuf(parameter.NativeDataOut, parameter.NativeDataOutOffset, parameter.BindMaxLength);
									}

									// Is this value NULL?
									short sIndicator = reader.readSB2();
 
									if (sIndicator == 0)
											continue;
									else
									{
										// mark field as invalid
										parameter.NativeDataOutLength = int.MaxValue;
										continue;
									}
								}

								case 102:
								case 116:
								{
									// In every mode except OALL8_BEFORE_92 a column description
									// follows. It is parsed with TTIDCBDataPacket and stored on
									// RefCursorInfo; the older mode sends only a single byte. In
									// both cases the cursor handle comes next.
									if (m_mode != RxdMode.OALL8_BEFORE_92)
									{
										reader.readByte();
										reader.skipUB2();
 
										// Get the columns description packet
										TTIDCBDataPacket	dataPacket = new TTIDCBDataPacket(m_session);
										dataPacket.ColumnsStreamIn(reader);
										parameter.RefCursorInfo.Columns = dataPacket.Columns;
									}
									else
									{
										reader.readByte();
									}
									parameter.RefCursorInfo.CursorHandle = reader.readSB2();
									reader.readSB2(); // Not needed

									break;
								}
							} // switch
						} // for h
						
						// back to one row so subsequent handling won't be confused
						parameter.CurrentRow = 0;
					}
				}
			}
		}
		
		internal void appendRXDData(byte[] data)
		{
			m_writerInUse.writeCLR(data);
		}

		internal void appendRXDData(byte[] data, int offset, int length)
		{
			m_writerInUse.writeCLR(data, offset, length);
		}

		internal void appendRXDZeros(int numZeros)
		{
			for (int i = 0; i < numZeros; i++)
				m_writerInUse.writeByte(0);
		}

		/// <summary>
		/// Reads a CLR value of at most maxsize bytes and then its SB2 indicator, returning null
		/// when the indicator is nonzero.
		/// </summary>
		internal byte[] readRXDData(int maxsize)
		{
			byte[] a = null;
			a = m_readerInUse.readCLR(maxsize);
				
			if (m_readerInUse.readSB2() != 0)
			{
				// An indication that there was actually NO DATA READ!
				// This is a NULL data 
				a = null;
			}
			return a;
		}

		internal byte[] SentMask
		{
			set
			{
				m_sentMask = value;
			}
		}
		
		/// <summary>
		/// Tests bit i%8 of byte i/8, starting from the least significant bit. For column 10, byte
		/// 1 is tested with mask 4. A set bit means the value was sent, so the method returns true
		/// only for a clear bit. The mask must hold at least i/8+1 bytes.
		/// </summary>
		internal bool SkipValue(int i)
		{
			int		n = 1 << (i%8);
			int		b = m_sentMask[i/8];
			
			if ((n & b) != 0)
				return false;
			else
				return true;
		}

		private OracleSession m_session;
		private OracleColumnCollection m_columns;
		private OracleInternalParameterCollection m_parameters;
		private OracleDataConsumer m_writerInUse;
		private OracleDataProvider m_readerInUse;
		private RxdMode		m_mode;
		private byte[]	m_sentMask;
	}
}
