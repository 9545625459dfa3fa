/*
 * Writes a plain-text trace of provider activity to one file whose writer and settings live in
 * static fields, so every caller in the process shares them. checkTracing settles the trace level
 * once, from the connection or else an environment variable, and opens the file through
 * openTraceFile; the EnableTrace setter can also open it. Callers then bracket work with
 * writeEnter and writeExit, passing the number returned by the first into the second so both
 * records share it, and add detail with the set, get, connection, command and table writers. Each
 * trace writer returns at once when the level is zero or below.
 */
using System;
using System.Threading;
using System.IO;
using System.Data;
using MiviTra.Utility;

namespace MiviTra.Common
{
  /// <summary>
  /// CommonTrace implements trace for the .NET providers.
  /// </summary>
  internal class CommonTrace
  {
    /// <summary>
    /// Revision marker for this file, matching the line DumpFootprints prints for it.
    /// </summary>
    internal const string footprint = "$Revision:   1.36  $";

    /// <summary>
    /// Environment variables consulted when the connection does not set tracing itself: the level,
    /// the file path, and whether to recreate the file on open.
    /// </summary>
    protected const string ENV_ENABLE_TRACE  = "JalroNia_Enable_Trace";
    protected const string ENV_TRACE_FILE    = "JalroNia_Trace_File";
    protected const string ENV_RECREATE_TRACE= "JalroNia_Recreate_Trace";

		/// <summary>
		/// -1 means undecided; once checkTracing stores 0 or more it returns that value for every
		/// later connection, so only the EnableTrace setter changes it afterwards. Level 2 makes
		/// openTraceFile recreate the file.
		/// </summary>
		protected static int m_traceLevel = -1;
    protected static string m_defaultTraceFile = "JalroNiaTrace.txt";
    /// <summary>
    /// Null until a path is chosen; the TraceFile getter then reports the default instead.
    /// </summary>
    protected static string m_traceFile = null;
    /// <summary>
    /// -1 means the environment has not been read yet; 0 appends, above 0 truncates.
    /// </summary>
    protected static int m_recreateTrace = -1;
		/// <summary>
		/// Null until openTraceFile runs; the synchronized wrapper keeps each single Write or
		/// WriteLine call intact across threads.
		/// </summary>
		protected static TextWriter m_writer = null;
		/// <summary>
		/// Shared counter advanced once per writeEnter; its value tags an ENTER record and the
		/// matching EXIT.
		/// </summary>
		protected static int m_correlation = 0;
    protected static int m_threadNumber = 0;

    internal static TextWriter Writer
    {
      get
      {
        return m_writer;
      }
    }

    /// <summary>
    /// A connection level above 0 wins together with its TraceFile; otherwise the environment
    /// variable decides, and a missing or non-positive value gives 0. Example: con.EnableTrace 0
    /// with the variable set to "2" gives level 2. A non-numeric variable makes int.Parse throw
    /// FormatException.
    /// </summary>
    internal static int checkTracing(CommonConnectionImpl con)
    {
      if (m_traceLevel >= 0)
        return m_traceLevel;

      m_traceLevel = con.EnableTrace;
      if (m_traceLevel > 0)
        m_traceFile = con.TraceFile;
      else
      {
        string enable = System.Environment.GetEnvironmentVariable(ENV_ENABLE_TRACE);
        if (enable == null)
          m_traceLevel = 0;
        else
        {
          m_traceLevel = int.Parse(enable);
          if (m_traceLevel<=0)
            m_traceLevel = 0;
        }
      }
      if (m_traceLevel > 0)
      {
        // On failure the level is reset to 0 before rethrowing, so later calls return the cached 0
        // and trace writers stay silent instead of using a null writer.
        try
        {
          openTraceFile();
        }
        catch
        {
          m_traceLevel = 0;
          throw;
        }
      }
      return m_traceLevel;
    }

    /// <summary>
    /// Should be called at the beginning of almost all methods to output debug info.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="obj"></param>
    /// <param name="args"></param>
    internal static int writeEnter(string name, Object obj, params object[] args)
    {
      // Fast path; TraceEnabled below also rejects the undecided -1 and any negative level.
      if (m_traceLevel == 0)
        return 0;

      if (!TraceEnabled())
        return 0;

      // Interlocked gives each call a distinct number outside the lock; 0 is returned when tracing
      // is off.
      int corr = Interlocked.Increment(ref m_correlation);

      // The lock keeps the header and argument lines of one ENTER record together, which the
      // synchronized wrapper alone does not do across several calls.
      lock (m_writer)
      {
      // Record header: correlation padded to eight digits, time to milliseconds, thread tag, "I"
      // with the object's hash code padded to five digits, member name, then ENTER. Example: the
      // 42nd call on the first unnamed thread starts "00000042 " and carries tag T1.
      m_writer.Write(corr.ToString("00000000 "));
      m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));
      string thInfo = Thread.CurrentThread.Name;
      // An unnamed thread is named on its first trace, so later EXIT, SET and GET records, which
      // print Thread.CurrentThread.Name directly, show the same tag. An empty name is kept but
      // shown here as T-.
      if (thInfo == null) Thread.CurrentThread.Name = thInfo = "T" + Interlocked.Increment(ref m_threadNumber);
      else if (thInfo == String.Empty) thInfo = "T-";
      m_writer.Write(thInfo + " ");
      m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));
      m_writer.Write(name+ " ");
      m_writer.WriteLine("ENTER");
      int i;
      // args is params, so a call with no extra arguments writes only the header.
      for (i=0; i<args.Length; i++)
        m_writer.WriteLine("    Arg #{0}: {1}", i+1, formatValue(args[i]));
      // A blank line ends each record; Flush pushes it to the file at once.
      m_writer.WriteLine();
      m_writer.Flush();
      }
      return corr;
    }

    /// <summary>
    /// Should be called at the end of most methods in case of an exit with no exception.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="obj"></param>
    /// <param name="ret"></param>
    /// <param name="args"></param>
    internal static int writeExit(string name, Object obj, object ret, int corr, params object[] args)
    {
      if (m_traceLevel == 0)
        return 0;

      if (!TraceEnabled())
        return 0;

      // corr is the value writeEnter returned, pairing this EXIT with its ENTER; the method always
      // returns 0.
      m_writer.Write(corr.ToString("00000000 "));
      m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));
      m_writer.Write(Thread.CurrentThread.Name + " ");
      m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));
      m_writer.Write(name + " ");
      m_writer.WriteLine("EXIT");
      int i;
      for (i=0; i<args.Length; i++)
        m_writer.WriteLine("    Out #{0}: {1}", i+1, formatValue(args[i]));
      // A null ret writes no Return line, so a method returning null reads the same as one with no
      // return value.
      if (ret != null)
        m_writer.WriteLine("    Return: " + formatValue(ret));
      m_writer.WriteLine();
      m_writer.Flush();
      return 0;
    }

    /// <summary>
    /// Should be called at the beginning of Set-methods to output debug info.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="obj"></param>
    /// <param name="val"></param>
    internal static void writeSet(string name, Object obj, object val)
    {
      if (m_traceLevel == 0)
        return;

      if (!TraceEnabled())
        return;

      // SET and GET records carry eight zeros in place of a correlation number because they are
      // not paired.
      m_writer.Write("00000000 ");
      m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));
      m_writer.Write(Thread.CurrentThread.Name + " ");
      m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));
      m_writer.Write(name + " ");
      m_writer.WriteLine("SET");
      m_writer.WriteLine("    Set: " + formatValue(val));
      m_writer.WriteLine();
      m_writer.Flush();
    }

    /// <summary>
    /// Should be called at the beginning of Get-methods to output debug info.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="obj"></param>
    /// <param name="val"></param>
    internal static void writeGet(string name, Object obj, object val)
    {
      if (m_traceLevel == 0)
        return;

      if (!TraceEnabled())
        return;

      m_writer.Write("00000000 ");
      m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));
      m_writer.Write(Thread.CurrentThread.Name + " ");
      m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));
      m_writer.Write(name + " ");
      m_writer.WriteLine("GET");
      m_writer.WriteLine("    Get: " + formatValue(val));
      m_writer.WriteLine();
      m_writer.Flush();
    }

    internal static void writeConnection(CommonConnectionImpl con)
    {
      if (m_traceLevel == 0)
        return;

      if (!TraceEnabled())
        return;

      // The keyword is found case-insensitively, the text is kept through the keyword, "=*****"
      // replaces the value, and the rest resumes at the next ';'. Example:
      // "Server=h;Password=abc;User=u" becomes "Server=h;Password=*****;User=u"; with no later ';'
      // everything after the keyword is dropped.
      string cs = con.ConnectionString;
      int pwp = cs.ToLower().IndexOf("password");
      if (pwp >= 0)
      {
        string s = cs.Substring(0, pwp+8) + "=*****";
        int sep = cs.IndexOf(";", pwp);
        if (sep > 0)
          cs = s+cs.Substring(sep);
        else
          cs = s;
      }
      // No header is written, so these lines read as detail under the preceding ENTER record.
      m_writer.WriteLine("    ConnectionString:  {0}", cs);
      m_writer.WriteLine("    ConnectionTimeout: {0}", con.ConnectionTimeout);
      m_writer.WriteLine();
      m_writer.Flush();
    }

    internal static void writeCommand(CommonCommandImpl cmd)
    {
      if (m_traceLevel == 0)
        return;

      if (!TraceEnabled())
        return;

      // Per parameter: 1-based position, name, direction, the generic and native types reported by
      // the command, the value's .NET type ("Unknown" for null), and the formatted value.
      m_writer.WriteLine("    CommandText:      {0}", cmd.CommandText);
      m_writer.WriteLine("    CommandType:      {0}", cmd.CommandType);
      m_writer.WriteLine("    CommandTimeout:   {0}", cmd.CommandTimeout);
      IDataParameterCollection pars = cmd.Parameters;
      for (int i=0; i<pars.Count; i++)
      {
        // Each entry is cast to IDbDataParameter; an entry that does not implement it raises
        // InvalidCastException.
        IDbDataParameter d = (IDbDataParameter)pars[i];
		    m_writer.WriteLine("    Par #{0}: {1}, {2}, {3}, {4}, {5}, {6}", i+1, d.ParameterName,
          d.Direction, cmd.getParameterDbType(d), cmd.getParameterNativeDbType(d), getType(d.Value), formatValue(d.Value));
      }
			m_writer.WriteLine();
      m_writer.Flush();
    }

    internal static void writeDataTable(DataTable table)
    {
      if (m_traceLevel == 0)
        return;

      if (!TraceEnabled())
        return;

      if (table == null)
        return;

      // One line of comma-separated column names, then one line per row with each value written
      // through TextWriter.Write(object).
      m_writer.Write("    ");
      bool first = true;
      foreach (DataColumn c in table.Columns)
      {
        if (!first)
          m_writer.Write(", ");

        m_writer.Write(c.ColumnName);
        first = false;
      }
      m_writer.WriteLine("");

      foreach (DataRow r in table.Rows)
      {
        first = true;
        m_writer.Write("    ");
        foreach (DataColumn c in table.Columns)
        {
          if (!first)
            m_writer.Write(", ");
          first = false;
          m_writer.Write(r[c]);
        }
        m_writer.WriteLine("");
      }
			// No Flush here, so the table text may stay buffered until a later record flushes.
			m_writer.WriteLine("");
    }

    private static string getType(object val)
    {
      // Null has no runtime type to report, hence the fixed "Unknown".
      if (val == null)
        return "Unknown";

      return val.GetType().ToString();
    }

    private static string formatValue(object val)
    {
      if (val == null)
        return "null";

      // DBNull is compared by reference against its single instance and shown as <NULL>, distinct
      // from a C# null shown as null.
      if (val == System.DBNull.Value)
        return "<NULL>";

      // Strings are quoted so empty or space-padded values stay visible.
      if (val is System.String)
        return "\"" + val + "\"";

      if (val is System.Byte[])
      {
        byte[] b = (byte[])val;
        // Hex text of every byte, prefixed with 0x.
        return "0x" + MiviTra.Utility.UtilDataConversions.bytesToString(b, b.Length);
      }

      if (val is System.DateTime)
      {
        // Fixed year-month-day and millisecond pattern so timestamps read the same under any
        // culture.
        return ((System.DateTime)val).ToString("yyyy-MM-dd HH:mm:ss.fff");
      }

      return val.ToString();
    }

    protected internal static bool TraceEnabled()
    { 
      // Only a positive level counts as on; the undecided -1 counts as off.
      return m_traceLevel > 0;
    }

    internal static int EnableTrace
    {
      get
      {
        return m_traceLevel;
      }
      set
      {
        // Non-positive values clamp to 0 and leave the writer open but unused. A positive value
        // opens the file only when no writer exists yet, so changing between 1 and 2 later keeps
        // the current file mode.
        m_traceLevel = value;
        if (m_traceLevel <= 0)
          m_traceLevel = 0;
        else
        {
          // open trace file
          if (m_writer != null)
            return;
          openTraceFile();
        }
      }
    }

    internal static string TraceFile
    {
      get
      {
        if (m_traceFile == null)
          return m_defaultTraceFile;
        return m_traceFile;
      }
      set
      {
        // Only stores the path; it takes effect the next time openTraceFile runs.
        m_traceFile = value;
      }
    }

    internal static int RecreateTrace
    {
      get
      {
        return m_recreateTrace;
      }
      set
      {
        // -1 lets openTraceFile read the environment; 0 appends, above 0 recreates.
        m_recreateTrace = value;
      }
    }

    internal static string DefaultTraceFile
    {
      get
      {
        return m_defaultTraceFile;
      }
      set
      {
        // Used by openTraceFile when neither the connection, the setter nor the environment
        // supplies a path.
        m_defaultTraceFile = value;
      }
    }

    private static void openTraceFile()
    {
      string tmp;
      // A path already set through the connection or TraceFile beats the environment variable,
      // which beats the default.
      if (m_traceFile == null)
      {
      
        m_traceFile = m_defaultTraceFile;
        tmp = System.Environment.GetEnvironmentVariable(ENV_TRACE_FILE);
        if (tmp != null)
          m_traceFile = tmp;
      }

      // Level 2 forces recreation regardless of any setting or environment value.
      if (m_traceLevel == 2)
        m_recreateTrace = 1;

      if (m_recreateTrace == -1)
      {
        m_recreateTrace = 0;
        tmp = System.Environment.GetEnvironmentVariable(ENV_RECREATE_TRACE);
        if (tmp != null)
          m_recreateTrace = int.Parse(tmp);
      }

      FileMode mode;
      if (m_recreateTrace > 0)
        mode = FileMode.Create;    // every time we open, create/recreate file
      else
        mode = FileMode.Append;    // always append to an existing file

      // FileShare.ReadWrite lets other handles read or write the file while this stream is open.
      FileStream s = File.Open(m_traceFile, mode, FileAccess.Write, FileShare.ReadWrite);
      m_writer = TextWriter.Synchronized(new StreamWriter(s));
    }

    internal static void Write(string value)
    {
      // Raw text with no record header and no Flush, for callers adding to a record already
      // started.
      if (m_traceLevel <= 0)
        return;

      m_writer.Write(value);
    }

    internal static void WriteLine(string format, params object[] args)
    {
      if (m_traceLevel <= 0)
        return;

      // Composite formatting, so args fill {0}, {1} and so on in format.
      m_writer.WriteLine(format, args);
    }

    internal static void writeCommonError(string msg)
    {
      // Flushes so the error text reaches the file even if the process ends soon after.
      if (TraceEnabled())
      {
        m_writer.WriteLine("    Error Generated by JalroNia Common Layer:");
        m_writer.WriteLine("    Message   = " + msg);
        m_writer.WriteLine();
        m_writer.Flush();
      }
    }

    /// <summary>
    /// Dump version information of the source files to Console.Out.
    /// </summary>
    internal static void DumpFootprints()
    {
		  // Prints a fixed list of source file names with their revision markers to the console,
		  // common-layer files first and SQL parsing files after a blank line, regardless of trace
		  // level or file.
		  Console.WriteLine();
		  Console.WriteLine("CommonCallEscape.cs $Revision:   1.2  $");
		  Console.WriteLine("CommonColumn.cs $Revision:   1.15  $");
		  Console.WriteLine("CommonColumnCollection.cs $Revision:   1.14  $");
		  Console.WriteLine("CommonCommandImpl.cs $Revision:   1.15  $");
		  Console.WriteLine("CommonCommandBuilderImpl.cs $Revision:   1.11  $");
		  Console.WriteLine("CommonConnectionImpl.cs $Revision:   1.40  $");
		  Console.WriteLine("CommonConnectionInfo.cs $Revision:   1.3  $");
		  Console.WriteLine("CommonConnectOptionCollection.cs $Revision:   1.15  $");
		  Console.WriteLine("CommonCounterManagement.cs $Revision:   1.6  $");
		  Console.WriteLine("CommonDataReaderImpl.cs $Revision:   1.16  $");
		  Console.WriteLine("CommonErrorManagement.cs $Revision:   1.17  $");
		  Console.WriteLine("CommonEscape.cs $Revision:   1.3  $");
		  Console.WriteLine("CommonEscapeEscape.cs $Revision:   1.2  $");
		  Console.WriteLine("CommonEscapeParameterList.cs $Revision:   1.2  $");
		  Console.WriteLine("CommonEscapeTranslator.cs $Revision:   1.5  $");
		  Console.WriteLine("CommonFunctionEscape.cs $Revision:   1.5  $");
		  Console.WriteLine("CommonJoinEscape.cs $Revision:   1.2  $");
		  Console.WriteLine("CommonPoolManager.cs $Revision:   1.23  $");
		  Console.WriteLine("CommonSession.cs $Revision:   1.16  $");
		  Console.WriteLine("CommonTimestampEscape.cs $Revision:   1.2  $");
		  Console.WriteLine("CommonTrace.cs $Revision:   1.36  $");
		  Console.WriteLine("CommonTransactionImpl.cs $Revision:   1.6  $");
		  Console.WriteLine();
		  Console.WriteLine("BaseSQL.cs $Revision:   1.18  $");
		  Console.WriteLine("BaseSQLEscapeProcessor.cs $Revision:   1.4  $");
		  Console.WriteLine("BaseSQLFromSpecificationGenerator.cs $Revision:   1.6  $");
		  Console.WriteLine("BaseSQLListManipulator.cs $Revision:   1.9  $");
		  Console.WriteLine("BaseSQLListPartManipulator.cs $Revision:   1.7  $");
		  Console.WriteLine("BaseSQLNodeLocator.cs $Revision:   1.6  $");
		  Console.WriteLine("BaseSQLParameterProcessor.cs $Revision:   1.7  $");
		  Console.WriteLine("BaseSQLParenExpListManipulator.cs $Revision:   1.6  $");
		  Console.WriteLine("BaseSQLParser.cs $Revision:   1.10  $");
		  Console.WriteLine("BaseSQLScanner.cs $Revision:   1.12  $");
		  Console.WriteLine("BaseSQLStringGenerator.cs $Revision:   1.7  $");
		  Console.WriteLine("BaseSQLToken.cs $Revision:   1.7  $");
		  Console.WriteLine("BaseSQLTreeNode.cs $Revision:   1.14  $");
		  Console.WriteLine("BaseSQLTreeNodeSearch.cs $Revision:   1.6  $");
		  Console.WriteLine("BaseSQLTreePostOrderTraverser.cs $Revision:   1.2  $");
		  Console.WriteLine("BaseSQLTreePreOrderTraverser.cs $Revision:   1.8  $");
		  Console.WriteLine("BaseSQLTreeTraversalVisitor.cs $Revision:   1.7  $");
		  Console.WriteLine("BaseSQLTreeTraverser.cs $Revision:   1.12  $");
		  Console.WriteLine("Tokens.cs $Revision:   1.7  $");
    }

  }
}
