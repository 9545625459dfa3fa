using System;
using System.Data;
using System.Text;
using System.Globalization;

namespace JalroNia.Oracle
{
  /// <summary>
  /// Static utility functions for Oracle
  /// </summary>
  internal static class OracleUtility
  {
    /// <summary>
    /// Revision marker string; nothing in this class reads it.
    /// </summary>
    internal const string footprint = "$Revision:   1.21  $";
    internal const int MaxIdentifierLength = 30;

    internal const int LOB_BUFFER_BIND_SIZE = 32766;
    internal const int LOB_LOCATOR_MAX_SIZE = 86;

    internal const int ROWID_MAX_SIZE = 18;

    /// <summary>
    /// Byte widths of the server formats. A date is 7 bytes: century, year, month, day, hour,
    /// minute, second. A timestamp adds 4 bytes of fractional seconds, and the time-zone form adds
    /// 2 bytes for hour and minute offsets.
    /// </summary>
    internal const int DATE_MAX_SIZE  = 7;
    internal const int TIMESTAMP_MAX_SIZE = 11;
    internal const int TIMESTAMP_TZ_MAX_SIZE = 13;
    internal const int TIMESTAMP_TZ_MAX_STRING_SIZE = 50;
    /// <summary>
    /// Divides nanoseconds down to milliseconds. For example, 123456789 / 1000000 gives 123.
    /// </summary>
    private const int FRACTIONAL_SECONDS_SCALING_FACTOR = 1000000;

    internal const int DATABASE_CS_FORM = 1;
    internal const int NATIONAL_CS_FORM = 2;

    // Character set forms of a column or bind, and the national character set (AL16UTF16).
    internal const int CSFORM_IMPLICIT = DATABASE_CS_FORM;
    internal const int CSFORM_NCHAR = NATIONAL_CS_FORM;
    internal const int NCHAR_CHARSET = 2000;

    // The server's type codes as a describe reports them and a define asks for them.
    internal const int NATIVE2_VCS = 1;
    internal const int NATIVE2_NUMBER = 2;
    internal const int NATIVE2_VNU = 6;
    internal const int NATIVE2_LNG = 8;
    internal const int NATIVE2_ROWID = 11;
    internal const int NATIVE2_DATE = 12;
    internal const int NATIVE2_RAW = 23;
    internal const int NATIVE2_LVB = 24;
    internal const int NATIVE2_IBFLOAT = 100;
    internal const int NATIVE2_IBDOUBLE = 101;
    internal const int NATIVE2_XMLTYPE = 109;
    internal const int NATIVE2_CLOB = 112;
    internal const int NATIVE2_BLOB = 113;
    internal const int NATIVE2_BFILEE = 114;
    internal const int NATIVE2_TIMESTAMP = 180;
    internal const int NATIVE2_TIMESTAMPTZ = 181;
    internal const int NATIVE2_TIMESTAMPLTZ = 231;

    private static Calendar s_calandar = CultureInfo.InvariantCulture.Calendar; // calendar to simplify date calculations

    /// <summary>
    /// The first two bytes are century and year-of-century, each stored with an excess of 100. For
    /// example, bytes 120 and 124 give (20*100)+24 = 2024.
    /// </summary>
    private static int GetYear(byte[] oraDate, int offset)
    {
      int year = (oraDate[offset  ] >= 0 ? oraDate[offset  ] : 256 + oraDate[offset  ]); // convert negative numbers to its positive value
      int year_2 = (oraDate[1 + offset] >= 0 ? oraDate[1 + offset] : 256 + oraDate[1 + offset]); // convert negative numbers to its positive value
      int val = ((year - 100) * 100) + (year_2 - 100);

      return val;
    }

    /// <summary>
    /// Convert Oracle date to .NET DateTime
    /// </summary>
    /// <param name="ORADate"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    internal static DateTime ORADate2DotNetDateTime(byte[] ORADate, int offset)
    {
      int year = GetYear(ORADate, offset);
      // Hour, minute and second are stored plus one, so each has 1 subtracted. Out-of-range bytes
      // make the DateTime constructor throw.
      return new DateTime(year, ORADate[2 + offset], ORADate[3 + offset], ORADate[4 + offset] - 1, ORADate[5 + offset] - 1, ORADate[6 + offset] - 1);
    }

    /// <summary>
    /// Convert Oracle Timestamp or Timestamp Local Zone to .NET DateTime
    /// </summary>
    /// <param name="ORADate"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    internal static DateTime ORATimestamp2DotNetDateTime(byte[] ORADate, int offset, int length)
    {
      int year = GetYear(ORADate, offset);
      int fsec = 0;
      // The 4 fraction bytes are read only when the value is longer than a plain date. Otherwise
      // milliseconds stay zero.
      if (length > DATE_MAX_SIZE)
      {
        // A big-endian 32-bit count of nanoseconds built from bytes 7 to 10.
        fsec = 
          ((ORADate[7 + offset] >= 0 ? ORADate[7 + offset] : 256 + ORADate[7 + offset]) << 24) +      // convert negative numbers to its positive value
          ((ORADate[8 + offset] >= 0 ? ORADate[8 + offset] : 256 + ORADate[8 + offset]) << 16) +      // convert negative numbers to its positive value
          ((ORADate[9 + offset] >= 0 ? ORADate[9 + offset] : 256 + ORADate[9 + offset]) << 8) +       // convert negative numbers to its positive value
          (ORADate[10 + offset] >= 0 ? ORADate[10 + offset] : 256 + ORADate[10 + offset]);            // convert negative numbers to its positive value
          if (fsec != 0)
          {
            fsec /= FRACTIONAL_SECONDS_SCALING_FACTOR; // convert from nanoseconds (10^-9) to milliseconds (10^-3)
          }
      }
      // Fractions below a millisecond are dropped by the integer division above.
      return new DateTime(year, ORADate[2 + offset], ORADate[3 + offset], ORADate[4 + offset] - 1, ORADate[5 + offset] - 1, ORADate[6 + offset] - 1, fsec);
    }

    /// <summary>
    /// Convert Oracle Timestamp Local Zone to .NET DateTime
    /// </summary>
    /// <param name="ORADate"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <param name="tzHours"></param>
    /// <param name="tzMinutes"></param>
    /// <returns></returns>
    internal static DateTime ORATimestampLTZToDotNetDateTime(byte[] ORADate, int offset, int length, int tzHours, int tzMinutes)
    {
      // Set when the year was moved back 400 years so that DateTime can hold it during the offset
      // arithmetic.
      bool fadjcent = false;
      int year = GetYear(ORADate, offset);
      int month = ORADate[2 + offset];
      int day = ORADate[3 + offset];
      int hour = ORADate[4 + offset] - 1;
      int minute = ORADate[5 + offset] - 1;
      int second = ORADate[6 + offset] - 1;

      // .NET has a max limit to the DateTime representation of 12/31/9999
      // If we hit this limit then we bump it back 400 years and then up it by 400 after the rest of the computations
      if (year > 9999)
      {
        // A shift of 400 years keeps month, day and leap years the same in the Gregorian calendar,
        // so adding 400 back later restores the calendar date. This only helps if the final date,
        // with 400 added, still fits in DateTime.
        year -= 400;
        fadjcent = true;
      }

      int fsec = 0;
      if (length > DATE_MAX_SIZE)
      {
        fsec = 
          ((ORADate[7 + offset] >= 0 ? ORADate[7 + offset] : 256 + ORADate[7 + offset]) << 24) +      // convert negative numbers to its positive value
          ((ORADate[8 + offset] >= 0 ? ORADate[8 + offset] : 256 + ORADate[8 + offset]) << 16) +      // convert negative numbers to its positive value
          ((ORADate[9 + offset] >= 0 ? ORADate[9 + offset] : 256 + ORADate[9 + offset]) << 8) +       // convert negative numbers to its positive value
          (ORADate[10 + offset] >= 0 ? ORADate[10 + offset] : 256 + ORADate[10 + offset]);            // convert negative numbers to its positive value
          if (fsec != 0)
          {
            fsec /= FRACTIONAL_SECONDS_SCALING_FACTOR; // convert from nanoseconds (10^-9) to milliseconds (10^-3)
          }
      }

      // Note: This uses the created .NET DateTime as a local offset but really it's a universal null offset.
      DateTime date = new DateTime(year, month, day, hour, minute, second, fsec);

      // add the hours
      date = s_calandar.AddHours(date, tzHours);

      // add the minutes
      date = s_calandar.AddMinutes(date, tzMinutes);

      if (fadjcent)
      {
        date = s_calandar.AddYears(date, 400);
      }
      return date;
    }

    /// <summary>
    /// Convert Oracle Timestamp With Time Zone to a string
    /// </summary>
    /// <param name="ORADate"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    internal static String ORATimestampWithTZ2String(byte[] ORADate, int offset, short scale)
    {
      // Same 400-year shift as in ORATimestampLTZToDotNetDateTime, for years past 9999.
      bool fadjcent = false;
      int year = GetYear(ORADate, offset);
      int month = ORADate[2 + offset];
      int day = ORADate[3 + offset];
      int hour = ORADate[4 + offset] - 1;
      int minute = ORADate[5 + offset] - 1;
      int second = ORADate[6 + offset] - 1;

      // .NET has a max limit to the DateTime representation of 12/31/9999
      // If we hit this limit then we bump it back 400 years and then up it by 400 after the rest of the computations
      if (year > 9999)
      {
        year -= 400;
        fadjcent = true;
      }

      // Note: This uses the created .NET DateTime as a local offset but really it's a universal null offset.
      DateTime date = new DateTime(year, month, day, hour, minute, second);

      // These reads assume the buffer holds the full 13-byte time-zone form at this offset. Bytes
      // 7 to 10 are nanoseconds, big-endian.
      int fsec = (ORADate[7 + offset] >= 0 ? ORADate[7 + offset] : 256 + ORADate[7 + offset]) << 24;      // convert negative numbers to its positive value
      fsec += (ORADate[8 + offset] >= 0 ? ORADate[8 + offset] : 256 + ORADate[8 + offset]) << 16;         // convert negative numbers to its positive value
      fsec += (ORADate[9 + offset] >= 0 ? ORADate[9 + offset] : 256 + ORADate[9 + offset]) << 8;          // convert negative numbers to its positive value
      fsec += (ORADate[10 + offset] >= 0 ? ORADate[10 + offset] : 256 + ORADate[10 + offset]);            // convert negative numbers to its positive value

      // scale is the number of fractional digits, from 0 to 9. Any other value throws
      // IndexOutOfRangeException. The division cuts nanoseconds to scale digits; for example,
      // scale 3 turns 123456789 into 123.
      int scalingFactor = scalingFactors[scale];

      if (fsec != 0)
      {
        fsec /= scalingFactor;
      }

      String strFsec = String.Empty;
      // With scale 0 the fraction, including the dot, is left out. Otherwise the value is
      // zero-padded to scale digits, so 5 at scale 3 prints as ".005".
      if (scale > 0)
      {
        //formats as zero filled string that is the width set by the scale 
        String dotNetFormat = ".{0:D" + scale + "}";
        strFsec = String.Format(dotNetFormat, fsec);
      }

      // The hour offset is stored with an excess of 20 and the minute offset with an excess of 60.
      // For example, bytes 25 and 90 mean +5 hours and +30 minutes.
      int tzHour = ORADate[OracleUtility.TIMESTAMP_MAX_SIZE + offset] - 20;
      int tzMinute = ORADate[12 + offset] - 60;

      // add the hours
      date = s_calandar.AddHours(date, tzHour);
      // add the minutes
      date = s_calandar.AddMinutes(date, tzMinute);
      if (fadjcent)
      {
        date = s_calandar.AddYears(date, 400);
      }

      // A zero hour offset gets no sign at all. The minute part is printed without its sign,
      // because of the Math.Abs call in the format arguments.
      String tzSign = String.Empty;
      if (tzHour < 0)
      {
        tzSign = "-";
        tzHour = Math.Abs(tzHour);
      }
      else if (tzHour > 0)
      {
        tzSign = "+";
      }

      // Example output: "2024-03-01 10:15:30.123 +05:30". Date and time come after the offset has
      // been added, and the offset is appended after them.
      String strTmp = String.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}{6} {7}{8:D2}:{9:D2}", 
        date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, strFsec, tzSign, tzHour, Math.Abs(tzMinute));

      return strTmp; 
    }

    /// <summary>
    /// scale selects one of the format strings from 0 to 10 fractional digits. Values outside that
    /// range throw IndexOutOfRangeException.
    /// </summary>
    internal static string DateTimeToString(DateTime dt, int scale)
    {
      string format = s_dateTimeFormatStrings[scale];
      //DateTime.ToString uses invariant culture
      return dt.ToString(format, CultureInfo.InvariantCulture);
    }

    #region Binding methods

    /// <summary>
    /// Bind .NET DateTime structure to an Oracle Date
    ///   oraDate must have a length of at least 7
    /// </summary>
    /// <param name="oraDate">Oracle Date byte buffer</param>
    /// <param name="offset">Offset into buffer to start</param>
    /// <param name="date">The DateTime value to bind</param>
    private static void DateTimeToORADate(byte[] oraDate, int offset, DateTime date)
    {
      // This reverses GetYear and the plus-one fields. For example, 2024 is written as 120 and
      // 124, and hour 0 is written as 1.
      oraDate[offset] = (byte)((date.Year / 100) + 100);
      oraDate[offset + 1] = (byte)(date.Year % 100 + 100);
      oraDate[offset + 2] = (byte)date.Month;
      oraDate[offset + 3] = (byte)date.Day;
      oraDate[offset + 4] = (byte)(date.Hour + 1);
      oraDate[offset + 5] = (byte)(date.Minute + 1);
      oraDate[offset + 6] = (byte)(date.Second + 1);
    }

    /// <summary>
    /// Bind .NET DateTime structure to an Oracle Date
    ///   oraDate must have a length of at least 7
    /// </summary>
    /// <remarks>
    /// Returns the number of bytes written (7).
    /// This method avoid the overhead and fragmenation of a virtual call
    /// </remarks>
    /// <param name="oraDate">Oracle Date byte buffer</param>
    /// <param name="offset">Offset into buffer to start</param>
    /// <param name="date">The DateTime value to bind</param>
    internal static int DotNetDateTime2ORADate(byte[] oraDate, int offset, DateTime date)
    {
      DateTimeToORADate(oraDate, offset, date);
      return DATE_MAX_SIZE;
    }

    /// <summary>
    /// Bind .NET DateTime structure to an Oracle Timestamp
    ///   oraTimestamp must have a length of at least 11
    /// </summary>
    /// <remarks>
    /// Returns the number of bytes filled. (7 or 11)
    /// This method avoid the overhead and fragmenation of a virtual call
    /// </remarks>
    /// <param name="oraTimestamp">Oracle Timestamp byte buffer</param>
    /// <param name="offset">offset into buffer to start</param>
    /// <param name="date">IN: the DateTime value to bind</param>
    internal static int DotNetDateTime2ORATimestamp(byte[] oraTimestamp, int offset, DateTime date)
    {
      int ret;
      // A value with no milliseconds is written as the shorter 7-byte date form, and the returned
      // length tells the caller which form was used.
      if (date.Millisecond == 0)
      {
        ret = DATE_MAX_SIZE;
      }
      else
      {
        ret = TIMESTAMP_MAX_SIZE;
      }

      DateTimeToORADate(oraTimestamp, offset, date);
      if (ret == TIMESTAMP_MAX_SIZE)
      {
        // Milliseconds multiplied by 1000000 give nanoseconds; the largest, 999 ms, is 999000000,
        // which fits in an int. The value is written big-endian into bytes 7 to 10.
        int microSecond = date.Millisecond * FRACTIONAL_SECONDS_SCALING_FACTOR;
        oraTimestamp[offset + 7] = (byte)(microSecond >> 24);
        oraTimestamp[offset + 8] = (byte)((microSecond >> 16) & 0xFF);
        oraTimestamp[offset + 9] = (byte)((microSecond >> 8) & 0xFF);
        oraTimestamp[offset + 10] = (byte)(microSecond & 0xFF);
      }

      return ret;
    }

    // This method converts a byte[8] array to a positive or negative double value
    internal static double ConvertBytesToDouble(byte[] rawDouble, int offset)
    {
      // Wire layout: the byte order is reversed relative to temp. A set top bit on the first byte
      // marks a non-negative value, and that bit is cleared here. Negative values are stored with
      // every bit inverted, so they are inverted back. This mirrors ConvertDoubleToBytes.
      byte[] temp = new byte[8];
      int b = rawDouble[offset];

      if ((b & 0x80) != 0)
      {
        temp[7] = (byte)(b & ~0x80);
        for (int i = 0; i < 7; i++)
        {
          temp[i] = rawDouble[offset + 7 - i];
        }
      }
      else
      {
        for (int i = 0; i < 8; i++)
        {
          temp[i] = (byte)~rawDouble[offset + 7 - i];
        }
      }
      
      return BitConverter.ToDouble(temp, 0);
    }

    // This method converts a byte[4] array to a positive or negative float(System.Single) value
    internal static float ConvertBytesToSingle(byte[] rawSingle, int offset)
    {
      // Same layout as ConvertBytesToDouble, in 4 bytes.
      byte[] temp = new byte[4];
      int b = rawSingle[offset];

      if ((b & 0x80) != 0)
      {
        temp[3] = (byte)(b & ~0x80);
        for (int i = 0; i < 3; i++)
        {
          temp[i] = rawSingle[offset + 3 - i];
        }
      }
      else
      {
        for (int i = 0; i < 4; i++)
        {
          temp[i] = (byte)~rawSingle[offset + 3 - i];
        }
      }
      
      return BitConverter.ToSingle(temp, 0);
    }

    // This method converts a positive or negative double value into a byte[8] array
    internal static int ConvertDoubleToBytes(byte[] rawDouble, int offset, double doubleValue)
    {
      byte[] temp = BitConverter.GetBytes(doubleValue);

      // Non-negative values get the top bit set, and negative values have all bits inverted.
      // Comparing the bytes as unsigned then follows numeric order. -0.0 compares as >= 0, so it
      // is encoded like +0.0 with its sign bit kept. NaN fails the test and takes the inverted
      // branch.
      if (doubleValue >= 0)
      {
        rawDouble[offset] = (byte)(temp[7] | 0x80);
        for (int i = 1; i < 8; i++)
        {
          rawDouble[offset + i] = temp[7 - i];
        }
      }
      else
      {
        for (int i = 0; i < 8; i++)
        {
          rawDouble[offset + i] = (byte)~temp[7 - i];
        }
      }

      return 8;
    }

    // This method converts a positive or negative float(System.Single) value into a byte[4] array
    internal static int ConvertSingleToBytes(byte[] rawSingle, int offset, float singleValue)
    {
      byte[] temp = BitConverter.GetBytes(singleValue);

      // Same encoding as ConvertDoubleToBytes, in 4 bytes.
      if (singleValue >= 0)
      {
        rawSingle[offset] = (byte)(temp[3] | 0x80);
        for (int i = 1; i < 4; i++)
        {
          rawSingle[offset + i] = temp[3 - i];
        }
      }
      else
      {
        for (int i = 0; i < 4; i++)
        {
          rawSingle[offset + i] = (byte)~temp[3 - i];
        }
      }
      return 4;
    }

    /// <summary>
    /// The standard Base64 alphabet, indexed by a 6-bit value.
    /// </summary>
    private static readonly byte[] s_base64CharMap = new byte[] {
      (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F', (byte)'G', (byte)'H', (byte)'I', (byte)'J', (byte)'K',
      (byte)'L', (byte)'M', (byte)'N', (byte)'O', (byte)'P', (byte)'Q', (byte)'R', (byte)'S', (byte)'T', (byte)'U', (byte)'V',
      (byte)'W', (byte)'X', (byte)'Y', (byte)'Z', (byte)'a', (byte)'b', (byte)'c', (byte)'d', (byte)'e', (byte)'f', (byte)'g',
      (byte)'h', (byte)'i', (byte)'j', (byte)'k', (byte)'l', (byte)'m', (byte)'n', (byte)'o', (byte)'p', (byte)'q', (byte)'r',
      (byte)'s', (byte)'t', (byte)'u', (byte)'v', (byte)'w', (byte)'x', (byte)'y', (byte)'z', (byte)'0', (byte)'1', (byte)'2',
      (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'9', (byte)'+', (byte)'/'
    };

    /// <summary>
    /// Writes digits characters, most significant first, 6 bits each, and returns the offset just
    /// past them. Bits above 6*digits are silently dropped.
    /// </summary>
    private static int ConvertUIntegerToBase64Ascii(byte[] data, uint number, int digits, int offset)
    {
      int retOffset = offset + digits;
      for (; digits > 0; digits --)
      {
        data[offset + digits - 1] = s_base64CharMap[number & 0x3F];
        // The mask clears the top bits after the shift. On a uint it has the same effect as the
        // shift alone.
        number = (number >> 6) & 0x3FFFFFF;
      }

      return retOffset;
    }

    /// <summary>
    /// Writes 6+3+6+3 = 18 characters from offset. The return value is that length, not the new
    /// offset.
    /// </summary>
    internal static int ConvertRowidSegmentsToBase64Ascii(uint objectNumber, uint fileNumber, uint blockNumber, uint slotNumber, byte[] data, int offset)
    {
      offset = ConvertUIntegerToBase64Ascii(data, objectNumber, 6, offset);
      offset = ConvertUIntegerToBase64Ascii(data, fileNumber, 3, offset);
      offset = ConvertUIntegerToBase64Ascii(data, blockNumber, 6, offset);
      offset = ConvertUIntegerToBase64Ascii(data, slotNumber, 3, offset);

      return OracleUtility.ROWID_MAX_SIZE;
    }
    #endregion  //Binding methods

    /// <summary>
    /// Returns the string associated with the given string tag.
    /// </summary>
    /// <remarks>
    /// If the string with the tag is not found in either this project's or the
    /// driver base project's resource bundle, stringTag is returned.
    /// </remarks>
    /// <param name="stringTag">Tag to find the corresponding string for.</param>
    /// <returns>The String from the resource bundle, or stringTag if the
    ///          key is not found.</returns>
    internal static string GetLocalizedString(string stringTag)
    {
      // Looks in this project's resources first, then the shared common resources. If neither has
      // the tag, the tag itself is returned.
      string stringValue = OracleStrings.ResourceManager.GetString(stringTag);

      if (stringValue == null)
      {
        stringValue = JalroNia.Common.CommonStrings.ResourceManager.GetString(stringTag);

        if (stringValue == null)
          stringValue = stringTag;    // return the tag
      }

      return stringValue;
    }

    internal static int MaxBytesPerChar(int charSet)
    {
      int retVal = 0;

      // Every number below 800 is treated as single-byte. Numbers from 800 up default to 2 bytes
      // unless listed below.
      if (charSet < 800) // a single byte character set
      {
        retVal = 1;
      }
      else
      {
        switch (charSet)
        {
          case 854:
          case 860:
          case 861:
          case 863:
          case 872:
          case 873:
          case 1863:
            retVal = 4;
            break;
          
          case 830:
          case 835:
          case 837:
          case 842:
          case 853:
          case 864:
          case 870:
          case 871:
          case 996:
          case 998:
          case 9996:
          case 9997:
          case 9998:
          case 9999:
            retVal = 3;
            break;

          default:
            retVal = 2;
            break;
        }
      }

      return retVal;
    }

    internal static int MaxBytesPerChar(Encoding encoding)
    {
      // GetMaxByteCount(0) gives the encoding's worst case for a leftover state with no new
      // characters. It is used here as the width of one character.
      if (encoding.IsSingleByte)
      {
        return 1;
      }
      else
      {
        return encoding.GetMaxByteCount(0);
      }
    }

    internal static int GetMaxByteCount(Encoding encoding, int charCount)
    {
      int maxBytesPerChar = MaxBytesPerChar(encoding);

      // No overflow check: a large charCount times the width can overflow int.
      return charCount * maxBytesPerChar;
    }

    /// <summary>
    /// Unlisted numbers map to "ORA" followed by the number, for example "ORA873" never arises but
    /// 999 gives "ORA999". Several numbers deliberately share a name.
    /// </summary>
    internal static String MapOracleCharsetToIANA(short oracleCharsetNumber)
    {
      String retVal;
      switch (oracleCharsetNumber)
      {
        case 1 : retVal = "US-ASCII"; break;
        case 2 : retVal = "DEC-MCS"; break;
        case 4 : retVal = "CP437"; break;
        case 5 : retVal = "CP037"; break;
        case 6 : retVal = "CP500"; break;
        case 7 : retVal = "CP01140"; break;
        case 8 : retVal = "CP285"; break;
        case 9 : retVal = "CP01146"; break;
        case 10 : retVal = "CP850"; break;
        case 11 : retVal = "DIN_66003"; break;
        case 12 : retVal = "NF_Z_62-010_(1973)"; break;
        case 14 : retVal = "ES"; break;
        case 15 : retVal = "SEN_850200_B"; break;
        case 17 : retVal = "IT"; break;
        case 20 : retVal = "JUS_I.B1.002"; break;
        case 27 : retVal = "CP01148"; break;
        case 28 : retVal = "CP00858"; break;
        case 31 : retVal = "ISO-8859-1"; break;
        case 32 : retVal = "ISO-8859-2"; break;
        case 33 : retVal = "ISO-8859-3"; break;
        case 34 : retVal = "ISO-8859-4"; break;
        case 35 : retVal = "ISO-8859-5"; break;
        case 36 : retVal = "ISO-8859-6"; break;
        case 37 : retVal = "ISO-8859-7"; break;
        case 38 : retVal = "ISO-8859-8-I"; break;
        case 39 : retVal = "ISO-8859-9"; break;
        case 40 : retVal = "ISO-8859-10"; break;
        case 41 : retVal = "TIS-620"; break;
        case 45 : retVal = "WINDOWS-1258"; break;
        case 46 : retVal = "ISO-8859-15"; break;
        case 47 : retVal = "ISO-8859-13"; break;
        case 48 : retVal = "ISO-8859-14"; break;
        case 51 : retVal = "KOI8-U"; break;
        case 70 : retVal = "CP420"; break;
        case 90 : retVal = "CP037"; break;
        case 91 : retVal = "CP500"; break;
        case 92 : retVal = "CP424"; break;
        case 93 : retVal = "CP1026"; break;
        case 94 : retVal = "CP871"; break;
        case 95 : retVal = "CP284"; break;
        case 96 : retVal = "IBM1047"; break;
        case 97 : retVal = "CP01140"; break;
        case 98 : retVal = "CP01145"; break;
        case 99 : retVal = "CP01148"; break;
        case 100 : retVal = "IBM1047"; break;
        case 101 : retVal = "CP00924"; break;
        case 150 : retVal = "CP852"; break;
        case 152 : retVal = "CP866"; break;
        case 154 : retVal = "CP862"; break;
        case 155 : retVal = "CP855"; break;
        case 156 : retVal = "CP857"; break;
        case 160 : retVal = "CP860"; break;
        case 161 : retVal = "CP861"; break;
        case 170 : retVal = "WINDOWS-1250"; break;
        case 171 : retVal = "WINDOWS-1251"; break;
        case 174 : retVal = "WINDOWS-1253"; break;
        case 175 : retVal = "WINDOWS-1255"; break;
        case 177 : retVal = "WINDOWS-1254"; break;
        case 178 : retVal = "WINDOWS-1252"; break;
        case 179 : retVal = "WINDOWS-1257"; break;
        case 180 : retVal = "CP273"; break;
        case 181 : retVal = "CP280"; break;
        case 182 : retVal = "IBM277"; break;
        case 183 : retVal = "CP278"; break;
        case 184 : retVal = "CP870"; break;
        case 186 : retVal = "CP297"; break;
        case 189 : retVal = "CP01141"; break;
        case 190 : retVal = "CP865"; break;
        case 196 : retVal = "KOI8-R"; break;
        case 197 : retVal = "CP775"; break;
        case 198 : retVal = "CP01142"; break;
        case 199 : retVal = "CP01143"; break;
        case 200 : retVal = "CP01144"; break;
        case 203 : retVal = "SEN_850200_C"; break;
        case 204 : retVal = "NS_4551-1"; break;
        case 205 : retVal = "NS_4551-1"; break;
        case 206 : retVal = "IT"; break;
        case 207 : retVal = "DIN_66003"; break;
        case 208 : retVal = "CP01147"; break;
        case 251 : retVal = "DEC-MCS"; break;
        case 261 : retVal = "HP-ROMAN8"; break;
        case 301 : retVal = "CP870"; break;
        case 312 : retVal = "CP1026"; break;
        case 315 : retVal = "CP424"; break;
        case 316 : retVal = "CP870"; break;
        case 320 : retVal = "CP420"; break;
        case 327 : retVal = "CP423"; break;
        case 351 : retVal = "MACINTOSH"; break;
        case 352 : retVal = "MACINTOSH"; break;
        case 385 : retVal = "CP869"; break;
        case 386 : retVal = "CP851"; break;
        case 390 : retVal = "CP863"; break;
        case 560 : retVal = "WINDOWS-1256"; break;
        case 829 : retVal = "EUC-JP"; break;
        case 830 : retVal = "EUC-JP"; break;
        case 831 : retVal = "EUC-JP"; break;
        case 832 : retVal = "SHIFT_JIS"; break;
        case 834 : retVal = "SHIFT_JIS"; break;
        case 837 : retVal = "EUC-JP"; break;
        case 838 : retVal = "SHIFT_JIS"; break;
        case 840 : retVal = "EUC-KR"; break;
        case 846 : retVal = "EUC-KR"; break;
        case 850 : retVal = "GBK"; break;
        case 852 : retVal = "GBK"; break;
        case 854 : retVal = "GB18030"; break;
        case 865 : retVal = "BIG5"; break;
        case 867 : retVal = "BIG5"; break;
        case 868 : retVal = "BIG5-HKSCS"; break;
        case 871 : retVal = "UTF-8"; break;
        case 873 : retVal = "UTF-8"; break;
        case 1000 : retVal = "UTF-16"; break;
        case 2000 : retVal = "UTF-16BE"; break;

        default: retVal = "ORA" + oracleCharsetNumber.ToString(); break;
      }

      return retVal;
    }

    /// <summary>
    /// Indexed by scale: entry s is 10^(9-s), which divides nanoseconds down to s fractional
    /// digits.
    /// </summary>
    static int[] scalingFactors = new int[] {
                                       1000000000,
                                       100000000,
                                       10000000,
                                       1000000,
                                       100000,
                                       10000,
                                       1000,
                                       100,
                                       10,
                                       1
                                     };

    /// <summary>
    /// Indexed by scale: entry s has s fractional-second digits, from 0 up to 10.
    /// </summary>
    internal static String[] s_dateTimeFormatStrings = {"yyyy-MM-dd HH:mm:ss",
                                                        "yyyy-MM-dd HH:mm:ss.f",
                                                        "yyyy-MM-dd HH:mm:ss.ff",
                                                        "yyyy-MM-dd HH:mm:ss.fff",
                                                        "yyyy-MM-dd HH:mm:ss.ffff",
                                                        "yyyy-MM-dd HH:mm:ss.fffff",
                                                        "yyyy-MM-dd HH:mm:ss.ffffff",
                                                        "yyyy-MM-dd HH:mm:ss.fffffff",
                                                        "yyyy-MM-dd HH:mm:ss.fffffff'0'",
                                                        "yyyy-MM-dd HH:mm:ss.fffffff'00'",
                                                        "yyyy-MM-dd HH:mm:ss.fffffff'000'"
    };
  }
}
