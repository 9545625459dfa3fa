using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace JalroNia.Oracle
{
	// (V2.5.0) New - nonpublic command/parameter bind info DataStructure
	sealed class ParameterBinder
	{
		internal const string RevisionString = "$Revision:   1.88.1.0  $";

		/// <summary>
		/// Server version below which Float and Double are bound as NUMBER instead of the binary
		/// float wire types.
		/// </summary>
		const int MinBinaryFloatVersion = 1000000;
		// (V2.5.0) Parameters
		System.Data.ParameterDirection direction = System.Data.ParameterDirection.Input;
		/// <summary>
		/// Bit 32 is the array flag and bit 16 the buffer flag; the default leaves only the array
		/// flag set.
		/// </summary>
		byte bindFlags = 32;
		int maxRowCount = Int32.MaxValue;
		// (V2.5.0) Params/Output
		bool outputBound;

		// (V2.5.0) Params/Input, Returning parameters, AA Output
		int[] indicators;
		// (V2.5.0) Params/Input, Returning parameters, AA Output
		byte[] valueBuffer;
		// (V2.5.0) Params/InputOutput or Output, array bind, returning parameters&DataReader, PL/SQL Assoc Arrays
		int[] actualLengths;
		// (V2.5.0) Params/InputOutput or Output, array bind, returning parameters&DataReader, PL/SQL Assoc Arrays
		byte[] outputBuffer;
		/// <summary>
		/// Row cursor shared by ElementOffset, ValueOffset, Indicator and ActualLength, so every
		/// loop that moves it resets it to 0 afterwards.
		/// </summary>
		int currentRow;
		// (V2.5.0) PL/SQL Assoc Arrays
		int maxArraySize;
		/// <summary>
		/// Number of associative array elements; ReadOutputValues loops over this count, and
		/// AllocateArray sizes the output buffers from it.
		/// </summary>
		int assocArrayCount;
		// (V2.5.0) NEW, Value set by ExecuteCommand, global variable due to convenience
		int executeMode;
		// (V2.5.0) Params/ CollectionType, Value set/calcd by ExecuteCommand, global variable due to convenience
		bool isXmlType;
		RefCursorState refCursor;

		/// <summary>
		/// Stride of valueBuffer per row; it starts equal to elementSize but AllocateInputBuffer
		/// may set it to the longest actual value.
		/// </summary>
		int bufferElementSize;
		// (V2.5.0) Params
		bool deferredAllocation;
		/// <summary>
		/// Byte limit for inline buffers; elements larger than this are allocated at execute time.
		/// </summary>
		int maxInlineSize;
		byte wireType;
		int elementSize;
		int charsetId;
		int maxCharSize;
		bool isTruncated;


		internal ParameterBinder() {}

		// DataReader constructor
		internal ParameterBinder(System.Data.ParameterDirection parameterDirection) {
			this.direction = parameterDirection;
			// A reader-side binder is set up as a cursor bind: wire type 116 with a one-byte dummy
			// element and a live RefCursorState.
			this.wireType = 116;
			this.elementSize = 1;
			this.valueBuffer = new byte[1];
			this.valueBuffer[0] = 0;
			this.indicators = new int[1];
			// A single row with a nonzero indicator, so the indicator array is never empty when it
			// is read.
			this.indicators[0] = 1;
			this.maxInlineSize = 4000;
			this.refCursor = new RefCursorState();
		}

		// (V2.5.0) Params/ InitializeNonRowsAffectHashTable
		// Because we can't close the connection until the reader is finished being used, we need to 
		// cleanup before the reader is closed.  We are assuming that the reader does not use the 
		// parameters in the command, so it is safe to cleanup, there.
		internal void Reset() {
			// Buffers are released here so the reader can keep the connection open without holding
			// parameter memory.
			this.refCursor = null;
			this.valueBuffer = null;
			this.indicators = null;
			this.outputBuffer = null;
			this.actualLengths = null;
			this.maxArraySize = 0;
			this.assocArrayCount = 0;
			// Restores the default array flag so a later SetBindFlags starts from the same state
			// as a fresh binder.
			this.bindFlags = 32;
			this.charsetId = 0;
			this.maxCharSize = 0;
			this.isTruncated = false;
			this.isXmlType = false;
			this.currentRow = 0;
		}

		// Params/ BindPreCalcdOrProtocolData -  This fn. sets up element and row length related shared databuffer.
		internal void Initialize(OracleParameter parameter, ConnectionContext connection, int rowCount, int bindMode, int arrayBindCount) {
			int param_arrayLength = 0;

			this.direction = parameter.Direction;
			this.maxRowCount = rowCount;
			switch (parameter.CollectionType) {
				case OracleCollectionType.PLSQLAssociativeArray:
					param_arrayLength = parameter.InputAssocArraySize;
					this.assocArrayCount = param_arrayLength;
					// Output associative arrays are sized from the larger of Size and the input
					// element count, e.g. Size 10 with 3 inputs gives 10.
					this.maxArraySize = Math.Max(parameter.SizeInternal, param_arrayLength);
					// Associative arrays are only allowed in bind mode 3; any nonzero array size
					// in another mode is rejected.
					if (this.maxArraySize != 0 && bindMode != 3)
						throw OracleExceptionFactory.OutputArrayBindOnlyForSp();
					break;
				case OracleCollectionType.ReturningIntoArray:
					if (this.direction != System.Data.ParameterDirection.Output)
						throw OracleExceptionFactory.ReturningIntoForDmlOnly();
					// Returning-into arrays must be Output parameters and only bind modes 4 and 5
					// accept them.
					switch (bindMode) {
						case 4:
						case 5:
							break;
						default:
							throw OracleExceptionFactory.ReturningIntoForDmlOnly();
					}
					break;
			}
			OracleTypeInfo typeInfo = parameter.method_6();
			// SetupBindType must run first because wireType and elementSize decide the inline
			// limit and the buffer sizes below.
			SetupBindType(parameter, connection, bindMode, typeInfo, arrayBindCount);
			// Variable-length character and LONG types take the connection's limit; every other
			// type uses the fixed 4000.
			if ((this.wireType == 1) ||
				(this.wireType == 96) || (this.wireType == 97) || (this.wireType == 8))
				this.maxInlineSize = connection.method_57();
			else
				// datatypes with constant length
				this.maxInlineSize = 4000;
			if ((parameter.Direction == ParameterDirection.Input) ||
				(parameter.Direction == ParameterDirection.InputOutput)) {
				int allocatedBufferSize = arrayBindCount;
				// Row count for the input buffers: array bind count first, then the associative
				// array length, else one row for a scalar.
				if (allocatedBufferSize == 0) {
					if (param_arrayLength != 0)
						allocatedBufferSize = param_arrayLength;
					else // regular CmdType.Text/StoredProc
						allocatedBufferSize = 1;
				}
				// Oversized elements get no buffer here; WriteInputValues calls
				// AllocateInputBuffer later, and only the indicators exist until then.
				if (this.elementSize <= this.maxInlineSize)
					this.valueBuffer = new byte[this.elementSize * allocatedBufferSize];
				// Else allocate this buffer at execute time.
				this.indicators = new int[allocatedBufferSize];
			}
			// Scalar output gets a one-row output buffer; associative arrays wait for
			// AllocateArray. LONG (8) and LONG RAW (24) get only the length slot.
			if ((parameter.Direction != ParameterDirection.Input) && this.maxArraySize == 0) {
				if ((this.wireType != 8) && (this.wireType != 24))

					this.outputBuffer = new byte[this.elementSize];
				this.actualLengths = new int[1];
			}
			// Outside bind mode 3 an oversized element is either sized later from the real data,
			// when typeInfo allows it, or marked truncated.
			if ((bindMode != 3) && (this.elementSize > this.maxInlineSize)) {
				if (typeInfo.method_6()) {
					this.deferredAllocation = true;
				}
				else
					this.isTruncated = true;
			}
		}

		// (V2.5.0) NEW, Allocates non-precalcd parameter data and copies over the array element &
		// indicator to the AA lists (and buffers). Allocates additional output buffers(for non-Input dataTypes).
		// This function should be called AFTER all buffers (including the commands) are finalized.
		internal void WriteInputValues(OracleParameter parameter, ConnectionContext connection, int arrayBindCount, int executeMode) {
			this.executeMode = executeMode;
			if ((parameter.Direction == ParameterDirection.Input) ||
				(parameter.Direction == ParameterDirection.InputOutput)) {
				OracleTypeInfo objAfter = parameter.method_6();
				// The deferred buffer must exist before any value is written, because
				// WriteInputValue writes at ElementOffset into valueBuffer.
				if (this.elementSize > this.maxInlineSize || this.deferredAllocation) { // (V2.7.0) Need to do AfterBinding allocations (for >4000 bytes)
					AllocateInputBuffer(parameter, connection, arrayBindCount);
				}
				if (arrayBindCount == 0 && this.assocArrayCount == 0) { // scalar data                    
					this.currentRow = 0;
					WriteInputValue(parameter, connection, objAfter, -1);
				}
				else {
					// One of the counts is zero here, so Max picks whichever array form is in use.
					int arrayCount = Math.Max(arrayBindCount, this.assocArrayCount);
					this.currentRow = 0;
					for (; this.currentRow < arrayCount; this.currentRow++)
						WriteInputValue(parameter, connection, objAfter, this.currentRow);
					// Rows are left at 0 so later scalar access through Indicator reads the first
					// slot.
					this.currentRow = 0;
				}
			}
			else // (V2.5.0) Reset.
				this.assocArrayCount = 0;
		}

		// (V2.5.0) NEW, Generate user objects from protocol buffers
		internal void ReadOutputValues(OracleParameter parameter, ConnectionContext connection) {
			OracleTypeInfo typeInfo = parameter.method_6();
			OracleDbType odt = typeInfo.method_0();
			switch (parameter.CollectionType) {
				case OracleCollectionType.PLSQLAssociativeArray:
				case OracleCollectionType.ReturningIntoArray:
					// (V2.5.0) Alloc internal value array
					parameter.method_16(ArrayCount, false);
					this.currentRow = 0;
					for (; this.currentRow < this.ArrayCount; this.currentRow++)
						ReadOutputValue(parameter, connection, odt, this.currentRow);
					this.currentRow = 0;
					break;
				default:
					ReadOutputValue(parameter, connection, odt, -1);
					break;
			}
		}

		// (V2.7.0) Method of fetching output values, called once per row fetched for DataReader
		void ReadOutputValue(OracleParameter parameter, ConnectionContext connection, OracleDbType dbType, int index) {
			// A length of Int32.MaxValue marks a null row; the parameter gets its null value and
			// no bytes are decoded.
			if (IsValueNull) { // null/DBNull
				parameter.method_4(index);
				return;
			}
			switch (dbType) {
				case OracleDbType.Char: {
						string val = connection.method_90(connection.method_75(), this.OutputBuffer, this.ValueOffset, this.ActualLength);
						// Fixed-width values are padded with spaces up to Size, but only while the
						// decoded text is shorter than 2000 characters.
						if (parameter.SizeInternal > val.Length && val.Length < 2000)
							val = val.PadRight(parameter.SizeInternal);
						parameter.method_2(val, index);
					}
					break;
				case OracleDbType.NChar: {
						string val = connection.method_90(connection.method_77(), this.OutputBuffer, this.ValueOffset, this.ActualLength);
						if (parameter.SizeInternal > val.Length && val.Length < 2000)
							val = val.PadRight(parameter.SizeInternal);
						parameter.method_2(val, index);
					}
					break;
				case OracleDbType.Long:
				case OracleDbType.RowId:
				case OracleDbType.TimestampWithTZ:
				case OracleDbType.VarChar: {
						string val = connection.method_90(connection.method_75(), this.OutputBuffer, this.ValueOffset, this.ActualLength);
						parameter.method_2(val, index);
					}
					break;
				case OracleDbType.NVarChar: {
						string val = connection.method_90(connection.method_77(), this.OutputBuffer, this.ValueOffset, this.ActualLength);
						parameter.method_2(val, index);
					}
					break;
				case OracleDbType.LongRaw:
				case OracleDbType.Raw: {
						byte[] val = new byte[this.ActualLength];
						Array.Copy(this.OutputBuffer, this.ValueOffset, val, 0, this.ActualLength);
						parameter.method_2(val, index);
					}
					break;
				case OracleDbType.Byte:
					// The checked casts throw OverflowException when the server number does not
					// fit the narrower .NET type.
					parameter.method_2(checked((byte)NumberConverter.smethod_1(this.OutputBuffer, this.ValueOffset, this.ActualLength)), index);
					break;
				case OracleDbType.Double:
					// Wire type 101 means the server sent BINARY_DOUBLE; otherwise the value
					// arrives in NUMBER form.
					if (this.wireType == 101) {
						parameter.method_2(CharsetHelper.smethod_22(this.OutputBuffer, this.ValueOffset), index);
					}
					else {
						parameter.method_2(NumberConverter.smethod_2(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					}
					break;
				case OracleDbType.Float:
					if (this.wireType == 100) {
						parameter.method_2(CharsetHelper.smethod_23(this.OutputBuffer, this.ValueOffset), index);
					}
					else {
						parameter.method_2((float)NumberConverter.smethod_2(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					}
					break;
				case OracleDbType.Int16:
					parameter.method_2(checked((short)NumberConverter.smethod_1(this.OutputBuffer, this.ValueOffset, this.ActualLength)), index);
					break;
				case OracleDbType.Int32:
					parameter.method_2(NumberConverter.smethod_1(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					break;
				case OracleDbType.Int64:
					parameter.method_2(NumberConverter.smethod_3(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					break;
				case OracleDbType.Number:
					parameter.method_2(NumberConverter.smethod_0(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					break;
				case OracleDbType.SByte:
					parameter.method_2(checked((sbyte)NumberConverter.smethod_1(this.OutputBuffer, this.ValueOffset, this.ActualLength)), index);
					break;
				case OracleDbType.UInt16:
					parameter.method_2(checked((ushort)NumberConverter.smethod_1(this.OutputBuffer, this.ValueOffset, this.ActualLength)), index);
					break;
				case OracleDbType.UInt32:
					parameter.method_2(checked((uint)NumberConverter.smethod_3(this.OutputBuffer, this.ValueOffset, this.ActualLength)), index);
					break;
				case OracleDbType.UInt64:
					// This cast is unchecked, so a decimal outside the ulong range throws
					// OverflowException from the decimal conversion.
					parameter.method_2((ulong)NumberConverter.smethod_0(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					break;
				case OracleDbType.Date:
					// V2.2.5 - Oracle DB returns Date with a time.  If there is no time set for
					// the Date, the time will be zero.  So, no conversion is necessary here.
					parameter.method_2(CharsetHelper.smethod_1(this.OutputBuffer, this.ValueOffset), index);
					break;
				case OracleDbType.Timestamp:
				case OracleDbType.TimestampLocal:
					parameter.method_2(CharsetHelper.smethod_2(this.OutputBuffer, this.ValueOffset, this.ActualLength), index);
					break;
				case OracleDbType.NClob:
					parameter.method_2(connection.method_99().method_0(this.OutputBuffer, this.ValueOffset, this.ActualLength, 2, this.executeMode), index);
					break;
				case OracleDbType.Clob:
				case OracleDbType.XmlType:
					parameter.method_2(connection.method_99().method_0(this.OutputBuffer, this.ValueOffset, this.ActualLength, 1, this.executeMode), index);
					break;
				case OracleDbType.Blob:
					parameter.method_2(connection.method_99().method_2(this.OutputBuffer, this.ValueOffset, this.ActualLength, this.executeMode), index);
					break;
				default:
					break;
			}
		}

		// (V2.7.0) lengthStates/efficiency - this fn. no longer checks and calls Bind_From_nOCI() fns. directly if BeforeBinding buffer. 
		// Method handling the regular ExecuteCommand() Bind() function variant
		// (V2.6.0) bulk copy/FetchSimple
		void WriteInputValue(OracleParameter parameter, ConnectionContext connection, OracleTypeInfo typeInfo, int index) {
			// A null input is marked with Int32.MaxValue in the indicator and writes no bytes.
			if (parameter.method_3(index)) {
				Indicator = Int32.MaxValue;
				return;
			}
			switch (typeInfo.method_0()) {
				case OracleDbType.Char:
				case OracleDbType.VarChar: {
						string data = (string)parameter.method_11(index);
						int strLen = data.Length;
						// Size trims scalar strings only; associative arrays (maxArraySize != 0)
						// are never trimmed here.
						if (parameter.SizeInternal != 0 && maxArraySize == 0 && parameter.SizeInternal < strLen)
							strLen = parameter.SizeInternal;
						// Check fn- GetBytes is a non-CF added fn. 
						Indicator = connection.method_75().GetBytes(data, 0, strLen, ValueBuffer, ElementOffset);
					}
					break;
				case OracleDbType.NChar:
				case OracleDbType.NVarChar: {
						string data = (string)parameter.method_11(index);
						int strLen = data.Length;
						if (parameter.SizeInternal != 0 && maxArraySize == 0 && parameter.SizeInternal < strLen)
							strLen = parameter.SizeInternal;
						Indicator = connection.method_77().GetBytes(data, 0, strLen, ValueBuffer, ElementOffset);
					}
					break;
				case OracleDbType.RowId: {
						string data = (string)parameter.method_11(index);
						Indicator = connection.method_75().GetBytes(data, 0, data.Length, ValueBuffer, ElementOffset);
					}
					break;
				case OracleDbType.Raw: {
						byte[] data = (byte[])parameter.method_11(index);
						// Raw input is cut to elementSize so it cannot overrun this row's slot.
						int dataLen = Math.Min(data.Length, elementSize);
						Array.Copy(data, 0, ValueBuffer, ElementOffset, dataLen);
						Indicator = dataLen;
					}
					break;
				case OracleDbType.Byte: {
						byte data = (byte)parameter.method_11(index);
						Indicator = NumberConverter.smethod_6(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.Int16: {
						short data = (short)parameter.method_11(index);
						Indicator = NumberConverter.smethod_6(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.SByte: {
						sbyte data = (sbyte)parameter.method_11(index);
						Indicator = NumberConverter.smethod_6(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.UInt16: {
						UInt16 data = (UInt16)parameter.method_11(index);
						Indicator = NumberConverter.smethod_6(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.Int32: {
						int data = (int)parameter.method_11(index);
						Indicator = NumberConverter.smethod_6(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.Int64: {
						long data = (long)parameter.method_11(index);
						Indicator = NumberConverter.smethod_7(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.UInt32: {
						uint data = (uint)parameter.method_11(index);
						Indicator = NumberConverter.smethod_7(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.Float: {
						float data = (float)parameter.method_11(index);
						if (this.wireType == 100) {
							Indicator = CharsetHelper.smethod_25(ValueBuffer, ElementOffset, data);
						}
						else {
							// Without BINARY_FLOAT the float goes through invariant-culture text
							// so the decimal separator never depends on the current culture.
							string dataToConv = data.ToString((IFormatProvider)CultureInfo.InvariantCulture);
							Indicator = NumberConverter.smethod_12(ValueBuffer, ElementOffset, dataToConv);
						}
					}
					break;
				case OracleDbType.Double: {
						double data = (double)parameter.method_11(index);
						if (this.wireType == 101) {

							Indicator = CharsetHelper.smethod_24(ValueBuffer, ElementOffset, data);
						}
						else {
							Indicator = NumberConverter.smethod_5(ValueBuffer, ElementOffset, data);
						}
					}
					break;
				case OracleDbType.UInt64: {
						ulong data = (ulong)parameter.method_11(index);
						decimal decData = Convert.ToDecimal(data);
						Indicator = NumberConverter.smethod_11(ValueBuffer, ElementOffset, decData);
					}
					break;
				case OracleDbType.Number: {
						decimal data = (decimal)parameter.method_11(index);
						// Scales from 1 to 28 round before encoding; 28 is the largest scale
						// decimal supports, and scale 0 leaves the value unrounded.
						if (parameter.Scale != 0 && parameter.Scale <= 28)
							data = decimal.Round(data, (int)parameter.Scale);
						Indicator = NumberConverter.smethod_11(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.Date: {
						// Date is DateTime
						System.DateTime data = (System.DateTime)parameter.method_11(index);
						Indicator = CharsetHelper.smethod_9(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.Timestamp:
				case OracleDbType.TimestampLocal: {
						// Protocol 8 has no timestamp type, so the value is sent as DATE and
						// fractional seconds are lost.
						if (connection.method_81() == 8) {
							// Old proto - oci version < 9.2, convert to DATE
							goto case OracleDbType.Date;
						}
						// date is DateTime
						DateTime data = (System.DateTime)parameter.method_11(index);
						Indicator = CharsetHelper.smethod_10(ValueBuffer, ElementOffset, data);
					}
					break;
				case OracleDbType.TimestampWithTZ: {
						// SetupBindType picked the Timestamp binding when the value was a
						// DateTime, so only wire type 1 carries a string.
						if (this.wireType != 1) {
							// DateTime input, bound as timestamp
							goto case OracleDbType.Timestamp;
						}
						string strData = (string)parameter.method_11(index);
						Indicator = connection.method_75().GetBytes(strData, 0, strData.Length, ValueBuffer, ElementOffset);
					}
					break;
#region From non-lengthStates version
				case OracleDbType.Long:
					if (this.wireType == 1) {
						// 8.1.7 protocol or earlier - oci bind as char
						goto case OracleDbType.Char;
					}
					// LONG cannot be array bound (SetupBindType rejects it), so this always reads
					// the scalar value and replaces valueBuffer outright.
					string parmValue_nonLengthStates = (string)parameter.method_11(-1);
					if (parameter.SizeInternal != 0)
						if (parmValue_nonLengthStates.Length > parameter.SizeInternal)
							parmValue_nonLengthStates = parmValue_nonLengthStates.Substring(0, parameter.SizeInternal);
					ValueBuffer = connection.method_75().GetBytes(parmValue_nonLengthStates);
					Indicator = ValueBuffer.Length;
					break;
				case OracleDbType.LongRaw:
					if (this.wireType == 15) {// 8.1.7 or earlier - oci bind as raw
						goto case OracleDbType.Raw;
					}
					ValueBuffer = (byte[])parameter.method_11(-1);
					Indicator = ValueBuffer.Length;
					break;
				case OracleDbType.NClob:
					if (this.wireType == 1) { // 8.1.5 protocol
						goto case OracleDbType.NChar;
					}
					// Size caps the LOB write only for scalars; otherwise Int32.MaxValue lets the
					// whole value through.
					int actSize = 0x0;
					if (parameter.SizeInternal != 0 && maxArraySize == 0) {// 2.3.4- for PArrayAssoc does not apply
						actSize = parameter.SizeInternal;
					}
					else {
						actSize = 0x7fffffff;
					}
					// oci lob bind - binds to temp lob
					Indicator = connection.method_99().method_8(ValueBuffer, ElementOffset, connection.method_74(), 2, this.executeMode);
					// Oci lob write - writes from inputdata to temp lob
					connection.method_99().method_7(this.ValueBuffer, this.ElementOffset, this.Indicator, 2, parameter, index, actSize, this.executeMode);
					break;
				case OracleDbType.Clob:
				case OracleDbType.XmlType:
					if (this.wireType == 1) { // 8.1.5 protocol
						goto case OracleDbType.Char;
					}
					int actSize_nonLeanth = 0x0;
					if (parameter.SizeInternal != 0 && maxArraySize == 0) {// 2.3.4- for AsscoArray does not apply
						actSize_nonLeanth = parameter.SizeInternal;
					}
					else {
						actSize_nonLeanth = 0x7fffffff;
					}
					// oci lob bind - binds to temp lob
					Indicator = connection.method_99().method_8(ValueBuffer, ElementOffset, connection.method_74(), 1, this.executeMode);
					// Oci lob write - writes from inputdata to temp lob
					connection.method_99().method_7(this.ValueBuffer, this.ElementOffset, this.Indicator, 1, parameter, index, actSize_nonLeanth, this.executeMode);
					break;
				case OracleDbType.Blob:
					if (this.wireType == 15) { // 8.1.7 or earlier - oci bind as raw
						goto case OracleDbType.Raw;
					}
					// else  1.14 protocol 
					// oci lob bind - binds to temp blob
					Indicator = connection.method_99().method_8(ValueBuffer, ElementOffset, 0, 0, this.executeMode);
					// Oci lob write - writes from inputdata to temp blob
					connection.method_99().method_4(ValueBuffer, ElementOffset, Indicator, parameter, index, this.executeMode);
					break;
				case OracleDbType.RefCursor:
					// A ref cursor cannot take an input value; only a null passes the check at the
					// top of this method.
					throw OracleExceptionFactory.RefCursorMustBeNullError();
#endregion
				default:
					break;
			}
		}

		/// <summary>
		/// Byte limit for a string element: 4000 under bind mode 1 when method_52 returns 1,
		/// otherwise the largest length that keeps length times the charset factor inside Int32.
		/// </summary>
		static int GetMaxStringSize(ConnectionContext connection, int bindMode, System.Text.Encoding encoding) {
			if (bindMode == 1 && connection.method_52() == 1)
				return 4000;
			else
				return Int32.MaxValue / CharsetHelper.smethod_30(encoding);
		}

		// BindBufferFinalized - This fn. sets up Input/Out data len related protocol buffers. 
		void SetupBindType(OracleParameter parameter, ConnectionContext connection, int bindMode, OracleTypeInfo typeInfo, int arrayBindCount) {
			int tempMaxSize;
			switch (typeInfo.method_0()) {
				case OracleDbType.Char:
					// (V2.5.0) Params
					if (bindMode == 3)
						if (this.maxArraySize != 0)  // (V2.7.2) CHAR(AA) bug
							this.wireType = 97;
						else
							this.wireType = 1;  // OCI_TYPECODE_VARCHAR2
					else
						this.wireType = 97; // 
					this.elementSize = GetMaxStringLength(parameter, 2000, 2000, arrayBindCount, connection.method_75());
					break;
				case OracleDbType.NChar:
					this.charsetId = connection.method_76(); // db charset
					this.maxCharSize = 2; // UTF16  fixed
					if (bindMode == 3)
						if (this.maxArraySize != 0)
							this.wireType = 97;
						else
							this.wireType = 1;
					else
						this.wireType = 97;
					this.elementSize = GetMaxStringLength(parameter, 2000, 2000, arrayBindCount, connection.method_77());
					break;
				case OracleDbType.RowId:
					this.wireType = 1; // OCI_TYPECODE_VARCHAR2
					this.elementSize = 18;
					break;
				case OracleDbType.VarChar:
					this.wireType = 1; // OCI_TYPECODE_VARCHAR2
					// (V2.6.0) bulk copy/FetchSimple
					if (typeInfo.method_6() || bindMode == 3)
						tempMaxSize = GetMaxStringSize(connection, bindMode, connection.method_75());
					else
						tempMaxSize = 4000;
					this.elementSize = GetMaxStringLength(parameter, 4000, tempMaxSize, arrayBindCount, connection.method_75());
					break;
				case OracleDbType.NVarChar:
					this.charsetId = connection.method_76(); // db charset
					this.maxCharSize = 2; // UTF16/AL16UTF16  fixed
					this.wireType = 1; // OCI_TYPECODE_VARCHAR2
					// (V2.6.0) bulk copy/FetchSimple
					if (typeInfo.method_6() || bindMode == 3)
						tempMaxSize = GetMaxStringSize(connection, bindMode, connection.method_77());
					else
						tempMaxSize = 4000;
					this.elementSize = GetMaxStringLength(parameter, 4000, tempMaxSize, arrayBindCount, connection.method_77());
					break;
				case OracleDbType.Raw:
					// (V2.6.0) bulk copy/FetchSimple
					if (bindMode == 1 && connection.method_52() == 1/*CF_TARGET_LANG_C*/)
						tempMaxSize = 4000;
					else
						tempMaxSize = Int32.MaxValue;
					this.elementSize = GetMaxBinaryLength(parameter, 2000, tempMaxSize, arrayBindCount);
					this.wireType = 23; // OCI_TYPECODE_RAW;
					break;
				case OracleDbType.Number:
					this.wireType = 6; // OCI_TYPECODE_NUMBER;
					this.elementSize = 22;
					break;
				case OracleDbType.Byte:
				case OracleDbType.Int16:
				case OracleDbType.Int32:
				case OracleDbType.Int64:
				case OracleDbType.SByte:
				case OracleDbType.UInt16:
				case OracleDbType.UInt32:
				case OracleDbType.UInt64:
					this.wireType = 6; // OCI_TYPECODE_NUMBER;
					this.elementSize = 22;
					break;
				case OracleDbType.Float:
					// (V2.6.0) BINARY_FLOAT
					if (connection.method_82() < MinBinaryFloatVersion ||
						connection.method_54().method_60() == OracleFloatingPointParameterBehavior.Number) {
						goto case OracleDbType.Number;
					}
					this.wireType = 100; // SQLT_IBFLOAT
					this.elementSize = 4;
					break;
				case OracleDbType.Double:
					// BINARY_DOUBLE
					if (connection.method_82() < MinBinaryFloatVersion ||
						connection.method_54().method_60() == OracleFloatingPointParameterBehavior.Number) {
						goto case OracleDbType.Number;
					}
					else {
						this.wireType = 101; // SQLT_IBDOUBLE
						this.elementSize = 8;
						break;
					}
				case OracleDbType.Date:
					this.wireType = 12; // OCI_TYPECODE_DATE;
					this.elementSize = 7;
					break;
				case OracleDbType.Timestamp:
					if (connection.method_81() == 8) {
						// Old proto - oci version < 9.2, convert to DATE
						goto case OracleDbType.Date;
					}
					this.wireType = 180; // OCI_TYPECODE_TIMESTAMP;
					this.elementSize = 11;
					break;
				case OracleDbType.TimestampLocal:
					if (connection.method_81() == 8) {
						// Old proto - oci version < 9.2, convert to DATE
						goto case OracleDbType.Date;
					}
					this.wireType = 180; // OCI_TYPECODE_TIMESTAMP;  matches OODT *serverside	
					this.elementSize = 11;
					break;
				case OracleDbType.TimestampWithTZ:
					// With a scalar DateTime value the cheaper Timestamp binding is used; arrays
					// and strings stay as 50-byte text.
					if (arrayBindCount == 0) {
						// We can only optimize the execution path if it is known that
						// the input is not a DateTime.  Input is not known at this
						// point, so we assume it is not DateTime - correcting below
						// if wrong.
						object obj = parameter.method_11(-1);
						if (obj != null &&
							obj.GetType() == typeof(DateTime)) goto case OracleDbType.Timestamp;
					}
					this.wireType = 1; // old  protocol, oci < 9.2./ OCI_TYPECODE_VARCHAR2 
					this.elementSize = 50;
					break;
#region From non-lengthStates version
				case OracleDbType.Long:
					// (V2.6.0) bulk copy
					// according to OCI Reference, upiDescribing not allowed
					if (arrayBindCount > 0)
						throw OracleExceptionFactory.CannotUseLongWithArrayBind();
					tempMaxSize = Int32.MaxValue / CharsetHelper.smethod_30(connection.method_75());
					this.elementSize = GetMaxStringLength(parameter, tempMaxSize, tempMaxSize, 0, connection.method_75());
					this.wireType = 8; // OCI_TYPECODE_LONG;
					break;
				case OracleDbType.LongRaw:
					// according to OCI Reference, upiDescribing not allowed
					if (arrayBindCount > 0)
						throw OracleExceptionFactory.CannotUseLongWithArrayBind();
					this.wireType = 24; // OCI_TYPECODE_LONG RAW;
					this.elementSize = GetMaxBinaryLength(parameter, Int32.MaxValue, Int32.MaxValue, arrayBindCount);
					break;
				case OracleDbType.NClob:
					this.wireType = 112; // SQLT_LOB > CLOB/NCLOB determined by paraminfo value
					// LOB buffers hold a locator, so the size comes from the connection and not
					// from the data.
					this.elementSize = connection.method_58(); // dummy size for Oci Size1, non-protocol related buffer	
					this.charsetId = connection.method_76();  // OCI DB charset
					this.maxCharSize = 2; // UTF16  fixed
					break;
				case OracleDbType.XmlType:
					this.isXmlType = true;
					this.wireType = 112; // SQLT_LOB > CLOB/NCLOB determined by paraminfo value
					this.elementSize = connection.method_58(); // dummy size for Oci Size1, non-protocol related buffer					
					break;
				case OracleDbType.Clob:
					this.wireType = 112; // SQLT_LOB  > CLOB/NCLOB determined by paraminfo value 
					this.elementSize = connection.method_58(); // dummy size for Oci Size1, non-protocol related buffer	
					break;
				case OracleDbType.Blob:
					this.wireType = 113; //  SQLT_LOB/	BLOB determined by paraminfo value 
					this.elementSize = connection.method_58(); // dummy size for Oci Size1, non-protocol related buffer					
					break;
				case OracleDbType.RefCursor:
					// Ref cursors can only be bound in bind mode 3.
					if (bindMode != 3)
						throw OracleExceptionFactory.RefCursorNotForSqlError();
					this.wireType = 116; // SQLT_RSET/OCIStmt  > REFCURSOR
					this.elementSize = 1; // dummy size for Oci Size1, non-protocol related buffer
					this.refCursor = new RefCursorState();
					break;
#endregion
			}
			// The stride starts equal to the element size until AllocateInputBuffer replaces it
			// with the measured length.
			this.bufferElementSize = this.elementSize;
		}

		// Implemented new fn. to generate and bind final data as only now is the MAX data length available
		// (V2.5.0) NEW, Gets length depending on data bind datatype, allocates buffers length accordingly
		void AllocateInputBuffer(OracleParameter parameter, ConnectionContext connection, int arrayBindCount) {
			int dataLen = 0;

			if (this.wireType == 1 || this.wireType == 8 ||
				this.wireType == 96 || this.wireType == 97
				) { // VarChar/CHAR/NCHAR/LONG
				System.Text.Encoding enc;
				if (maxCharSize == 2)
					enc = connection.method_77();
				else
					enc = connection.method_75();
				// Every array element uses the stride of the longest value, e.g. byte lengths 3,
				// 10 and 5 with three rows give a 30-byte buffer.
				if (arrayBindCount > 0) {
					for (int elemIndex = 0; elemIndex < arrayBindCount; elemIndex++) {
						// go through values, pick the longest
						int valLen = parameter.method_10(elemIndex, enc);
						dataLen = Math.Max(valLen, dataLen);
					}
				}
				else
					dataLen = parameter.method_10(-1, enc);
			}
			else if (this.wireType == 15 ||
				this.wireType == 23 ||
				this.wireType == 24) { // RAW/LONG RAW
				if (arrayBindCount > 0) {
					for (int elemIndex = 0; elemIndex < arrayBindCount; elemIndex++) {
						int valLen = parameter.method_8(elemIndex);
						dataLen = Math.Max(valLen, dataLen);
					}
				}
				else
					dataLen = parameter.method_8(-1);
			}
			// Types other than character and RAW measure 0 here, so they get an empty buffer.
			this.bufferElementSize = dataLen;
			if (arrayBindCount > 0)
				this.valueBuffer = new byte[dataLen * arrayBindCount];
			else
				this.valueBuffer = new byte[dataLen];
			if (this.deferredAllocation) {
				this.elementSize = dataLen;
				// An empty value still gets two bytes so the element size is never zero.
				if (this.elementSize == 0) this.elementSize = 2;
				if (this.elementSize > this.maxInlineSize)
					this.isTruncated = true;
			}
		}

		// (V2.5.0) Params/object
		int GetMaxBinaryLength(OracleParameter parameter, int defaultSize, int maxSize, int arrayBindCount) {
			int maxLen = 0;
			if (parameter.InputAssocArraySize != 0) {
				byte[][] val = (byte[][])parameter.Value;
				foreach (byte[] elem in val) {
					int elemLen = elem.Length;
					maxLen = Math.Max(elemLen, maxLen);
				}
			}
			else if (parameter.SizeInternal != 0) {
				// Output associative arrays use the default size and not Size, because Size there
				// gives the element count.
				if (this.maxArraySize != 0)
					maxLen = defaultSize;
				else
					maxLen = Math.Min(parameter.SizeInternal, maxSize);
			}
			else {
				if (parameter.Direction != ParameterDirection.Input)
					maxLen = defaultSize; // use the max size
				else {
					if (arrayBindCount > 0) {
						for (int elemIndex = 0; elemIndex < arrayBindCount; elemIndex++) {
							Int32 valLen = parameter.method_8(elemIndex);
							maxLen = Math.Max(valLen, maxLen);
						}
					}
					else
						maxLen = parameter.method_8(-1);
				}
			}
			if (maxLen > maxSize)
				maxLen = maxSize;
			return maxLen;
		}

		// (V2.5.0) Params/object
		int GetMaxStringLength(OracleParameter parameter, int defaultSize, int maxSize, int arrayBindCount, System.Text.Encoding encoding) {
			int maxLen = 0;
			if (parameter.InputAssocArraySize != 0) {
				string[] val = (string[])parameter.Value;
				foreach (string elem in val) {
					int elemLen = encoding.GetByteCount(elem);
					maxLen = Math.Max(elemLen, maxLen);
				}
			}
			else if (parameter.SizeInternal != 0) {
				if (this.maxArraySize != 0)
					maxLen = defaultSize;
				else if (parameter.SizeInternal < maxSize) {
					// Size is in characters; it becomes a byte count for this encoding and is
					// capped at maxSize.
					maxLen = CharsetHelper.smethod_31(encoding, parameter.SizeInternal);
					if (maxLen > maxSize)
						maxLen = maxSize;
				}
				else
					maxLen = maxSize;
			}
			else {
				if (parameter.Direction != ParameterDirection.Input)
					maxLen = defaultSize; // use the max size
				else {
					if (arrayBindCount > 0) {
						for (int elemIndex = 0; elemIndex < arrayBindCount; elemIndex++) {
							Int32 valLen = parameter.method_9(elemIndex, encoding);
							maxLen = Math.Max(valLen, maxLen);
						}
					}
					else
						maxLen = parameter.method_9(-1, encoding);
				}

			}
			if (maxLen > maxSize) // saturate.
				maxLen = maxSize;
			else if (maxLen == 0) // otherwise no buffer
				maxLen = 2;
			return maxLen;
		}

		// Proto buffer property  accessors
		internal ParameterDirection Direction {
			get { return this.direction; }
		}

		// DATA FETCH , OUTPUT PARAMS 9.2.0.2 protocol fix entails allocating a new array for each
		internal byte[] ValueBuffer {
			get { return this.valueBuffer; }
			set { this.valueBuffer = value; }
		}

		// used in DATA FETCH 
		internal bool IsNull {
			get {
				if (this.Indicator != Int32.MaxValue)
					return false;
				return true;
			}
		}

		internal int ElementOffset {
			// ElementOffset uses the input stride, while ValueOffset uses elementSize for output
			// buffers; the two can differ after AllocateInputBuffer.
			get { return (this.currentRow * this.bufferElementSize); }
		}
		// expects 0 <= elemIndex < length of indicator array
		internal int Indicator {
			get { return this.indicators[this.currentRow]; }
			set { this.indicators[this.currentRow] = value; }
		}

		internal byte[] OutputBuffer {
			get { return this.outputBuffer; }
			set { this.outputBuffer = value; }
		}

		// used in DATA FETCH 
		internal bool IsValueNull {
			get {
				// An empty length array counts as null, so rows with no length slot read as null.
				if (this.actualLengths.Length == 0)
					return true;
				if (this.ActualLength != Int32.MaxValue)
					return false;
				return true;
			}
		}

		internal bool IsXmlType {
			get { return this.isXmlType; }
		}

		internal int ValueOffset {
			get { return (this.currentRow * this.elementSize); }
		}
		// expects 0 <= elemIndex < length of indicator array
		internal int ActualLength {
			get { return this.actualLengths[this.currentRow]; }
			set { this.actualLengths[this.currentRow] = value; }
		}

		internal int CurrentRow {
			set { this.currentRow = value; }
		}

		internal bool HasCursor {
			get { return !(refCursor == null); }
		}

		internal bool IsLobType {
			get {
				if (this.wireType == 112 || this.wireType == 113)
					return true;
				return false;
			}
		}

		internal byte WireType {
			get { return this.wireType; }
		}

		internal byte DefaultByte {
			get { return 0; }
		}

		internal sbyte DefaultSByte {
			get { return 0; }
		}

		internal int ElementSize {
			get { return this.elementSize; }
		}

		internal int CharsetId {
			get { return this.charsetId; }
		}

		internal int MaxCharSize {
			get { return this.maxCharSize; }
		}

		internal int MaxArraySize {
			get { return maxArraySize; }
		}

		internal bool IsTruncated {
			get { return this.isTruncated; }
		}

		internal int ArrayCount {
			get { return this.assocArrayCount; }
		}

		internal void AllocateArray(int count) {
			this.assocArrayCount = count;
			// initialize AA buffers
			this.outputBuffer = new byte[this.elementSize * this.assocArrayCount];
			this.actualLengths = new int[this.assocArrayCount];
		}

		internal int MaxRowCount {
			get { return this.maxRowCount; }
		}

		internal bool OutputBound {
			get { return this.outputBound; }
		}

		// Params/BindExcludeFromDescribe    
		internal void SetBindFlags(byte flags, bool excludeFromDescribe) {
			this.bindFlags = flags;
			// Array-flagged output starts as one null row; the data buffer is sized later, once
			// the real size is known.
			if (this.HasArrayFlag)
				if (this.direction == ParameterDirection.Output ||
					this.direction == ParameterDirection.ReturnValue) { // OUT/RethurnValue
					this.indicators = new int[1];
					this.indicators[0] = Int32.MaxValue;
					// dynamically alloc data buffer after actual data size/input is known 
				}
			if (this.HasBufferFlag) {
				// Non-DataReader one time storage
				if (this.direction == ParameterDirection.Input) {
					this.outputBuffer = new byte[this.elementSize];
					this.actualLengths = new int[1];
				}
				// else, (V2.7.2) Deferred until Binding phase.
				if (!excludeFromDescribe)
					this.outputBound = true; // Used by DescribeCommand()
			}
		}

		internal bool HasArrayFlag {
			get { return ((this.bindFlags & 32) > 0); }
		}

		internal bool HasBufferFlag {
			get { return ((this.bindFlags & 16) > 0); }
		}

		// New - object array to handle REF CURSORs internally
		internal RefCursorState RefCursor {
			get { return this.refCursor; }
		}

	}
}
