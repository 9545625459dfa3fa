/*
 * Turns one OracleParameter into the bind description and byte buffers that a network-layer
 * execution descriptor needs, and turns returned bytes back into parameter values. The main
 * constructor records direction and associative-array counts. SetBindInfo then picks the wire bind
 * type and the per-row byte size, with help from ComputeStringBindLength, ComputeBinaryBindLength
 * and MaxBindLengthForChars. BindValue then encodes each input row into m_dataIn at offset row ×
 * m_bindMaxLength and records its length in m_dataInLength. After execution, StoreOutputValues
 * decodes m_dataOut row by row through storeOutputValue into the parameter. The m_currentRow field
 * is shared state: every NativeData* property works on the current row's slot, so loops set it
 * before each call and reset it to 0 afterwards, and a length of int.MaxValue marks a null value.
 */
using System;
using System.Data;
using System.Text;
using System.Globalization;
using System.IO;

namespace JalroNia.Oracle
{
    /////////////////////////////////////////////////////////////////////////////////
    // the OracleInternalParameter class is used to hold information on how a .NET
    // parameter is to be placed in the execution parameter descriptor -- i.e. what 
    // type the .NET data is given to the network layer  
    /////////////////////////////////////////////////////////////////////////////////
    internal class OracleInternalParameter
    {
        internal const string footprint = "$Revision:   1.69  $";
        /// <summary>
        /// Besides bounding the string and byte-array sizes that SetBindInfo may rebind from a LOB
        /// to a char or binary type, the same value is compared against session.ServerVersionNumber
        /// in SetBindInfo's Float and Double cases.
        /// </summary>
        private const int c_maxLOBLength = 1000000;         // length of lob to change bind from char, varchar, nchar, nvarchar to clob

        /// <summary>
        /// Defaults to Input; the main constructor copies the parameter's direction, and the
        /// NativeDirection setter reads it to decide whether the in or out buffers are replaced.
        /// </summary>
        private System.Data.ParameterDirection m_direction = System.Data.ParameterDirection.Input;
        private string m_sParamName;
        private string m_sSourceColumn;
        /// <summary>
        /// Set to true only by the ref-cursor constructor here, or later through the IsCursor
        /// setter.
        /// </summary>
        private bool m_fCursor;                 // true if cursor

        // values/buffers used when preparing the execution parameter descriptor record
        //
        private int[] m_dataInLength;   //length & indicator value of input paramter values in ODBC format
        /// <summary>
        /// Rows lie back to back with a fixed stride of m_bindMaxLength bytes, so row r starts at r
        /// * m_bindMaxLength. For LONG and LONG RAW binds, BindValue replaces the whole array with
        /// exactly the encoded value.
        /// </summary>
        private byte[] m_dataIn;        //input paramter values in ODBC format

        /// <summary>
        /// One entry per output row, indexed by m_currentRow; int.MaxValue marks a null output,
        /// which IsOutNull reports.
        /// </summary>
        private int[] m_dataOutLength;  //implemented length & indicator value at the start of the output buffer.
        /// <summary>
        /// Uses the same stride as m_dataIn. It is sized for one row by the constructor or by
        /// NativeDirection, or for m_assocArrayCount rows by the AssocArrayCount setter.
        /// </summary>
        private byte[] m_dataOut;       //buffer for output values 

        /// <summary>
        /// Selects the slot that every NativeData* offset and length property works on. The loops
        /// in the constructor and in StoreOutputValues step it and reset it to 0, so later callers
        /// start at the first row.
        /// </summary>
        private int m_currentRow;       //current row or associative array of data
        /// <summary>
        /// The larger of the parameter's Size and its input associative-array size, and nonzero
        /// only for PL/SQL associative arrays. A nonzero value is what SetBindInfo,
        /// ComputeStringBindLength, ComputeBinaryBindLength and BindValue test to treat the bind as
        /// an associative array.
        /// </summary>
        private int m_maxAssocArrayCount = 0;
        /// <summary>
        /// Row count used when storing output. It is set from InputAssocArraySize in the
        /// constructor, or through AssocArrayCount, which also reallocates the output buffers.
        /// </summary>
        private int m_assocArrayCount = 0;  // PLSQLAssociativeArray row count

        /// <summary>
        /// Bit flags: IsNativeDirectionIn tests 0x20 and IsNativeDirectionOut tests 0x10, so the
        /// default marks the bind as input only.
        /// </summary>
        private byte m_nativeDirection = 0x20;
        /// <summary>
        /// Stays int.MaxValue until the main constructor or the UserParamOrdinal setter stores a
        /// value.
        /// </summary>
        private int m_userParamOrdinal = int.MaxValue;

        /// <summary>
        /// These defaults match the values SetBindInfo resets to before it chooses per type: an
        /// express char bind with a 4000-byte row.
        /// </summary>
        private byte m_bindType = (byte) OracleBindType.esq_bind_ansi_express_char;
        private byte m_bindPrecision = 0;
        private sbyte m_bindScale = 0;
        private int m_bindMaxLength = 4000;
        private int m_bindCharSetId = 0;
        private int m_bindCharSetForm = 0;
        /// <summary>
        /// Decided once, at the end of the main constructor, by comparing the row size with a
        /// threshold that depends on the bind type.
        /// </summary>
        private bool m_bindAtEndOfRxd = false;
        /// <summary>
        /// Passed to every LOB object created while binding input or converting output.
        /// </summary>
        private int m_timeout = 0;

        /// <summary>
        /// Created only by the ref-cursor constructor; otherwise null unless assigned through
        /// RefCursorInfo.
        /// </summary>
        private OracleRefCursorInfo m_refCursorInfo = null;


        //////////////////////////////////////////////////////////////////////
        // Class static field/constants
        //////////////////////////////////////////////////////////////////////
        internal static CultureInfo s_usCultureInfo = new CultureInfo( "en-US" );

        //////////////////////////////////////////////////////////////////////
        // create a blank but initialized
        //////////////////////////////////////////////////////////////////////
        internal OracleInternalParameter()
        {
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // Create an executable paramter record from a public API OracleParameter instance and 
        // bind value for input or input/output parameters.
        /////////////////////////////////////////////////////////////////////////////////////

        internal OracleInternalParameter( OracleParameter parameter, OracleSession session, int userParamOrdinal, 
            int sqlType, int arrayBindCount, int timeout )
        {
            m_timeout = timeout;
            // Local copy of InputAssocArraySize. It stays 0 for anything but a PL/SQL associative
            // array, and below it decides whether the input rows come from the associative array.
            int maxAssocArrayCount = 0;

            m_direction = parameter.Direction;
            m_sSourceColumn = parameter.SourceColumn;
            m_userParamOrdinal = userParamOrdinal;

            // if array bind rows allocate the longest required memory
            if (parameter.CollectionType == OracleCollectionType.PLSQLAssociativeArray)
            {
                // get declare array count for inout parameter
                maxAssocArrayCount = parameter.InputAssocArraySize;
                m_assocArrayCount = maxAssocArrayCount;
                // The field has to be set before SetBindInfo runs, because the Char/NChar
                // bind-type choice and both length computations read m_maxAssocArrayCount.
                // Example: InputAssocArraySize 3 with Size 10 gives m_assocArrayCount 3 and
                // m_maxAssocArrayCount 10.
                m_maxAssocArrayCount = Math.Max(parameter.SizeInternal, maxAssocArrayCount); // max of assoc array rows
            }
            
            // Array binding of arrayBindCount rows accepts only pure input parameters. Output,
            // InputOutput or ReturnValue fail here, before any buffer is built.
            if ( arrayBindCount != 0 && m_direction != ParameterDirection.Input)
            {
                throw OEM.CannotUseOutParamsWithArrayBind();
            }

            // Associative arrays are accepted only when the statement runs in procedure execution
            // mode; any other mode is rejected before metadata is read.
            if (m_maxAssocArrayCount != 0 && sqlType != (int) OracleExecuteMode.esq_execute_proc)
            {
                // can not do array bind with output parameter
                throw OEM.OutputArrayBindOnlyForProcedure();
            }
            
            // Get the OracleMetaType entry to seed metadata info
            OracleMetaType metaType = parameter.GetMetaType();

            // Sets m_bindType and m_bindMaxLength. Both must hold their final values before the
            // allocation below, since m_bindMaxLength is the per-row stride of every buffer.
            SetBindInfo( parameter, session, sqlType, metaType, arrayBindCount );

            if (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput)
            {
                // input parameters have to have the input data for the parameter in the parameter stream
                // a native parameter descriptor style of parameter always has a length recorded in
                // the first 4 bytes.
                int rows = arrayBindCount;
                // PLAssocArray
                if (rows == 0)
                {
                    // Rows come first from the array-bind count, then from the input
                    // associative-array size, and otherwise fall back to one scalar row. Example:
                    // no array bind with InputAssocArraySize 3 gives three rows, while a plain
                    // scalar gives one.
                    if (maxAssocArrayCount != 0)
                        rows = maxAssocArrayCount;
                    else
                        rows = 1;
                }

                // PLAssocArray
                if (m_bindMaxLength != int.MaxValue && m_bindType != (byte) OracleBindType.esq_bind_ansi_long)
                    m_dataIn = new byte[m_bindMaxLength * rows];

                // Length slots are allocated for every row. The data buffer just above is skipped
                // when the stride is int.MaxValue or the bind is LONG; the LONG and LONG RAW paths
                // of BindValue assign NativeDataIn themselves. Example: 3 rows at a stride of 4000
                // reserve 12000 bytes.
                m_dataInLength = new int[rows];


                // A single-row bind passes row -1 so the parameter reads its scalar Value, while
                // m_currentRow 0 places the bytes at offset 0.
                if (arrayBindCount == 0 && maxAssocArrayCount == 0)
                {                                                   // normal single row bind
                    m_currentRow = 0;
                    BindValue(parameter, session, metaType, -1);
                }
                else
                {                                          // bind multiple rows
                    m_currentRow = 0;
                    // Each pass binds one row into slot m_currentRow, because NativeDataInOffset
                    // and NativeDataInLength are derived from it. Example: at a stride of 22, the
                    // third row (m_currentRow 2) is written at byte 44.
                    while (m_currentRow < rows)
                    {
                        BindValue(parameter, session, metaType, m_currentRow);
                        m_currentRow++;
                    }
                    // Reset so that later readers of the NativeData* properties start at row 0.
                    m_currentRow = 0;
                }
            }

            // Output, InputOutput and ReturnValue parameters that are not associative arrays get a
            // one-row output area here. Associative-array output buffers come from the
            // AssocArrayCount setter instead.
            if ( parameter.Direction != ParameterDirection.Input && m_maxAssocArrayCount == 0 )
            {
                // LONG and LONG RAW output binds get only the length slot here, with no data
                // buffer.
                if ( !(m_bindType == (byte) OracleBindType.esq_bind_ansi_long
                    || m_bindType == (byte) OracleBindType.esq_bind_ansi_long_raw ) )
                    m_dataOut = new byte[m_bindMaxLength];

                m_dataOutLength = new int[1];
            }

            // Determine if this bind is subject to "bind at end of RXD" treatment
            if (sqlType != (int) OracleExecuteMode.esq_execute_proc)
            {
                int writeCharParamAtEndOfRXDThreshold;
                // Procedure calls never take this treatment. For char-family and LONG binds the
                // session supplies the byte threshold; every other bind type uses 4000.
                if (m_bindType == (byte) OracleBindType.esq_bind_ansi_express_char
                    || m_bindType == (byte) OracleBindType.esq_bind_ansi_nchar
                    || m_bindType == (byte) OracleBindType.esq_bind_ansi_char
                    || m_bindType == (byte) OracleBindType.esq_bind_ansi_long)
                {
                    writeCharParamAtEndOfRXDThreshold = session.WriteCharParamAtEndOfRXDThreshold;
                }
                else
                {
                    writeCharParamAtEndOfRXDThreshold = 4000;
                }

                // Only a row size strictly above the threshold sets the flag. Example: a RAW bound
                // at 5000 bytes in a plain SQL statement exceeds 4000 and is flagged, while one at
                // exactly 4000 is not.
                if (m_bindMaxLength > writeCharParamAtEndOfRXDThreshold)
                {
                    m_bindAtEndOfRxd = true;
                }
            }
        }

        //////////////////////////////////////////////////////////////
        // Construct an OracleInternalParameter for an implicit RefCursor
        //////////////////////////////////////////////////////////////
        internal OracleInternalParameter( System.Data.ParameterDirection direction, string name )
        {
            // Only the direction and name are taken from the caller; the cursor flag lets IsCursor
            // callers recognize this record.
            m_direction = direction;
            m_sParamName = name;
            m_fCursor    = true;

            // An implicit ref cursor carries no user value. The bind is a one-byte ref-cursor slot
            // holding 0 with a recorded length of 1, so IsInNull is false, and m_refCursorInfo
            // starts as a fresh object.
            m_bindType = (byte)OracleBindType.esq_bind_ansi_refcursor;
            m_bindMaxLength = 1;
            m_dataIn = new byte[ 1 ];
            m_dataIn[ 0 ] = 0;
            m_dataInLength = new int[ 1 ];
            m_dataInLength[ 0 ] = 1;	

            m_refCursorInfo = new OracleRefCursorInfo();
        }

        ///////////////////////////////////////////////////////////////////////////////
        // StoreOutputValues is called at the conclusion of a statement to fetch
        // all the output parameter values into the corresponding public API paramters
        ///////////////////////////////////////////////////////////////////////////////
        internal void StoreOutputValues( OracleParameter parameter, OracleSession session )
        {
            // Get the OracleMetaType entry to seed metadata info
            OracleMetaType metaType = parameter.GetMetaType();
            // The parameter's metadata type, not m_bindType, decides how the output bytes are
            // decoded below.
            OracleDbType oracleType = metaType.OracleDbType;

            // Zero means no associative array, so a single value is stored with row -1, read from
            // slot m_currentRow.
            if ( BindMaxAssocArrayCount == 0)
            {
                storeOutputValue(parameter, session, oracleType, -1);
            }
            else
            {
                // One status entry is created per returned associative-array row, sized from
                // AssocArrayCount rather than from the maximum count.
                parameter.ArrayBindStatus = new OracleParameterStatus[AssocArrayCount];
                object assocArray = null;

                // A typed array is built for the element type the parameter reports. Character,
                // ROWID and TIMESTAMP WITH TIME ZONE map to string; binary and binary-LOB types
                // map to byte[][]; date-time types map to DateTime; numeric types map to their CLR
                // counterparts, with Number mapped to decimal.
                switch (oracleType)
                {
                    case OracleDbType.Char:
                    case OracleDbType.Clob:
                    case OracleDbType.Long:
                    case OracleDbType.NChar:
                    case OracleDbType.NClob:
                    case OracleDbType.NVarChar:
                    case OracleDbType.RowId:
                    case OracleDbType.TimestampWithTZ:
                    case OracleDbType.VarChar:
                        assocArray = new string[AssocArrayCount];
                        break;
                    case OracleDbType.Bfile:
                    case OracleDbType.Blob:
                    case OracleDbType.LongRaw:
                    case OracleDbType.Raw:
                        assocArray = new byte[AssocArrayCount][];
                        break;
                    case OracleDbType.Byte:
                        assocArray = new byte[AssocArrayCount];
                        break;
                    case OracleDbType.Date:
                    case OracleDbType.Timestamp:
                    case OracleDbType.TimestampLocal:
                        assocArray = new DateTime[AssocArrayCount];
                        break;
                    case OracleDbType.Double:
                        assocArray = new double[AssocArrayCount];
                        break;
                    case OracleDbType.Float:
                        assocArray = new float[AssocArrayCount];
                        break;
                    case OracleDbType.Int16:
                        assocArray = new short[AssocArrayCount];
                        break;
                    case OracleDbType.Int32:
                        assocArray = new int[AssocArrayCount];
                        break;
                    case OracleDbType.Int64:
                        assocArray = new long[AssocArrayCount];
                        break;
                    case OracleDbType.SByte:
                        assocArray = new sbyte[AssocArrayCount];
                        break;
                    case OracleDbType.UInt16:
                        assocArray = new ushort[AssocArrayCount];
                        break;
                    case OracleDbType.UInt32:
                        assocArray = new uint[AssocArrayCount];
                        break;
                    case OracleDbType.UInt64:
                        assocArray = new ulong[AssocArrayCount];
                        break;
                    case OracleDbType.Number:
                        assocArray = new decimal[AssocArrayCount];
                        break;
                }

                // Value receives the empty typed array before any row is stored into it.
                parameter.Value = assocArray;

                m_currentRow = 0;
                // m_currentRow and row advance together, so the NativeDataOut* properties read the
                // slot of the row being stored. The counter is reset to 0 afterwards.
                while (m_currentRow < AssocArrayCount)
                {
                    storeOutputValue(parameter, session, oracleType, m_currentRow);
                    m_currentRow++;
                }
                m_currentRow = 0;
            }
        }

        /// <summary>
        /// Decodes the output slot at m_currentRow and hands the result to the parameter for row,
        /// which is -1 for a scalar. A length of int.MaxValue stores null; otherwise the
        /// OracleDbType picks the decoder, and types without a case store nothing.
        /// </summary>
        private void storeOutputValue(OracleParameter parameter, OracleSession session, OracleDbType oracleType, int row)
        {

            if (IsOutNull)
            {
                parameter.SetNull(row);
                return;
            }

            switch (oracleType)
            {
                case OracleDbType.Char:
                    {
                        string tempValue = session.GetString(session.Encoding, NativeDataOut, NativeDataOutOffset, NativeDataOutLength);
                        // CHAR values shorter than Size are padded with spaces up to Size, but
                        // only while the decoded text is under 2000 characters. Example: Size 10
                        // and "abc" yields "abc" followed by seven spaces.
                        if ( parameter.SizeInternal > tempValue.Length && tempValue.Length < 2000 )
                            tempValue = tempValue.PadRight( parameter.SizeInternal );
                        parameter.StoreValue( tempValue, row );
                        return;
                    }
                case OracleDbType.NChar:
                    {
                        // Same padding rule as Char, but decoded with the session's national
                        // encoding.
                        string tempValue = session.GetString(session.NationalEncoding, NativeDataOut, NativeDataOutOffset, NativeDataOutLength);
                        if (parameter.SizeInternal > tempValue.Length && tempValue.Length < 2000)
                            tempValue = tempValue.PadRight(parameter.SizeInternal);
                        parameter.StoreValue(tempValue, row);
                        return;
                    }
                case OracleDbType.Long:
                case OracleDbType.RowId:
                case OracleDbType.TimestampWithTZ:
                case OracleDbType.VarChar:
                    {
                        // Variable-length text, LONG, ROWID and TIMESTAMP WITH TIME ZONE come back
                        // as strings without padding.
                        string tempValue = session.GetString(session.Encoding, NativeDataOut, NativeDataOutOffset, NativeDataOutLength);
                        parameter.StoreValue(tempValue, row);
                        return;
                    }
                case OracleDbType.NVarChar:
                    {
                        string tempValue = session.GetString(session.NationalEncoding, NativeDataOut, 
                            NativeDataOutOffset, NativeDataOutLength);
                        parameter.StoreValue(tempValue, row);
                        return;
                    }
                case OracleDbType.LongRaw:
                case OracleDbType.Raw:
                    {
                        // Binary output is copied out of the shared buffer, so the stored array
                        // holds only this row's bytes.
                        byte[] tempByteArray = new Byte[NativeDataOutLength];
                        Array.Copy(NativeDataOut, NativeDataOutOffset, tempByteArray, 0, NativeDataOutLength);
                        parameter.StoreValue(tempByteArray, row);
                        return;
                    }
                case OracleDbType.Byte:
                    {
                        // Integer outputs decode the VNU bytes as Int64 and narrow with a checked
                        // cast, so a returned value outside the target range throws
                        // OverflowException. Example: 300 returned into a Byte parameter throws.
                        parameter.StoreValue(checked((byte)OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength)), row);
                        return;
                    }
                case OracleDbType.Double:
                    {
                        // The decoder has to match the bind type SetBindInfo chose: packed binary
                        // double bytes, or VNU number bytes when the bind fell back to Number.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_packed_double)
                            parameter.StoreValue(OracleUtility.ConvertBytesToDouble(NativeDataOut, NativeDataOutOffset),
                                row);
                        else
                            parameter.StoreValue(OracleVNU.convertVNUToDouble(NativeDataOut, NativeDataOutOffset,
                            NativeDataOutLength), row);
                        return;
                    }
                case OracleDbType.Float:
                    {
                        // Same choice as Double; the VNU path decodes a double and then casts it
                        // to Single.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_packed_real)
                            parameter.StoreValue(OracleUtility.ConvertBytesToSingle(NativeDataOut, NativeDataOutOffset),
                                row);
                        else
                            parameter.StoreValue((Single) OracleVNU.convertVNUToDouble(NativeDataOut, NativeDataOutOffset,
                            NativeDataOutLength), row);
                        return;
                    }
                case OracleDbType.Int16:
                    {
                        parameter.StoreValue( checked((short) OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength)), row );
                        return;
                    }
                case OracleDbType.Int32:
                    {
                        parameter.StoreValue( checked((int) OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength)), row );
                        return;
                    }
                case OracleDbType.Int64:
                    {
                        parameter.StoreValue( OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength), row );
                        return;
                    }
                case OracleDbType.Number:
                    {
                        parameter.StoreValue(OracleVNU.convertVNUToDecimal(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength), row);
                        return;
                    }
                case OracleDbType.SByte:
                    {
                        parameter.StoreValue(checked((sbyte)OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength)), row);
                        return;
                    }
                case OracleDbType.UInt16:
                    {
                        parameter.StoreValue(checked((ushort)OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength)), row);
                        return;
                    }
                case OracleDbType.UInt32:
                    {
                        parameter.StoreValue(checked((uint)OracleVNU.convertVNUToInt64(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength)), row);
                        return;
                    }
                case OracleDbType.UInt64:
                    {
                        // UInt64 goes through decimal because the value can exceed Int64.MaxValue.
                        // The decimal-to-ulong conversion throws OverflowException for negative or
                        // too-large values.
                        parameter.StoreValue( (ulong) OracleVNU.convertVNUToDecimal(NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength), row);
                        return;
                    }
                case OracleDbType.Date:
                    {
                        // DATE bytes are read from the slot's offset; unlike the timestamp
                        // decoder, no length is passed.
                        parameter.StoreValue(OracleUtility.ORADate2DotNetDateTime(
                            NativeDataOut, NativeDataOutOffset), row);
                        return;
                    }
                case OracleDbType.Timestamp:
                case OracleDbType.TimestampLocal:
                    {
                        // Both timestamp flavors share the timestamp decoder, which also receives
                        // the returned length.
                        parameter.StoreValue( OracleUtility.ORATimestamp2DotNetDateTime( NativeDataOut,
                            NativeDataOutOffset, NativeDataOutLength ), row );
                        return;
                    }
                case OracleDbType.NClob:
                    {
                        // The output slot holds a LOB locator. A CLOB object is built over it with
                        // the national flag set, and its full text is read back using the stored
                        // timeout.
                        OracleCLOB nLOB = new OracleCLOB(
                            session, NativeDataOut, NativeDataOutOffset,
                            NativeDataOutLength, true, m_timeout);
                        parameter.StoreValue(nLOB.getString(), row);
                        return;
                    }
                case OracleDbType.Clob:
                    {
                        // Same as NClob, with the national flag false.
                        OracleCLOB lob = new OracleCLOB(
                            session, NativeDataOut, NativeDataOutOffset,
                            NativeDataOutLength, false, m_timeout);
                        parameter.StoreValue(lob.getString(), row);
                        return;
                    }
                case OracleDbType.Blob:
                    {
                        // A BLOB locator is turned into an OracleBLOB, whose whole content is
                        // stored as a byte array.
                        OracleBLOB blob = new OracleBLOB(
                            session, NativeDataOut, NativeDataOutOffset,
                            NativeDataOutLength, false, m_timeout);
                        parameter.StoreValue(blob.getBytes(), row);
                        return;
                    }
            }
        }


        //////////////////////////////////////////////////////////////////////
        // BindValue generates the execution parameter descriptor for an input or
        // input/output paramter.
        /////////////////////////////////////////////////////////////////////
        private void BindValue(OracleParameter parameter, OracleSession session, 
            OracleMetaType oracleMetaType, int row)
        {
            // if the parameter is null, then store a -1 as the indicator value at 
            // beginning of the buffer
            bool vIsParamNull = parameter.IsNull(row);
            // A null row writes no bytes; its length slot gets int.MaxValue, the null marker that
            // IsInNull reads.
            if (vIsParamNull)
            {
                NativeDataInLength = int.MaxValue;
                return;
            }

            //
            // this is a switch of the conversion of the .NET types to the native descriptor values
            // it does not check for size
            //
            string sValue;

            DateTime dateValue;
            OracleCLOB nLOB;

            decimal numberValue;
            int maxValLength;

            OracleDbType oracleType = oracleMetaType.OracleDbType;
            // Each case encodes the coerced .NET value at NativeDataInOffset and stores the byte
            // count in NativeDataInLength. Every case relies on SetBindInfo having made
            // m_bindMaxLength large enough for the encoded value.
            switch (oracleType)
            {
                case OracleDbType.Char:
                case OracleDbType.VarChar:
                    {
                        sValue = (string)parameter.GetCoercedValueInternal(row);
                        maxValLength = sValue.Length;
                        // Text is cut to Size characters only for non-associative binds with a
                        // nonzero Size. Example: Size 5 and "abcdefgh" encode "abcde". GetBytes
                        // returns the number of bytes written, which becomes the row's length.
                        if (parameter.SizeInternal != 0 && m_maxAssocArrayCount == 0 && 
                            (parameter.SizeInternal < maxValLength) )
                            maxValLength = parameter.SizeInternal;
                        NativeDataInLength = session.Encoding.GetBytes(sValue, 0, maxValLength, NativeDataIn, NativeDataInOffset);
                        return;
                    }
                case OracleDbType.RowId:
                    {
                        sValue = (string)parameter.GetCoercedValueInternal(row);
                        // ROWID strings are encoded whole, with no Size limit.
                        NativeDataInLength = session.Encoding.GetBytes(sValue, 0, sValue.Length, NativeDataIn, NativeDataInOffset);
                        return;
                    }
                case OracleDbType.NChar:
                case OracleDbType.NVarChar:
                    {
                        sValue = (string)parameter.GetCoercedValueInternal(row);
                        maxValLength = sValue.Length;
                        // Same truncation rule as Char, encoded with the national encoding.
                        if(parameter.SizeInternal != 0 && m_maxAssocArrayCount == 0 &&
                            (parameter.SizeInternal < maxValLength))
                            maxValLength = parameter.SizeInternal;
                        NativeDataInLength = session.NationalEncoding.GetBytes(sValue, 0, maxValLength, NativeDataIn, NativeDataInOffset);
                        return;
                    }
                case OracleDbType.Raw:
                    {
                        byte[] binaryValue = (byte[])parameter.GetCoercedValueInternal(row);
                        // Bytes beyond m_bindMaxLength are dropped so the copy stays inside this
                        // row's slot. Example: a 5000-byte array with a 4000-byte stride copies
                        // 4000 bytes.
                        int length = Math.Min(binaryValue.Length, m_bindMaxLength);

                        // There are other setups that specify BLOB binds as NativeDataIn instead
                        // of Locator.  Those are covered in the Long, LongRaw, Clob and Blob
                        // cases below.
                        //
                        Array.Copy(binaryValue, 0, NativeDataIn,
                            NativeDataInOffset, length);
                        NativeDataInLength = length;

                        return;
                    }
                case OracleDbType.Byte:
                    {
                        byte byteValue = (byte)parameter.GetCoercedValueInternal(row);
                        // Byte, Int16, SByte, UInt16 and Int32 all widen to int and share the
                        // Int32 VNU encoder.
                        NativeDataInLength = OracleVNU.convertInt32ToVNU(NativeDataIn, NativeDataInOffset, byteValue);
                        return;
                    }
                case OracleDbType.Int16:
                    {
                        short int16Value = (short)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleVNU.convertInt32ToVNU(NativeDataIn, NativeDataInOffset, int16Value);
                        return;
                    }
                case OracleDbType.SByte:
                    {
                        sbyte sbyteValue = (sbyte)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleVNU.convertInt32ToVNU(NativeDataIn, NativeDataInOffset, sbyteValue);
                        return;
                    }
                case OracleDbType.UInt16:
                    {
                        ushort uint16Value = (ushort)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleVNU.convertInt32ToVNU(NativeDataIn, NativeDataInOffset, uint16Value);
                        return;
                    }
                case OracleDbType.Int32:
                    {
                        int int32Value = (int)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleVNU.convertInt32ToVNU(NativeDataIn, NativeDataInOffset, int32Value);
                        return;
                    }
                case OracleDbType.Int64:
                    {
                        long int64Value = (long)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleVNU.convertInt64ToVNU(NativeDataIn, NativeDataInOffset, int64Value);
                        return;
                    }
                case OracleDbType.UInt32:
                    {
                        uint uint32Value = (uint)parameter.GetCoercedValueInternal(row);
                        // UInt32 uses the Int64 encoder because uint values above Int32.MaxValue
                        // do not fit in an int.
                        NativeDataInLength = OracleVNU.convertInt64ToVNU(NativeDataIn, NativeDataInOffset, uint32Value);
                        return;
                    }
                case OracleDbType.Float:
                    {
                        float floatValue = (float)parameter.GetCoercedValueInternal(row);
                        // The encoding follows the bind type: packed binary real, or a VNU number
                        // when SetBindInfo fell back to Number.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_packed_real)
                            NativeDataInLength = OracleUtility.ConvertSingleToBytes(NativeDataIn,
                                NativeDataInOffset, floatValue);
                        else
                            NativeDataInLength = OracleVNU.convertDoubleToVNU(NativeDataIn, NativeDataInOffset,
                                floatValue);
                        return;
                    }
                case OracleDbType.Double:
                    {
                        double doubleValue = (double)parameter.GetCoercedValueInternal(row);
                        // Same choice for double: packed binary double, or a VNU number after the
                        // Number fallback.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_packed_double)
                            NativeDataInLength = OracleUtility.ConvertDoubleToBytes(NativeDataIn, NativeDataInOffset,
                                doubleValue);
                        else
                            NativeDataInLength = OracleVNU.convertDoubleToVNU(NativeDataIn, NativeDataInOffset, 
                                doubleValue);
                        return;
                    }
                case OracleDbType.UInt64:
                    {
                        ulong uint64Value = (ulong)parameter.GetCoercedValueInternal(row);
                        // UInt64 passes through decimal because values above Int64.MaxValue cannot
                        // use the Int64 encoder.
                        numberValue = Convert.ToDecimal(uint64Value);
                        NativeDataInLength = OracleVNU.convertDecimalToVNU(NativeDataIn, NativeDataInOffset, numberValue);
                        return;
                    }
                case OracleDbType.Number:
                    {
                        numberValue = (decimal)parameter.GetCoercedValueInternal(row);
                        // A nonzero Scale up to 28, the largest scale decimal supports, rounds the
                        // value first. Decimal.Round uses banker's rounding, so with Scale 2,
                        // 1.005m becomes 1.00 and 1.015m becomes 1.02.
                        if( parameter.Scale != 0 && parameter.Scale <= 28 )
                            numberValue = Decimal.Round(numberValue, parameter.Scale);
                        NativeDataInLength = OracleVNU.convertDecimalToVNU(NativeDataIn, NativeDataInOffset, numberValue);
                        return;
                    }
                case OracleDbType.Date:
                    {
                        dateValue = (DateTime)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleUtility.DotNetDateTime2ORADate(NativeDataIn, NativeDataInOffset, dateValue);
                        return;
                    }
                case OracleDbType.Timestamp:
                case OracleDbType.TimestampLocal:
                    {
                        // For server major version 8 the DATE encoding is used, matching the DATE
                        // bind type SetBindInfo picks for that version.
                        if (session.ServerMajorVersionNumber == 8)
                            goto case OracleDbType.Date;

                        dateValue = (DateTime)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = OracleUtility.DotNetDateTime2ORATimestamp(NativeDataIn,
                            NativeDataInOffset, dateValue);
                        return;
                    }
                case OracleDbType.TimestampWithTZ:
                    {
                        // When SetBindInfo bound a DateTime as a timestamp, the value is encoded
                        // as a timestamp, or as a DATE on version 8 through the Timestamp case.
                        // Otherwise the string is sent as it is.
                        if (m_bindType != (byte)OracleBindType.esq_bind_ansi_express_char)
                            goto case OracleDbType.Timestamp;

                        sValue = (string)parameter.GetCoercedValueInternal(row);
                        NativeDataInLength = session.Encoding.GetBytes(sValue, 0, sValue.Length,
                            NativeDataIn, NativeDataInOffset);
                        return;
                    }
                case OracleDbType.Long:
                    {
                        // The Char path is taken only when m_bindType is express char, which
                        // SetBindInfo's Long case does not choose.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_express_char)
                            goto case OracleDbType.Char;

                        // The scalar value is read with row -1, since SetBindInfo rejects LONG
                        // with array binding. It is cut to Size characters when Size is set, then
                        // encoded into a new array that replaces NativeDataIn, so the row's length
                        // is that array's whole length.
                        sValue = (string)parameter.GetCoercedValueInternal(-1);
                        if (parameter.SizeInternal != 0 && sValue.Length > parameter.SizeInternal)
                            sValue = sValue.Substring(0, parameter.SizeInternal);

                        // Long binds are post-executed and should be represented as NativeDataIn
                        NativeDataIn = session.Encoding.GetBytes(sValue);
                        NativeDataInLength = m_dataIn.Length;
                        return;
                    }
                case OracleDbType.LongRaw:
                    {
                        // The Raw path runs only when the bind type is binary. Otherwise the
                        // coerced byte array itself becomes NativeDataIn, and its length becomes
                        // the row's length.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_binary)
                            goto case OracleDbType.Raw;

                        // Long-raw binds are post-executed and should be represented as NativeDataIn
                        NativeDataIn = (byte[])parameter.GetCoercedValueInternal(-1);
                        NativeDataInLength = m_dataIn.Length;
                        return;
                    }
                case OracleDbType.NClob:
                    {
                        // Small single-row input strings that SetBindInfo rebound as express char
                        // go through the NChar path. Otherwise a LOB is created and its locator
                        // bytes are copied into the row's slot.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_express_char)
                            goto case OracleDbType.NChar;

                        // The character limit passed to the LOB is Size for non-associative binds
                        // with a Size; otherwise it is int.MaxValue.
                        if (parameter.SizeInternal != 0 && m_maxAssocArrayCount == 0)
                            maxValLength = parameter.SizeInternal;
                        else
                            maxValLength = int.MaxValue;

                        nLOB = new OracleCLOB(session, parameter, row, true, maxValLength, m_timeout);
                        Array.Copy(nLOB.Locator, 0, NativeDataIn, NativeDataInOffset, nLOB.Locator.Length);
                        NativeDataInLength = nLOB.Locator.Length;
                        return;
                    }
                case OracleDbType.Clob:
                    {
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_express_char)
                            goto case OracleDbType.Char;

                        if (parameter.SizeInternal != 0 && m_maxAssocArrayCount == 0)
                            maxValLength = parameter.SizeInternal;
                        else
                            maxValLength = int.MaxValue;

                        nLOB = new OracleCLOB(session, parameter, row, false, maxValLength, m_timeout);
                        // The locator bytes fill the row slot, and the locator length becomes the
                        // row's length, exactly as for NClob.
                        Array.Copy(nLOB.Locator, 0, NativeDataIn, NativeDataInOffset, nLOB.Locator.Length);
                        NativeDataInLength = nLOB.Locator.Length;
                        return;
                    }
                case OracleDbType.Blob:
                    {
                        // Blob values that SetBindInfo rebound as binary take the Raw copy path;
                        // the rest are bound by locator.
                        if (m_bindType == (byte)OracleBindType.esq_bind_ansi_binary)
                            goto case OracleDbType.Raw;

                        OracleBLOB blob = new OracleBLOB(session, parameter, row, m_timeout);
                        Array.Copy(blob.Locator, 0, NativeDataIn, NativeDataInOffset, blob.Locator.Length);
                        NativeDataInLength = blob.Locator.Length;
                        return;
                    }
                // Types without a case write nothing, and the row's length slot keeps its earlier
                // value.
                default:
                    {
                        return;
                    }
            }
        }

        // # of bytes for each char is variable, so use maximum to allocate row size.
        private static int MaxBindLengthForChars(OracleSession session, int sqlType, Encoding encoding)
        {
            int bindMaxLength;
            // Plain SQL over the OracleApp wire protocol is capped at 4000 bytes. Other cases
            // allow the largest byte count whose worst case per character still fits an int.
            // Example: at most 3 bytes per character gives int.MaxValue / 3 = 715827882.
            if (sqlType == (int)OracleExecuteMode.esq_execute_sql && session.WireProtocolMode == (int)WireProtocolMode.OracleApp)
            {
                bindMaxLength = 4000;
            }
            else
            {
                bindMaxLength = int.MaxValue / OracleUtility.MaxBytesPerChar(encoding);
            }

            return bindMaxLength;
        }

        /// <summary>
        /// Chooses the wire bind type, the row size and the national character-set fields from the
        /// parameter's OracleDbType, the execution mode and the session. Defaults are reset first,
        /// so types without a case end as a 4000-byte express char. Several cases jump to another
        /// with goto, so changing one case can change others.
        /// </summary>
        private void SetBindInfo(OracleParameter parameter, OracleSession session, int sqlType, OracleMetaType oracleMetaType, int arrayBindCount)
        {
            m_bindMaxLength = 4000;
            m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
            m_bindPrecision = 0;
            m_bindScale = 0;

            int maxBindLength;

            OracleDbType oracleType = oracleMetaType.OracleDbType;
            switch (oracleType)
            {
                case OracleDbType.Char:
                    {
                        // Procedure calls bind a scalar CHAR as express char and an associative
                        // array as char; every other mode uses char. The row size comes from the
                        // string sizing, with 2000 as both the default and the cap.
                        if (sqlType == (int)OracleExecuteMode.esq_execute_proc)
                        {
                            if (m_maxAssocArrayCount != 0)
                                m_bindType = (byte)OracleBindType.esq_bind_ansi_char;
                            else
                                m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
                        }
                        else
                        {
                            m_bindType = (byte)OracleBindType.esq_bind_ansi_char;
                        }
                        m_bindMaxLength = ComputeStringBindLength(parameter, 2000, 2000, arrayBindCount, session.Encoding);
                        return;
                    }
                case OracleDbType.NChar:
                    {
                        // NCHAR also records the session's national character set and the NCHAR
                        // form, then makes the same choice as Char.
                        m_bindCharSetId = session.NationalCharset;
                        m_bindCharSetForm = (int)OracleCharSetForm.SQLCS_NCHAR;

                        if (sqlType == (int)OracleExecuteMode.esq_execute_proc)
                        {
                            if (m_maxAssocArrayCount != 0)
                                m_bindType = (byte)OracleBindType.esq_bind_ansi_char;
                            else
                                m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
                        }
                        else
                        {
                            m_bindType = (byte)OracleBindType.esq_bind_ansi_char;
                        }

                        m_bindMaxLength = ComputeStringBindLength(parameter, 2000, 2000, arrayBindCount, session.NationalEncoding);
                        return;
                    }
                case OracleDbType.RowId:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
                        m_bindMaxLength = OracleConst.ESQ_ROWIDLEN_8;
                        return;
                    }
                case OracleDbType.VarChar:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
                        // Generic metadata lets the row size grow to the session-dependent cap
                        // from MaxBindLengthForChars; otherwise the cap is 4000 bytes.
                        if (oracleMetaType.Generic)
                        {
                            maxBindLength = MaxBindLengthForChars(session, sqlType, session.Encoding);
                        }
                        else
                        {
                            maxBindLength = 4000;
                        }
                        m_bindMaxLength = ComputeStringBindLength(parameter, 4000, maxBindLength, arrayBindCount, session.Encoding);
                        return;
                    }
                case OracleDbType.NVarChar:
                    {
                        m_bindCharSetId = session.NationalCharset;
                        m_bindCharSetForm = (int)OracleCharSetForm.SQLCS_NCHAR;
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
                        if (oracleMetaType.Generic)
                        {
                            maxBindLength = MaxBindLengthForChars(session, sqlType, session.NationalEncoding);
                        }
                        else
                        {
                            maxBindLength = 4000;
                        }
                        m_bindMaxLength = ComputeStringBindLength(parameter, 4000, maxBindLength, arrayBindCount, session.NationalEncoding);
                        return;
                    }
                case OracleDbType.Raw:
                    {
                        // RAW keeps the 4000-byte cap only for plain SQL over the OracleApp
                        // protocol. The default size for outputs without a Size is 2000.
                        if( sqlType == (int) OracleExecuteMode.esq_execute_sql && session.WireProtocolMode == (int)WireProtocolMode.OracleApp)
                            maxBindLength = 4000;
                        else
                            maxBindLength = int.MaxValue;
                        m_bindMaxLength = ComputeBinaryBindLength( parameter, 2000, maxBindLength, arrayBindCount );
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_raw;
                        return;
                    }
                case OracleDbType.Number:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_numeric;
                        m_bindMaxLength = OracleConst.ESQ_MAXNUMBERLEN;
                        return;
                    }
                case OracleDbType.Byte:
                case OracleDbType.Int16:
                case OracleDbType.Int32:
                case OracleDbType.Int64:
                case OracleDbType.SByte:
                case OracleDbType.UInt16:
                case OracleDbType.UInt32:
                case OracleDbType.UInt64:
                    {
                        // If NUMBER is:
                        //        signed 8bit integer
                        //        signed 16bit integer
                        //        signed 32bit integer
                        //        signed 64bit integer
                        //        unsigned 8bit integer
                        //        unsigned 16bit integer
                        //        unsigned 32bit integer
                        //        unsigned 64bit integer
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_numeric;
                        m_bindMaxLength = OracleConst.ESQ_MAXNUMBERLEN;
                        return;
                    }
                case OracleDbType.Float:
                    {
                        // When session.ServerVersionNumber is below c_maxLOBLength the value is
                        // bound as NUMBER. BindValue and storeOutputValue then use the VNU
                        // encoding, because m_bindType is no longer packed real.
                        if (session.ServerVersionNumber < OracleInternalParameter.c_maxLOBLength)
                            goto case OracleDbType.Number;

                        m_bindType = (byte)OracleBindType.esq_bind_ansi_packed_real;
                        m_bindMaxLength = OracleConst.ESQ_MAXREALBINDLEN;
                        return;
                    }
                case OracleDbType.Double:
                    {
                        // Same fallback for Double; otherwise a packed double bind of
                        // ESQ_MAXDOUBLEBINDLEN bytes is used.
                        if (session.ServerVersionNumber < OracleInternalParameter.c_maxLOBLength)
                            goto case OracleDbType.Number;

                        m_bindType = (byte)OracleBindType.esq_bind_ansi_packed_double;
                        m_bindMaxLength = OracleConst.ESQ_MAXDOUBLEBINDLEN;
                        return;
                    }
                case OracleDbType.Date:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_date;
                        m_bindMaxLength = OracleConst.ESQ_MAXDATEBINDLEN;
                        return;
                    }
                case OracleDbType.Timestamp:
                    {
                        // On server major version 8 the timestamp is bound as DATE; TimestampLocal
                        // below follows the same rule.
                        if (session.ServerMajorVersionNumber == 8)
                            goto case OracleDbType.Date;

                        m_bindType = (byte)OracleBindType.esq_bind_ansi_timestamp;
                        m_bindMaxLength = OracleConst.ESQ_MAXTIMESTAMPBINDLEN;
                        return;
                    }
                case OracleDbType.TimestampLocal:
                    {
                        if (session.ServerMajorVersionNumber == 8)
                            goto case OracleDbType.Date;

                        m_bindType = (byte)OracleBindType.esq_bind_ansi_timestamp;
                        m_bindMaxLength = OracleConst.ESQ_MAXTIMESTAMPBINDLEN;
                        return;
                    }
                case OracleDbType.TimestampWithTZ:
                    {
                        // Type set to char to support setting the fractional precision in the string
                        if (arrayBindCount == 0)
                        {
                            // Only a single-row bind whose coerced value is a DateTime switches to
                            // the Timestamp case. Strings and array binds stay as express char of
                            // at most 50 bytes.
                            object value = parameter.GetCoercedValueInternal( -1 );
                            if ( value != null && value.GetType() == typeof(DateTime) )
                                goto case OracleDbType.Timestamp;
                        }

                        m_bindType = (byte)OracleBindType.esq_bind_ansi_express_char;
                        m_bindMaxLength = 50;
                        return;
                    }
                case OracleDbType.Long:
                    {
                        // LONG cannot be array bound. The size is computed as a single row, with
                        // int.MaxValue divided by the maximum bytes per character as both the
                        // default and the cap.
                        if (arrayBindCount > 0)
                            throw OEM.CannotUseLongWithArrayBind();

                        maxBindLength = int.MaxValue / OracleUtility.MaxBytesPerChar(session.Encoding);
                        m_bindMaxLength = ComputeStringBindLength(parameter, maxBindLength, maxBindLength, 0, session.Encoding);
                        
                        // There are other setups that specify Long binds as Locator instead of Data NativeDataIn.  
                        // Those are covered in the Long, LongRaw, Clob and Blob
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_long;
                        return;
                    }
                case OracleDbType.LongRaw:
                    {
                        if (arrayBindCount > 0)
                            throw OEM.CannotUseLongWithArrayBind();

                        m_bindType = (byte)OracleBindType.esq_bind_ansi_long_raw;
                        // LONG RAW likewise rejects array binding and sizes itself with
                        // int.MaxValue as both the default and the cap.
                        m_bindMaxLength = ComputeBinaryBindLength(parameter, int.MaxValue, int.MaxValue, arrayBindCount);
                        return;
                    }
                case OracleDbType.NClob:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_clob;
                        // A LOB bind reserves 86 bytes per row for the locator that BindValue
                        // copies in.
                        m_bindMaxLength = 86;
                        m_bindCharSetId = session.NationalCharset;
                        m_bindCharSetForm = (int)OracleCharSetForm.SQLCS_NCHAR;

                        // Input-only, single-row LOB parameters in non-procedure statements may be
                        // rebound as express char when the session's always-bind-LOBs workaround
                        // is off. A null value gets a 2-byte row, and a string of at most
                        // c_maxLOBLength bytes in the national encoding gets a row of its byte
                        // count, at least 2.
                        if (m_direction == System.Data.ParameterDirection.Input 
                            && sqlType != (int) OracleExecuteMode.esq_execute_proc 
                            && arrayBindCount == 0
                            && session.IsWorkAroundOff( OracleSession.WA_ALWAYS_BIND_LOBS_AS_LOBS))
                        {
                            if (parameter.IsNull(-1))
                            {
                                m_bindType = (byte)(OracleBindType.esq_bind_ansi_express_char);
                                m_bindMaxLength = 2;
                            }
                            else
                            {
                                object value = parameter.GetCoercedValueInternal(-1);
                                if (value is string)
                                {
                                    string sValue = (string)value;
                                    int byteCount = session.NationalEncoding.GetByteCount(sValue);
                                    if (byteCount <= c_maxLOBLength)
                                    {
                                        m_bindType = (byte)(OracleBindType.esq_bind_ansi_express_char);
                                        byteCount = Math.Max(2, byteCount);
                                        m_bindMaxLength = byteCount;
                                    }
                                }
                            }
                        }
                        return;
                    }
                case OracleDbType.Clob:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_clob;
                        m_bindMaxLength = 86;

                        // Same rebinding rule as NClob, measured in the session's database
                        // encoding instead.
                        if (m_direction == System.Data.ParameterDirection.Input 
                            && sqlType != (int) OracleExecuteMode.esq_execute_proc 
                            && arrayBindCount == 0
                            && session.IsWorkAroundOff(OracleSession.WA_ALWAYS_BIND_LOBS_AS_LOBS))
                        {
                            if (parameter.IsNull(-1))
                            {
                                m_bindType = (byte)(OracleBindType.esq_bind_ansi_express_char);
                                m_bindMaxLength = 2;
                            }
                            else
                            {
                                // If the value is a string and the statement is being prepared, bind as string 
                                // rather than LOB because it seems to perform better and doesn't require any 
                                // server-side resources to be held open after the statement is executed.
                                object value = parameter.GetCoercedValueInternal(-1);
                                if (value is string)
                                {
                                    string sValue = (string)value;
                                    int byteCount = session.Encoding.GetByteCount(sValue);
                                    if (byteCount <= c_maxLOBLength)
                                    {
                                        m_bindType = (byte)(OracleBindType.esq_bind_ansi_express_char);
                                        // Example: a 3-byte string gets a 3-byte row, and an empty
                                        // string gets 2.
                                        byteCount = Math.Max(2, byteCount);
                                        m_bindMaxLength = byteCount;
                                    }
                                }
                            }
                        }

                        return;
                    }
                case OracleDbType.Blob:
                    {
                        m_bindType = (byte)OracleBindType.esq_bind_ansi_blob;
                        m_bindMaxLength = 86;

                        // Same conditions as the CLOB cases; a null value becomes a binary bind
                        // with a 1-byte row.
                        if (m_direction == System.Data.ParameterDirection.Input 
                         && sqlType != (int)OracleExecuteMode.esq_execute_proc 
                         && arrayBindCount == 0
                         && session.IsWorkAroundOff(OracleSession.WA_ALWAYS_BIND_LOBS_AS_LOBS))
                        {
                            if (parameter.IsNull(-1))
                            {
                                m_bindType = (byte)(OracleBindType.esq_bind_ansi_binary);
                                m_bindMaxLength = 1;
                            }
                            else
                            {
                                // Streams stay LOB binds. A byte array of at most c_maxLOBLength
                                // bytes is rebound as binary with its exact length. Unlike the
                                // CLOB cases, the raw Value is read here rather than the coerced
                                // value.
                                if (!(parameter.Value is System.IO.Stream))
                                {
                                    byte[] baValue = (byte[])parameter.Value;
                                    if (baValue.Length <= c_maxLOBLength)
                                    {
                                        m_bindType = (byte)(OracleBindType.esq_bind_ansi_binary);
                                        m_bindMaxLength = baValue.Length;
                                    }
                                }
                            }
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Returns the per-row byte size for RAW and LONG RAW binds. Sources are tried in order:
        /// input associative-array elements, then Size, then the output default, then the actual
        /// input values. The result is finally capped at maxSize.
        /// </summary>
        private int ComputeBinaryBindLength(OracleParameter parameter, int defaultSize, int maxSize, int arrayBindCount)
        {
            int maxCalculatedSize = 0;

            // The longest element of the input associative array sets the size; Value must be a
            // byte[][] here.
            if (parameter.InputAssocArraySize != 0)     // use count
            {
                byte[][] assocArray = (byte[][])parameter.Value;
                foreach (byte[] bValue in assocArray)
                {
                    int length = bValue.Length;
                    maxCalculatedSize = Math.Max(length, maxCalculatedSize);
                }
            }
            else if (parameter.SizeInternal != 0)
            {
                // With a Size, associative-array binds use defaultSize, and other binds use Size
                // capped at maxSize.
                if (m_maxAssocArrayCount != 0)
                    maxCalculatedSize = defaultSize;
                else
                    maxCalculatedSize = Math.Min(parameter.SizeInternal, maxSize);

                // Large input sizes shrink to the longest actual value when that is smaller.
                // Example: Size 10000 with a 300-byte value gives 300, while sizes of 4000 or less
                // are kept as given.
                if (maxCalculatedSize > 4000 && parameter.Direction == ParameterDirection.Input)
                {
                    int runtimeMaxSize = 0;

                    // Check for actual max size in all bind values.
                    if (arrayBindCount > 0)
                    {
                        for (int rowBeingBound = 0; rowBeingBound < arrayBindCount; rowBeingBound++)
                        {
                            int bindSize = parameter.GetCoercedBinaryValueByteCount( rowBeingBound );
                            runtimeMaxSize = Math.Max(bindSize, runtimeMaxSize);
                        }
                    }
                    else
                    {
                        runtimeMaxSize = parameter.GetCoercedBinaryValueByteCount( -1 );
                    }

                    if ( runtimeMaxSize < maxCalculatedSize)
                        maxCalculatedSize = runtimeMaxSize;
                }
            }
            else if (parameter.Direction != ParameterDirection.Input)
            {
                // Outputs without a Size use the default size.
                maxCalculatedSize = defaultSize;
            }
            else if (arrayBindCount > 0)
            {
                // Input array binds take the largest row's byte count.
                for (int rowBeingBound = 0; rowBeingBound < arrayBindCount; rowBeingBound++)
                {
                    int bindSize = parameter.GetCoercedBinaryValueByteCount(rowBeingBound);
                    maxCalculatedSize = Math.Max(bindSize, maxCalculatedSize);
                }
            }
            else
            {
                maxCalculatedSize = parameter.GetCoercedBinaryValueByteCount(-1);
            }

            // Final cap. Example: LONG RAW passes int.MaxValue, so nothing is cut, while RAW in
            // plain SQL over OracleApp is cut to 4000.
            if (maxCalculatedSize > maxSize)
                maxCalculatedSize = maxSize;

            return maxCalculatedSize;
        }

        /// <summary>
        /// String counterpart of ComputeBinaryBindLength, working in bytes of the given encoding. A
        /// Size, counted in characters, below maxSize is turned into its worst-case byte count by
        /// OracleUtility.GetMaxByteCount and then capped at maxSize; a Size at or above maxSize
        /// gives maxSize.
        /// </summary>
        private int ComputeStringBindLength(OracleParameter parameter, int defaultSize, int maxSize, int arrayBindCount, Encoding encoding)
        {
            int maxCalculatedSize = 0;

            if (parameter.InputAssocArraySize != 0)     // use count
            {
                string[] assocArray = (string[])parameter.Value;
                foreach (string sValue in assocArray)
                {
                    // Each element is measured in encoded bytes and the largest wins; Value must
                    // be a string[] here.
                    int length = encoding.GetByteCount(sValue);
                    maxCalculatedSize = Math.Max(length, maxCalculatedSize);
                }
            }
            else if (parameter.SizeInternal != 0)
            {
                if (m_maxAssocArrayCount != 0)
                    maxCalculatedSize = defaultSize;
                else
                {
                    if (parameter.SizeInternal < maxSize)
                    {
                        maxCalculatedSize = OracleUtility.GetMaxByteCount(encoding, parameter.SizeInternal);
                        if (maxCalculatedSize > maxSize)
                            maxCalculatedSize = maxSize;
                    }
                    else
                        maxCalculatedSize = maxSize;

                    // Same shrink as for binary: input sizes above 4000 bytes fall back to the
                    // longest actual encoded value when that is smaller.
                    if (maxCalculatedSize > 4000 && parameter.Direction == ParameterDirection.Input)
                    {
                        int runtimeMaxSize = 0;

                        // Check for actual max size in all bind values.
                        if (arrayBindCount > 0)
                        {
                            for (int rowBeingBound = 0; rowBeingBound < arrayBindCount; rowBeingBound++)
                            {
                                int bindSize = parameter.GetCoercedStringValueByteCount( rowBeingBound, encoding );
                                runtimeMaxSize = Math.Max(bindSize, runtimeMaxSize);
                            }
                        }
                        else
                        {
                            runtimeMaxSize = parameter.GetCoercedStringValueByteCount( -1, encoding );
                        }

                        if ( runtimeMaxSize < maxCalculatedSize)
                            maxCalculatedSize = runtimeMaxSize;
                    }
                }
            }
            else if (parameter.Direction != ParameterDirection.Input)
            {
                maxCalculatedSize = defaultSize;
            }
            else if (arrayBindCount > 0)
            {
                for (int rowBeingBound = 0; rowBeingBound < arrayBindCount; rowBeingBound++)
                {
                    int bindSize = parameter.GetCoercedStringValueByteCount(rowBeingBound, encoding);
                    maxCalculatedSize = Math.Max(bindSize, maxCalculatedSize);
                }
            }
            else
            {
                maxCalculatedSize = parameter.GetCoercedStringValueByteCount(-1, encoding);
            }

            // The result is capped at maxSize, and a zero result, such as from an empty input
            // string, becomes 2.
            if (maxCalculatedSize > maxSize)
                maxCalculatedSize = maxSize;
            else if (maxCalculatedSize == 0)
                maxCalculatedSize = 2;

            return maxCalculatedSize;
        }

        //////////////////////////////////////////////////////////////////////
        // Properties
        //////////////////////////////////////////////////////////////////////
        internal System.Data.ParameterDirection Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        internal string ParameterName
        {
            get { return m_sParamName; }
            set { m_sParamName = value; }
        }

        internal string SourceColumn
        {
            get { return m_sSourceColumn; }
            set { m_sSourceColumn = value; }
        }

        internal byte[] NativeDataIn
        {
            get { return m_dataIn; }
            set { m_dataIn = value; }
        }

        internal bool IsInNull
        {
            // True only when the current row's input length is the int.MaxValue null marker.
            get { if (NativeDataInLength != int.MaxValue) return false; return true; }
        }

        internal int NativeDataInOffset
        {
            // The row offset is the row index times the fixed stride. Example: row 3 at a stride
            // of 22 starts at byte 66.
            get { return m_currentRow * m_bindMaxLength; }
        }

        internal int NativeDataInLength
        {
            get
            {
                // Reads the slot of m_currentRow, so callers set CurrentRow first.
                return m_dataInLength[m_currentRow];
            }
            set
            {
                m_dataInLength[m_currentRow] = value;
            }
        }


        internal byte[] NativeDataOut
        {
            get { return m_dataOut; }
            set { m_dataOut = value; }
        }

        internal bool IsOutNull
        {
            // Same null test as IsInNull, applied to the current output row.
            get { if (NativeDataOutLength != int.MaxValue) return false; return true;   }
        }


        internal int NativeDataOutOffset
        {
            // Output rows share the input stride, m_bindMaxLength.
            get { return m_currentRow * m_bindMaxLength; }
        }

        internal int NativeDataOutLength
        {
            get { return m_dataOutLength[m_currentRow]; }
            set { m_dataOutLength[m_currentRow] = value; }
        }

        internal int CurrentRow
        {
            get { return m_currentRow; }
            set { m_currentRow = value; }
        }


        internal bool IsCursor
        {
            get { return m_fCursor; }
            set { m_fCursor = value; }
        }

        internal bool IsLobBinding
        {
            get
            {
                // NClob binds count too, since SetBindInfo gives them the clob bind type. LOBs
                // rebound as express char or binary do not count.
                if (m_bindType == (byte)OracleBindType.esq_bind_ansi_blob || m_bindType == (byte)OracleBindType.esq_bind_ansi_clob)
                    return true;
                return false;
            }
        }

        internal byte BindType
        {
            get { return m_bindType; }
            set { m_bindType = value; }
        }

        internal byte BindPrecision
        {
            get { return m_bindPrecision; }
            set { m_bindPrecision = value; }
        }

        internal sbyte BindScale
        {
            get { return m_bindScale; }
            set { m_bindScale = value; }
        }

        internal int BindMaxLength
        {
            get { return m_bindMaxLength; }
            set { m_bindMaxLength = value; }
        }

        internal int BindCharSetId
        {
            get { return m_bindCharSetId; }
            set { m_bindCharSetId = value; }
        }

        internal int BindCharSetForm
        {
            get { return m_bindCharSetForm; }
            set { m_bindCharSetForm = value; }
        }


        /// <summary>
        /// Read-only; zero means the parameter is not an associative array.
        /// </summary>
        internal int BindMaxAssocArrayCount
        {
            get { return m_maxAssocArrayCount; }
        }

        /// <summary>
        /// Read-only; decided at the end of the main constructor.
        /// </summary>
        internal bool BindAtEndOfRxd
        {
            get { return m_bindAtEndOfRxd; }
        }

        internal int AssocArrayCount
        {
            get { return m_assocArrayCount; }
            set { m_assocArrayCount = value;
                // Setting the count reallocates the output data and length buffers at
                // m_bindMaxLength bytes per row and discards anything stored before, so
                // m_bindMaxLength must already be final. Example: 5 rows at a stride of 22
                // allocate 110 bytes.
                m_dataOut = new byte[m_bindMaxLength * m_assocArrayCount];
                m_dataOutLength = new int[m_assocArrayCount]; 
            }
        }

        internal int UserParamOrdinal
        {
            get { return m_userParamOrdinal; }
            set { m_userParamOrdinal = value; }
        }

        internal byte NativeDirection
        {
            get { return m_nativeDirection; }
            set
            {
                // The new flags are stored before the checks below read them through
                // IsNativeDirectionIn and IsNativeDirectionOut.
                m_nativeDirection = value;
                // adjust length in & out buffer if special case for output parameter
                if (IsNativeDirectionIn)
                {
                    // Output and ReturnValue parameters built no input rows, so marking them as
                    // native input gives them a single null input length.
                    if ((m_direction == ParameterDirection.Output) || (m_direction == ParameterDirection.ReturnValue))
                    {
                        m_dataInLength = new int[1];
                        m_dataInLength[0] = int.MaxValue;
                    }
                }
                if (IsNativeDirectionOut)
                {
                    // An Input parameter marked as native output gets a fresh one-row output
                    // buffer and length slot.
                    if (m_direction == ParameterDirection.Input)
                    {
                        m_dataOut = new byte[m_bindMaxLength];
                        m_dataOutLength = new int[1];
                    }
                }
            }
        }

        internal bool IsNativeDirectionIn
        {
            // Tests bit 0x20 of m_nativeDirection.
            get { return ((m_nativeDirection & 0x20) > 0); }
        }

        internal bool IsNativeDirectionOut
        {
            // Tests bit 0x10 of m_nativeDirection.
            get { return ((m_nativeDirection & 0x10) > 0); }
        }

        internal OracleRefCursorInfo RefCursorInfo
        {
            get { return m_refCursorInfo; }
            set { m_refCursorInfo = value; }
        }
    }
}
