/*
 * Describes one column of an Oracle result set and decodes its fetched values. The constructor
 * turns the server's native type code, length, precision, scale and character-set form into a type
 * name, an exposed .NET type, a provider type and the define parameters used for fetching.
 * allocateFetchArrayBuffer then gives the column a region of a shared byte buffer with one slot of
 * m_defineMaxLength bytes per fetched row, and SetAccessor picks the accessor that ReadValue uses
 * to fill those slots. CurrentRow selects which slot the getters read, and a per-row length of
 * Int32.MaxValue marks a null throughout. LOB values are read through OracleCLOB or OracleBLOB
 * objects while the session is locked.
 */
using System;
using System.Text;
using MiviTra.Common;
using JalroNia.Oracle.Wire;

namespace JalroNia.Oracle {
internal sealed class OracleColumn {
        internal const string footprint =
            "$Revision:   1.60  $";
        /// <summary>
        /// Sets shared defaults first, then lets the switch on nativeType override them per type. A
        /// code the switch does not list keeps the defaults: its define type stays equal to
        /// nativeType, and its type name, exposed type and provider type are left unset.
        /// </summary>
        internal OracleColumn(
            OracleSession session, byte nativeType, 
            string name, int maxLength, byte precision, short scale, 
            bool fNullable, int charSetId, int charSetForm) {
            m_session = session;
            // Every type starts on the shared fixed buffer; only the LONG and LONG RAW branches
            // clear this flag.
            m_fixedBuffer = true;
            // This is the only place nullability is turned on; the ROWID branch can turn it off
            // again.
            if (fNullable) {
                m_allowDBNull = true;
            }
            m_columnName = name;
            m_nativeType = nativeType;
            m_charSetId = charSetId;
            m_charSetForm = charSetForm;
            // Define precision and scale start at 0, and nothing in this class assigns them again.
            m_definePrecision = 0;
            m_defineScale= 0;
            // The fetch normally requests the column's own native type; the CHAR and NUMBER
            // branches request a different define type.
            m_defineType = nativeType;
            // Columns are decoded with the session's current charset by default. Each NCHAR-form
            // branch switches to the national charset, which makes getData and getString use
            // NationalEncoding instead of Encoding.
            m_defineCharSetId = session.CurrentCharset;
            m_defineCharSetForm = OracleUtility.CSFORM_IMPLICIT;
            switch (nativeType) {
                case OracleUtility.NATIVE2_VCS:
                    if (charSetForm == OracleUtility.CSFORM_NCHAR) {
                        m_sNativeTypeName = "NVARCHAR2";
                        m_providerType = OracleDbType.NVarChar;
                        m_defineCharSetId = session.NationalCharset;
                        m_defineCharSetForm = OracleUtility.CSFORM_NCHAR;
                    }
                    else {
                        m_sNativeTypeName = "VARCHAR2";
                        m_providerType = OracleDbType.VarChar;
                    }
                    m_exposedType = typeof(string);
                    m_defineMaxLength = maxLength;
                    m_columnSize = maxLength;
                    // With the NCHAR_CHARSET id the reported size is half the byte length: a
                    // maxLength of 40 gives a ColumnSize of 20. A zero length is left as 0.
                    if (charSetId == OracleUtility.NCHAR_CHARSET && maxLength != 0)
                        m_columnSize = maxLength/2;
                    break;
                // The branch for the literal 96 describes CHAR and NCHAR columns. They still hold
                // m_defineMaxLength bytes per row.
                case 96:
                    if (charSetForm == OracleUtility.CSFORM_NCHAR) {
                        m_sNativeTypeName = "NCHAR";
                        m_providerType = OracleDbType.NChar;
                        m_defineCharSetId = session.NationalCharset;
                        m_defineCharSetForm = OracleUtility.CSFORM_NCHAR;
                    }
                    else {
                        m_sNativeTypeName = "CHAR";
                        m_providerType = OracleDbType.Char;
                    }
                    m_exposedType = typeof(string);
                    m_defineMaxLength = maxLength;
                    m_columnSize = maxLength;
                    if (charSetId == OracleUtility.NCHAR_CHARSET && maxLength != 0)
                        m_columnSize = maxLength/2;
                    // CHAR columns are fetched with the same define type as VARCHAR2, so both take
                    // the same string decoding path.
                    m_defineType = OracleUtility.NATIVE2_VCS;
                    break;
                // Every NUMBER column is fetched in the VNU format, including those exposed as
                // double. That is why getDecimal, getInt64, getInt32 and getInt16 accept only
                // NATIVE2_VNU columns.
                case OracleUtility.NATIVE2_NUMBER: 
                    m_sNativeTypeName = "NUMBER";
                    m_defineType = OracleUtility.NATIVE2_VNU;
                    // Numeric and binary-number columns carry no character set, so the charset id
                    // and form reported by ColumnInfo are cleared.
                    m_charSetId = 0;
                    m_charSetForm = 0;
                    m_columnSize = 22;
                    m_defineMaxLength = 22;
                    // A NUMBER with precision 0 and scale 0, or with scale -127, is treated as
                    // unconstrained. It keeps the 22-byte define length set above instead of the
                    // computed one.
                    if ((precision == 0 && scale == 0) || scale == -127) {
                        // With the session's NumberAsDouble option, unconstrained NUMBERs are
                        // exposed as double with precision 15. getData then converts them from VNU
                        // bytes, not from raw IEEE bytes.
                        if (m_session.NumberAsDouble) {
                            m_exposedType = typeof (double);
                            m_providerType = OracleDbType.Double;
                            m_precision = 15;
                        }
                        else {
                            m_precision = 38;
                            m_scale = 127;
                            m_exposedType = typeof (decimal);
                            m_providerType = OracleDbType.Number;
                        }
                    }
                    else {
                        m_precision = precision;
                        m_scale = scale;
                        m_exposedType = typeof(decimal);
                        m_providerType = OracleDbType.Number;
                        // Sizes the define buffer from the declared precision plus the low bit of
                        // the scale. NUMBER(10,2) gives (10+1+0)/2+2 = 7 bytes, and NUMBER(5,1)
                        // gives (5+1+1)/2+2 = 5 bytes.
                        m_defineMaxLength = (precision + 1 + (scale&1))/2 + 2;
                    }
                    break;
                // BINARY_FLOAT has a fixed 4-byte slot, decoded by ConvertBytesToSingle.
                case OracleUtility.NATIVE2_IBFLOAT:
                    m_sNativeTypeName = "BINARY_FLOAT";
                    m_defineType = OracleUtility.NATIVE2_IBFLOAT;
                    m_charSetId = 0;
                    m_charSetForm = 0;
                    m_columnSize = 4;
                    m_defineMaxLength = 4;
                    m_exposedType = typeof(Single);
                    m_providerType = OracleDbType.Float;
                    m_precision = 7;
                    break;
                // BINARY_DOUBLE has a fixed 8-byte slot, decoded by ConvertBytesToDouble. It
                // shares the Double provider type with NUMBER-as-double, so readers tell the two
                // apart by m_defineType.
                case OracleUtility.NATIVE2_IBDOUBLE:
                    m_sNativeTypeName = "BINARY_DOUBLE";
                    m_defineType = OracleUtility.NATIVE2_IBDOUBLE;
                    m_charSetId = 0;
                    m_charSetForm = 0;
                    m_columnSize = 8;
                    m_defineMaxLength = 8;
                    m_exposedType = typeof(Double);
                    m_providerType = OracleDbType.Double;
                    m_precision = 15;
                    break;
                // DATE uses a fixed 7-byte slot that ORADate2DotNetDateTime reads from
                // NativeDataOffset.
                case OracleUtility.NATIVE2_DATE:
                    m_sNativeTypeName = "DATE";
                    m_precision = 19;
                    m_scale = 0;
                    m_exposedType = typeof(DateTime);
                    m_providerType = OracleDbType.Date;
                    m_defineMaxLength = 7;
                    m_columnSize = 7;
                    break;
                // RAW slots are as wide as the declared length. A zero length leads SetAccessor to
                // pick a null-by-define accessor.
                case OracleUtility.NATIVE2_RAW:
                    m_sNativeTypeName = "RAW";
                    m_exposedType = typeof(byte[]);
                    m_providerType = OracleDbType.Raw;
                    m_defineMaxLength = maxLength;
                    m_columnSize = maxLength;
                    break;
                case OracleUtility.NATIVE2_ROWID:
                    m_sNativeTypeName = "ROWID";
                    m_exposedType = typeof(string);
                    m_providerType = OracleDbType.RowId;
                    m_columnSize = 18;
                    m_defineMaxLength = 18;
                    m_defineType = OracleUtility.NATIVE2_ROWID;
                    // The match is exact and case-sensitive. Only a column named ROWID is made
                    // non-nullable, read-only and a row-version column; other ROWID-typed columns
                    // keep the flags from above.
                    if (String.Equals(name, "ROWID")) {
                        m_allowDBNull = false;
                        m_isReadOnly = CommonTertiary.TRUE;
                        m_isRowVersion = true;
                    }
                    break;
                // LONG values get no slot in the shared buffer. With m_fixedBuffer false,
                // allocateFetchArrayBuffer skips them, which also keeps Int32.MaxValue times the
                // row count out of the offset arithmetic.
                case OracleUtility.NATIVE2_LNG: // 'C' LONG
                    m_sNativeTypeName = "LONG";
                    m_exposedType = typeof(string);
                    m_providerType = OracleDbType.Long;
                    m_columnSize = Int32.MaxValue;
                    m_defineMaxLength = Int32.MaxValue;
                    m_isLong = true;
                    m_fixedBuffer = false;
                    break;
                // CLOB and NCLOB keep a fixed 86-byte slot per row. getData and getChars hand
                // those bytes to OracleCLOB, which produces the text, while ColumnSize reports
                // Int32.MaxValue.
                case OracleUtility.NATIVE2_CLOB: // 112
                    if (charSetForm == OracleUtility.CSFORM_NCHAR) {
                        m_sNativeTypeName = "NCLOB";
                        m_providerType = OracleDbType.NClob;
                        m_defineCharSetId = session.NationalCharset;
                        m_defineCharSetForm = OracleUtility.CSFORM_NCHAR;
                    }
                    else {
                        m_sNativeTypeName = "CLOB";
                        m_providerType = OracleDbType.Clob;
                    }
                    m_exposedType = typeof(string);
                    m_columnSize = Int32.MaxValue;
                    m_defineMaxLength = 86;
                    m_isLong = true;
                    m_isLob = true;
                    break;
                // XMLTYPE reports the Clob provider type, so getData, getString and getChars read
                // it through OracleCLOB. It is still fetched with its own define type and a
                // 120-byte slot.
                case OracleUtility.NATIVE2_XMLTYPE: // 109
                    m_sNativeTypeName = "XMLTYPE";
                    m_providerType = OracleDbType.Clob;
                    m_exposedType = typeof(string);
                    m_columnSize = Int32.MaxValue;
                    m_defineType = OracleUtility.NATIVE2_XMLTYPE;
                    m_defineMaxLength = 120;
                    m_isLong = true;
                    m_isLob = true;
                    break;
                // LONG RAW, like LONG, stays out of the shared buffer and gets a long accessor
                // from SetAccessor.
                case OracleUtility.NATIVE2_LVB: // 24
                    m_sNativeTypeName = "LONG RAW";
                    m_exposedType = typeof(byte[]);
                    m_providerType = OracleDbType.LongRaw;
                    m_columnSize = Int32.MaxValue;
                    m_defineMaxLength = Int32.MaxValue;
                    m_isLong = true;
                    m_fixedBuffer = false;
                    break;
                case OracleUtility.NATIVE2_BLOB: // 113
                    m_sNativeTypeName = "BLOB";
                    m_exposedType = typeof(byte[]);
                    m_providerType = OracleDbType.Blob;
                    m_columnSize = Int32.MaxValue;
                    m_defineMaxLength = 86;
                    m_isLong = true;
                    m_isLob = true;
                    break;
                // BFILE is always read-only. Each read opens the file through OracleBLOB and
                // closes it again afterwards.
                case OracleUtility.NATIVE2_BFILEE: // 114
                    m_sNativeTypeName = "BFILE";
                    m_exposedType = typeof(byte[]);
                    m_providerType = OracleDbType.Bfile;
                    m_columnSize = Int32.MaxValue;
                    m_defineMaxLength = 86;
                    m_isLong = true;
                    m_isLob = true;
                    m_isReadOnly = CommonTertiary.TRUE;
                    break;

                case OracleUtility.NATIVE2_TIMESTAMP://(Native)180:
                    m_sNativeTypeName = "TIMESTAMP";
                    // The reported precision is 19, plus 1 when there is a fractional part, plus
                    // the scale. A scale of 6 gives 19+1+6 = 26, and a scale of 0 gives 19. The
                    // result is cast to byte.
                    m_precision = (byte)(19 + ((scale > 0) ? 1 : 0) + scale);
                    m_scale = scale;
                    m_exposedType = typeof(DateTime);
                    m_providerType = OracleDbType.Timestamp;
                    m_defineMaxLength = 11;
                    m_columnSize = 11;
                    break;
                // Local-time-zone timestamps are converted using the session's TimeZoneHours and
                // TimeZoneMinutes when read.
                case OracleUtility.NATIVE2_TIMESTAMPLTZ://(Native)231:
                    m_sNativeTypeName = "TIMESTAMP WITH TIME LOCAL ZONE";
                    m_precision = (byte)(19 + ((scale > 0) ? 1 : 0) + scale);
                    m_scale = scale;
                    m_exposedType = typeof(DateTime);
                    m_providerType = OracleDbType.TimestampLocal;
                    m_defineType = OracleUtility.NATIVE2_TIMESTAMPLTZ;
                    m_defineMaxLength = 11;
                    m_columnSize = 11;
                    break;
                // TIMESTAMP WITH TIME ZONE is exposed as a string, built by
                // ORATimestampWithTZ2String from a 13-byte slot and m_scale. ColumnSize reports 50
                // characters, which MaxCharsNeededForEncoding returns.
                case OracleUtility.NATIVE2_TIMESTAMPTZ://(Native)181:
                    m_sNativeTypeName = "TIMESTAMP WITH TIME ZONE";
                    m_precision = (byte)(19 + ((scale > 0) ? 1 : 0) + scale);
                    m_scale = scale;
                    m_defineType = OracleUtility.NATIVE2_TIMESTAMPTZ;
                    m_exposedType = typeof(string);
                    m_providerType = OracleDbType.TimestampWithTZ;
                    m_defineMaxLength = 13;
                    m_columnSize = 50;
                    break;
            }
            // Runs after the switch. An expression column is therefore read-only even if its type
            // branch left m_isReadOnly unset.
            checkForExpression();
        }
                
        /// <summary>
        /// Builds a new snapshot on each call. MaxLength reports the define length, which is the
        /// per-row slot width, not ColumnSize.
        /// </summary>
        internal OracleColumnInfo ColumnInfo {
            get {
                OracleColumnInfo info = new OracleColumnInfo ();
                info.ColumnName = m_columnName;
                info.NativeType = m_nativeType;
                info.MaxLength = m_defineMaxLength;
                info.CharSetForm = m_charSetForm;
                info.CharSetId = m_charSetId;

                byte precision = m_precision;
                short scale = m_scale;
                OracleDbType oracleType = m_providerType;
                switch(oracleType) {
                // Double columns (NUMBER-as-double and BINARY_DOUBLE) report precision and scale 0
                // here, even though Precision returns 15 for them.
                case OracleDbType.Double:
                    precision = 0;
                    scale = 0;
                    break;
                default:
                    break;
                }
                info.Precision = precision;
                info.Scale = scale;
                info.Nullable = m_allowDBNull;

                return info;
            }
        }
        
        internal String BaseSchemaName {
            get {
                return m_baseSchemaName;
            }
            set {
                m_baseSchemaName = value;
            }
        }
        
        internal String BaseTableName {
            get {
                return m_baseTableName;
            }
            set {
                m_baseTableName = value;
            }
        }
        
        /// <summary>
        /// Returns null for columns that checkForExpression marked as expressions, so computed
        /// columns report no base column.
        /// </summary>
        internal String BaseColumnName {
            get {
                if (m_isExpression == CommonTertiary.TRUE)
                    return null;
                else
                    return m_columnName;
            }
        }
        
        internal String ColumnName {
            get {
                return m_columnName;
            }
        }
        
        internal String NativeTypeName {
            get {
                return m_sNativeTypeName;
            }
        }
        
        internal int ColumnSize {
            get {
                return m_columnSize;
            }
        }
        
        internal byte Precision {
            get {
                return m_precision;
            }
        }
        
        internal short Scale {
            get {
                return m_scale;
            }
        }
        
        internal Type ExposedType {
            get {
                return m_exposedType;
            }
        }
        
        internal CommonTertiary IsUnique {
            get {
                return m_isUnique;
            }
            set
            {
                m_isUnique = value;
            }
        }
        
        internal CommonTertiary IsKeyColumn {
            get {
                return m_isKeyColumn;
            }
            set
            {
                m_isKeyColumn = value;
            }
        }
        
        internal  bool AllowDBNull {
            get {
                return m_allowDBNull;
            }
        }
        
        internal CommonTertiary IsExpression {
            get {
                return m_isExpression;
            }
            set
            {
                m_isExpression = value;
            }
        }
        
        internal  bool IsRowVersion {
            get {
                return m_isRowVersion;
            }
        }
        internal  bool IsHidden {
            get {
                return m_isHidden;
            }
            set
            {
                m_isHidden = value;
            }
        }
        internal bool IsLong {
            get {
                return m_isLong;
            }
        }
        internal CommonTertiary IsReadOnly {
            get {
                return m_isReadOnly;
            }
            set {
                m_isReadOnly = value;
            }
        }
        /// <summary>
        /// For fixed-buffer columns this is the shared fetch buffer handed to
        /// allocateFetchArrayBuffer, which other columns use as well.
        /// </summary>
        internal byte[] NativeData {
            get {
                return m_data;
            }
            set {
                m_data = value;
            }
        }
        /// <summary>
        /// Finds the current row's slot inside this column's region. With dataOffset 100, a define
        /// length of 22 and CurrentRow 3, the slot starts at 3*22+100 = 166.
        /// </summary>
        internal int NativeDataOffset {
            get {
                return m_currentRow*m_defineMaxLength + m_dataOffset;
            }
        }
        /// <summary>
        /// Needs the length array that allocateFetchArrayBuffer creates. Int32.MaxValue stored here
        /// means the row is null.
        /// </summary>
        internal int NativeDataLength {
            get {
                return m_dataLength[m_currentRow];
            }
            set {
                m_dataLength[m_currentRow] = value;
            }
        }
        /// <summary>
        /// Copies the previous row's value bytes and length into the current row's slot.
        /// </summary>
        internal  void DuplicatePrevious(){
            // With a one-row fetch array, the previous row and the current row share slot 0, so
            // there is nothing to copy.
            if (m_fetchArrayRows > 1) {
                int prevDataLength;
                // With CurrentRow 2 and a define length of 22, the bytes at offset 22 plus
                // m_dataOffset are copied to offset 44 plus m_dataOffset. A null previous row
                // copies no bytes.
                if (m_currentRow > 0) {
                    prevDataLength = m_dataLength[m_currentRow - 1];
                    if (prevDataLength != Int32.MaxValue) {
                        Array.Copy(m_data,
                            (m_currentRow - 1)*m_defineMaxLength + m_dataOffset, 
                            m_data, 
                            m_currentRow*m_defineMaxLength + m_dataOffset, 
                            prevDataLength);
                    }
                }
                else {
                    // Row 0 takes its previous value from the last slot of the array, which still
                    // holds the final row of the earlier batch.
                    prevDataLength = m_dataLength[m_fetchArrayRows - 1];
                    if (prevDataLength != Int32.MaxValue) {
                        Array.Copy(m_data,
                            (m_fetchArrayRows - 1)*m_defineMaxLength + m_dataOffset, 
                            m_data, 
                            m_currentRow*m_defineMaxLength + m_dataOffset, 
                            prevDataLength);
                    }
                }
                // The length is copied even when it is the null marker, so a duplicated null stays
                // null.
                m_dataLength[m_currentRow] = prevDataLength;
            }
        }
        /// <summary>
        /// Not range-checked here. It must stay below the fetchArrayRows given to
        /// allocateFetchArrayBuffer, or NativeDataLength will index past its array.
        /// </summary>
        internal  int CurrentRow {
            get {
                return m_currentRow;
            }
            set {
                m_currentRow = value;
            }
        }
        internal bool FixedBuffer {
            get {
                return m_fixedBuffer;
            }
        }
        internal int CharSetId {
            get {
                return m_charSetId;
            }
            set {
                m_charSetId = value;
            }
        }
        internal int CharSetForm {
            get {
                return m_charSetForm;
            }
            set {
                m_charSetForm = value;
            }
        }
        /// <summary>
        /// This is the type requested from the server. The numeric getters switch on it instead of
        /// on ProviderType, because Double covers both VNU and IBDOUBLE data.
        /// </summary>
        internal  byte DefineType {
            get {
                return m_defineType;
            }
        }
        internal  byte DefinePrecision {
            get {
                return m_definePrecision;
            }
        }
        internal  short DefineScale {
            get {
                return m_defineScale;
            }
        }
        internal int DefineMaxLength {
            get {
                return m_defineMaxLength;
            }
        }
        internal int DefineCharSetId {
            get {
                return m_defineCharSetId;
            }
        }
        internal int DefineCharSetForm {
            get {
                return m_defineCharSetForm;
            }
        }
  
        internal OracleDbType ProviderType { 
            get {
                return m_providerType;
            }
        }
        internal bool IsLob {
            get {
                return m_isLob;
            }
        }
  
        internal char[] EncodingBuffer { 
            get {
                return m_encodingBuffer;
            }
            set {
                m_encodingBuffer = value;
            }
        }
        /// <summary>
        /// Returns ColumnSize for the provider types whose strings are built from character data,
        /// including the 50 reported for TIMESTAMP WITH TIME ZONE. It returns 0 for every other
        /// type.
        /// </summary>
        internal int MaxCharsNeededForEncoding {
            get {
                OracleDbType oracleType = m_providerType;
                switch(oracleType) {
                    case OracleDbType.Char:
                    case OracleDbType.NChar:
                    case OracleDbType.NVarChar:
                    case OracleDbType.RowId:
                    case OracleDbType.TimestampWithTZ:
                    case OracleDbType.VarChar:
                        return m_columnSize;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Decodes the current row by provider type and returns DBNull.Value for a null row. A
        /// provider type without a case returns null.
        /// </summary>
        internal  object getData() {
            if (NativeDataLength == Int32.MaxValue)
                return DBNull.Value;
            object t = null;
            OracleBLOB lob;
            OracleCLOB clob;
            int charCount;
            OracleDbType oracleType = m_providerType;

            switch (oracleType){
                case OracleDbType.Char:
                case OracleDbType.RowId:
                case OracleDbType.VarChar:
                    // Decodes into the shared m_encodingBuffer and then copies the characters into
                    // a new string, so the buffer can be reused for the next column or row.
                    charCount = m_session.Encoding.GetChars(NativeData, 
                        NativeDataOffset, NativeDataLength, m_encodingBuffer, 0);
                    t = new string(m_encodingBuffer, 0, charCount);
                    break;
                case OracleDbType.NChar:
                case OracleDbType.NVarChar:
                    charCount = m_session.NationalEncoding.GetChars(
                        NativeData, NativeDataOffset, 
                        NativeDataLength, m_encodingBuffer, 0);
                    t = new string(m_encodingBuffer, 0, charCount);
                    break;
                case OracleDbType.Long:
                    // LONG columns have no slot in the shared buffer, so the whole NativeData
                    // array is decoded with no offset or length.
                    t = m_session.GetString(NativeData);
                    break;
                case OracleDbType.Number:
                    t = OracleVNU.convertVNUToDecimal(NativeData, NativeDataOffset, NativeDataLength);
                    break;
                case OracleDbType.Double:
                    // NUMBER-as-double arrives as VNU bytes and needs the VNU conversion.
                    // BINARY_DOUBLE arrives as raw bytes and is read straight from the slot.
                    if (m_defineType == OracleUtility.NATIVE2_VNU) {
                        t = OracleVNU.convertVNUToDouble(NativeData, NativeDataOffset, NativeDataLength);
                    }
                    else {
                        t = OracleUtility.ConvertBytesToDouble(NativeData, NativeDataOffset);
                    }
                    break;
                case OracleDbType.Float:
                    t = OracleUtility.ConvertBytesToSingle(NativeData, NativeDataOffset);
                    break;
                case OracleDbType.Raw:
                    // Copies the slot into a new array, so the caller does not hold a view of the
                    // shared fetch buffer that later rows overwrite.
                    byte[] bytes = new byte[NativeDataLength];
                    Array.Copy(NativeData, NativeDataOffset, bytes, 0, NativeDataLength);
                    t = bytes;
                    break;
                case OracleDbType.LongRaw:
                    // LONG RAW returns the NativeData array itself, not a copy.
                    t = NativeData;
                    break;
                case OracleDbType.Date:
                    t = OracleUtility.ORADate2DotNetDateTime(NativeData, NativeDataOffset);
                    break;
                case OracleDbType.Timestamp:
                    t = OracleUtility.ORATimestamp2DotNetDateTime(NativeData,
                        NativeDataOffset, NativeDataLength);
                    break;
                case OracleDbType.TimestampLocal:
                    t = OracleUtility.ORATimestampLTZToDotNetDateTime(NativeData,
                        NativeDataOffset, NativeDataLength, 
                        m_session.TimeZoneHours, m_session.TimeZoneMinutes);
                    break;
                case OracleDbType.TimestampWithTZ:
                    t = OracleUtility.ORATimestampWithTZ2String(NativeData,
                        NativeDataOffset, m_scale);
                    break;
                case OracleDbType.Clob:
                    // The session is locked while OracleCLOB reads the text, so the read does not
                    // overlap other work on the same session. The final argument passes the
                    // column's timeout.
                    lock (m_session){
                        clob = new OracleCLOB(m_session, NativeData, NativeDataOffset, 
                            NativeDataLength, false, m_timeout);
                        t = clob.getString();
                    }
                    break;
                case OracleDbType.NClob:
                    lock (m_session){
                        clob = new OracleCLOB(m_session, 
                            NativeData, NativeDataOffset, NativeDataLength, true, m_timeout);
                        t = clob.getString();
                    }
                    break;
                case OracleDbType.Blob:
                    lock (m_session){
                        lob = new OracleBLOB(m_session,NativeData, 
                            NativeDataOffset, NativeDataLength, false, m_timeout);
                        t = lob.getBytes();
                    }
                    break;
                case OracleDbType.Bfile:
                    lock (m_session){
                        lob = new OracleBLOB(m_session, NativeData, NativeDataOffset, 
                            NativeDataLength, true, m_timeout);
                        // BFILE data can be read only between openBfile and closeBfile, so both
                        // calls surround getBytes.
                        lob.openBfile();
                        t = lob.getBytes();
                        lob.closeBfile();
                    }
                    break;
            }
            return t;
        }
        /// <summary>
        /// True only when the current row's length is the Int32.MaxValue null marker.
        /// </summary>
        internal  bool isNull() {
            if (NativeDataLength != Int32.MaxValue) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// With a null buffer, returns the total character count. Otherwise copies up to length
        /// characters starting at fieldOffset and returns how many were copied. The whole call runs
        /// under the session lock.
        /// </summary>
        internal long getChars(long fieldOffset, char[]buffer, 
            int bufferOffset, int length) {
            lock (m_session) {
                OracleCLOB clob = null;
                long retValue;
                switch (m_providerType) {
                    case OracleDbType.Clob:
                        clob = new OracleCLOB(m_session, NativeData, NativeDataOffset, 
                            NativeDataLength, false, m_timeout);
                        break;
                    case OracleDbType.NClob:
                        clob = new OracleCLOB(m_session, NativeData, NativeDataOffset, 
                            NativeDataLength, true, m_timeout);
                        break;
                    default:
                        // Columns other than CLOB and NCLOB are first turned into a full string,
                        // so a null row fails here through getString's invalid-cast error.
                        string s = getString();
                        if (buffer == null) {
                            length = s.Length;
                        }
                        else {
                            // Requests past the end are clamped. For "HELLO" with fieldOffset 2
                            // and length 10, the length becomes 3 and "LLO" is copied. An offset
                            // equal to the length copies 0 characters.
                            if (fieldOffset > s.Length)
                                throw CEM.CreateBadFieldOffset();
                            if (length > (s.Length - fieldOffset))
                                length = (int) (s.Length - fieldOffset);
                            s.CopyTo((int) fieldOffset, buffer, bufferOffset, length);
                        }
                        return (long) length;
                }
                // For LOBs, a null buffer asks OracleCLOB for its Length instead of reading any
                // characters.
                if (buffer == null) {
                    retValue = clob.Length; 
                }
                else {
                    retValue = clob.getChars(fieldOffset, buffer, bufferOffset, length);
                }
                return retValue;
            }
        }
        /// <summary>
        /// Follows the same pattern as getChars for binary data: a null buffer returns the total
        /// length, and otherwise bytes are copied from fieldOffset and the number copied is
        /// returned.
        /// </summary>
        internal long GetBytes(long fieldOffset, byte[]buffer, int bufferOffset, int length) {
            lock (m_session) {
                byte[] data;
                long retValue;
                
                if ((m_providerType != OracleDbType.Blob) && 
                    (m_providerType != OracleDbType.Bfile)) {
                    // getData's result is cast to byte[], so this path works only for values that
                    // are byte arrays, such as RAW and LONG RAW. A null row yields DBNull.Value,
                    // which fails the cast.
                    data = (byte[]) getData();
                    if (buffer == null) {
                        return data.Length;
                    }
                    if (fieldOffset > data.Length)
                        throw CEM.CreateBadFieldOffset();
                    // Clamps to the bytes left. With 8 bytes, fieldOffset 5 and length 10, 3 bytes
                    // are copied and 3 is returned.
                    if (length > (data.Length - fieldOffset))
                        length = (int) (data.Length - fieldOffset);
                    Array.Copy(data, (int)fieldOffset, buffer, bufferOffset, length);
                    return length;
                }
                // A BFILE must be opened before either its Length or its bytes are read, and
                // closed afterwards. A BLOB is read directly.
                bool bIsBfile = (m_providerType == OracleDbType.Bfile);
                OracleBLOB lob = new OracleBLOB(m_session, NativeData, NativeDataOffset, 
                    NativeDataLength, bIsBfile, m_timeout);
                if (bIsBfile) {
                    lob.openBfile();
                    if (buffer == null) {
                        retValue = lob.Length;
                    }
                    else {
                        retValue = lob.getBytes(fieldOffset, buffer, bufferOffset, length);
                    }
                    lob.closeBfile();
                }
                else {
                    if (buffer == null) {
                        retValue = lob.Length;
                    }
                    else {
                        retValue = lob.getBytes(fieldOffset, buffer, bufferOffset, length);
                    }
                }
                return retValue;
            }
        }
        
        /// <summary>
        /// Accepts only VNU-defined columns, which means NUMBER columns, and throws an invalid-cast
        /// error on null instead of returning a default.
        /// </summary>
        internal decimal getDecimal(){           
            if ((m_defineType != OracleUtility.NATIVE2_VNU) ||
                (NativeDataLength == Int32.MaxValue)) 
                throw CEM.CreateInvalidCast();
            return OracleVNU.convertVNUToDecimal(NativeData, NativeDataOffset, 
                NativeDataLength);
        }
        /// <summary>
        /// Accepts BINARY_DOUBLE, VNU NUMBER and BINARY_FLOAT data. A float is widened to double,
        /// and any other define type or a null row throws.
        /// </summary>
        internal double getDouble() {
            if (NativeDataLength == Int32.MaxValue){
                throw CEM.CreateInvalidCast();
            }
            double t;
            if (m_defineType == OracleUtility.NATIVE2_IBDOUBLE) {
                t = OracleUtility.ConvertBytesToDouble(NativeData, NativeDataOffset);
            }
            else if (m_defineType == OracleUtility.NATIVE2_VNU) {
                t = OracleVNU.convertVNUToDouble(NativeData, NativeDataOffset, 
                    NativeDataLength);
            }
            else if (m_defineType == OracleUtility.NATIVE2_IBFLOAT) {
                t = OracleUtility.ConvertBytesToSingle(NativeData, NativeDataOffset);
            }
            else {
                throw CEM.CreateInvalidCast();
            }
            return t;
        }
        /// <summary>
        /// Narrows BINARY_DOUBLE and VNU values with an unchecked float cast. Precision is lost,
        /// but no exception is thrown for large values.
        /// </summary>
        internal float getFloat() {
            if (NativeDataLength == Int32.MaxValue){
                throw CEM.CreateInvalidCast();
            }
            float t;
            if (m_defineType == OracleUtility.NATIVE2_IBFLOAT) {
                t = OracleUtility.ConvertBytesToSingle(NativeData, NativeDataOffset);
            }
            else if (m_defineType == OracleUtility.NATIVE2_IBDOUBLE) {
                t = (float) OracleUtility.ConvertBytesToDouble(NativeData, NativeDataOffset);
            }
            else if (m_defineType == OracleUtility.NATIVE2_VNU) {
                t = (float) OracleVNU.convertVNUToDouble(NativeData, NativeDataOffset, 
                    NativeDataLength);
            }
            else {
                throw CEM.CreateInvalidCast();
            }
            return t;
        }
        /// <summary>
        /// Requires a non-null VNU value. The VNU conversion produces the result.
        /// </summary>
        internal long getInt64() {
            if ((m_defineType != OracleUtility.NATIVE2_VNU) ||
                (NativeDataLength == Int32.MaxValue)) 
                throw CEM.CreateInvalidCast();
            return OracleVNU.convertVNUToInt64(NativeData, NativeDataOffset, 
                NativeDataLength);
        }

        internal Int32 getInt32() {
            if ((m_defineType != OracleUtility.NATIVE2_VNU) ||
                (NativeDataLength == Int32.MaxValue)) 
                throw CEM.CreateInvalidCast();
            // The checked cast throws OverflowException when the value does not fit Int32, for
            // example 3000000000. getInt16 does the same for values such as 40000.
            return checked ((Int32) OracleVNU.convertVNUToInt64(NativeData, NativeDataOffset, 
                NativeDataLength));
        }
        internal Int16 getInt16() {
            if ((m_defineType != OracleUtility.NATIVE2_VNU) ||
                (NativeDataLength == Int32.MaxValue)) 
                throw CEM.CreateInvalidCast();
            return checked ((Int16) OracleVNU.convertVNUToInt64(NativeData, NativeDataOffset, 
                NativeDataLength));
        }
        /// <summary>
        /// Unlike getData, a null row throws an invalid-cast error here instead of returning
        /// DBNull.Value.
        /// </summary>
        internal string getString() {
            if (NativeDataLength == Int32.MaxValue)
                throw CEM.CreateInvalidCast();
            string cs;
            OracleCLOB clob;
            int charCount;
            OracleDbType oracleType = m_providerType;
            switch (oracleType){
                case OracleDbType.Char:
                case OracleDbType.RowId:
                case OracleDbType.VarChar:
                    charCount = m_session.Encoding.GetChars(NativeData, NativeDataOffset, 
                        NativeDataLength, m_encodingBuffer, 0);
                    cs = new string(m_encodingBuffer, 0, charCount);
                    break;
                case OracleDbType.NChar:
                case OracleDbType.NVarChar:
                    charCount = m_session.NationalEncoding.GetChars(NativeData, 
                        NativeDataOffset, NativeDataLength, m_encodingBuffer, 0);
                    cs = new string(m_encodingBuffer, 0, charCount);
                    break;
                case OracleDbType.Long:
                    cs = m_session.GetString(NativeData);
                    break;
                case OracleDbType.Number:
                    cs = OracleVNU.convertVNUToString(NativeData, NativeDataOffset, 
                        NativeDataLength);
                    break;
                case OracleDbType.Double:
                    if (m_defineType == OracleUtility.NATIVE2_VNU) {
                        cs = OracleVNU.convertVNUToString(NativeData, NativeDataOffset, 
                            NativeDataLength);
                    }
                    else {
                        cs = OracleUtility.ConvertBytesToDouble(NativeData, NativeDataOffset).ToString();
                    }
                    break;
                case OracleDbType.TimestampWithTZ:
                    cs = OracleUtility.ORATimestampWithTZ2String(NativeData, 
                        NativeDataOffset, m_scale);
                    break;
                case OracleDbType.Date:
                    DateTime dt = OracleUtility.ORADate2DotNetDateTime(NativeData, 
                        NativeDataOffset);
                    // DATE is formatted with 0 as the scale argument, while both timestamp cases
                    // pass the column's Scale.
                    cs = OracleUtility.DateTimeToString(dt, 0);
                    break;
                case OracleDbType.Timestamp:
                    dt = OracleUtility.ORATimestamp2DotNetDateTime(NativeData,
                        NativeDataOffset, NativeDataLength);
                    cs = OracleUtility.DateTimeToString(dt, Scale);
                    break;
                case OracleDbType.TimestampLocal:
                    dt = OracleUtility.ORATimestampLTZToDotNetDateTime(NativeData,
                        NativeDataOffset, NativeDataLength, 
                        m_session.TimeZoneHours, m_session.TimeZoneMinutes);
                    cs = OracleUtility.DateTimeToString(dt, Scale);
                    break;
                case OracleDbType.Clob:
                    lock (m_session){
                        clob = new OracleCLOB(m_session, NativeData, NativeDataOffset, 
                            NativeDataLength, false, m_timeout);
                        cs = clob.getString();
                    }
                    break;
                case OracleDbType.NClob:
                    lock (m_session){
                        clob = new OracleCLOB(m_session, NativeData, NativeDataOffset, 
                            NativeDataLength, true, m_timeout);
                        cs = clob.getString();
                    }
                    break;
                case OracleDbType.Blob:
                case OracleDbType.Bfile:
                case OracleDbType.LongRaw:
                case OracleDbType.Raw:
                    // Binary types are fetched through getData and rendered by
                    // CommonUtility.BytesToString with a "0x" prefix.
                    byte[] data = (byte[]) getData();
                    cs = "0x" + CommonUtility.BytesToString(data, data.Length);
                    break;
                default:
                    // Any remaining type, such as Float, falls back to the ToString of the boxed
                    // value.
                    object o = getData();
                    cs = o.ToString();
                    break;
            }
            return cs;
        }
        /// <summary>
        /// Must run before any value is read. It sets up the length array, the shared encoding
        /// buffer, the row count and the LOB timeout. It returns the offset where the next column's
        /// region in data begins.
        /// </summary>
        internal  int allocateFetchArrayBuffer(int fetchArrayRows, 
            char[] encodingBuffer, byte[] data, int dataOffset, int timeout) {
            if (m_fixedBuffer){
                m_data = data;
                m_dataOffset = dataOffset;
                // A fixed-buffer column claims one slot per row. With 10 rows and a define length
                // of 22, starting at 0, it returns 220. Non-fixed columns return the offset
                // unchanged and leave m_data alone.
                dataOffset += (m_defineMaxLength*fetchArrayRows);
            }
            // A new length array is made on each call, so any lengths from an earlier batch are
            // dropped.
            m_dataLength = new int[fetchArrayRows];
            m_encodingBuffer = encodingBuffer;
            m_fetchArrayRows = fetchArrayRows;
            m_timeout = timeout;
            return dataOffset;
        }
        /// <summary>
        /// Picks a shared accessor instance and must run before ReadValue. The oall7 flag, then the
        /// server version, choose the family. Within a family, non-fixed columns get the long
        /// accessor. Fixed columns are then checked in order: LOB, ROWID define type, then a zero
        /// define length, with everything else getting the fixed accessor.
        /// </summary>
        internal void SetAccessor(bool oall7){
            if (oall7){
                if (m_fixedBuffer){
                    if (m_isLob){
                        m_accessor = OracleLobAccessorOAll7.SingletonInstance;
                        return;
                    }
                    if (m_defineType == OracleUtility.NATIVE2_ROWID){
                        m_accessor = OracleROWIDAccessorOAll7.SingletonInstance;
                        return;
                    }
                    if (m_defineMaxLength == 0){
                        m_accessor = OracleNullByDefineOAll7.SingletonInstance;
                        return;
                    }
                    m_accessor = OracleFixedAccessorOAll7.SingletonInstance;
                }
                else{
                    m_accessor = OracleLongAccessorOAll7.SingletonInstance;
                }
            }
            else {
                // Servers whose ServerVersionNumber is at least 920000 get the OAll8_92 accessors,
                // and older ones get the OAll8_Before92 set.
                if (m_session.ServerVersionNumber >= 920000){
                    if (m_fixedBuffer) {
                        if (m_isLob){
                            m_accessor = OracleLobAccessorOAll8_92.SingletonInstance;
                            return;
                        }
                        if (m_defineType == OracleUtility.NATIVE2_ROWID){
                            m_accessor = OracleROWIDAccessorOAll8_92.SingletonInstance;
                            return;
                        }
                        if (m_defineMaxLength == 0){
                            m_accessor = OracleNullByDefineOAll8_92.SingletonInstance;
                            return;
                        }
                        m_accessor = OracleFixedAccessorOAll8_92.SingletonInstance;
                        return;
                    }
                    m_accessor = OracleLongAccessorOAll8_92.SingletonInstance;
                }
                else{
                    if (m_fixedBuffer) {
                        if (m_isLob){
                            m_accessor = OracleLobAccessorOAll8_Before92.SingletonInstance;
                            return;
                        }
                        if (m_defineType == OracleUtility.NATIVE2_ROWID){
                            m_accessor = OracleROWIDAccessorOAll8_Before92.SingletonInstance;
                            return;
                        }
                        if (m_defineMaxLength == 0){
                            m_accessor = OracleNullByDefineOAll8_Before92.SingletonInstance;
                            return;
                        }
                        m_accessor = OracleFixedAccessorOAll8_Before92.SingletonInstance;
                        return;
                    }
                    m_accessor = OracleLongAccessorOAll8_Before92.SingletonInstance;
                }
            }
        }
        /// <summary>
        /// Hands this column and the reader to the accessor chosen by SetAccessor. Calling it
        /// before SetAccessor throws NullReferenceException.
        /// </summary>
        internal void ReadValue(OracleDataProvider reader)
        {
            m_accessor.ReadColumnValue(this, reader);
        }
        /// <summary>
        /// Returns defaultValue for a null row. Unlike getInt32, it does not check the define type
        /// before the VNU conversion and checked cast.
        /// </summary>
        internal int getInteger(int defaultValue) {
            if (NativeDataLength == Int32.MaxValue){
                return defaultValue;
            }
            return checked ((int) OracleVNU.convertVNUToInt64(NativeData, NativeDataOffset, 
                NativeDataLength));
        }
        /// <summary>
        /// Marks the column as an expression and read-only when its name contains any character
        /// from m_expressionChars. For example, "SAL*12" and "UPPER(NAME)" are both flagged.
        /// </summary>
        internal void checkForExpression(){
            if (m_columnName.IndexOfAny(m_expressionChars) >= 0)
            {
                m_isExpression = CommonTertiary.TRUE;
                m_isReadOnly = CommonTertiary.TRUE;
            }
        }
        private OracleSession m_session;
        private OracleAccessor m_accessor;
        /// <summary>
        /// Passed to every OracleCLOB and OracleBLOB created while reading; set by
        /// allocateFetchArrayBuffer.
        /// </summary>
        private int m_timeout;
        /// <summary>
        /// One length per fetched row; Int32.MaxValue marks a null.
        /// </summary>
        private int[] m_dataLength;
        private byte[] m_data;
        /// <summary>
        /// Start of this column's region in m_data. Row slots follow at multiples of
        /// m_defineMaxLength.
        /// </summary>
        private int m_dataOffset;
        private int m_currentRow;
        private int m_fetchArrayRows;
        private bool m_fixedBuffer;
        private int m_charSetId;
        private int m_charSetForm;
        private OracleDbType m_providerType;
        private byte m_nativeType;
        private bool m_isLob;
        /// <summary>
        /// A character buffer shared through allocateFetchArrayBuffer, into which string decoding
        /// writes before a new string is built.
        /// </summary>
        private char[] m_encodingBuffer;
        private byte m_defineType;
        private byte m_definePrecision;
        private short m_defineScale;
        /// <summary>
        /// The per-row slot width in the shared buffer. It is Int32.MaxValue for LONG and LONG RAW,
        /// which never use slots.
        /// </summary>
        private int m_defineMaxLength;
        private int m_defineCharSetId;
        private int m_defineCharSetForm;
        private String m_baseSchemaName;
        private String m_baseTableName;
        private String m_columnName;
        private String m_sNativeTypeName;
        private Type m_exposedType;
        private int m_columnSize;
        private byte m_precision;
        private short m_scale;
        private CommonTertiary m_isUnique;
        private CommonTertiary m_isKeyColumn;
        private CommonTertiary m_isExpression;
        private CommonTertiary m_isReadOnly;
        private bool m_allowDBNull;
        private bool m_isRowVersion;
        private bool m_isHidden;
        private bool m_isLong;

        /// <summary>
        /// Characters whose presence in a column name makes checkForExpression treat the column as
        /// a computed expression.
        /// </summary>
        private static readonly char[] m_expressionChars = {'|', '(', '+', '-', '/', '*' };
    } // class OracleColumn
} // namespace JalroNia.Oracle
