namespace JalroNia.SQLServer.Tds {
  using System;
  using System.Text;

  /// <summary>
  /// Decodes one returned parameter value into CurrentValue and converts dates into the server's
  /// day/tick and day/minute forms.
  /// </summary>
  internal class TdsValueReader : TdsConstants{
    internal const string SourceRevision = "$Revision:   1.40.3.0  $";

    private const double ClockTicksPerMillisecond = .3;
    /// <summary>
    /// One day at 300 ticks per second: 86400 * 300 = 25,920,000.
    /// </summary>
    private const int ClockTicksPerDay = 25920000;     // == (24 * 60 * 60 * 300)
    private static readonly DateTime  BaseDate = new DateTime(1900, 1, 1);

    // basic
    internal int ColumnIndex = -1;

    internal int ParameterIndex = -1;

    internal string ServerName;

    // column
    internal string ProcedureName;
    internal string Text;
    internal int Length;
    internal int ParameterOrdinal = -1;
    internal int DataType;
    internal Encoding Encoding = Encoding.Unicode; // character set

    // param
    internal string Label;

    // row
    internal int StreamPosition = -1;

    internal int Precision;
    internal int Scale;
    internal int Flags;

    internal object CurrentValue;
    internal LargeValueBuffer Column;

    internal TdsChunkBuffer  Buffer;
    
    protected readonly SQLServerSession Connection;
    internal TdsValueReader(SQLServerSession session) {
      this.Connection = session;
    }
 

    /// <summary>
    /// A length of -1 marks a null value; the method returns before touching the buffer or
    /// CurrentValue.
    /// </summary>
    private void LoadValue(TdsReader reader) {
      long length = reader.e();
      if (length == -1) {
        // DATA_NULL ... leave null
        return;
      }

      // The 2 MiB chunk buffer is allocated once and reused for each later value on this reader.
      if (this.Buffer == null) {
        this.Buffer = new TdsChunkBuffer(1024*1024*2); 
      } else {
        this.Buffer.d();
      }

      // char and varchar retains the encoding
      if (this.DataType == 231 || this.DataType == 241) {
        // This assignment stays on the reader, so later values read through it also use Unicode.
        this.Encoding = Encoding.Unicode;   // sp_param does not bears the encoding info ... use unicode
      }

      this.Buffer.a(reader, this.DataType, this.Encoding);

      this.CurrentValue = Buffer.b();
    }
 


    

    /// <summary>
    /// A null CurrentValue is exposed to ADO.NET as DBNull.Value rather than null.
    /// </summary>
    internal void FillParameter(SQLServerParameter parameter) {
      if (this.CurrentValue == null) {
        parameter.Value = System.DBNull.Value;
      } else {
        parameter.Value = this.CurrentValue;
      }
    }
 
    /// <summary>
    /// The collation must hold at least 5 bytes. A nonzero byte 4 is taken as a sort id; otherwise
    /// the LCID is built from the low 20 bits of bytes 0 to 2, e.g. bytes 09 04 00 .. 00 give
    /// 0x0409, which maps to code page 1252.
    /// </summary>
    internal static Encoding GetEncoding(byte[] collation) {
      // between r2 and sp3, the byte order of collation is different
      // between r2 and sp3, the byte order of lcid is different

      int codePage;

      if (collation[4] != 0) {
        // (r2) server returned sort id
        codePage = TdsValueReader.GetCodePageFromSortId(collation[4]&0xff);
      } else {
        // (sp3) server returned windows lcid
        int lcid = (((collation[2]&0x0F)<<16)|((collation[1]&0xff)<<8)|(collation[0]&0xff));
        codePage = TdsValueReader.GetCodePageFromLcid(lcid);
      }

      return Encoding.GetEncoding(codePage);
    }
    /// <summary>
    /// Any sort id not listed throws instead of falling back to a default code page.
    /// </summary>
    private static int GetCodePageFromSortId(int sortId) {
      int codePage;

      switch (sortId) {
        // settings related to code page 437
        case 30:
        case 31:
        case 32:
        case 33:
        case 34:
          codePage = 437;
          break;
          
        // settings related to code page 850
        case 40:
        case 41:
        case 42:
        case 43:
        case 44:
        case 49:
        case 55:
        case 56:
        case 57:
        case 58:
        case 59:
        case 60:
        case 61:
          codePage = 850; 
          break;
          
        // settings related to code page 1252
        case 50:
        case 51:
        case 52:
        case 53:
        case 54:
        case 71:
        case 72:
        case 73:
        case 74:
        case 75:
        case 183:
        case 184:
        case 185:
        case 186:
        case 210:
        case 211:
        case 212:
        case 213:
        case 214:
        case 215:
        case 216:
        case 217:
          codePage = 1252;
          break;
          
        // settings related to code page 1250
        case 80:
        case 81:
        case 82:
        case 83:
        case 84:
        case 85:
        case 86:
        case 87:
        case 88:
        case 89:
        case 90:
        case 91:
        case 92:
        case 93:
        case 94:
        case 95:
        case 96:
        case 97:
        case 98:
          codePage = 1250;
          break;
          
        // settings related to code page 1251
        case 104:
        case 105:
        case 106:
        case 107:
        case 108:
          codePage = 1251;
          break;
          
        // settings related to code page 1253
        case 112:
        case 113:
        case 114:
        case 120:
        case 121:
        case 124:
          codePage = 1253;
          break;
          
        // settings related to code page 1254
        case 128:
        case 129:
        case 130:
          codePage = 1254;
          break;
          
        // settings related to code page 1255
        case 136:
        case 137:
        case 138:
          codePage = 1255;
          break;
          
        // settings related to code page 1256
        case 144:
        case 145:
        case 146:
          codePage = 1256;
          break;
          
        // settings related to code page 1257
        case 152:
        case 153:
        case 154:
        case 155:
        case 156:
        case 157:
        case 158:
        case 159:
        case 160:
          codePage = 1257;
          break;
          
        // settings related to code page 932
        case 192:
        case 193:
        case 200:
          codePage = 932;
          break;
          
        // settings related to code page 949
        case 194:
        case 195:
        case 201:
          codePage = 949;
          break;
          
        // settings related to code page 950
        case 196:
        case 197:
        case 202:
          codePage = 950;
          break;
          
        // settings related to code page 936
        case 198:
        case 199:
        case 203:
          codePage = 936;
          break;
          
        // settings related to code page 874
        case 204:
        case 205:
        case 206:
          codePage = 874;
          break;
          
        default:
          throw new System.Exception("Unexpected Sort ID.");
      }

      return codePage;
    }
    /// <summary>
    /// LCIDs above 0xFFFF (e.g. 0x10407) carry a sort variant in bits 16 to 19 and are listed
    /// separately. Unlisted LCIDs throw.
    /// </summary>
    private static int GetCodePageFromLcid(int lcid) {
      int codePage;

      switch (lcid) {
        // settings related to code page 1252
        case 0x0403:
        case 0x0406:
        case 0x0407:
        case 0x0409:
        case 0x040A:
        case 0x040B:
        case 0x040C:
        case 0x040F:
        case 0x0410:
        case 0x0413:
        case 0x0414:
        case 0x0416:
        case 0x041D:
        case 0x0421:
        case 0x042D:
        case 0x0438:
        case 0x0807:
        case 0x0809:
        case 0x080A:
        case 0x080C:
        case 0x0810:
        case 0x0813:
        case 0x0814:
        case 0x0816:
        case 0x0C07:
        case 0x0C09:
        case 0x0C0A:
        case 0x0C0C:
        case 0x1007:
        case 0x1009:
        case 0x100A:
        case 0x100C:
        case 0x1407:
        case 0x1409:
        case 0x140A:
        case 0x140C:
        case 0x1809:
        case 0x180A:
        case 0x1C0A:
        case 0x1E25:
        case 0x2009:
        case 0x200A:
        case 0x2409:
        case 0x240A:
        case 0x280A:
        case 0x2C0A:
        case 0x300A:
        case 0x340A:
        case 0x380A:
        case 0x3C0A:
        case 0x400A:
        case 0x10407:
        case 0x10437:
          codePage = 1252;
          break;

        // settings related to code page 1250
        case 0x0405:
        case 0x040E:
        case 0x0415:
        case 0x0418:
        case 0x041A:
        case 0x041B:
        case 0x041C:
        case 0x0424:
        case 0x1040E:
          codePage = 1250;
          break;
          
        // settings related to code page 1251
        case 0x0402:
        case 0x0419:
        case 0x0422:
        case 0x0423:
        case 0x042F:
        case 0x081A:
        case 0x0C1A:
          codePage = 1251;
          break;
          
        // settings related to code page 1253
        case 0x0408:
          codePage = 1253;
          break;

        // settings related to code page 1254
        case 0x041F:
          codePage = 1254;
          break;
          
        // settings related to code page 1255
        case 0x040D:
          codePage = 1255;
          break;
          
        // settings related to code page 1256
        case 0x0401:
        case 0x0420:
        case 0x0429:
        case 0x0801:
        case 0x0C01:
        case 0x1001:
        case 0x1401:
        case 0x1801:
        case 0x1C01:
        case 0x2001:
        case 0x2401:
        case 0x2801:
        case 0x2C01:
        case 0x3001:
        case 0x3401:
        case 0x3801:
        case 0x3C01:
        case 0x4001:
          codePage = 1256;
          break;
          
        // settings related to code page 1257
        case 0x0425:
        case 0x0426:
        case 0x0427:
        case 0x0827:
          codePage = 1257;
          break;
          
        // settings related to code page 1258
        case 0x042A:
          codePage = 1258;
          break;

        // settings related to code page 874
        case 0x041E:
          codePage = 874;
          break;

        // settings related to code page 932
        case 0x0411:
        case 0x10411:
          codePage = 932;
          break;

        // settings related to code page 936
        case 0x0804:
        case 0x1004:
        case 0x20804:
          codePage = 936;
          break;

        // settings related to code page 949
        case 0x0412:
        case 0x10412:
          codePage = 949;
          break;

        // settings related to code page 950
        case 0x0404:
        case 0x30404:
          codePage = 950;
          break;

        default:
          throw new System.Exception("Unexpected LCID.");
      }

      return codePage;
    }


    /// <summary>Returns the time in terms of 300Hz ticks from the 
    /// time value.</summary>
    /// <param name="dateValue"></param>
    /// <param name="dayTicks"></param>
    /// <param name="timeTicks"></param>
    internal static void ToSqlDateTime(DateTime dateValue, out int dayTicks, out int timeTicks) {
      // Dates before BaseDate give a negative span and are handled by the borrow below.
      TimeSpan span = dateValue.Subtract(TdsValueReader.BaseDate);
      
      // 300Hz ... multiplying 0.3 for calculating milli-second
      int days = span.Days;
      // TimeSpan.Days truncates toward zero, so for negative spans the remainder is negative.
      // Example: 1899-12-31 12:00 gives Days 0 and -12 h; after the borrow it becomes days -1 and
      // +12 h.
      long ticks = span.Ticks - span.Days * TimeSpan.TicksPerDay;
      if (ticks < 0) {
        days--;
        ticks += TimeSpan.TicksPerDay;
      }

      // Converts 100 ns ticks to milliseconds, scales by 0.3, and rounds half up. Example: 12:00
      // is 43,200,000 ms, which becomes 12,960,000 clock ticks.
      int clockTicks = (int)(ticks / 10000.0 * 0.3 + 0.5); 

      // Rounding can reach a full day. Example: 23:59:59.999 gives 25,919,999.7 + 0.5, which is
      // 25,920,000, so the time wraps to 0 and the day is carried.
      if (clockTicks >= 25920000) {
        // 如果超過一天·需要注意到進位問題
        clockTicks = 0;
        days++;
      }
      dayTicks = days;
      timeTicks = clockTicks;
    }
    internal static void ToSmallDateTime(DateTime dateValue, out ushort days, out ushort minutes) {
      // Seconds and fractions are truncated, not rounded, so 10:15:59 stores 615 minutes.
      TimeSpan span = dateValue.Subtract(BaseDate);    
      // The unchecked cast keeps only the low 16 bits, so only dates from BaseDate up to 65535
      // days later keep their true day count.
      days = (ushort)span.Days;    
      minutes = (ushort)(span.Hours * 60 + span.Minutes); 
    }

  }
}
