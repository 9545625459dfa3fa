namespace MiviTra.Common
{
    using System;
    using System.IO;
    using System.Text;
    using System.Data;
    using System.Data.Common;
    using System.Threading;
    using System.Net.Security;
    using System.Diagnostics;
    using System.Collections;
    using System.Security.Cryptography.X509Certificates;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Controls the trace of the provider.
    /// 
    /// This class is thread-safe.  Tracing may be enabled or disabled at any time.  While tracing is enabled,
    /// the trace output is flushed after every traced call.  Each trace output line is prefixed with a
    /// correlation number, the time, the name of the thread doing the work, and the hash code of the object
    /// on which the method was called.  Each call is given a unique number so its enter arguments can be
    /// matched with its corresponding exit arguments.
    /// 
    /// Trace output:
    /// 00000001 13:48:39.922 T1 I33554748 DbCommand.ExecuteReader ENTER
    ///     Arg #1: "SELECT * FROM foo"
    /// 
    /// 00000001 13:48:39.931 T1 I33554748 DbCommand.ExecuteReader EXIT
    ///     Return: ...
    /// 
    /// Field gets and sets are traced with the number 00000000.
    /// 
    /// The trace file can be given per connection in the connection options; otherwise the
    /// environment variables are used.
    /// </summary>
    internal class CommonTrace
    {
        /// <summary>
        /// {0}=SourceSafe Footprint,
        /// </summary>
        internal const string footprint = "$Revision:   1.53  $";
        internal const string TraceSuppressionSlotName = "JalroNiaSuppressTrace";

        /// <summary>
        /// Environment variable to enable tracing.
        /// 0 disables tracing.  Anything else enables tracing.
        /// </summary>
        protected const string ENV_ENABLE_TRACE = "JalroNia_Enable_Trace";

        /// <summary>
        /// Environment variable for the trace file name.
        /// </summary>
        protected const string ENV_TRACE_FILE = "JalroNia_Trace_File";

        /// <summary>
        /// Environment variable for the recreate trace.
        /// If 1, then it will create new file even if exists.
        /// If 0, then it will append. File will be created if it doesn't already exist.
        /// It will always be 1, if trace level is 2.
        /// </summary>
        protected const string ENV_RECREATE_TRACE = "JalroNia_Recreate_Trace";

        // Environment variable for the XA trace file name.
        protected const string ENV_XA_TRACE_FILE = "JalroNia_XA_Trace_File";

        /// <summary>
        /// Environment variable to enable tracing of reentrant calls made during callbacks for certificate validation.
        /// 0 disables reentrant tracing.  Anything else enables reentrant tracing.
        /// </summary>
        protected const string ENV_TRACE_REENTRANT = "JalroNia_Trace_Reentrant";
        
        /// <summary>
        /// 0 is no tracing.  1 is tracing enabled.  2 is tracing enabled with the trace file recreated.  -1 uses the environment variable.
        /// </summary>
        internal static int EnableTrace = -1;

        /// <summary>
        /// Default TraceFile name.  Replaced when static variable fTraceFile is set.
        /// </summary>
        static protected string m_defaultTraceFile = "JalroNiaTrace.txt";
        
        /*
         * DEFAULT TRACE FILE NAMES
         */

        // XA Trace default filename 
        static protected string m_defaultXATraceFile = "c:\\temp\\JalroNiaXATrace.txt";

        // TraceFile name.  Replaces the default when a new file is opened.  If environment variable
        // is supplied this is not used.
        static protected string m_traceFile = null;

        // Flag: 1 = recreate the trace file, 0 = do not recreate
        // No flag means environment variable is to be used.
        static protected int m_recreateTrace = -1;

        /// <summary>
        /// Where the trace is written...
        /// </summary>
        static protected TextWriter m_writer = null;

        /// <summary>
        /// Whenever a method call is made, this value is incremented 
        /// and the unique trace call include this number so that the enter/exit
        /// traces can be matched.
        /// </summary>
        static protected int m_correlation = 0;

        /// <summary>
        /// Threads are given names of "T1", "T2", "T3", etc. when the current thread has no name.
        /// </summary>
        static protected int m_threadNumber = 0;

        /// <summary>
        /// Whether to trace reentrant calls made during callbacks for certificate validation.
        /// </summary>
        static protected bool s_traceReentrant = false;

        internal static object TraceLock = new object();

        /// <summary>
        /// getter for the TextWriter
        /// </summary>
        internal static TextWriter Writer { get { return m_writer; } }

        /// <summary>
        /// Check whether tracing is enabled already.
        /// If enabled, opens trace and sets the flag to enabled.
        /// </summary>
        internal static int checkTracing(CommonConnectionOptions options)
        {
            // Fast path without the lock: 0, or a positive value once the writer is open, means the
            // setting is already resolved, so the options and environment are read only once per process.
            if (EnableTrace == 0 || (EnableTrace > 0 && m_writer != null)) return EnableTrace;

            lock (TraceLock)
            {
                // Checked again under the lock because another thread may have resolved the
                // setting between the unlocked test and taking the lock.
                if (EnableTrace < 0)
                {
                    try
                    {
                        string val;
                        // If tracing is enabled in the connection options,
                        // use the trace file given there.
                        EnableTrace = options != null ? options.EnableTrace : 0;
                        // Options win over the environment only when they enable tracing; a zero
                        // from the options still lets the environment variable turn tracing on.
                        if (EnableTrace > 0)
                        {
                            // The options trace file may be null, in which case openTraceFile
                            // falls back to the environment variable or the default name.
                            m_traceFile = options.TraceFile;
                        }
                        else
                        {
                            val = Environment.GetEnvironmentVariable(ENV_ENABLE_TRACE);
                            // An unset variable leaves tracing off; a non-numeric value makes
                            // int.Parse throw, and the catch below also leaves tracing off.
                            if (val == null)
                                EnableTrace = 0;
                            else
                            {
                                // Enable the trace only if the parsing is successful.
                                EnableTrace = int.Parse(val);

                                // Negative values are clamped to 0 so that -1 never survives as
                                // "unresolved" after this method has run.
                                if (EnableTrace <= 0) EnableTrace = 0;

                                // If tracing reentrant calls is enabled, set the static flag
                                val = Environment.GetEnvironmentVariable(ENV_TRACE_REENTRANT);
                                if (val != null)
                                {
                                    // A malformed reentrant value throws into the catch, which
                                    // turns all tracing off, not just reentrant tracing.
                                    int reentrant = int.Parse(val);
                                    if (reentrant != 0)
                                        s_traceReentrant = true;
                                }
                            }
                        }
                        // The file is opened inside the try so that a failure to open it, such as
                        // a bad path or a locked file, disables tracing instead of reaching the
                        // caller.
                        if (EnableTrace > 0)
                            openTraceFile();
                    }
                    catch (Exception)
                    {
                        // Any failure leaves EnableTrace at 0, never -1, so later calls do not
                        // retry the environment or the file.
                        EnableTrace = 0; // No trace
                    }
                }
            }
            return EnableTrace;
        }

        /// <summary>
        /// Function to check whether XA Tracing is enabled. 
        /// This only checks the environment variable for enabling the trace.
        /// 
        /// If tracing is enabled, then we will set XATrace file name and open
        /// it for write.
        /// </summary>
        /// <returns>EnableTrace</returns>
        internal static int checkXATracing()
        {
            // This shares EnableTrace with checkTracing; whichever runs first decides the level
            // and the file for the whole process.
            if (EnableTrace >= 0) return EnableTrace;

            lock (TraceLock)
            {
                if (EnableTrace < 0)
                {
                    try
                    {
                        string val;
                        string filename;

                        val = Environment.GetEnvironmentVariable(ENV_ENABLE_TRACE);
                        if (val == null)
                            EnableTrace = 0;
                        else
                        {
                            // Enable the trace only if the parsing is successful.
                            EnableTrace = int.Parse(val);
                            // Negative values are clamped to 0 so the setting is marked as
                            // resolved and off.
                            if (EnableTrace <= 0) EnableTrace = 0;
                        }
                        // Set the XATrace file name only if tracing is enabled.
                        if (EnableTrace > 0)
                        {
                            // The XA file ignores the recreate setting and is always appended to.
                            filename = Environment.GetEnvironmentVariable(ENV_XA_TRACE_FILE);
                            if (filename == null)
                                filename = m_defaultXATraceFile;
                            openTraceFile(filename, false);
                        }
                    }
                    catch (Exception)
                    {
                        EnableTrace = 0; // No trace
                    }
                }
            }
            return EnableTrace;
        }

        /// <summary>
        /// Suppress tracing for calls made by the current thread.  This method
        /// is used during callbacks for certificate validation that result in
        /// reentrant calls.
        /// </summary>
        internal static void SuppressTracingForCurrentThread()
        {
            if (!s_traceReentrant)
            {
                // When reentrant tracing is requested, suppression is never set, so reentrant
                // calls are traced as well.
                Thread.SetData(Thread.GetNamedDataSlot(TraceSuppressionSlotName), true);
            }
        }

        /// <summary>
        /// Reactivate tracing for calls made by the current thread.  This method
        /// is used during callbacks for certificate validation that result in
        /// reentrant calls.
        /// </summary>
        internal static void ActivateTracingForCurrentThread()
        {
            if (!s_traceReentrant)
            {
                // When reentrant tracing is requested, this is skipped, matching
                // SuppressTracingForCurrentThread, so the slot is never written.
                Thread.SetData(Thread.GetNamedDataSlot(TraceSuppressionSlotName), false);
            }
        }

        /// <summary>
        /// Returns true if tracing has been suppressed for the current thread,
        /// and false otherwise.
        /// </summary>
        internal static bool IsTracingSuppressed
        {
            get
            {
                LocalDataStoreSlot slot = Thread.GetNamedDataSlot(TraceSuppressionSlotName);
                // A slot that was never set returns null data, which counts as not suppressed.
                if (slot != null)
                {
                    object o = Thread.GetData(slot);
                    if (o != null && o is bool)
                        return (bool)o;
                }
                return false;
            }
        }

        /// <summary>
        /// Call to trace method enter.
        /// </summary>
        /// <param name="name">Class.Method</param>
        /// <param name="obj">The Object on which this method was called on</param>
        /// <param name="args">The array of arguments passed. An Array is desirable to accomodate any number.</param>
        /// <returns>0 if tracing is disabled, otherwise the correlation number used.</returns>
        internal static int writeEnter(string name, object obj, params object[] args)
        {
            // Only 0 exits early here. Callers must have run checkTracing first: with -1 this goes
            // on with m_writer still null.
            if (EnableTrace == 0) return 0; // Fastest exit if disabled...

            // The number is taken even when this thread is suppressed, so correlation numbers can
            // skip values in the file.
            int correlation = Interlocked.Increment(ref m_correlation);

            if (!IsTracingSuppressed)
            {
                string thrName;
                int i;

                lock (TraceLock)
                {
                    m_writer.Write(correlation.ToString("00000000 "));
                    m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));

                    // Name the thread "T123" if it doesn't already have a name...
                    thrName = Thread.CurrentThread.Name;
                    // An unnamed thread is given a permanent name the first time it is traced.
                    // Exit, get and set lines rely on that name already being there.
                    if (thrName == null)
                        Thread.CurrentThread.Name = thrName = "T" + Interlocked.Increment(ref m_threadNumber);
                    else if (thrName == String.Empty)
                        thrName = "T-";
                    // An empty name cannot be replaced because a thread name can be set only once,
                    // so it is shown as "T-".
                    m_writer.Write(thrName + " ");

                    // Name the object...
                    m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

                    // What method is being called...
                    m_writer.Write(name + " ");
                    m_writer.WriteLine("ENTER");
                    // args must not be null: a call passing a null array, rather than no
                    // arguments, would throw here.
                    for (i = 0; i < args.Length; i++)
                    {
                        m_writer.WriteLine("    Arg #{0}: {1}", i + 1, formatValue(args[i]));
                    }
                    m_writer.WriteLine();
                    // Every record is flushed so the file stays complete if the process ends
                    // suddenly.
                    m_writer.Flush();
                }
            }
            // The caller passes this value to writeExit so the ENTER and EXIT records carry the
            // same number.
            return correlation;
        }

        /// <summary>
        /// Call to trace method return.
        /// </summary>
        /// <param name="name">Class.Method</param>
        /// <param name="obj">The Object on which this method was called on</param>
        /// <param name="ret">The return value, if any</param>
        /// <param name="corr">The returned correlation number that was traced with the ENTER call....</param>
        /// <param name="args">The array of arguments passed. An Array is desirable to accomodate any number.</param>
        /// <returns>Always returns 0 as a convenience to combine these calls into return statements</returns>
        internal static int writeExit(string name, object obj, object ret, int corr, params object[] args)
        {
            // The correlation number is not incremented on exit; it reuses the number from the
            // matching enter call.
            if (EnableTrace == 0) return 0; // Fastest exit if disabled...

            if (!IsTracingSuppressed)
            {
                int i;

                lock (TraceLock)
                {
                    // Writes the caller-supplied number, which is 0 when tracing was off at enter
                    // time.
                    m_writer.Write(corr.ToString("00000000 "));
                    m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));

                    // This thread name should already exist...
                    m_writer.Write(Thread.CurrentThread.Name + " ");

                    // Name the object...
                    m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

                    // What method is being called...
                    m_writer.Write(name + " ");
                    m_writer.WriteLine("EXIT");
                    // Unlike writeEnter, a null args array is accepted here.
                    if (args != null)
                    {
                        for (i = 0; i < args.Length; i++)
                        {
                            m_writer.WriteLine("    Out #{0}: {1}", i + 1, formatValue(args[i]));
                        }
                    }
                    // A null return value is left out, so void methods and methods that return
                    // null look the same in the trace.
                    if (ret != null)
                        m_writer.WriteLine("    Return: " + formatValue(ret));
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
            return 0;
        }

        // enter/exit for XA calls - no return though, and thread ids won't match
        /// <summary>
        /// Trace enter for the XA calls
        /// </summary>
        /// <param name="name">The name of the XA call</param>
        /// <param name="args">The arguments that need to be traced</param>
        /// <returns>0 is tracing is disabled, otherwise the correlation number used</returns>
        internal static int writeXAEnter(string name, params object[] args)
        {
            // There is no per-thread suppression check for XA calls; these records are written
            // even on suppressed threads.
            if (EnableTrace == 0) return 0; //Fastest exit if disabled

            int correlation = Interlocked.Increment(ref m_correlation);
            string thrName;
            int i;

            lock (TraceLock)
            {
                m_writer.Write(correlation.ToString("00000000 "));
                m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));

                // Name the thread "T123" if it doesn't already have the name
                thrName = Thread.CurrentThread.Name;
                if (thrName == null)
                    Thread.CurrentThread.Name = thrName = "T" + Interlocked.Increment(ref m_threadNumber);
                else if (thrName == String.Empty)
                    thrName = "T-";
                m_writer.Write(thrName + " ");

                // what method is being called...
                m_writer.Write(name + " ");
                m_writer.WriteLine("ENTER");
                // args must not be null here.
                for (i = 0; i < args.Length; i++)
                {
                    m_writer.WriteLine("    Arg #{0}: {1}", i + 1, formatValue(args[i]));
                }
                m_writer.WriteLine();
                m_writer.Flush();
            }

            return correlation;
        }

        /// <summary>
        /// Traces return of the XA calls
        /// </summary>
        /// <param name="name">The name of the XA call</param>
        /// <param name="ret">Return value, if any</param>
        /// <param name="corr">The correlation that was used in the matching ENTER call</param>
        /// <param name="args">The arguments that need to be traced</param>
        /// <returns>Always return 0</returns>
        internal static int writeXAExit(string name, int ret, int corr, params object[] args)
        {
            if (EnableTrace == 0) return 0; // Fastest exit if disabled...

            int i;

            lock (TraceLock)
            {
                m_writer.Write(corr.ToString("00000000 "));
                m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));

                // This thread name should already exist...
                m_writer.Write(Thread.CurrentThread.Name + " ");

                // what method is being called...
                m_writer.Write(name + " ");
                m_writer.WriteLine("EXIT");
                // args must not be null here either, unlike writeExit.
                for (i = 0; i < args.Length; i++)
                {
                    m_writer.WriteLine("    Out #{0}: {1}", i + 1, formatValue(args[i]));
                }
                // The int return value is always written, including 0.
                m_writer.WriteLine("    Return: " + formatValue(ret));
                m_writer.WriteLine();
                m_writer.Flush();
            }
            return 0;
        }

        /// <summary>
        /// Call to trace object field setting.
        /// </summary>
        /// <param name="name">Class.Method</param>
        /// <param name="obj">The Object on which this method was called on</param>
        /// <param name="val">The value of the set.</param>
        /// <remark>The correlation number on field gets and sets is always 00000000</remark>
        internal static void writeSet(string name, object obj, object val)
        {
            // Field sets take no correlation number, so they cannot be matched to a call.
            if (EnableTrace == 0) return; // Fastest exit if disabled...

            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    // Always 00000000 - these have no unique ID.
                    m_writer.Write("00000000 ");
                    m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));

                    // This thread name should already exist...                    
                    m_writer.Write(Thread.CurrentThread.Name + " ");

                    // Name the object...
                    m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

                    // What method is being called...
                    m_writer.Write(name + " ");
                    m_writer.WriteLine("SET");
                    m_writer.WriteLine("    Set: " + formatValue(val));
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Call to trace object field get.
        /// </summary>
        /// <param name="name">Class.Method</param>
        /// <param name="obj">The Object on which this method was called on</param>
        /// <param name="val">The value of the get.</param>
        /// <remark>The correlation number on field gets and sets is always 00000000</remark>
        internal static void writeGet(string name, object obj, object val)
        {
            if (EnableTrace == 0) return; // Fastest exit if disabled...
            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    // Always 00000000 - these have no unique ID.
                    m_writer.Write("00000000 ");
                    m_writer.Write(DateTime.Now.ToString("HH:mm:ss.fff "));

                    // This thread name should already exist...                    
                    m_writer.Write(Thread.CurrentThread.Name + " ");

                    // Name the object...
                    m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

                    // What method is being called...
                    m_writer.Write(name + " ");
                    m_writer.WriteLine("GET");
                    m_writer.WriteLine("    Get: " + formatValue(val));
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Write Connection.
        /// </summary>
        /// <param name="con">Reference to Connection Object</param>
        internal static void writeConnection(DbConnection con)
        {
            if (EnableTrace == 0) return; // Fastest exit if disabled...        

            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    // Find password...
                    string s = con.ConnectionString;
                    // The search ignores case, but only the first "password" is masked. Any later
                    // text, even another password key, is kept as it was.
                    int passwordPos = s.ToLower().IndexOf("password");
                    if (passwordPos >= 0)
                    {
                        // Keeps the key up to the 8 letters of "password", then writes a fixed
                        // mask. Example: "User=a;Password=x;Db=b" becomes
                        // "User=a;Password=*****;Db=b".
                        string prefix = s.Substring(0, passwordPos + 8) + "=*****";
                        int separatorPos = s.IndexOf(";", passwordPos);
                        // With no ";" after the key, the password runs to the end of the string,
                        // so everything after the key is dropped.
                        if (separatorPos > 0)
                            s = prefix + s.Substring(separatorPos);
                        else
                            s = prefix;
                    }
                    m_writer.WriteLine("    ConnectionString:  {0}", s);
                    m_writer.WriteLine("    ConnectionTimeout: {0}", con.ConnectionTimeout);
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Write Command
        /// </summary>
        /// <param name="cmd">Reference to Command Object</param>
        internal static void writeCommand(DbCommand cmd)
        {
            if (EnableTrace == 0) return;// Fastest exit if disabled...        

            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    m_writer.WriteLine("    CommandText:      {0}", cmd.CommandText);
                    m_writer.WriteLine("    CommandType:      {0}", cmd.CommandType);
                    m_writer.WriteLine("    CommandTimeout:   {0}", cmd.CommandTimeout);
                    m_writer.WriteLine("    UpdatedRowSource: {0}", cmd.UpdatedRowSource);
                    WriteParameters(cmd.Parameters);
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Check and Write Parameters
        /// </summary>
        /// <param name="parameters">Reference to Parameters Object</param>
        private static void WriteParameters(DbParameterCollection parameters)
        {
            for (int j = 0; j < parameters.Count; j++)
            {
                // Each parameter line shows the name, direction, DbType, size, runtime type of the
                // value, and the formatted value.
                DbParameter par = parameters[j];
                string val;
                val = formatValue(par.Value);
                m_writer.WriteLine("    Par #{0}: {1}, {2}, {3}, {4}, {5}, {6}", j + 1, par.ParameterName, par.Direction, par.DbType, par.Size, getType(par.Value), val);
            }
        }

        /// <summary>
        /// Check and Write batch command
        /// </summary>
        /// <param name="commandText">Command</param>
        /// <param name="parameters">Reference to Parameters Object</param>
        internal static void WriteBatchCommand(string commandText, DbParameterCollection parameters)
        {
            // This writes no header line; it is meant to follow another record for the same call.
            if (EnableTrace == 0) return; // Fastest exit if disabled...

            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    m_writer.WriteLine("    BatchCommandText: {0}", commandText);
                    WriteParameters(parameters);
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Check and Write data reader
        /// </summary>
        /// <param name="reader">DbDataReader object</param>
        internal static void WriteReader(DbDataReader reader)
        {
            if (EnableTrace == 0) return; // Fastest exit if disabled...

            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    // A null reader still writes the blank separator line.
                    if (reader != null)
                    {
                        m_writer.WriteLine("    RecordsAffected:      {0}", reader.RecordsAffected);
                    }
                    m_writer.WriteLine();
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Check and write data table.
        /// </summary>
        /// <param name="table">DataTable object.</param>
        internal static void writeDataTable(DataTable table)
        {
            if (EnableTrace == 0) return; // Fastest exit if disabled...

            if (!IsTracingSuppressed)
            {
                lock (TraceLock)
                {
                    // Returning inside the lock still releases it; a null table writes nothing at
                    // all, not even the separator.
                    if (table == null) return;
                    m_writer.Write("    ");
                    bool firstColumn = true;
                    foreach (DataColumn column in table.Columns)
                    {
                        if (!firstColumn) m_writer.Write(", ");
                        m_writer.Write(column.ColumnName);
                        firstColumn = false;
                    }
                    m_writer.WriteLine("");

                    foreach (DataRow row in table.Rows)
                    {
                        firstColumn = true;
                        m_writer.Write("    ");
                        foreach (DataColumn column in table.Columns)
                        {
                            if (!firstColumn) m_writer.Write(", ");
                            firstColumn = false;
                            // Cell values are written with their own ToString, not formatValue, so
                            // strings are not quoted and DBNull shows as empty.
                            m_writer.Write(row[column]);
                        }
                        m_writer.WriteLine("");
                    }
                    m_writer.WriteLine("");
                    m_writer.Flush();
                }
            }
        }

        /// <summary>
        /// Returns String for trace.
        /// </summary>
        /// <param name="val">Object</param>
        /// <returns>String representing type of object</returns>
        private static string getType(object val)
        {
            // A null value, as opposed to DBNull, is reported with the type name "Unknown".
            if (val == null) return "Unknown";
            return val.GetType().ToString();
        }

        /// <summary>
        /// Helper method to format values for tracing.
        /// </summary>
        /// <param name="val">Object</param>
        /// <returns>String representing object's tracable string</returns>
        private static String formatValue(object val)
        {
            // A null reference shows as "null" and a database null as "<NULL>", so the two can be
            // told apart in the trace.
            if (val == null) return "null";
            if (val == System.DBNull.Value) return "<NULL>";

            if (val is string)
                return "\"" + val + "\"";

            if (val is byte[])
            {
                byte[] b = (byte[])val;
                // The whole array is written, however long it is.
                return "0x" + CommonUtility.BytesToString(b, b.Length);
            }

            if (val is DateTime)
            {
                DateTime dt = (DateTime)val;
                // Always uses a fixed, culture-independent layout with milliseconds so that
                // timestamps compare easily.
                return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }

            if (val is string[])
            {
                StringBuilder sb = new StringBuilder();
                string[] strings = val as string[];
                bool firstEntry = true;
                // An array entry is printed as <NULL> when it is null and quoted otherwise.
                // Example: {"a", null} becomes "a",<NULL>.
                foreach (string s in strings)
                {
                    if (!firstEntry)
                        sb.Append(",");
                    if (s == null)
                        sb.Append("<NULL>");
                    else
                    {
                        sb.Append("\"");
                        sb.Append(s);
                        sb.Append("\"");
                    }
                    firstEntry = false;
                }
                return sb.ToString();
            }

            // Otherwise just return the string version of the object.   They MUST implement this correctly!
            return val.ToString();
        }

        /// <summary>
        /// Whether tracing is enabled (typically called in expensive evaluation, such as arguments that must loook up in hash
        /// tables, concatenate strings, etc.)
        /// </summary>
        /// <returns></returns>
        protected internal static bool TraceEnabled()
        {
            // A value of -1, meaning not yet resolved, counts as disabled here, unlike the early
            // exits that test for exactly 0.
            return (EnableTrace > 0);
        }

        /// <summary>
        /// Call to modify the level of tracing.
        /// </summary>
        /// <param name="enableTrace"></param>
        internal static void SetEnableTrace(int enableTrace)
        {
            lock (TraceLock)
            {
                // An explicit level takes the place of the options or environment setting. Levels
                // of 0 or below turn tracing off but keep the writer open for a later re-enable.
                EnableTrace = enableTrace;
                if (EnableTrace <= 0)
                    EnableTrace = 0;
                else if (m_writer == null)
                {
                    try
                    {
                        openTraceFile();
                    }
                    catch (Exception)
                    {
                        EnableTrace = 0;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Trace file accessor
        /// </summary>
        internal static string TraceFile
        {
            get
            {
                if (m_traceFile == null) return m_defaultTraceFile;
                return m_traceFile;
            }
            set
            {
                m_traceFile = value;
            }
        }

        /// <summary>
        /// RecreateTrace accessor
        /// </summary>
        internal static int RecreateTrace
        {
            get
            {
                return m_recreateTrace;
            }
            set
            {
                m_recreateTrace = value;
            }
        }

        /// <summary>
        /// DefaultTraceFile accessor
        /// </summary>
        internal static string DefaultTraceFile
        {
            get
            {
                return m_defaultTraceFile;
            }
            set
            {
                m_defaultTraceFile = value;
            }
        }

        /// <summary>
        /// Opens the trace file.
        /// Trace file should be enabled and name set already before calling.
        /// </summary>
        private static void openTraceFile()
        {
            String filename;
            if (m_traceFile == null)
            {
                // m_traceFile is filled in before the environment is read, so the name is settled
                // here and later opens reuse it.
                m_traceFile = m_defaultTraceFile;
                // If no trace file has been given, use the environment variable
                // for the trace file name when it is set.
                filename = Environment.GetEnvironmentVariable(CommonTrace.ENV_TRACE_FILE);
                if (filename != null)
                {
                    m_traceFile = filename;
                }
            }

            // Always overwrite if tracing level is 2.
            if (EnableTrace == 2) m_recreateTrace = 1;

            // -1 means not yet decided; the environment value, if present, is stored so it is read
            // only once.
            if (m_recreateTrace == -1)
            {
                m_recreateTrace = 0;
                string val = Environment.GetEnvironmentVariable(CommonTrace.ENV_RECREATE_TRACE);
                if (val != null)
                    m_recreateTrace = int.Parse(val);
            }
            // Only exactly 1 recreates the file; any other number appends.
            bool recreateTrace = (m_recreateTrace == 1) ? true : false;
            openTraceFile(m_traceFile, recreateTrace);
        }

        private static void openTraceFile(string traceFileName, bool recreateTrace)
        {
            FileMode mode;
            mode = (recreateTrace == true) ? FileMode.Create : FileMode.Append;
            // FileShare.ReadWrite lets other processes read the trace, or open it themselves,
            // while it is being written.
            FileStream stream = File.Open(traceFileName, mode, FileAccess.Write, FileShare.ReadWrite);
            // Any writer opened before is replaced without being closed.
            m_writer = new StreamWriter(stream);
        }

        /// <summary>
        /// Writes a value to the trace log.  Call only if TraceEnabled is true.
        /// </summary>
        /// <param name="value">The value to be written.</param>
        internal static void Write(string value)
        {
            // No flush here; output appears with the next call that flushes.
            if (EnableTrace <= 0) return;
            lock (TraceLock)
            {
                m_writer.Write(value);
            }
        }

        /// <summary>
        /// Writes a formatted line to the trace log.  Call only if TraceEnabled is true.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The array of objects to format.  An Array is desirable to accomodate any number.</param>
        internal static void WriteLine(string format, params object[] args)
        {
            if (EnableTrace <= 0) return;
            lock (TraceLock)
            {
                m_writer.WriteLine(format, args);
                m_writer.Flush();
            }
        }

        /// <summary>
        /// Writes the certificate validation policy errors to the trace log.
        /// </summary>
        /// <param name="certificate">The certificate being validated.</param>
        /// <param name="chain">The chain being validated against.</param>
        /// <param name="sslPolicyErrors">The value of sslPolicyErrors to be written.</param>
        internal static void WriteCertificateValidationPolicyErrors(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // This does not check thread suppression, so it is written even during reentrant
            // validation callbacks.
            if (EnableTrace <= 0) return;

            lock (TraceLock)
            {
                m_writer.WriteLine("ValidateServerCertificate Policy Errors: {0}", sslPolicyErrors);
                m_writer.WriteLine("Server Certificate: {0}", certificate.Subject);
                m_writer.WriteLine("Chain:");
                int count = 0;
                foreach (X509ChainElement element in chain.ChainElements)
                {
                    m_writer.WriteLine("Element #{0}", count);
                    m_writer.WriteLine("\tIssuer: {0}", element.Certificate.Issuer);
                    m_writer.WriteLine("\tSubject: {0}", element.Certificate.Subject);
                    ++count;
                }
                // There is no flush, so these lines show only once a later record flushes.
                m_writer.WriteLine("");
            }
        }

        /// <summary>
        /// The name of the action is written as the first word of each exception record.
        /// </summary>
        internal enum TraceExceptionAction
        {
            Throwing = 0,
            Discarding,
            ReThrowing,
            InnerException,
        };

        /// <summary>
        /// Writes an exception.
        /// </summary>
        /// <param name="exception"> The exception to write.</param>
        /// <param name="action"> The action taken on the exception.</param>
        internal static void WriteException(Exception exception, TraceExceptionAction action)
        {
            if (EnableTrace <= 0) return;

            lock (TraceLock)
            {
                m_writer.WriteLine("{0}: {1}", action, exception.GetType());
                m_writer.WriteLine("Message: {0}", exception.Message);
                m_writer.WriteLine("Source: {0}", exception.Source);
                m_writer.WriteLine("Stack Trace");
                // The exception's own stack is not yet filled in before it is thrown, so the
                // current stack is used instead.
                if (action == TraceExceptionAction.Throwing)
                {
                    // For a "Throwing" action the only reasonable stack trace
                    // is the current stack trace.
                    StackTrace st = new StackTrace();
                    m_writer.WriteLine(st);
                }
                else
                {
                    // For other actions use information from the exception
                    // itself.  Note that for a "ReThrowing" action this stack
                    // trace will only encompass the stack trace as of throwing
                    // the exception and will not encompass the stack trace as
                    // of rethrowing the exception.
                    m_writer.WriteLine(exception.StackTrace);
                }

                // Write the exception data
                if (exception.Data != null)
                {
                    // Each Data entry is written as key: value.
                    foreach (DictionaryEntry entry in exception.Data)
                    {
                        m_writer.WriteLine("{0}: {1}", entry.Key, entry.Value);
                    }
                }
                m_writer.WriteLine();
                if (exception.InnerException != null)
                {
                    // Inner exceptions are written one after another, outermost first, on the same
                    // lock, which is allowed because locks in .NET are reentrant.
                    WriteException(exception.InnerException, TraceExceptionAction.InnerException);
                }
                m_writer.Flush();
            }
        }

        /// <summary>
        /// Traces when an exception is thrown.
        /// </summary>
        /// <param name="exception"> The exception to write.</param>
        internal static void TraceException(Exception exception)
        {
            // Unlike the other two wrappers, tracing errors are not caught here and reach the
            // caller.
            WriteException(exception, TraceExceptionAction.Throwing);
        }

        /// <summary>
        /// Traces when an exception is discarded.
        /// </summary>
        /// <param name="exception"> The exception to write.</param>
        internal static void TraceExceptionWithoutRethrow(Exception exception)
        {
            try
            {
                WriteException(exception, TraceExceptionAction.Discarding);
            }
            catch (Exception)
            {
                // Ignore exceptions made while tracing.
            }
        }

        /// <summary>
        /// Traces when an exception is rethrown.
        /// </summary>
        /// <param name="exception"> The exception to write.</param>
        internal static void TraceExceptionWithRethrow(Exception exception)
        {
            try
            {
                if (TraceEnabled())
                {
                    lock (TraceLock)
                    {
                        // The rethrow stack is written first because the exception's own stack
                        // trace stops at the first throw.
                        m_writer.WriteLine("Rethrowing exception.  Stack Trace for rethrow:");
                        StackTrace st = new StackTrace();
                        m_writer.WriteLine(st);
                        WriteException(exception, TraceExceptionAction.ReThrowing);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore exceptions made between the exception and the rethrow.
            }
        }

        //=================================================================

        /// <summary>
        /// Dump all of the source safe footprints of all files contributing to the execution of the provider.
        /// Useful in support situations.
        /// </summary>
        internal static void DumpFootprints()
        {
            // Writes to the console, not to the trace file.
            Console.WriteLine();
            Console.WriteLine("CommonCallEscape.cs $Revision:   1.3  $");
            Console.WriteLine("CommonConnectionOptions.cs $Revision:   1.28  $");
            Console.WriteLine("CommonConnectionOptionsParser.cs $Revision:   1.2  $");
            Console.WriteLine("CommonCounters.cs $Revision:   1.5  $");
            Console.WriteLine("CommonErrorManagement.cs $Revision:   1.41  $");
            Console.WriteLine("CommonEscape.cs $Revision:   1.3  $");
            Console.WriteLine("CommonEscapeEscape.cs $Revision:   1.2  $");
            Console.WriteLine("CommonEscapeParameterList.cs $Revision:   1.2  $");
            Console.WriteLine("CommonEscapeTranslator.cs $Revision:   1.10  $");
            Console.WriteLine("CommonExtensionEscape.cs $Revision:   1.1  $");
            Console.WriteLine("CommonFunctionEscape.cs $Revision:   1.5  $");
            Console.WriteLine("CommonIdentity.cs $Revision:   1.1  $");
            Console.WriteLine("CommonJoinEscape.cs $Revision:   1.2  $");
            Console.WriteLine("CommonSession.cs $Revision:   1.29  $");
            Console.WriteLine("CommonSessionFactory.cs $Revision:   1.16  $");
            Console.WriteLine("CommonSessionPool.cs $Revision:   1.9  $");
            Console.WriteLine("CommonTimestampEscape.cs $Revision:   1.2  $");
            Console.WriteLine("CommonTrace.cs $Revision:   1.53  $");
            Console.WriteLine("CommonTransactedSessionPool.cs $Revision:   1.3  $");
            Console.WriteLine("CommonUtility.cs $Revision:   1.11  $");
            Console.WriteLine("");
            Console.WriteLine("BaseSQL.cs $Revision:   1.28  $");
            Console.WriteLine("BaseSQLColumnSpecification.cs $Revision:   1.2  $");
            Console.WriteLine("BaseSQLEscapeProcessor.cs $Revision:   1.5  $");
            Console.WriteLine("BaseSQLFromSpecificationGenerator.cs $Revision:   1.6  $");
            Console.WriteLine("BaseSQLListManipulator.cs $Revision:   1.10  $");
            Console.WriteLine("BaseSQLListPartManipulator.cs $Revision:   1.8  $");
            Console.WriteLine("BaseSQLNodeLocator.cs $Revision:   1.6  $");
            Console.WriteLine("BaseSQLParameterProcessor.cs $Revision:   1.9  $");
            Console.WriteLine("BaseSQLParenExpListManipulator.cs $Revision:   1.7  $");
            Console.WriteLine("BaseSQLParser.cs $Revision:   1.13  $");
            Console.WriteLine("BaseSQLPredicateParamProcessor.cs $Revision:   1.4  $");
            Console.WriteLine("BaseSQLScanner.cs $Revision:   1.14  $");
            Console.WriteLine("BaseSQLStringGenerator.cs $Revision:   1.10  $");
            Console.WriteLine("BaseSQLTableReference.cs $Revision:   1.1  $");
            Console.WriteLine("BaseSQLToken.cs $Revision:   1.7  $");
            Console.WriteLine("BaseSQLTreeNode.cs $Revision:   1.16  $");
            Console.WriteLine("BaseSQLTreeNodeSearch.cs $Revision:   1.6  $");
            Console.WriteLine("BaseSQLTreePostOrderTraverser.cs $Revision:   1.2  $");
            Console.WriteLine("BaseSQLTreePreOrderTraverser.cs $Revision:   1.8  $");
            Console.WriteLine("BaseSQLTreeTraversalVisitor.cs $Revision:   1.7  $");
            Console.WriteLine("BaseSQLTreeTraverser.cs $Revision:   1.13  $");
            Console.WriteLine("Tokens.cs $Revision:   1.8  $");
        }
    }
}
