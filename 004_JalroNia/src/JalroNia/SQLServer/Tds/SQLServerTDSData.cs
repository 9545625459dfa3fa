/*
 * Carries one TDS column or parameter value between the wire and the provider's column and
 * parameter objects. For result sets, readFormat runs first and fills the type token, lengths,
 * precision, scale and collation encoding; readValue then decodes each row's value into m_value
 * from those fields, and tdsToCol describes the column. For commands, parToTds picks a TDS type
 * and sizes from a parameter and its value, writeFormat and writeValue send the description and
 * the data, and tdsToPar copies a returned value back. The instance fields are the state all these
 * steps share. Static helpers turn collations into encodings and DateTimes into TDS day and tick
 * counts.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace JalroNia.SQLServer.Tds
{
    /// <summary>
    /// Represents raw TDS data exchanged with the server.
    /// </summary>
    internal class SQLServerTDSData : SQLServerTDS  
    {
    
        /// <summary>
        /// Version string for this file.
        /// </summary>
        internal const string footprint = "$Revision:   1.32  $";

        /// <summary>
        /// TDS data type tokens.
        /// </summary>
        private static class TdsType
        {
            /// <summary>
            /// Type tokens as they appear in the single type byte of the wire format. readFormat,
            /// readValue, writeFormat, writeValue, tdsToCol and readVariant all switch on these
            /// values, so a token missing from one switch falls to that switch's default or to no
            /// action.
            /// </summary>
            internal const int IMAGE = 34;
            internal const int TEXT = 35;
            internal const int GUID = 36;
            internal const int VARBINARY = 37;
            internal const int INTN = 38;
            internal const int VARCHAR = 39;
            internal const int BINARY = 45;
            internal const int CHAR = 47;
            internal const int INT1 = 48;
            internal const int BIT = 50;
            internal const int INT2 = 52;
            internal const int INT4 = 56;
            internal const int DATETIM4 = 58;
            internal const int FLT4 = 59;
            internal const int MONEY = 60;
            internal const int DATETIME = 61;
            internal const int FLT8 = 62;
            internal const int SSVARIANT = 98;
            internal const int NTEXT = 99;
            internal const int BITN = 104;
            internal const int DECIMALN = 106;
            internal const int NUMERICN = 108;
            internal const int FLTN = 109;
            internal const int MONEYN = 110;
            internal const int DATETIMN = 111;
            internal const int MONEY4 = 122;
            internal const int INT8 = 127;
            internal const int BIGVARBINARY = 165;
            internal const int BIGVARCHAR = 167;
            internal const int BIGBINARY = 173;
            internal const int BIGCHAR = 175;
            internal const int NVARCHAR = 231;
            internal const int NCHAR = 239;
        }

        /// <summary>
        /// Length sentinel for the 2-byte length fields: readValue treats a 2-byte length of -1 as
        /// SQL NULL for the BIG and N character and binary types, and writeValue writes it for a
        /// null value of those types.
        /// </summary>
        private const int NullLength = -1;

        /// <summary>
        /// Catalog, schema and table names that tdsToCol copies into the column's base names;
        /// readFormat fills m_table only for TEXT, NTEXT and IMAGE columns.
        /// </summary>
        internal string m_catalog;
        internal string m_schema;
        internal string m_table;
        /// <summary>
        /// Column or parameter name; tdsToCol uses it for ColumnName and BaseColumnName, and
        /// writeFormat sends it after a 1-byte length.
        /// </summary>
        internal string m_name;
        /// <summary>
        /// Used as ColumnName in place of m_name when the 0x20 secondary status bit is set.
        /// </summary>
        internal string m_label;
        /// <summary>
        /// Copied to the column's IsHidden and IsKeyColumn before the status bits can further
        /// switch them on.
        /// </summary>
        internal bool   m_isHidden;
        internal bool   m_isKey;
        /// <summary>
        /// User type from the format; tdsToCol reports a BINARY or BIGBINARY column with user type
        /// 80 as timestamp.
        /// </summary>
        internal int    m_userType;
        /// <summary>
        /// Type token from TdsType. Every switch in this class dispatches on it, so readFormat or
        /// parToTds must set it before readValue, writeFormat or writeValue run.
        /// </summary>
        internal int    m_type;
        /// <summary>
        /// Declared size in bytes (for NCHAR and NVARCHAR, twice the character count); -1 until a
        /// format or a parameter sets it. Character reads pad the CHAR types to it and character
        /// writes truncate to it.
        /// </summary>
        internal int    m_maxLength=-1;
        /// <summary>
        /// Precision and scale for NUMERICN and DECIMALN; readValue uses m_scale as the scale of
        /// the decimal it builds.
        /// </summary>
        internal int    m_precision=-1;
        internal int    m_scale=-1;
        /// <summary>
        /// Byte length of the current value as read from the wire or as it will be written;
        /// parToTds sets it to 0 for a null value.
        /// </summary>
        internal int    m_length=-1;
        /// <summary>
        /// Encoding for non-Unicode character data. readFormat starts it at the session encoding
        /// and replaces it with the collation's code page for character columns.
        /// </summary>
        internal Encoding m_encoding = Encoding.Unicode;
        internal string m_typeName;
        /// <summary>
        /// Status bits: tdsToCol reads the nullable, updatable and identity bits from it, parToTds
        /// sets it to 0 for input parameters and 1 otherwise, and writeFormat sends one byte of it.
        /// </summary>
        internal int    m_status;
        /// <summary>
        /// Secondary status bits that tdsToCol reads for the key, hidden, expression and alias
        /// flags.
        /// </summary>
        internal int    m_status2;
        /// <summary>
        /// Decoded value after readValue (null for SQL NULL), or the value to send after parToTds.
        /// Its CLR type follows m_type, e.g. int for a 4-byte INTN and decimal for money.
        /// </summary>
        internal object m_value;
        internal int    UserParamIndex = -1;
        /// <summary>
        /// LOB holder for IMAGE, TEXT and NTEXT values. It is created on first use and reused by
        /// later readValue calls, so the object handed out as m_value for one row is the same
        /// object that is filled for the next.
        /// </summary>
        internal SQLServerTDSLOB m_lob;

        /// <summary>
        /// Session that supplies the default encoding and the collation written for character
        /// parameters; its IsDoomed flag is set when an unhandled type is met.
        /// </summary>
        private readonly SQLServerSession m_session;

        internal SQLServerTDSData(SQLServerSession session)
        {
            m_session = session;
        }
        
        #region Format

        /// <summary>
        /// Read TDS column format info from the wire.
        /// </summary>
        /// <param name="reader"></param>
        internal void readFormat(SQLServerTDSReader reader)
        {
            // Start from the session encoding so that types without a collation keep it; only the
            // character cases below replace it.
            m_encoding = m_session.Encoding;
            // The format fields arrive in a fixed order: user type (2 bytes), status (2 bytes),
            // type token (1 byte), then any type-specific bytes. Each read must stay in that
            // sequence.
            m_userType = reader.readUInt16();
            m_status = reader.readUInt16();

            // Read type ID
            m_type = reader.readUInt8();
            // Fixed-size types such as INT4, BIT or DATETIME have no case here: no length follows
            // their token, and m_maxLength keeps its previous value.
            switch (m_type)
            {
                case TdsType.SSVARIANT:
                     // sql_variant carries a 4-byte maximum length, from which 9 is subtracted
                     // before it is stored.
                     m_maxLength = (int) (reader.readUInt32() - 9);
                     break;
                    
                // 1-byte length only
                case TdsType.GUID:
                case TdsType.VARBINARY:
                case TdsType.INTN:
                case TdsType.VARCHAR:
                case TdsType.BINARY:
                case TdsType.CHAR:
                case TdsType.BITN:
                case TdsType.FLTN:
                case TdsType.MONEYN:
                case TdsType.DATETIMN:
                    // The nullable fixed types and the short types carry a 1-byte maximum length;
                    // tdsToCol later uses it to tell, for example, int from bigint (4 versus 8)
                    // for INTN.
                    m_maxLength = reader.readUInt8();
                    break;
                
                case TdsType.NUMERICN:
                case TdsType.DECIMALN:
                    // Numeric formats add precision and scale after the length; readValue later
                    // uses m_scale as the decimal scale.
                    m_maxLength = reader.readUInt8();
                    m_precision = reader.readUInt8();
                    m_scale = reader.readUInt8();
                    break;
                
                // 2-byte length and collation
                case TdsType.BIGCHAR:                
                case TdsType.BIGVARCHAR:
                    // A 2-byte max length followed by a 5-byte collation, whose low bytes
                    // getEncoding turns into a code page.
                    m_maxLength = reader.readUInt16();
                    byte[] collation = new byte[5];
                    reader.readBytes(collation, 0, 5);
                    m_encoding = getEncoding(collation);
                    break;

                // 4-byte length and collation
                case TdsType.NTEXT:
                case TdsType.TEXT:
                    // TEXT and NTEXT use a 4-byte max length plus a collation, followed by a table
                    // name that is stored in m_table.
                    m_maxLength = (int) reader.readUInt32();
                    byte[] collation1 = new byte[5];                
                    reader.readBytes(collation1, 0, 5);
                    m_encoding = getEncoding(collation1);
                    
                    //read table_name
                    m_table = reader.readUCS2String16();
                    break;
                    
                // 4-byte length
                case TdsType.IMAGE:
                    // IMAGE has the 4-byte length and the table name but no collation.
                    m_maxLength = (int) reader.readUInt32();
                    m_table = reader.readUCS2String16();
                    break;

                // 2-byte length
                case TdsType.BIGBINARY:
                case TdsType.BIGVARBINARY:
                    // Binary types have a 2-byte length and no collation.
                    m_maxLength = reader.readUInt16();
                    break;

                // unicode variant
                case TdsType.NCHAR:                
                case TdsType.NVARCHAR:                
                    // NCHAR and NVARCHAR give their length in bytes, twice the character count.
                    // The collation is read and stored, but readValue decodes these types as
                    // UCS-2.
                    m_maxLength = reader.readUInt16();
                    byte[] collation2 = new byte[5];
                    reader.readBytes(collation2, 0, 5);
                    m_encoding = getEncoding(collation2);        
                    break;
            }
        }
        
        #endregion
        
        #region Value
        
        /// <summary>
        /// Read data from the wire.
        /// </summary>
        /// <param name="reader"></param>
        internal void readValue(SQLServerTDSReader reader)
        {
            // Clear the previous row's value first, so each NULL early return below leaves m_value
            // as null.
            m_value = null;
            string stringValue;
            byte[] byteValue;
                        
            switch (m_type)
            {
                case TdsType.NCHAR:
                case TdsType.NVARCHAR:
                    // A signed 2-byte length, where -1 (NullLength) marks NULL.
                    m_length = reader.readInt16();
                    if (m_length == NullLength)
                    { 
                        return;
                    }
                    stringValue = reader.readUCS2String(m_length);
                    // pad out NCharacters to the full declared column string length
                    // (variablex character strings are not padded)
                    if (m_type == TdsType.NCHAR && stringValue.Length < (m_maxLength / 2) )
                    {                          
                        // NCHAR is padded to its declared width in characters, m_maxLength / 2.
                        // Example: nchar(10) has m_maxLength 20, so a value "abc" gains 7 spaces
                        // and reaches 10 characters. NVARCHAR is left as read.
                        stringValue += new string(' ', m_maxLength / 2 - stringValue.Length);
                    }                        
                    m_value = stringValue;
                    break;
                
                // Fixed-point
                case TdsType.INTN:
                    // INTN has a 1-byte length that gives the value width: 1 yields a byte, and 2,
                    // 4 and 8 yield Int16, Int32 and Int64. A width of 0 matches no case, so
                    // m_value stays null.
                    m_length = reader.readUInt8();
                    switch (m_length)
                    {
                        case 1: m_value = reader.readUInt8(); break;
                        case 2: m_value = reader.readInt16(); break;
                        case 4: m_value = reader.readInt32(); break;
                        case 8: m_value = reader.readInt64(); break;           
                    }
                    break;
                // The fixed integer types have no length byte: the value follows the token
                // directly, and this switch has no NULL form for them.
                case TdsType.INT1:
                    m_value = reader.readUInt8();
                    break;
                case TdsType.INT2:
                    m_value = reader.readInt16();
                    break;
                case TdsType.INT4:
                    m_value = reader.readInt32();
                    break;
                case TdsType.INT8:
                    m_value = reader.readInt64();
                    break;

                case TdsType.BIGCHAR:
                case TdsType.BIGVARCHAR:
                    // The same -1 NULL rule as NCHAR; the bytes are decoded with the collation
                    // encoding from readFormat.
                    m_length = reader.readInt16();
                    if (m_length == NullLength)
                    { 
                        return;
                    }
                    stringValue = reader.readString(m_length, m_encoding);
                    
                    // pad out Characters to the full declared column string length
                    // (variablex character strings are not padded)
                    if (m_type == TdsType.BIGCHAR && stringValue.Length < m_maxLength )
                    {                          
                        // BIGCHAR is padded to m_maxLength characters. Example: char(5) holding
                        // "ab" comes back as "ab" plus 3 spaces.
                        stringValue += new string(' ', m_maxLength - stringValue.Length);
                    }                        
                    m_value = stringValue;
                    break;

                case TdsType.BIGBINARY:
                case TdsType.BIGVARBINARY:
                    m_length = reader.readInt16();
                    if (m_length == NullLength)
                    {
                        // special short cut for NULL
                        return;
                    }                    
                    // BIGBINARY allocates the full declared width, so a shorter value keeps zero
                    // bytes at its end; BIGVARBINARY gets exactly m_length bytes. Example:
                    // binary(8) with 3 bytes read yields an 8-byte array whose last 5 bytes are 0.
                    byteValue = new byte[(m_type == TdsType.BIGBINARY ? m_maxLength : m_length)];
                    reader.readBytes(byteValue, 0, m_length);
                    m_value = byteValue;
                    break;
                    
                case TdsType.CHAR:
                case TdsType.VARCHAR:
                    // For the short char types an unsigned 1-byte read is used, and 0xFF marks
                    // NULL.
                    m_length = reader.readUInt8();
                    if (m_length == 0xFF)
                    {
                        // special short cut for NULL
                        return;
                    }
                    stringValue = reader.readString(m_length, m_encoding);
                    
                    // pad out Characters to the full declared column string length
                    // (variablex character strings are not padded)
                    if (m_type == TdsType.CHAR && stringValue.Length < m_maxLength ) 
                    {                          
                        // CHAR is padded to m_maxLength in the same way as BIGCHAR.
                        stringValue += new string(' ', m_maxLength - stringValue.Length);
                    }                        
                    m_value = stringValue;
                    break;
                case TdsType.BINARY:
                case TdsType.VARBINARY:
                    m_length = reader.readUInt8();
                    if (m_length == 0xFF)
                    {
                        // special short cut for NULL
                        return;
                    }                    
                    // BINARY sizes its array like BIGBINARY, while VARBINARY uses the actual
                    // length.
                    byteValue = new byte[(m_type == TdsType.BINARY ? m_maxLength : m_length)];
                    reader.readBytes(byteValue, 0, m_length);
                    m_value = byteValue;
                    break;
                
                case TdsType.FLTN:
                    // A FLTN length of 0 means NULL and 4 means a single-precision float; any
                    // other nonzero length is read as an 8-byte double.
                    m_length = reader.readUInt8();
                    if (m_length == 0)
                    {
                        return;
                    }
                    if (m_length == 4)
                    {
                        m_value = reader.readFloat();
                    }
                    else // 8 bytes
                    {
                        m_value = reader.readDouble();                 
                    }
                    break;
                
                case TdsType.FLT4:
                    m_value = reader.readFloat();
                    break;
                 
                case TdsType.FLT8:
                    m_value = reader.readDouble();
                    break;

                case TdsType.DECIMALN:
                case TdsType.NUMERICN:
                    // The length byte counts the sign byte plus the magnitude bytes; 0 means NULL.
                    m_length = reader.readUInt8();
                    if (m_length == 0)
                    {
                        return;
                    }
                    // Sign byte: 0 gives a negative decimal below, and any other value a
                    // non-negative one.
                    int decSign = reader.readUInt8();
                    // Drop the sign byte from the count so that only the magnitude bytes are read.
                    m_length--;
                    // Allocate at least 12 bytes so the three 4-byte reads below stay in bounds
                    // for short values; bytes that were not read stay zero. Example: a length byte
                    // of 5 means a sign plus 4 magnitude bytes, which fill bytes 0 to 3 while
                    // bytes 4 to 11 stay 0, so p2 and p3 are 0.
                    int arraySize = Math.Max(m_length, 12);
                    byte[] byteArray = new byte[arraySize];
                    reader.readBytes(byteArray, 0, m_length);
                    // The three little-endian words become the 96-bit integer part of
                    // System.Decimal. With a 17-byte value, the last 4 magnitude bytes are read
                    // into the array but not used.
                    int p1 = BitConverter.ToInt32(byteArray, 0);
                    int p2 = BitConverter.ToInt32(byteArray, 4);
                    int p3 = BitConverter.ToInt32(byteArray, 8);

                    // m_scale from the format places the decimal point. Example: magnitude 12345,
                    // sign 1 and scale 2 give 123.45.
                    m_value = new decimal(p1, p2, p3, (decSign == 0), (byte) m_scale);
                    break;

                case TdsType.MONEYN:
                    // The MONEYN length byte selects smallmoney (4), money (8) or NULL (0, which
                    // leaves m_value null).
                    m_length = reader.readUInt8();
                    switch (m_length)
                    {
                        // 4 bytes
                        case 4:
                            int int32value = reader.readInt32();
                            // smallmoney is an integer count of ten-thousandths, so 123456 becomes
                            // 12.3456m.
                            m_value = int32value * 0.0001m;
                            break;
                        // 8 bytes
                        case 8:
                            byte[] bigMoneyHighWord = new byte[8];         // center around bit 31 of 4th byte

                            // The 8-byte money value arrives with its high 4 bytes first. They are
                            // placed in bytes 4 to 7 and the low 4 bytes in 0 to 3, the layout
                            // BitConverter.ToInt64 reads as little-endian.
                            reader.readBytes(bigMoneyHighWord, 4, 4);
                            reader.readBytes(bigMoneyHighWord, 0, 4);

                            // Byte reversal really helps here...
                            long int64value = BitConverter.ToInt64(bigMoneyHighWord, 0);
                            // Scale by 0.0001 as for smallmoney: 50000 becomes 5.0000m.
                            m_value = int64value * 0.0001m;
                            break;
                        // empty
                        case 0:                                        
                            break;
                    }
                    break;

                case TdsType.MONEY4:
                    // 4 bytes
                    int int32valueMoney = reader.readInt32();
                    // Fixed-size smallmoney: the same scaling as the 4-byte MONEYN case, with no
                    // length byte.
                    m_value = int32valueMoney * 0.0001m;
                    break;

                case TdsType.MONEY:
                    // 8 bytes
                    byte[] bigMoneyHighWord2 = new byte[8];         // center around bit 31 of 4th byte
                    // Fixed-size money: the same high-then-low word order as the 8-byte MONEYN
                    // case.
                    reader.readBytes(bigMoneyHighWord2, 4, 4);
                    reader.readBytes(bigMoneyHighWord2, 0, 4);

                    // Byte reversal really helps here...
                    long int64value2 = BitConverter.ToInt64(bigMoneyHighWord2, 0);
                    m_value = int64value2 * 0.0001m;
                    break;

                case TdsType.BITN:
                    // A BITN length of 0 means NULL; otherwise one byte follows, and any nonzero
                    // value is true.
                    m_length = reader.readUInt8();
                    if (m_length == 0)
                    {
                        return;
                    }
                    m_value = ((reader.readInt8() == 0)? false: true);
                    break;
                
                case TdsType.BIT:
                    // Fixed BIT has no length byte and no NULL form; any nonzero byte is true.
                    m_value = ((reader.readInt8() == 0)? false: true);
                    break;
                
                case TdsType.DATETIM4:
                case TdsType.DATETIME:
                case TdsType.DATETIMN:
                    // DATETIMN has a 1-byte length (0 for NULL, 4 for smalldatetime, 8 for
                    // datetime). DATETIME and DATETIM4 take the fixed lengths 8 and 4, so one
                    // decode path below serves all three.
                    if (m_type == TdsType.DATETIMN)
                    {
                        m_length = reader.readUInt8();
                        if (m_length == 0)
                        {
                            return;
                        }
                    }
                    else if (m_type == TdsType.DATETIME)
                    {
                        m_length = 8;
                    }
                    else
                    { 
                        m_length = 4;
                    }
                    
                    int dt_days = 0;
                    int dt_mins = 0;
                    int dt_ticks = 0;
                    // Both forms count days from 1900-01-01.
                    DateTime dt_datetime = new DateTime(1900, 1, 1);
            
                    if (m_length == 4)
                    {
                        // SMALLDATETIME's number of days since 1900 and number of minutes since midnight
                        dt_days = reader.readUInt16();
                        dt_mins = reader.readUInt16();
                    } 
                    else 
                    {
                        // DATETIME's number of days since 1900 and number of 1/300 ticks since midnight
                        dt_days = reader.readInt32();
                        dt_ticks = reader.readInt32();
                    }
            
                    // Days are added first, then the time part. Example: smalldatetime days 2 and
                    // minutes 90 give 1900-01-03 01:30.
                    dt_datetime = dt_datetime.AddDays(dt_days);
                    if (m_length == 4)
                    {
                        dt_datetime = dt_datetime.AddMinutes(dt_mins);
                    } 
                    else 
                    {                              
                        // Ticks are 1/300 second, so milliseconds = ticks * 1000 / 300. Example:
                        // days 1 and ticks 150 give 1900-01-02 00:00:00.500.
                        dt_datetime = dt_datetime.AddMilliseconds(dt_ticks * 1000d / 300d);
                    }                  

                    m_value = dt_datetime;

                    break;

                case TdsType.IMAGE:
                case TdsType.TEXT:
                case TdsType.NTEXT:
                    // LOB values start with a 1-byte text pointer length, where 0 marks NULL.
                    byte ptrLength = reader.readUInt8();
                    if (ptrLength == 0)
                    {
                        // special short-cut for NULL/uninitialized, since Chars can be either NULL 
                        // (length 0) or some other non-zero length
                        return;
                    }

                    // Skip past lots of unused/filler information
                    //  text ptr + 8 last update datetime
                    reader.skipBytes(ptrLength + 8);

                    // 4-byte TDS data length.
                    m_length = reader.readInt32();

                    // Reuse the LOB holder if one already exists; m_value then refers to it.
                    if (m_lob == null)
                    {
                        m_lob = new SQLServerTDSLOB();
                    }
                    // NTEXT is decoded as UCS-2 whatever its collation, so the encoding is
                    // overridden before reading.
                    if (m_type == TdsType.NTEXT)
                    {
                        m_encoding = Encoding.Unicode;
                    }
                    // The LOB reads the m_length data bytes itself, using the type and encoding
                    // passed in.
                    m_lob.read(reader, m_length, m_type, m_encoding);
                    m_value = m_lob;
                    break;

                case TdsType.GUID:
                    // A GUID length of 0 is NULL. Otherwise the bytes go to the Guid constructor,
                    // which accepts only a 16-byte array.
                    m_length = reader.readUInt8();
                    if (m_length == 0)
                    {
                        return;
                    }
                    byte[] rgb = new byte[m_length];
                    reader.readBytes(rgb, 0, m_length);
                    m_value = new Guid(rgb);
                    break;

                case TdsType.SSVARIANT:
                    // sql_variant values carry their own base type, and readVariant decodes them.
                    readVariant(reader);
                    break;

                default:
                    // The bytes of this value were not consumed, so the reader is left in the
                    // middle of the row. The session is flagged doomed before the exception from
                    // SEM.UnhandledDataType is thrown.
                    m_session.IsDoomed = true;
                    throw SEM.UnhandledDataType(m_type);
            }
        }
        
        #endregion
        
        #region WriteFormat
        
        /// <summary>
        /// Write TDS column format info to the wire.
        /// </summary>
        /// <param name="writer"></param>
        internal void writeFormat(SQLServerTDSWriter writer)
        {
            // Parameter format: a 1-byte name length (the character count), the name, a 1-byte
            // status and the 1-byte type token, then type-specific bytes. Only one byte of
            // m_status goes out.
            writer.writeInt8(m_name.Length);
            writer.writeString(m_name);
            writer.writeInt8(m_status);
            writer.writeInt8(m_type);

            // Types without a case here send nothing after the token.
            switch (m_type)
            {
                // 1-byte length only
                case TdsType.INTN:
                case TdsType.BITN:
                case TdsType.FLTN: 
                case TdsType.MONEYN: 
                case TdsType.DATETIMN: 
                    // The nullable fixed types send their 1-byte width, e.g. 4 for int or 8 for
                    // datetime.
                    writer.writeInt8(m_maxLength);
                    break;
                
                case TdsType.DECIMALN:                 
                case TdsType.NUMERICN:                 
                    // Decimal sends the width 17 set by parToTds, followed by its checked
                    // precision and scale.
                    writer.writeInt8(m_maxLength);
                    writer.writeInt8(m_precision);
                    writer.writeInt8(m_scale);
                    break;
                
                case TdsType.NCHAR:          // variant types
                case TdsType.NVARCHAR:
                // 2-byte length and collation
                case TdsType.BIGCHAR:                
                case TdsType.BIGVARCHAR:        
                    // Character types send a 2-byte max length and the session's collation bytes,
                    // not a per-column collation.
                    writer.writeInt16(m_maxLength);
                    writer.writeBytes(m_session.Collation);
                    break;
                    
                // 4 byte length and collation
                case TdsType.NTEXT:
                case TdsType.TEXT:
                    // TEXT and NTEXT send the Int32.MaxValue set by parToTds, followed by the
                    // session collation.
                    writer.writeInt32(m_maxLength);
                    writer.writeBytes(m_session.Collation);
                    break;

                case TdsType.BIGBINARY:
                case TdsType.BIGVARBINARY:
                    writer.writeInt16(m_maxLength);
                    break;

                case TdsType.IMAGE:
                    writer.writeInt32(m_maxLength);
                    break;

                case TdsType.GUID:
                    // GUID always declares 16 bytes.
                    writer.writeInt8(16);
                    break;
            }
        }
        #endregion
        
        #region Write Value
    
        /// <summary>
        /// TDS datetime ticks are 1/300 second, which is 0.3 per millisecond; a day has 300 * 86400
        /// = 25,920,000 of them.
        /// </summary>
        private const double TdsTicksPerMillisecond = 0.3;
        private const int TdsTicksPerDay = 25920000;

        /// <summary>
        /// Day zero for the datetime and smalldatetime conversions.
        /// </summary>
        private static readonly DateTime TdsBaseDate = new DateTime(1900, 1, 1);
      
        /// <summary>
        /// Write data for the command to the wire.
        /// </summary>
        /// <param name="writer"></param>
        internal void writeValue(SQLServerTDSWriter writer)
        {
            // Each case writes the value part of a parameter in the layout writeFormat declared.
            // m_value must hold the CLR type that parToTds expects, or the casts below throw
            // InvalidCastException.
            switch (m_type)
            {
                case TdsType.TEXT:
                case TdsType.NTEXT:
                    // A null TEXT or NTEXT value is sent as a 4-byte length of 0.
                    if (m_value == null)
                    {
                        writer.writeInt32(0);
                        break;
                    }
                    if (m_value is string)
                    {
                        // TEXT uses the session encoding set in parToTds; NTEXT always uses UCS-2.
                        if (m_type == TdsType.TEXT)
                        {
                            writer.writeString((string) m_value, m_encoding, 4); 
                        }
                        else 
                        {
                            writer.writeString((string) m_value, Encoding.Unicode, 4);
                        }
                    }
                    else if (m_value is TextReader) //TextReader
                    {
                        TextReader reader = (TextReader)m_value;

                        // Drain the TextReader in chunks of CURS_INFO characters into one string,
                        // so the whole text is in hand before writeString sends it.
                        char[] charBuf = new char[CURS_INFO];

                        StringBuilder valueBuilder = new StringBuilder();
                        while (true)
                        {
                            int readData = reader.Read(charBuf, 0, charBuf.Length);
                            if (readData != 0)
                                valueBuilder.Append(charBuf, 0, readData);
                            // Reading continues until the reader returns no characters.
                            if (readData == 0)
                                break;
                        }
                        // The same encoding rule as for a plain string.
                        if (m_type == TdsType.TEXT)
                        {
                            writer.writeString(valueBuilder.ToString(), m_encoding, 4);
                        }
                        else 
                        {
                            writer.writeString(valueBuilder.ToString(), Encoding.Unicode, 4);
                        }
                    }
                    break;
                case TdsType.BIGCHAR:
                case TdsType.BIGVARCHAR:
                    if (m_value != null) 
                    {
                        string charVal = (string) m_value;
                        // A value longer than m_maxLength is cut to that many characters before it
                        // is written; a null sends the -1 length.
                        if (charVal.Length > m_maxLength)
                        {
                            charVal = charVal.Substring(0, m_maxLength);
                        }
                        writer.writeString(charVal, m_encoding, 2);
                    }
                    else
                    {
                        writer.writeInt16(NullLength);
                    }
                    break;
                case TdsType.BIGBINARY:
                case TdsType.BIGVARBINARY:
                    if (m_value != null)
                    {
                        // m_length is the array length recorded by parToTds, written as a 2-byte
                        // length before the bytes.
                        writer.writeInt16(m_length);
                        writer.writeBytes((byte[]) m_value);
                    }
                    else
                    {
                        writer.writeInt16(NullLength);
                    }
                    break;
                case TdsType.INTN:
                    // The 1-byte width comes first. A null value has m_length 0 from parToTds, so
                    // only that 0 is written.
                    writer.writeInt8(m_length);
                    switch (m_length)
                    {
                        // Unboxing casts need the exact boxed type: a width-4 value must be an
                        // int, not a long.
                        case 1: writer.writeInt8((byte) m_value); break;
                        case 2: writer.writeInt16((short) m_value); break;
                        case 4: writer.writeInt32((int) m_value); break;
                        case 8: writer.writeInt64((long) m_value); break;
                    }
                    break;
                case TdsType.NCHAR:
                case TdsType.NVARCHAR:
                    if (m_value != null) 
                    {
                        string stringVal = (string) m_value;
                        // m_maxLength is in bytes, so the limit in characters is half of it:
                        // nvarchar with m_maxLength 8000 keeps at most 4000 characters.
                        if (stringVal.Length > (m_maxLength/2))
                        {
                            stringVal = stringVal.Substring(0,(m_maxLength / 2));
                        }
                        writer.writeString(stringVal, Encoding.Unicode, 2);
                    }
                    else
                    {
                        writer.writeInt16(NullLength);
                    }
                    break;
                case TdsType.FLTN:
                    // The width comes first; 4 writes a float, 8 a double, and 0 (null) writes
                    // nothing more.
                    writer.writeInt8(m_length);
                    switch (m_length)
                    {
                        case 4: writer.writeFloat((float) m_value); break;
                        case 8: writer.writeDouble((double) m_value); break;
                    }
                    break;
                case TdsType.DECIMALN:
                    if (m_value != null)
                    {
                        // Only DECIMALN is written, and parToTds maps both Decimal and Numeric
                        // parameters to it.
                        int[] bits = decimal.GetBits((decimal) m_value);
                        // Always declares 17 bytes: 1 sign byte and 16 magnitude bytes.
                        writer.writeInt8(17);
                        // The decimal sign bit is the top bit of the flags word bits[3]. A
                        // negative nonzero value writes sign 0 and anything else sign 1, so
                        // negative zero goes out as positive.
                        if ((bits[3] & System.Int32.MinValue) != 0 && (decimal) m_value != 0)
                        {
                            writer.writeInt8(0);
                        }                 
                        else
                        {
                            writer.writeInt8(1);
                        }
                        // The 96-bit integer part follows as three 4-byte words, then a zero word
                        // to fill 16 bytes. The scale is not sent here; the format already
                        // declared it.
                        writer.writeInt32(bits[0]);
                        writer.writeInt32(bits[1]);
                        writer.writeInt32(bits[2]);
                        writer.writeInt32(0);
                    }
                    else
                    {
                        // A null decimal is a single length byte of 0.
                        writer.writeInt8(0);
                    }
                    break;
                case TdsType.MONEYN:         // 4 byte and 8 byte
                    // The width comes first; a null has width 0, and nothing follows it.
                    writer.writeInt8(m_length);
                    if (m_value == null) 
                    {
                        break;
                    }
                    decimal money = (decimal) m_value;
                    // Money is sent as an integer count of ten-thousandths, so 12.3456m becomes
                    // 123456.
                    money = decimal.Multiply(money, 10000m);
                    switch (m_length)
                    {
                        // Decimal.ToInt32 drops any digits beyond four decimal places and throws
                        // OverflowException if the scaled value does not fit in 32 bits.
                        case 4: writer.writeInt32(Decimal.ToInt32(money)); break;
                        case 8:
                            // Write the high 4 bytes of the little-endian array first, then the
                            // low 4, the same word order readValue reads.
                            byte[] bigMoneyHighWord = BitConverter.GetBytes(Decimal.ToInt64(money));
                            writer.writeBytes(bigMoneyHighWord, 4, 4);
                            writer.writeBytes(bigMoneyHighWord, 0, 4);
                            break;
                    }
                    break;
                case TdsType.BITN:    
                    // A width byte (1, or 0 for null), then 1 for true or 0 for false.
                    writer.writeInt8(m_length);
                    if (m_value != null)
                    {
                        writer.writeInt8((((bool) m_value) == true) ? 1 : 0);           
                    }
                    break;
                case TdsType.DATETIMN:       // this is datetime not smalldatetime
                    {
                        // DateTime and SmallDateTime parameters both arrive here as an 8-byte
                        // datetime: the day count and the 1/300-second tick count from
                        // ToTdsDateTime.
                        if (m_value != null)
                        {
                            int dayTicks;
                            int timeTicks;
                            ToTdsDateTime((DateTime) m_value, out dayTicks, out timeTicks);
                            
                            writer.writeInt8(8); 
                            writer.writeInt32(dayTicks);
                            writer.writeInt32(timeTicks);
                        } 
                        else
                        {
                            // A null is a single length byte of 0.
                            writer.writeInt8(0);
                        }
                        break;
                    }
                    
                case TdsType.IMAGE:
                    if (m_value != null)
                    {
                        if (m_value is byte[])
                        {
                            byte[] imgByteArr = (byte[])m_value;
                            // A byte array is sent as a 4-byte length followed by the bytes.
                            writer.writeInt32(imgByteArr.Length);
                            writer.writeBytes(imgByteArr);
                        }
                        else if (m_value is Stream) // Stream
                        {
                            Stream valueStream = (Stream)m_value;
                            // A Stream is read to its end in CURS_INFO-byte chunks, so its total
                            // length is known before the 4-byte length is written.
                            byte[] readBuf = new byte[CURS_INFO];
                            byte[] writeBuf = null;  // don't allocate until we know how much we need

                            while (true)
                            {
                                int readData = valueStream.Read(readBuf, 0, readBuf.Length);
                                    if (readData != 0)
                                    {
                                        if (writeBuf == null)
                                        {
                                            // First chunk: copy just the bytes that were read.
                                            // Each later chunk reallocates and copies the whole
                                            // buffer so far.
                                            writeBuf = new byte[readData];
                                            Array.Copy(readBuf, writeBuf, readData);
                                        }
                                        else
                                        {
                                            // allocate space for whole write buffer
                                            byte[] tmpBuf = new byte[writeBuf.Length + readData];
                                            // copy existing data
                                            Array.Copy(writeBuf, tmpBuf, writeBuf.Length);
                                            // copy new data
                                            Array.Copy(readBuf, 0, tmpBuf, writeBuf.Length, readData);
                                            // make write bufer = new full buffer length
                                            writeBuf = tmpBuf;
                                        }
                                    }
                                    // A read that returns no bytes ends the loop, as with the
                                    // text reader above.
                                    if (readData == 0)
                                    {
                                        break;
                                    }
                            }
                            // An empty stream leaves writeBuf null and is sent as length 0, the
                            // same as a null value.
                            if (writeBuf != null)
                            {
                                writer.writeInt32(writeBuf.Length);
                                writer.writeBytes(writeBuf);
                            } else {
                                writer.writeInt32(0);
                            }
                        }
                    }
                    else
                    {
                        writer.writeInt32(0);
                    }
                    break;
                case TdsType.GUID:
                    if (m_value != null)
                    {
                        // Guid.ToByteArray gives 16 bytes, written after a length byte of 16; a
                        // null sends length 0.
                        writer.writeInt8(16);
                        writer.writeBytes(((Guid) m_value).ToByteArray(), 0, 16);
                    }
                    else
                    {
                        writer.writeInt8(0);
                    }
                    break;
                default:
                    // An unhandled type sends nothing for this value, and the session is marked
                    // doomed before the exception is thrown.
                    m_session.IsDoomed = true;
                    throw SEM.UnhandledDataType(m_type);
            }
        
        }
        #endregion
        
        /// <summary>
        /// Fill in a column from a TDS port type.
        /// </summary>
        /// <param name="col"></param>
        internal void tdsToCol(SQLServerColumn col)
        {
            // Maps the type token and the lengths from readFormat onto the column's provider type,
            // CLR type, type name, precision, scale and size. Flags from the status bytes are
            // applied after the switch.
            switch (m_type)
            {
                // ints
                case TdsType.INTN:
                    // User Types are from Server Metadata schema. TDS uses length.
                    switch (m_maxLength) {
                        // The INTN width selects the integer type (1 tinyint, 2 smallint, 4 int, 8
                        // bigint), and ColumnSize is then set to that width.
                        case 1:
                            col.m_providerType = SQLServerDbType.TinyInt;
                            col.ExposedType = typeof(byte);
                            col.NativeTypeName = "tinyint";
                            col.Precision = 3;
                            break;
                        case 2:
                            col.m_providerType = SQLServerDbType.SmallInt;
                            col.ExposedType = typeof(Int16);
                            col.NativeTypeName = "smallint";
                            col.Precision = 5;
                            break;
                        case 4:
                            col.m_providerType = SQLServerDbType.Int;
                            col.ExposedType = typeof(Int32);
                            col.NativeTypeName = "int";
                            col.Precision = 10;
                            break;
                        case 8:
                            col.m_providerType = SQLServerDbType.BigInt;
                            col.ExposedType = typeof(Int64);
                            col.NativeTypeName = "bigint";
                            col.Precision = 19;
                            break;
                    }
                    col.ColumnSize = m_maxLength;
                    break;
                
                case TdsType.INT1:       
                    col.m_providerType = SQLServerDbType.TinyInt;
                    col.ExposedType = typeof(byte);
                    col.NativeTypeName = "tinyint";
                    col.Precision = 3;
                    col.ColumnSize = 1;
                    break;
                case TdsType.INT2:       
                    col.m_providerType = SQLServerDbType.SmallInt;
                    col.ExposedType = typeof(Int16);
                    col.NativeTypeName = "smallint";
                    col.Precision = 5;
                    col.ColumnSize = 2;
                    break;
                case TdsType.INT4:       
                    col.m_providerType = SQLServerDbType.Int;
                    col.ExposedType = typeof(Int32);
                    col.NativeTypeName = "int";
                    col.Precision = 10;
                    col.ColumnSize = 4;
                    break;
                case TdsType.INT8:       
                    col.m_providerType = SQLServerDbType.BigInt;
                    col.ExposedType = typeof(Int64);
                    col.NativeTypeName = "bigint";
                    col.Precision = 20;
                    col.ColumnSize = 8;
                    break;
                // string types
                case TdsType.BIGCHAR:
                case TdsType.CHAR:
                    col.m_providerType = SQLServerDbType.Char;
                    col.ExposedType = typeof(string);
                    col.NativeTypeName = "char";
                    // ColumnSize for single-byte character types is the declared byte length.
                    col.ColumnSize = m_maxLength;
                    break;
                case TdsType.BIGVARCHAR:
                case TdsType.VARCHAR:
                    col.m_providerType = SQLServerDbType.VarChar;
                    col.ExposedType = typeof(string);
                    col.NativeTypeName = "varchar";
                    col.ColumnSize = m_maxLength;
                    break;

                case TdsType.BIGBINARY:  
                case TdsType.BINARY:  
                    // Binary columns with user type 80 are reported as timestamp and all others as
                    // binary; both expose byte[].
                    col.ExposedType = typeof(byte[]);
                    col.ColumnSize = m_maxLength;
                    if (m_userType == 80)   // timestamp user type
                    {
                        col.m_providerType = SQLServerDbType.Timestamp;
                        col.NativeTypeName = "timestamp";
                    }
                    else
                    {
                        col.m_providerType = SQLServerDbType.Binary;
                        col.NativeTypeName = "binary";
                    }                                           
                    break;
                case TdsType.BIGVARBINARY:
                case TdsType.VARBINARY:
                    col.m_providerType = SQLServerDbType.VarBinary;
                    col.NativeTypeName = "varbinary";
                    col.ExposedType = typeof(byte[]);
                    col.ColumnSize = m_maxLength;
                    break;
                // numeric and money types
                case TdsType.NUMERICN:
                    // Numeric and decimal columns take their precision and scale straight from the
                    // format.
                    col.m_providerType = SQLServerDbType.Numeric;
                    col.ExposedType = typeof(decimal);
                    col.NativeTypeName = "numeric";
                    col.ColumnSize = m_maxLength;
                    col.Precision = (byte) m_precision;
                    col.Scale = (Int16) m_scale;
                    break;
                case TdsType.DECIMALN:
                    col.m_providerType = SQLServerDbType.Decimal;
                    col.ExposedType = typeof(decimal);
                    col.NativeTypeName = "decimal";
                    col.ColumnSize = m_maxLength;
                    col.Precision = (byte) m_precision;
                    col.Scale = (Int16) m_scale;
                    break;

                case TdsType.FLTN:
                    // User Types are from Server Metadata schema. TDS uses length.
                    switch (m_maxLength) {
                        // An FLTN width of 4 is real and 8 is float.
                        case 4:
                            col.m_providerType = SQLServerDbType.Real;
                            col.ExposedType = typeof(float);
                            col.NativeTypeName = "real";
                            col.Precision = 7;
                            break;
                        case 8:
                            col.m_providerType = SQLServerDbType.Float;
                            col.ExposedType = typeof(double);
                            col.NativeTypeName = "float";
                            col.Precision = 15;
                            break;
                    }
                    col.ColumnSize = m_maxLength;
                    break;

                case TdsType.FLT4:
                    col.m_providerType = SQLServerDbType.Real;
                    col.ExposedType = typeof(float);
                    col.NativeTypeName = "real";
                    col.Precision = 7;
                    col.ColumnSize = 4;
                    break;
                case TdsType.FLT8:
                    col.m_providerType = SQLServerDbType.Float;
                    col.ExposedType = typeof(double);
                    col.NativeTypeName = "float";
                    col.Precision = 15;
                    col.ColumnSize = 8;
                    break;

                case TdsType.MONEY4:
                    col.ExposedType = typeof(decimal);
                    col.m_providerType = SQLServerDbType.Money;
                    col.NativeTypeName = "smallmoney";
                    col.Precision = 10;
                    col.Scale  = 4;
                    col.ColumnSize = 4;
                    break;

                case TdsType.MONEY:
                    col.ExposedType = typeof(decimal);
                    col.m_providerType = SQLServerDbType.Money;
                    col.NativeTypeName = "money";
                    col.Precision = 19;
                    col.Scale  = 4;
                    col.ColumnSize = 8;
                    break;

                case TdsType.MONEYN:
                    col.ExposedType = typeof(decimal);
                    // User Types are from Server Metadata schema. TDS uses length.
                    if (m_maxLength == 4)
                    {
                        // A MONEYN width of 4 is smallmoney; any other width is reported as money.
                        col.m_providerType = SQLServerDbType.SmallMoney;
                        col.NativeTypeName = "smallmoney";
                        col.Precision = 10;
                    }
                    else
                    {
                        col.m_providerType = SQLServerDbType.Money;
                        col.NativeTypeName = "money";
                        col.Precision = 19;
                    }
                    col.Scale  = 4;
                    col.ColumnSize = m_maxLength;
                    break;
                
                case TdsType.BIT:
                    col.m_providerType = SQLServerDbType.Bit;
                    col.ExposedType = typeof(bool);
                    col.NativeTypeName = "bit";
                    col.ColumnSize = 1;
                    break;

                // BIT is not Nullable in TDS. Cannot have NULLS. But user can request by
                // SQL CAST([boolean] AS SMALLINT) or similar
                case TdsType.BITN:
                    col.m_providerType = SQLServerDbType.Bit;
                    col.ExposedType = typeof(bool);
                    col.NativeTypeName = "bit";
                    col.ColumnSize = 1;
                    break;

                case TdsType.DATETIMN:
                    // A DATETIMN width of 4 is smalldatetime (scale 0) and 8 is datetime (scale
                    // 3).
                    col.ExposedType = typeof(DateTime);
                    // User Types are from Server Metadata schema. TDS uses length.
                    switch (m_maxLength) {
                        case 4:
                            col.m_providerType = SQLServerDbType.SmallDateTime;
                            col.NativeTypeName = "smalldatetime";
                            col.Precision = 16;
                            col.Scale  = 0;
                            break;
                        case 8:
                            col.m_providerType = SQLServerDbType.DateTime;
                            col.NativeTypeName = "datetime";
                            col.Precision = 23;
                            col.Scale  = 3;
                            break;
                    }
                    col.ColumnSize = m_maxLength;
                    break;
                    
                case TdsType.DATETIM4:
                    col.m_providerType = SQLServerDbType.SmallDateTime;
                    col.ExposedType = typeof(DateTime);
                    col.NativeTypeName = "smalldatetime";
                    col.Precision = 16;
                    col.Scale  = 0;
                    col.ColumnSize = 4;
                    break;
                    
                case TdsType.DATETIME:
                    col.m_providerType = SQLServerDbType.DateTime;
                    col.ExposedType = typeof(DateTime);
                    col.NativeTypeName = "datetime";
                    col.Precision = 23;
                    col.Scale  = 3;
                    col.ColumnSize = 8;
                    break;
                
                case TdsType.TEXT:
                    col.m_providerType = SQLServerDbType.Text;
                    col.ExposedType = typeof(string);
                    col.NativeTypeName = "text";
                    // LOB columns report fixed sizes instead of m_maxLength: Int32.MaxValue for
                    // text and image, and 1073741823 for ntext.
                    col.ColumnSize = Int32.MaxValue;
                    break;

                case TdsType.IMAGE:
                    col.m_providerType = SQLServerDbType.Image;
                    col.ExposedType = typeof(byte[]);
                    col.NativeTypeName = "image";
                    col.ColumnSize = Int32.MaxValue;
                    break;
                case TdsType.NTEXT:
                    col.m_providerType = SQLServerDbType.NText;
                    col.ExposedType = typeof(string);
                    col.NativeTypeName = "ntext";
                    col.ColumnSize = 1073741823;
                    break;
                case TdsType.NCHAR:
                    col.m_providerType = SQLServerDbType.NChar;
                    col.ExposedType = typeof(string);
                    col.NativeTypeName = "nchar";
                    // The wire length is in bytes, so the reported size is half of it: m_maxLength
                    // 40 reports 20.
                    col.ColumnSize = m_maxLength/2;
                    break;
                case TdsType.NVARCHAR:
                    col.m_providerType = SQLServerDbType.NVarChar;
                    col.ExposedType = typeof(string);
                    col.NativeTypeName = "nvarchar";
                    col.ColumnSize = m_maxLength/2;
                    break;
                
                case TdsType.GUID:
                    col.m_providerType = SQLServerDbType.UniqueIdentifier;
                    col.ExposedType = typeof(Guid);
                    col.NativeTypeName = "uniqueidentifier";
                    // Uniqueidentifier reports 36, which is the length of a Guid in its hyphenated
                    // text form, rather than its 16 bytes.
                    col.ColumnSize = 36;
                    break;

                case TdsType.SSVARIANT:
                    col.m_providerType = SQLServerDbType.Variant;
                    col.ExposedType = typeof(object);
                    col.NativeTypeName = "sql_variant";
                    col.ColumnSize = 8000;
                    break;
            }

            // Names and flags are reset on each call before the status bits switch them on, so
            // values from an earlier call on the same column object do not carry over.
            col.ColumnName = m_name;
            col.BaseColumnName = m_name;
            col.BaseCatalogName = m_catalog;
            col.BaseSchemaName = m_schema;
            col.BaseTableName = m_table;
            
            col.IsAutoIncrement = false;     
            col.IsLong = false;
            col.IsReadOnly = false;
            col.IsKeyColumn = m_isKey;
            col.IsUnique = false;
            col.AllowDBNull = false;
            col.IsIdentity = false;
            col.IsRowVersion = false;
            col.IsHidden = m_isHidden;
            col.IsExpression = false;
            col.IsAliased = false;
            
            // Only IMAGE and TEXT are marked long; NTEXT is not.
            if (m_type == TdsType.IMAGE ||
                m_type == TdsType.TEXT)
            {
                col.IsLong = true;
            }
            
            // Status flags:
            //  esyb_nullable  = 0x01,  // Column can be NULL.
            //  esyb_caseins   = 0x02,  // Column is case insensitive.
            //  esyb_updatable = 0x04,  // Column is updatable.
            //  esyb_updateableUnknown = 0x08,  // Column updatable unknown.
            //  esyb_identity  = 0x10,  // Column is an identity.
            if ((m_status & 0x01) != 0) // 1-byte status
            {
                col.AllowDBNull = true;
            }
            // If neither the updatable bit (0x04) nor the updatable-unknown bit (0x08) is set, the
            // column is read-only. Example: status 0x09 is nullable and not read-only, while
            // status 0x01 is nullable and read-only.
            if ((m_status & 0x0C) == 0)
            {
                col.IsReadOnly = true;
            }
            if ((m_status & 0x10) != 0)
            {
                // Identity columns get " identity" appended to the type name, e.g. "int identity",
                // and are marked as unique keys.
                col.NativeTypeName += " identity";
                col.IsAutoIncrement = true;
                col.IsIdentity = true;
                col.IsUnique = true;
                col.IsKeyColumn = true;
            }

            // Secondary status flags:
            //	rmd2_hidden						= 0x10,     // Column is hidden
            //	rmd2_expression		            = 0x04,     // Column is the result of an expression
            //	rmd2_expressionAliased			= 0x20,     // Column is the alias of an expression
            //	rmd2_key						= 0x08,     // Column is a key column
    
            if ((m_status2 & 0x08) != 0)
            {
                // The key bit also marks the column unique.
                col.IsKeyColumn = true;
                col.IsUnique = true;
            }
            if ((m_status2 & 0x10) != 0)
            {
                col.IsHidden = true;
            }
            if ((m_status2 & 0x04) != 0)
            {
                col.IsExpression = true;
                // Expression columns are forced read-only even if the updatable bits were set.
                col.IsReadOnly = true;
            }
            if ((m_status2 & 0x20) != 0)
            {
                col.IsAliased = true;
                // Aliased expressions report the label as the column name, while BaseColumnName
                // keeps m_name.
                col.ColumnName = m_label;
            }
        }

        /// <summary>
        /// Fill in a TDS port type from a Parameter.
        /// </summary>
        /// <param name="par"></param>
        internal void parToTds(SQLServerParameter par)
        {
            
            // set up the TDS parameter names
            m_name = par.m_tdsParameterName;
            
			// CoercedValue may differ in type from the parameter's value. DBNull becomes null so
			// the writes see a single null form.
			m_value = par.CoercedValue;  // value might been coerced into another type
            if (m_value == System.DBNull.Value)
            {
                m_value = null;
            }

            // pull out the shortest parameter type that can handle the incoming value
            SQLServerDbType serverType = par.SQLServerDbType;
            // A Variant parameter uses the server type that matches the CLR type of its value.
            if (serverType == SQLServerDbType.Variant)
            {
				serverType = SQLServerMetaType.GetMetaTypeForObject(m_value, 0).SQLServerDbType;
            }

            // map to TDS types
            switch (serverType)
            {
                case SQLServerDbType.TinyInt:
                    // Integer parameters use the nullable INTN token, with a width equal to the
                    // type size.
                    m_type = TdsType.INTN;
                    m_maxLength = 1;
                    m_length = 1;
                    m_typeName = "tinyint";
                    break;
                   
                case SQLServerDbType.SmallInt:
                    m_type = TdsType.INTN;
                    m_maxLength = 2;
                    m_length = 2;
                    m_typeName = "smallint";
                    break;
                   
                case SQLServerDbType.Int:
                    m_type = TdsType.INTN;
                    m_maxLength = 4;
                    m_length = 4;
                    m_typeName = "int";
                    break;
                   
                case SQLServerDbType.BigInt:
                    m_type = TdsType.INTN;
                    m_maxLength = 8;
                    m_length = 8;
                    m_typeName = "bigint";
                    break;
                   
                // String types
                case SQLServerDbType.Char:
                    // Char uses the parameter Size as the declared length, or 8000 when Size is 0
                    // or negative.
                    m_type = TdsType.BIGCHAR;
                    m_maxLength = par.Size;
                    if (m_maxLength <= 0)
                    {
                        m_maxLength = 8000;
                    }
                    m_typeName = "char(" + m_maxLength + ")";
                    if (m_value != null)
                    {
                        // m_length here is the character count. Strings over 8000 characters
                        // switch to TEXT, which writeValue sends with a 4-byte length.
                        m_length = ((string) m_value).Length;
                        m_encoding = m_session.Encoding;
                        if (m_length > 8000)
                        {
                            m_type = TdsType.TEXT;
                            m_maxLength = Int32.MaxValue;
                            m_typeName = "text";
                        }
                    }
                    break;
                   
                case SQLServerDbType.VarChar:
                    // VarChar always declares varchar(8000), whatever Size is; longer strings
                    // become TEXT as above.
                    m_type = TdsType.BIGVARCHAR;
                    m_typeName = "varchar(8000)";
                    m_maxLength = 8000;
                    if (m_value != null)
                    {
                        m_length = ((string) m_value).Length;
                        m_encoding = m_session.Encoding;
                        if (m_length > 8000)
                        {
                            m_type = TdsType.TEXT;
                            m_maxLength = Int32.MaxValue;
                            m_typeName = "text";
                        }
                    }
                    break;
                   
                case SQLServerDbType.NChar:
                    m_type = TdsType.NCHAR;
                    // Size is in characters and m_maxLength in bytes, so Size is doubled: Size 10
                    // gives 20 and the type name nchar(10). A Size of 0 gives 8000 bytes,
                    // nchar(4000).
                    m_maxLength = par.Size*2;
                    if (m_maxLength <= 0)
                    {
                        m_maxLength = 8000;
                    }
                    m_typeName = "nchar(" + m_maxLength/2 + ")";
                    if (m_value != null)
                    {
                        // The byte length is two per character, so a string over 4000 characters
                        // exceeds 8000 bytes and becomes NTEXT.
                        m_length = ((string) m_value).Length*2;
                        m_encoding = Encoding.Unicode;
                        if (m_length > 8000)
                        {
                            m_type = TdsType.NTEXT;
                            m_maxLength = Int32.MaxValue;
                            m_typeName = "ntext";
                        }
                    }
                    break;
                   
                case SQLServerDbType.NVarChar:
                    // NVarChar always declares nvarchar(4000), which is 8000 bytes.
                    m_type = TdsType.NVARCHAR;
                    m_typeName = "nvarchar(4000)";
                    m_maxLength = 8000;
                    if (m_value != null)
                    {
                        m_length = ((string) m_value).Length*2;
                        m_encoding = Encoding.Unicode;
                        if (m_length > 8000)
                        {
                            m_type = TdsType.NTEXT;
                            m_maxLength = Int32.MaxValue;
                            m_typeName = "ntext";
                        }
                    }
                    break;
                   
                // Binary types
                case SQLServerDbType.Binary:
                    // Binary uses Size in the same way as Char, defaulting to 8000, and switches
                    // to IMAGE above 8000 bytes.
                    m_type = TdsType.BIGBINARY;
                    m_maxLength = par.Size;
                    if (m_maxLength <= 0)
                    {
                        m_maxLength = 8000;
                    }
                    m_typeName = "binary(" + m_maxLength + ")";
                    if (m_value != null)
                    {
                        m_length = ((byte[]) m_value).Length;
                        if (m_length > 8000)
                        {
                            m_type = TdsType.IMAGE;
                            m_maxLength = Int32.MaxValue;
                            m_typeName = "image";
                        }
                    }
                    break;

                case SQLServerDbType.Timestamp:
                case SQLServerDbType.VarBinary:
                    // Timestamp parameters are sent as varbinary(8000); longer arrays become
                    // IMAGE.
                    m_type = TdsType.BIGVARBINARY;
                    m_typeName = "varbinary(8000)";
                    m_maxLength = 8000;
                    if (m_value != null)
                    {
                        m_length = ((byte[]) m_value).Length;
                        if (m_length > 8000)
                        {
                            m_type = TdsType.IMAGE;
                            m_maxLength = Int32.MaxValue;
                            m_typeName = "image";
                        }
                    }
                    break;
                   
                // Floating-point types
                case SQLServerDbType.Real:
                    // Real and Float use FLTN with widths 4 and 8.
                    m_type = TdsType.FLTN;
                    m_maxLength = 4;
                    m_length = 4;
                    m_typeName = "real";
                    break;
                   
                case SQLServerDbType.Float:
                    m_type = TdsType.FLTN;
                    m_maxLength = 8;
                    m_length = 8;
                    m_typeName = "float";
                    break;

                // Numeric types    
                case SQLServerDbType.Decimal:
                case SQLServerDbType.Numeric:
                    // Both decimal kinds are sent as DECIMALN, with the 17-byte width that
                    // writeValue always uses.
                    m_type = TdsType.DECIMALN;
                    m_maxLength = 17;
                    m_length = 17;    

                    m_precision = par.Precision;
                    // A precision outside 1 to 28, such as 0, becomes 28.
                    if (m_precision < 1 || 28 < m_precision)
                    {
                        m_precision = 28;
                    }

                    m_scale = par.Scale;

                    if (m_value != null)
                    {
                        // first we try to determine how many fractional digits we have
                            decimal d = (decimal)m_value;
                            // The scale of a decimal sits in bits 16 to 23 of its flags word, and
                            // the mask keeps the low 7 bits of that byte. Example: 12.345m has
                            // scale 3.
                            int[] bits = decimal.GetBits(d);
                            int fracPartCountInValue = (bits[3] >> 16) & 127;
                            // A Scale of 0 takes the value's scale. A smaller nonzero Scale rounds
                            // the value away from zero and keeps m_scale. A larger Scale is
                            // lowered to the value's scale. Example with 12.345m: Scale 0 gives
                            // scale 3, Scale 2 sends 12.35 with scale 2, and Scale 5 gives scale
                            // 3.
                            if (m_scale == 0)
                            {
                                // scale is not set
                                m_scale = fracPartCountInValue;
                            }
                            else if (fracPartCountInValue > m_scale)
                            {
                                // our scale is bigger than the current scale - need to round the numeric 
                                m_value = decimal.Round(d, m_scale, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                // our scale is smaller, but that's OK because one of the property of the numeric
                                // fixed-point formal is that you could use a type to represent values with
                                // smaller scale as long as the precision can accomodate
                                // update the parameter scale to be in sync with the describe column
                                m_scale = fracPartCountInValue;
                            }
                    }
                    // The type name uses the final precision and scale, e.g. decimal(28,3).
                    m_typeName = "decimal(" + m_precision + "," + m_scale + ")";
                    break;
                   
                // Money types
                case SQLServerDbType.Money:
                    // Money and SmallMoney both use MONEYN; the width 8 or 4 selects the form that
                    // writeValue writes.
                    m_type = TdsType.MONEYN;
                    m_maxLength = 8;
                    m_length = 8;
                    m_typeName = "money";
                    break;

                case SQLServerDbType.SmallMoney:
                    m_type = TdsType.MONEYN;
                    m_maxLength = 4;
                    m_length = 4;
                    m_typeName = "smallmoney";
                    break;
                   
                // Bit types
                case SQLServerDbType.Bit:
                    // Bit uses BITN with a width of 1.
                    m_type = TdsType.BITN;
                    m_maxLength = 1;
                    m_length = 1;
                    m_typeName = "bit";
                    break;
                   
                // DateTime types
                case SQLServerDbType.DateTime:
                case SQLServerDbType.SmallDateTime:
                    // SmallDateTime is sent as a full 8-byte datetime, matching the DATETIMN
                    // branch of writeValue.
                    m_type = TdsType.DATETIMN;
                    m_maxLength = 8;
                    m_length = 8;
                    m_typeName = "datetime";
                    break;

                // Large types
                case SQLServerDbType.Text:
                    // A null Text value is sent as a null varchar(8000).
                    if (m_value == null)
                    {
                        m_type = TdsType.BIGVARCHAR;
                        m_typeName = "varchar(8000)";
                        m_maxLength = 8000;
                        m_length = 0;
                    }
                    else
                    {
                        m_encoding = m_session.Encoding;
                    
                        // figure out the string/text type
                        if (m_value is string)
                        {
                            // Strings of up to 8000 characters go as varchar(8000), and longer
                            // ones as TEXT.
                            string stringVal = (string) m_value;
                            if (stringVal.Length <= 8000)
                            {
                                m_type = TdsType.BIGVARCHAR;
                                m_typeName = "varchar(8000)";
                                m_maxLength = 8000;
                                m_length = stringVal.Length;
                            }
                            else
                            {
                                m_type = TdsType.TEXT;
                                m_typeName = "text";
                                m_maxLength = Int32.MaxValue;
                                m_length = stringVal.Length;
                            }
                        }
                        else if (m_value is TextReader)
                        {
                            // A TextReader's length is unknown until it is read, so it is always
                            // sent as TEXT and writeValue drains it.
                            m_type = TdsType.TEXT;
                            m_typeName = "text";
                            m_maxLength = Int32.MaxValue;
                        }
                    }
                    break;
                   
                case SQLServerDbType.NText:
                    if (m_value == null)
                    {
                        m_type = TdsType.NVARCHAR;
                        m_typeName = "nvarchar(4000)";
                        m_maxLength = 8000;
                        m_length = 0;
                    }
                    else
                    {
                        m_encoding = Encoding.Unicode;
                        if (m_value is string)
                        {
                            string stringVal = (string) m_value;
                            // 4000 characters is the 8000-byte limit at two bytes per character.
                            if (stringVal.Length <= 4000)
                            {
                                m_type = TdsType.NVARCHAR;
                                m_typeName = "nvarchar(4000)";
                                m_maxLength = 8000;
                                m_length = stringVal.Length*2;
                            }
                            else
                            {
                                m_type = TdsType.NTEXT;
                                m_typeName = "ntext";
                                m_maxLength = Int32.MaxValue;
                                m_length = stringVal.Length*2;
                            }
                        }
                        else if (m_value is TextReader)
                        {
                            // TextReader values are always sent as NTEXT.
                            m_type = TdsType.NTEXT;
                            m_typeName = "ntext";
                            m_maxLength = Int32.MaxValue;
                        }
                    }
                    break;
                   
                case SQLServerDbType.Image:
                    if (m_value == null)
                    {
                        m_type = TdsType.BIGVARBINARY;
                        m_typeName = "varbinary(8000)";
                        m_maxLength = 8000;
                        m_length = 0;
                    }
                    else if (m_value is byte[])
                    {
                        // Byte arrays of up to 8000 bytes go as varbinary(8000) and larger ones as
                        // IMAGE.
                        byte[] val = (byte[]) m_value;
                        if (val.Length <= 8000)
                        {
                            m_type = TdsType.BIGVARBINARY;
                            m_typeName = "varbinary(8000)";
                            m_maxLength = 8000;
                            m_length = val.Length;
                        }
                        else
                        {
                            m_type = TdsType.IMAGE;
                            m_typeName = "image";
                            m_maxLength = Int32.MaxValue;
                            m_length = val.Length;
                        }
                    }
                    else if (m_value is Stream)
                    {
                        // A Stream is always sent as IMAGE, because its length is found only when
                        // writeValue reads it.
                        m_type = TdsType.IMAGE;
                        m_typeName = "image";
                        m_maxLength = Int32.MaxValue;
                    }
                    break;
                   
                // Guid types
                case SQLServerDbType.UniqueIdentifier:
                    // GUID declares width 16, and its length is 16, or 0 for null.
                    m_type = TdsType.GUID;
                    m_typeName = "uniqueidentifier";
                    m_maxLength = 16;
                    if (m_value == null)
                    {
                        m_length = 0;
                    }
                    else
                    {
                        m_length = 16;
                    }
                    break;
            }
            // Status byte 1 marks a parameter whose direction is anything other than Input, and 0
            // a plain input.
            m_status = 0;
            if (par.Direction != ParameterDirection.Input)
            {
                m_status = 1;
            }
            
            // For nulls, the TDS length field is 0.
            if (m_value == null)
            {
               // Reset the length for any null whatever the branch above set, so width-prefixed
               // types such as INTN send 0 and no data.
               m_length = 0;
            }
        }

        /// <summary>
        /// Fill in a TDS parameter held in this TDS from a TDS port type.
        /// </summary>
        /// <param name="par"></param>
        internal void tdsToPar(SQLServerParameter par)
        {
            // A returned value goes back to the parameter, with null turned into DBNull.Value.
            if (m_value == null)
            {
                par.Value = DBNull.Value;
            }
            else
            {
                par.Value = m_value;
            }
        }

        /// <summary>
        /// Read a variant value from a buffer.
        /// </summary>
        private void readVariant(SQLServerTDSReader reader)
        {
            int slen;
            // A 4-byte total length of 0 means a NULL variant; m_value stays null, as readValue
            // cleared it before calling.
            slen = reader.readInt32();
            if (slen == 0)
            {
                m_length = 0;
            }
            else
            {
                string stringValue = null;
                byte[] byteValue = null;
                byte[] collation = null;

                // The base type token comes first, then the count of property bytes that follow it
                // before the value.
                byte vtype = reader.readUInt8();
                int cbPropInfo;
                cbPropInfo = reader.readUInt8();
                // The value byte count is the total minus the type byte, the property count byte
                // and the properties. Example: an int variant with total 6 and no properties
                // leaves 4 value bytes.
                m_length = slen - (2 + cbPropInfo); // - sizeof(BYTE) /* Type */ - sizeof(BYTE) /* PropHdr.cbPropInfo */;

                switch (vtype)
                {
                    case TdsType.BIGVARBINARY:
                    case TdsType.BIGBINARY:
                    case TdsType.VARBINARY:
                    case TdsType.BINARY:
                        // Binary base types carry a 2-byte max length property.
                        m_maxLength = reader.readUInt16();
                        break;
                }
                
                switch (vtype)
                {
                    case TdsType.NVARCHAR:
                    case TdsType.NCHAR:
                    case TdsType.BIGVARCHAR:
                    case TdsType.BIGCHAR:
                    case TdsType.VARCHAR:
                    case TdsType.CHAR:
                        // Character base types carry a 5-byte collation, which sets m_encoding,
                        // followed by a 2-byte max length.
                        collation = new byte[5];
                        reader.readBytes(collation, 0, 5);
                        m_encoding = getEncoding(collation);
                        m_maxLength  = reader.readUInt16();
                        break;
                    case TdsType.NUMERICN:
                    case TdsType.DECIMALN:
                        // Numeric base types carry precision and scale; m_scale is used when the
                        // decimal is built.
                        m_precision = reader.readUInt8();
                        m_scale     = reader.readUInt8();
                        break;
                }

                switch (vtype)
                {
                    case TdsType.NVARCHAR:
                    case TdsType.NCHAR:
                        stringValue = reader.readUCS2String(m_length);
                        m_value     = stringValue;
                        break;
                    case TdsType.INT1:
                        m_value     = reader.readUInt8();
                        break;
                    case TdsType.INT2:
                        m_value     = reader.readInt16();
                        break;
                    case TdsType.INT4:
                        m_value     = reader.readInt32();
                        break;
                    case TdsType.INT8:
                        m_value     = reader.readInt64();
                        break;
                    case TdsType.BIGVARCHAR:
                    case TdsType.BIGCHAR:
                    case TdsType.VARCHAR:
                    case TdsType.CHAR:
                        stringValue = reader.readString(m_length, m_encoding);

                        // pad out Characters to the full declared column string length
                        // (variablex character strings are not padded)
                        if (m_type == TdsType.BIGCHAR && stringValue.Length < m_maxLength ) 
                        {                          
                            stringValue += new string(' ', m_maxLength - stringValue.Length);
                        }                        
                        m_value = stringValue;
                        break;
                    case TdsType.BIGVARBINARY:
                    case TdsType.BIGBINARY:
                    case TdsType.VARBINARY:
                    case TdsType.BINARY:
                        byteValue = new byte[(m_type == TdsType.BIGBINARY ? m_maxLength : m_length)];
                        reader.readBytes(byteValue, 0, m_length);
                        m_value = byteValue;
                        break;
                   case TdsType.FLT4:
                        m_value = reader.readFloat();
                        break;
                    case TdsType.FLT8:
                        m_value = reader.readDouble();
                        break;
                    case TdsType.NUMERICN:
                    case TdsType.DECIMALN:
                        // The same decoding as the DECIMALN case of readValue: a sign byte, then
                        // the magnitude in a buffer of at least 12 bytes.
                        int decSign = reader.readUInt8();
                        m_length--;
                        int arraySize = Math.Max(m_length, 12);
                        byteValue = new byte[arraySize];
                        reader.readBytes(byteValue, 0, m_length);
                        int p1 = BitConverter.ToInt32(byteValue, 0);
                        int p2 = BitConverter.ToInt32(byteValue, 4);
                        int p3 = BitConverter.ToInt32(byteValue, 8);
                        m_value = new decimal(p1, p2, p3, (decSign == 0), (byte) m_scale);
                        break;
                    case TdsType.MONEY4:
                        // Scaled by 0.0001 as in readValue.
                        int int32value = reader.readInt32();
                        m_value = int32value * 0.0001m;
                        break;
                    case TdsType.MONEY:
                        byte[] bigMoneyHighWord = new byte[8];         // center around bit 31 of 4th byte
                        // The same high-then-low word order as the money case of readValue.
                        reader.readBytes(bigMoneyHighWord, 4, 4);
                        reader.readBytes(bigMoneyHighWord, 0, 4);
                        // Byte swapping really helps here...
                        long int64value = BitConverter.ToInt64(bigMoneyHighWord, 0);
                        m_value = int64value * 0.0001m;
                        break;
                    case TdsType.BIT:
                        m_value = ((reader.readInt8() == 0)? false: true);
                        break;
                    case TdsType.DATETIM4:
                        DateTime dt_datetime = new DateTime(1900, 1, 1);
                        // smalldatetime: 2-byte days and 2-byte minutes counted from 1900-01-01.
                        int dt_days = reader.readUInt16();
                        int dt_mins = reader.readUInt16();
                        dt_datetime = dt_datetime.AddDays(dt_days);
                        dt_datetime = dt_datetime.AddMinutes(dt_mins);
                        m_value = dt_datetime;
                        break;
                    case TdsType.DATETIME:
                        DateTime dt_datetime2 = new DateTime(1900, 1, 1);
                        int dt_days2 = reader.readInt32();
                        int dt_ticks2 = reader.readInt32();
                        dt_datetime2 = dt_datetime2.AddDays(dt_days2);
                        // datetime: ticks of 1/300 second, so 300 ticks add one second.
                        dt_datetime2 = dt_datetime2.AddMilliseconds(dt_ticks2 * 1000d / 300d); 
                        m_value = dt_datetime2;
                        break;
                    case TdsType.GUID:
                        // The GUID byte count comes from the variant length, and the Guid
                        // constructor requires it to be 16.
                        byteValue = new byte[m_length];
                        reader.readBytes(byteValue, 0, m_length);
                        m_value = new Guid(byteValue);
                        break;
                    default:    
                        m_session.IsDoomed = true;
                        throw SEM.UnhandledDataType(m_type);
                }
            }
        }
        
        #region utility
        
        /// <summary>
        /// Get encoding assocated with a given collation
        /// </summary>
        /// <param name="collation">the array of 5 bytes collation</param>
        /// <returns></returns>
        internal static Encoding getEncoding(byte[] collation)
        {
            // The locale ID is the low 20 bits of the collation: byte 0, byte 1 and the low nibble
            // of byte 2. Example: bytes 0x09, 0x04, 0x00 give 0x409, which maps to 1252.
            int intLCID = ((collation[2] & 0x0f) << 16) | ((collation[1] & 0xff) << 8) | (collation[0] & 0xff);
            // Default used for any LCID that is not in the table.
            int codepage = 1252;

            switch (intLCID) 
            {
                case 0x422:		// LCID 1058 - Ukrainian
                case 0x42F:		// LCID 1071 - Macedonian
                    codepage = 1251;	// 1251: Cyrillic
                    break;

                case 0x403:		// LCID 1027 - Catalan
                case 0x407:		// LCID 1031 - German
                case 0x409:		// LCID 1033 - English (US)
                case 0x40A:		// LCID 1034 - Spanish (traditional sort)
                case 0x40C:		// LCID 1036 - French
                case 0x40F:		// LCID 1039 - Icelandic
                case 0x410:		// LCID 1040 - Italian
                case 0x413:		// LCID 1043 - Dutch
                case 0x414:		// LCID 1044 - Norwegian
                case 0x416:		// LCID 1046 - Portuguese (Brazil)
                case 0x41D:		// LCID 1053 - Swedish
                case 0x809:		// LCID 2057 - English (UK)
                case 0xC0A:		// LCID 3082 - Spanish (modern sort)
                case 0x10407:	// LCID 66567
                case 0x10437:	// LCID 66615
                    codepage = 1252; // 1252 Cp-Latin1
                    break;
                                
                case 0x804:		// LCID 2052 - Chinese (simplified)
                    codepage = 936; // Cp-PRC
                    break;

                case 0x404:		// LCID 1028 - Chinese (traditional)
                case 0x20804:	// LCID 133124
                case 0x30404:	// LCID 197636
                    codepage = 950; // Cp-Big5
                    break;

                case 0x405:		// LCID 1029 - Czech
                case 0x40E:		// LCID 1038 - Hungarian
                case 0x415:		// LCID 1045 - Polish
                case 0x418:		// LCID 1048 - Romanian
                case 0x41A:		// LCID 1050 - Croatian
                case 0x41B:		// LCID 1051 - Slovak
                case 0x424:		// LCID 1060 - Slovenian
                case 0x1040E:	// LCID 66574
                    codepage = 1250; // 1250 Cp-Latin2
                    break;

                case 0x425:		// LCID 1061 - Estonian
                case 0x426:		// LCID 1062 - Latvian
                case 0x427:		// LCID 1063 - Lithuanian
                    codepage = 1257; // 1257 Cp-Baltic
                    break;
                    
                case 0x411:		// LCID 1041 - Japanese
                case 0x10411:	// LCID 66577
                    codepage = 932; // Cp-Kana
                    break;

                case 0x412:		// LCID 1042 - Korean
                case 0x10412:	// LCID 66578
                    codepage = 949; // Cp-Hangul
                    break;

                case 0x41E:		// LCID 1054 - Thai
                    codepage = 874; // Cp-Thai
                    break;

                case 0x42A:		// LCID 1066 - Vietnamese
                    codepage = 1258;
                    break;

                // Any LCID not listed falls back to code page 1252.
                default:
                    break;
            }
                
            // The code page comes from the table above, or is 1252 for an unlisted LCID.
            return Encoding.GetEncoding(codepage);
        }

        internal static void ToTdsDateTime(DateTime dtValue, out int dayTicksOut, out int timeTicksOut)
        {
            // The offset from 1900-01-01 is split into whole days and a remainder within the day.
            TimeSpan ts = dtValue.Subtract(TdsBaseDate);

            // Example: 1900-01-02 00:00:01 gives day 1 and 10,000,000 remaining ticks, which is
            // 1000 ms and so 300 time ticks.
            int dayTicks = ts.Days;
            // 864000000000 is the number of 100 ns ticks in a day.
            long remainingTicks = ts.Ticks - dayTicks * 864000000000L;

            // TimeSpan.Days truncates toward zero, so for times before 1900-01-01 the remainder is
            // negative; stepping back one day makes it positive. Example: 1899-12-31 12:00 gives
            // Days 0 and -12 h, corrected to day -1 and +12 h.
            if (remainingTicks < 0)
            {
                dayTicks--;
                remainingTicks += 864000000000L; // 24 * 3600 * 10000000L;
            }
            // round it off to the nearest TDS tick
            int timeTicks = (int) (((remainingTicks / 10000d) * TdsTicksPerMillisecond) + 0.5);

            // Rounding can reach a full day: 23:59:59.999 is 86,399,999 ms, and times 0.3 plus 0.5
            // that gives 25,920,000, which becomes tick 0 of the next day.
            if (timeTicks > (TdsTicksPerDay - 1))
            {
                timeTicks = 0;
                dayTicks++;
            }

            dayTicksOut = dayTicks;
            timeTicksOut = timeTicks;
        }
     
        /// <summary>
        /// Splits a DateTime into whole days since 1900-01-01 and minutes since midnight, the
        /// smalldatetime form; seconds are dropped.
        /// </summary>
        internal static void ToTdsSmallDateTime(DateTime dtValue, out ushort days, out ushort minutes)
        {
            TimeSpan ts = dtValue.Subtract(TdsBaseDate);
            // ts.Hours and ts.Minutes are components within the day, so minutes stays below 1440.
            // Example: 1900-01-03 01:30:45 gives days 2 and minutes 90.
            days = (ushort) ts.Days;
            minutes = (ushort) (ts.Hours * 60 + ts.Minutes);
        }

        #endregion
    }
}
