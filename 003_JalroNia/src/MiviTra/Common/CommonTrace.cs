/*
 * Writes a process-wide diagnostic trace to a text file. A static trace level decides whether
 * tracing is on, and one shared writer receives every record. checkTracing or checkXATracing
 * resolves the level once, from connection options or environment variables, and opens the file;
 * the EnableTrace setter can also switch tracing on later. Callers pair writeEnter with writeExit
 * through the correlation number that writeEnter returns, and can add indented detail lines with
 * writeConnection, writeCommand, WriteReader or writeDataTable. Records are written under a lock
 * on the writer and flushed, and a per-thread slot can mute the record writers on one thread.
 */
using System;

using System.Data.Common;
using System.Threading;
using System.Diagnostics;

using System.Data;
using System.IO;
using System.Text;

namespace MiviTra.Common
{	class CommonTrace
	{
		/// <summary>
		/// Matches the CommonTrace.cs line that DumpFootprints prints.
		/// </summary>
		internal const string footprint = "$Revision:   1.47  $";

		// If the data for this named slot is set to true on the current thread, Trace will be suppressed on that thread.
		internal const string TraceSuppressionSlotName = "JalroNiaSuppressTrace";

		/// <summary>
		/// Stays null until openTraceFile succeeds; every writer method here checks the trace level
		/// before touching it.
		/// </summary>
		internal static System.IO.TextWriter Writer { get { return m_writer; } }

		/// <summary>
		/// -1 means not yet resolved: checkTracing and checkXATracing return the cached value once
		/// it is 0 or more. The writer methods test both == 0 and TraceEnabled, so a -1 level also
		/// writes nothing. Level 2 also forces the file to be recreated.
		/// </summary>
		protected static int m_traceLevel = -1;
		// So by default, one trace file per process (and all sessions with it.)
		// Two processes accessing the same trace file will clobber each other,
		// unless they open it with system level "share" write support.
		protected static string m_defaultTraceFile = "JalroNiaTrace.txt";
		/// <summary>
		/// Absolute path that checkXATracing uses when JalroNia_XA_Trace_File is unset. The default
		/// trace file above is a relative name, so it lands in the process's current directory.
		/// </summary>
		protected static string m_defaultXATraceFile = @"c:\temp\JalroNiaXATrace.txt";
		/// <summary>
		/// Set from the connection option or the TraceFile setter. If it is still null at open
		/// time, openTraceFile fills it from the environment or the default.
		/// </summary>
		protected static string m_traceFile = null;
		/// <summary>
		/// -1 means unresolved; openTraceFile reads JalroNia_Recreate_Trace once and stores the
		/// result, and only the value 1 truncates the file on open.
		/// </summary>
		protected static int m_recreateTrace = -1;

		protected static System.IO.TextWriter m_writer = null;

		/// <summary>
		/// Incremented atomically by each enter call, so concurrent threads get distinct numbers.
		/// The matching exit call writes the same number back, which is how ENTER and EXIT lines
		/// are paired in the file.
		/// </summary>
		protected static int m_correlation = 0;
		/// <summary>
		/// Source of the T1, T2, ... names given to unnamed threads the first time they write an
		/// ENTER record.
		/// </summary>
		protected static int m_threadNumber = 0;

		// This allows users who believe that trace is reentrant, and they want the debug result,
		// to override the default behavior of not allowing reentrancy.
		// The user takes full responsibility for resulting dysfunctional behavior.
		protected static bool s_traceReentrant = false;

		/// <summary>
		/// Integer trace level; values of 0 or less turn tracing off. A non-numeric value makes
		/// Int32.Parse throw, and checkTracing turns that into level 0.
		/// </summary>
		protected const string ENV_ENABLE_TRACE = "JalroNia_Enable_Trace";
		protected const string ENV_TRACE_FILE = "JalroNia_Trace_File";
		/// <summary>
		/// Read only while the recreate setting is still -1; 1 recreates the file and any other
		/// number appends.
		/// </summary>
		protected const string ENV_RECREATE_TRACE = "JalroNia_Recreate_Trace";
        protected const string ENV_XA_TRACE_FILE = "JalroNia_XA_Trace_File";

		/// <summary>
		/// Read by checkTracing only on the environment path; any non-zero integer makes the
		/// suppression calls do nothing.
		/// </summary>
		protected const string ENV_TRACE_REENTRANT = "JalroNia_Trace_Reentrant";

		/// <summary>
		/// Resolves the trace level once per process and caches it, so later calls ignore their
		/// options. A positive EnableTrace option wins, together with its TraceFile; otherwise the
		/// environment decides. Example: with no option and JalroNia_Enable_Trace="2", the level is
		/// 2, which opens the file with FileMode.Create. Any exception from parsing or from opening
		/// the file leaves tracing off at level 0.
		/// </summary>
		internal static int checkTracing(CommonConnectionOptions options)
		{
			if (m_traceLevel >= 0)
				return m_traceLevel;

			try
			{
                // A null options object counts as option 0 and falls through to the environment.
                m_traceLevel = options != null ? options.EnableTrace : 0;
				if (m_traceLevel > 0)
				{
                    // May be null, in which case openTraceFile falls back to JalroNia_Trace_File
                    // and then to the default name.
                    m_traceFile = options.TraceFile;
				}
				else
				{
                    String env = Environment.GetEnvironmentVariable(ENV_ENABLE_TRACE);

                    if (env == null)
                    {
						// No connection option for enable trace, no env var for enable trace
                        m_traceLevel = 0;
                    }
                    else
                    {
						// No connection option for enable trace, env var for enable trace
                        m_traceLevel = Int32.Parse(env);
                        // Negative values are clamped, so "-3" behaves like "0".
                        if (m_traceLevel <= 0)
                            m_traceLevel = 0;
                        
						// This allows setting reentrancy by environment variable.
                        String trace_reentrant = Environment.GetEnvironmentVariable(ENV_TRACE_REENTRANT);
                        if (trace_reentrant != null)
						{
                            int reentrant = Int32.Parse(trace_reentrant);

                            if (reentrant != 0)
                                s_traceReentrant = true;
						}
					}

				}

                // The level is already positive here, so a failed open is caught below and drops
                // the level back to 0.
                if (m_traceLevel > 0)
                {

                    openTraceFile();
				}
			}
			catch (Exception)
			{
				// Also reached when Int32.Parse rejects an environment value. The level then stays
				// 0 for the rest of the process unless EnableTrace is set.
				m_traceLevel = 0;
			}

			return m_traceLevel;
		}

        /// <summary>
        /// Shares m_traceLevel with checkTracing, so whichever runs first fixes the level. If
        /// checkTracing already ran, this returns its value without opening the XA file. Only the
        /// environment is consulted, and the file comes from JalroNia_XA_Trace_File or the fixed
        /// default path, always opened in append mode.
        /// </summary>
        internal static int checkXATracing()
        {
            if (m_traceLevel >= 0)
                return m_traceLevel;

            try
            {
                // For now, XA trace has to have the dedicated trace option.
                // ENV_XA_TRACE_FILE can specify a dedicated file.

                String env = Environment.GetEnvironmentVariable(ENV_ENABLE_TRACE);

                if (env == null)
                {
                    // No connection option for enable trace, no env var for enable trace
                    m_traceLevel = 0;
                }
                else
                {
                    // No connection option for enable trace, env var for enable trace
                    m_traceLevel = Int32.Parse(env);
                    if (m_traceLevel <= 0)
                        m_traceLevel = 0;
                }

                if (m_traceLevel > 0)
                {

                    // No options for distributed trace yet.
                    
                    String xa_filename = Environment.GetEnvironmentVariable(ENV_XA_TRACE_FILE);
                    if (xa_filename == null)
                        xa_filename = m_defaultXATraceFile;

                    // For XA, there are numerous processes, threads, instances.
                    // The only single point is the machine, and we don't know
                    // which process wrote first, so the file is never recreated here.
                    openTraceFile(xa_filename, false);
                }
            }
            catch (Exception)
            {
                m_traceLevel = 0;
            }

            return m_traceLevel;
        }

		/// <summary>
		/// Stores true in the named thread-local slot that IsTracingSuppressed reads, affecting
		/// only the calling thread. When reentrant tracing was enabled through the environment,
		/// this method and ActivateTracingForCurrentThread do nothing.
		/// </summary>
		internal static void SuppressTracingForCurrentThread()
		{
			if (!s_traceReentrant)
				Thread.SetData(Thread.GetNamedDataSlot(TraceSuppressionSlotName), true);
		}

		/// <summary>
		/// Must run on the same thread as the matching suppress call, since the slot data is per
		/// thread.
		/// </summary>
		internal static void ActivateTracingForCurrentThread()
		{
			if (!s_traceReentrant)
				Thread.SetData(Thread.GetNamedDataSlot(TraceSuppressionSlotName), false);
		}

		/// <summary>
		/// Thread.GetNamedDataSlot returns the same slot for a given name on every call. A thread
		/// that never stored a value reads null here, so it reports false.
		/// </summary>
		internal static bool IsTracingSuppressed
		{
			get
			{
				LocalDataStoreSlot slot = Thread.GetNamedDataSlot(TraceSuppressionSlotName);

				if (slot != null)
				{
					Object local_data = Thread.GetData(slot);

					if (local_data != null && local_data is bool)
						return (bool)local_data;
				}

				return false;
			}
		}


		/// <summary>
		/// Writes one ENTER record and returns its correlation number, or 0 when tracing is off;
		/// pass that number to writeExit. The number is taken even when the thread is suppressed,
		/// so the file can skip numbers. Example header: "00000042 14:03:07.125 T3 I01234 Open
		/// ENTER", followed by one Arg line per argument. obj and args must not be null.
		/// </summary>
		internal static int writeEnter(String name, 
		                               Object obj, 
		                               params Object[] args)
		{
			// The first test is a quick exit for 0; TraceEnabled also rejects the unresolved -1.
			if (m_traceLevel == 0) return 0;

			if (!TraceEnabled())
				return 0;

			int corr = Interlocked.Increment(ref m_correlation);

			// Locking the writer keeps all lines of one record together; the synchronized wrapper
			// alone only guards each individual call.
			if (!IsTracingSuppressed) lock (m_writer)
			{
				m_writer.Write(corr.ToString("00000000 "));
				m_writer.Write(System.DateTime.Now.ToString("HH:mm:ss.fff "));
				// object code
				String tname = Thread.CurrentThread.Name;

				// The name is assigned once here so that later records from this thread show the
				// same label, including exit records that print CurrentThread.Name directly. An
				// explicitly empty name is shown as T- but left unchanged.
				if (tname == null)
				{
					tname = "T" + Interlocked.Increment(ref m_threadNumber);
					Thread.CurrentThread.Name = tname;
				}
				else if (tname == String.Empty)
					tname = "T-";

				m_writer.Write(tname + " ");
				// The hash code, padded to at least five digits, tells apart records from
				// different instances.
				m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));
				m_writer.Write(name + " ");
				m_writer.WriteLine("ENTER");

				for (int x = 0; x < args.Length; x++)
				{
					m_writer.WriteLine("    Arg #{0}: {1}", x + 1, formatValue(args[x]));
				}
				m_writer.WriteLine();
				m_writer.Flush();
			}

			return corr;
		
		}

		/// <summary>
		/// Writes the EXIT record for a call, reusing the correlation number from writeEnter, and
		/// always returns 0. Unlike writeEnter, it accepts null args and a null ret; these just
		/// leave out the Out and Return lines.
		/// </summary>
		internal static int writeExit(String name, 
		                              Object obj, 
		                              Object ret, 
		                              int corr,
		                              params Object[] args)
		{
			if (m_traceLevel == 0) return 0;

			if (!TraceEnabled())
				return 0;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				m_writer.Write(corr.ToString("00000000 "));
				m_writer.Write(System.DateTime.Now.ToString("HH:mm:ss.fff "));
				// object code
				m_writer.Write(System.Threading.Thread.CurrentThread.Name + " ");
				m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

				m_writer.Write(name + " ");
				m_writer.WriteLine("EXIT");

                if (args != null)
                {
                    for (int x = 0; x < args.Length; x++)
                    {
                        m_writer.WriteLine("    Out #{0}: {1}", x + 1, formatValue(args[x]));
                    }
                }

				if (ret != null)
					m_writer.WriteLine("    Return: " + formatValue(ret));

				m_writer.WriteLine();
				m_writer.Flush();
			}

			return 0;
		}

		/// <summary>
		/// Property writes have no matching exit, so the correlation field is printed as zeros.
		/// </summary>
		internal static void writeSet(String name, 
		                              Object obj, 
		                              Object val)
		{
			if (m_traceLevel == 0) return;

			if (!TraceEnabled())
				return;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				m_writer.Write("00000000 ");
				m_writer.Write(System.DateTime.Now.ToString("HH:mm:ss.fff "));
				// object code
				m_writer.Write(System.Threading.Thread.CurrentThread.Name + " ");
				m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

				m_writer.Write(name + " ");
				m_writer.WriteLine("SET");

				m_writer.WriteLine("    Set: " + formatValue(val));

				m_writer.WriteLine();
				m_writer.Flush();
			}
		}

		/// <summary>
		/// Same layout as writeSet, labelled GET, for recording a value that was read.
		/// </summary>
		internal static void writeGet(String name, 
		                              Object obj, 
		                              Object val)
		{
			if (m_traceLevel == 0) return;

			if (!TraceEnabled())
				return;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				m_writer.Write("00000000 ");
				m_writer.Write(System.DateTime.Now.ToString("HH:mm:ss.fff "));
				// object code
				m_writer.Write(System.Threading.Thread.CurrentThread.Name + " ");
				m_writer.Write("I" + obj.GetHashCode().ToString("00000 "));

				m_writer.Write(name + " ");
				m_writer.WriteLine("GET");

				m_writer.WriteLine("    Get: " + formatValue(val));

				m_writer.WriteLine();
				m_writer.Flush();
			}
		}


		/// <summary>
		/// Writes only indented detail lines, with no timestamp or correlation header, so they read
		/// as part of the record written just before. The first case-insensitive occurrence of
		/// "password" is masked up to the next semicolon: "Server=a;Password=x;User=b" becomes
		/// "Server=a;Password=*****;User=b".
		/// </summary>
		internal static void writeConnection(System.Data.Common.DbConnection con)
		{
			if (m_traceLevel == 0) return;

			if (!TraceEnabled())
				return;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				String connstr = con.ConnectionString;

				int passwordindex = connstr.ToLower().IndexOf("password");
				if (passwordindex >= 0)
				{
					// passwordindex + 8 keeps the word itself, whose length is 8, and replaces
					// whatever followed it, including the original equals sign.
					String prefix = connstr.Substring(0, passwordindex + 8) + "=" + "*****";
					int semicolonindex = connstr.IndexOf(";", passwordindex);
					// The search starts at the word, so a semicolon before it is never used. If no
					// semicolon follows, everything after the word is dropped.
					if (semicolonindex > 0)
						connstr = prefix + connstr.Substring(semicolonindex);
					else
						connstr = prefix;
				}

				m_writer.WriteLine("    ConnectionString:  {0}", connstr);
				m_writer.WriteLine("    ConnectionTimeout: {0}", con.ConnectionTimeout);

				m_writer.WriteLine();
				m_writer.Flush();
			}
		}

		/// <summary>
		/// Writes the command settings, then one line per parameter: position, name, direction,
		/// DbType, size, runtime type of the value, and the formatted value.
		/// </summary>
		internal static void writeCommand(System.Data.Common.DbCommand cmd)
		{
			if (m_traceLevel == 0) return;

			if (!TraceEnabled())
				return;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				m_writer.WriteLine("    CommandText:      {0}", cmd.CommandText);
				m_writer.WriteLine("    CommandType:      {0}", cmd.CommandType);
				m_writer.WriteLine("    CommandTimeout:   {0}", cmd.CommandTimeout);
				m_writer.WriteLine("    UpdatedRowSource: {0}", cmd.UpdatedRowSource);

				DbParameterCollection parms = cmd.Parameters;
				for (int x = 0; x < parms.Count; x++)
				{
					System.Data.Common.DbParameter parm = parms[x];
					String value = formatValue(parm.Value);
					m_writer.WriteLine("    Par #{0}: {1}, {2}, {3}, {4}, {5}, {6}",
					                   x + 1,
					                   parm.ParameterName,
					                   parm.Direction,
					                   parm.DbType,
					                   parm.Size,
									   getType(parm.Value),
					                   value);
				}

				m_writer.WriteLine();
				m_writer.Flush();
			}
		}

		internal static void WriteReader(System.Data.Common.DbDataReader reader)
		{
			if (m_traceLevel == 0) return;

			if (!TraceEnabled())
				return;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				// Only available at the end or Close
				if (reader != null)
				{
					m_writer.WriteLine("    RecordsAffected:      {0}", reader.RecordsAffected);
				}

				m_writer.WriteLine();
				m_writer.Flush();
			}
		}

		/// <summary>
		/// Writes a header line of column names, then one line per row, with values separated by
		/// commas and written through TextWriter.Write(object). A null table writes nothing. This
		/// writer does not flush.
		/// </summary>
		internal static void writeDataTable(DataTable table)
		{
			if (m_traceLevel == 0) return;

			if (!TraceEnabled())
				return;

			if (!IsTracingSuppressed) lock (m_writer)
			{
				if (table == null)
					return;

				m_writer.Write("    ");
				bool firstcol = true;
				foreach (DataColumn col in table.Columns)
				{
					if (!firstcol)
						m_writer.Write(", ");
					m_writer.Write(col.ColumnName);
					firstcol = false;
				}
				m_writer.WriteLine("");

				foreach (DataRow row in table.Rows)
				{
					firstcol = true;
					m_writer.Write("    ");
					foreach (DataColumn col in table.Columns)
					{
						if (!firstcol)
							m_writer.Write(", ");
						firstcol = false;
						m_writer.Write(row[col]);
					}
					m_writer.WriteLine("");

				}
				m_writer.WriteLine("");
			}
		}

		/// <summary>
		/// Fills the parameter type column; a null value has no type to report.
		/// </summary>
		private static String getType(Object val)
		{
			if (val == null)
				return "Unknown";

			return val.GetType().ToString();
		}

		/// <summary>
		/// Checks run in order. C# null prints as null while DBNull prints as &lt;NULL&gt;, so the
		/// two stay distinct. Strings are quoted, and byte arrays become 0x plus
		/// CommonUtility.BytesToString over the full length. Dates keep milliseconds. String arrays
		/// are joined with commas, so {"a", null} gives "a",&lt;NULL&gt;. Anything else falls back
		/// to ToString.
		/// </summary>
		private static String formatValue(Object val)
		{
			if (val == null)
				return "null";

			if (Convert.IsDBNull(val))
				return "<NULL>";

			if (val is String)
				return "\"" + val + "\"";

			if (val is Byte[])
			{
				Byte[] barr = (Byte[])val;
				return "0x" + CommonUtility.BytesToString(barr, barr.Length);
			}

			if (val is DateTime)
			{
				return ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss.fff");
			}

			if (val is String[])
			{
				StringBuilder sb = new StringBuilder();
				String[] sarr = val as String[];
				bool first = true;
				foreach (String s in sarr)
				{
					if (!first)
						sb.Append(",");

							if (s == null)
								sb.Append("<NULL>");
							else
							{
								sb.Append("\"");
								sb.Append(s);
								sb.Append("\"");
							}
					first = false;
				}
				return sb.ToString();
			}

			return val.ToString();
		}


		/// <summary>
		/// True only for a resolved, positive level; -1 and 0 both count as off.
		/// </summary>
		protected internal static bool TraceEnabled()
		{
			return (m_traceLevel > 0);
		}

		/// <summary>
		/// Setting 0 or less turns tracing off but leaves the writer open. A positive value opens
		/// the file only when no writer exists yet; if opening fails, the level returns to 0 and
		/// the exception reaches the caller. With a writer already open nothing is reopened, so
		/// setting 2 then has no recreate effect.
		/// </summary>
		internal static int EnableTrace
		{
			get
			{
				return m_traceLevel;
			}
			set
			{
				m_traceLevel = value;
				if (m_traceLevel <= 0)
				{
					m_traceLevel = 0;
				}
				else
				{
					if (m_writer == null)
					{
						try
						{
							openTraceFile();
						}
						catch (Exception)
						{
							m_traceLevel = 0;
							throw;
						}
					}
				}
			}
		}
		/// <summary>
		/// The getter reports the default name while nothing was set. A new name takes effect only
		/// on the next openTraceFile call.
		/// </summary>
		internal static String TraceFile
		{
			get
			{
				if (m_traceFile == null)
					return m_defaultTraceFile;
				return m_traceFile;
			}
			set
			{
				m_traceFile = value;
			}
		}

		/// <summary>
		/// -1 is the unresolved marker that makes openTraceFile consult the environment.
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
		/// Used by openTraceFile only when no trace file name was set, so changing it after the
		/// file is open has no effect.
		/// </summary>
		internal static String DefaultTraceFile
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
		/// Resolves the file name and recreate mode, then opens the file. Name order: an
		/// m_traceFile already set, then JalroNia_Trace_File, then the default. Level 2 forces
		/// recreation regardless of the environment; otherwise the environment is read only while
		/// the setting is -1. A non-numeric recreate value makes Int32.Parse throw out of this
		/// method.
		/// </summary>
		private static void openTraceFile()
		{
			if (m_traceFile == null)
			{
				m_traceFile = m_defaultTraceFile;

				String envfile = Environment.GetEnvironmentVariable(ENV_TRACE_FILE);
				if (envfile != null)
					m_traceFile = envfile;
			}

			if (m_traceLevel == 2)
				m_recreateTrace = 1;

			if (m_recreateTrace == -1)
			{
				m_recreateTrace = 0;

				String recreate_trace = Environment.GetEnvironmentVariable(ENV_RECREATE_TRACE);

				if (recreate_trace != null)
					m_recreateTrace = Int32.Parse(recreate_trace);
			}

			// Only exactly 1 means recreate; a value of 2, for example, appends.
			bool recreateTrace = (m_recreateTrace == 1);
			openTraceFile(m_traceFile, recreateTrace);
		}

		/// <summary>
		/// FileMode.Create truncates an existing file and Append writes at its end.
		/// FileShare.ReadWrite lets other handles and processes open the file while it is in use.
		/// TextWriter.Synchronized serializes each single call across threads; multi-line records
		/// also lock the writer.
		/// </summary>
		private static void openTraceFile(String traceFileName, bool recreateTrace)
		{
			FileMode openmode = recreateTrace ? FileMode.Create : FileMode.Append;
			FileStream fstr = System.IO.File.Open(traceFileName, openmode, FileAccess.Write, FileShare.ReadWrite);

			m_writer = TextWriter.Synchronized(new StreamWriter(fstr));
		}

		/// <summary>
		/// Raw writes with no header, lock, suppression check or flush; they land between records
		/// in whatever order callers make them.
		/// </summary>
		internal static void Write(String value)
		{
			if (m_traceLevel <= 0) return;

			m_writer.Write(value);
		}

		internal static void WriteLine(String format, params Object[] args)
		{
			if (m_traceLevel <= 0) return;

			m_writer.WriteLine(format, args);
		}

		/// <summary>
		/// The action name is printed at the head of each exception record.
		/// </summary>
		internal enum TraceExceptionAction {Throwing, Discarding, ReThrowing, InnerException};

		/// <summary>
		/// Writes type, message, source, stack and Data entries, then recurses into the inner
		/// exception inside the same lock. C# lock uses Monitor, which is reentrant, so the nested
		/// lock on the same writer does not block. Thread suppression is not checked here.
		/// </summary>
		internal static void WriteException(Exception exception,
		                                    TraceExceptionAction action)
		{
			if (TraceEnabled()) lock (m_writer)
			{
				m_writer.WriteLine("{0}: {1}", action, exception.GetType());

				m_writer.WriteLine("Message: {0}", exception.Message);
				m_writer.WriteLine("Source: {0}", exception.Source);

				m_writer.WriteLine("Stack Trace");

				// A Throwing record uses the stack at this call, because an exception object that
				// has not been thrown yet has a null StackTrace.
				if (action == TraceExceptionAction.Throwing)
				{
					StackTrace stacktrace = new StackTrace();
					m_writer.WriteLine(stacktrace);
				}
				else
					m_writer.WriteLine(exception.StackTrace);

				if (exception.Data != null)
				{
					foreach (System.Collections.DictionaryEntry d in exception.Data)
					{
						m_writer.WriteLine("{0}: {1}", d.Key, d.Value);
					}
				}
				m_writer.WriteLine();

				if (exception.InnerException != null)
					WriteException(exception.InnerException, TraceExceptionAction.InnerException);

				m_writer.Flush();
			}
		}

        internal static int writeXAEnter(String name,
                                        params Object[] args)
        {
            if (m_traceLevel == 0) return 0;

            if (!TraceEnabled())
                return 0;

            int corr = Interlocked.Increment(ref m_correlation);

            m_writer.Write(corr.ToString("00000000 "));
            m_writer.Write(System.DateTime.Now.ToString("HH:mm:ss.fff "));
            // object code
            String tname = Thread.CurrentThread.Name;

            if (tname == null)
            {
                tname = "T" + Interlocked.Increment(ref m_threadNumber);
                Thread.CurrentThread.Name = tname;
            }
            else if (tname == String.Empty)
                tname = "T-";

            m_writer.Write(tname + " ");
            m_writer.Write(name + " ");
            m_writer.WriteLine("ENTER");

            for (int x = 0; x < args.Length; x++)
            {
                m_writer.WriteLine("    Arg #{0}: {1}", x + 1, formatValue(args[x]));
            }
            m_writer.WriteLine();
            m_writer.Flush();

            return corr;
        }

        /// <summary>
        /// EXIT counterpart of writeXAEnter; the integer result is always written as the Return
        /// line, and args must not be null.
        /// </summary>
        internal static int writeXAExit(String name,
                                        int ret,
                                        int corr,
                                        params Object[] args)
        {
            if (m_traceLevel == 0) return 0;

            if (!TraceEnabled())
                return 0;

            m_writer.Write(corr.ToString("00000000 "));
            m_writer.Write(System.DateTime.Now.ToString("HH:mm:ss.fff "));
            // object code
            m_writer.Write(System.Threading.Thread.CurrentThread.Name + " ");

            m_writer.Write(name + " ");
            m_writer.WriteLine("EXIT");

            for (int x = 0; x < args.Length; x++)
            {
                m_writer.WriteLine("    Out #{0}: {1}", x + 1, formatValue(args[x]));
            }

            m_writer.WriteLine("    Return: " + formatValue(ret));

            m_writer.WriteLine();
            m_writer.Flush();
            return 0;
        }
        /// <summary>
        /// Records an exception as Throwing; unlike the two variants below, any failure while
        /// writing reaches the caller.
        /// </summary>
        internal static void TraceException(Exception exception)
		{
			WriteException(exception, TraceExceptionAction.Throwing);
		}

		/// <summary>
		/// Records an exception as Discarding and swallows any error raised by the tracing itself.
		/// </summary>
		internal static void TraceExceptionWithoutRethrow(Exception exception)
		{
			try
			{
				WriteException(exception, TraceExceptionAction.Discarding);
			}
			catch (Exception)
			{
				// Tracing must never break the caller.
			}
		}

		/// <summary>
		/// Writes the stack at this call first, then the exception with its own stack trace, so
		/// both the rethrow point and the original throw site appear. It does not rethrow anything
		/// itself.
		/// </summary>
		internal static void TraceExceptionWithRethrow(Exception exception)
		{
			try
			{
				if (TraceEnabled())
				{
					m_writer.WriteLine("Rethrowing exception.  Stack Trace for rethrow:");
					StackTrace stacktrace = new StackTrace();
					m_writer.WriteLine(stacktrace);

					WriteException(exception, TraceExceptionAction.ReThrowing);
				}
			}
			catch (Exception)
			{
				// Tracing must never break the caller.
			}
		}

		/// <summary>
		/// Prints a fixed list of source file names with their revision markers to the console, in
		/// two groups separated by blank lines. It ignores the trace level and the trace file.
		/// </summary>
		internal static void DumpFootprints()
		{
			System.Console.WriteLine();
			System.Console.WriteLine("CommonCallEscape.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonConnectionOptions.cs $Revision:   1.10  $");
			System.Console.WriteLine("CommonConnectionOptionsParser.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonCounters.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonErrorManagement.cs $Revision:   1.30  $");
			System.Console.WriteLine("CommonEscape.cs $Revision:   1.3  $");
			System.Console.WriteLine("CommonEscapeEscape.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonEscapeParameterList.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonEscapeTranslator.cs $Revision:   1.8  $");
			System.Console.WriteLine("CommonExtensionEscape.cs $Revision:   1.1  $");
			System.Console.WriteLine("CommonFunctionEscape.cs $Revision:   1.5  $");
			System.Console.WriteLine("CommonIdentity.cs $Revision:   1.1  $");
			System.Console.WriteLine("CommonJoinEscape.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonSession.cs $Revision:   1.26  $");
			System.Console.WriteLine("CommonSessionFactory.cs $Revision:   1.12  $");
			System.Console.WriteLine("CommonSessionPool.cs $Revision:   1.8  $");
			System.Console.WriteLine("CommonTimestampEscape.cs $Revision:   1.2  $");
			System.Console.WriteLine("CommonTrace.cs $Revision:   1.47  $");
			System.Console.WriteLine("CommonTransactedSessionPool.cs $Revision:   1.3  $");
			System.Console.WriteLine("CommonUtility.cs $Revision:   1.6  $");
			System.Console.WriteLine();
			System.Console.WriteLine("BaseSQL.cs $Revision:   1.20  $");
			System.Console.WriteLine("BaseSQLColumnSpecification.cs $Revision:   1.1  $");
			System.Console.WriteLine("BaseSQLEscapeProcessor.cs $Revision:   1.4  $");
			System.Console.WriteLine("BaseSQLFromSpecificationGenerator.cs $Revision:   1.6  $");
			System.Console.WriteLine("BaseSQLListManipulator.cs $Revision:   1.9  $");
			System.Console.WriteLine("BaseSQLListPartManipulator.cs $Revision:   1.7  $");
			System.Console.WriteLine("BaseSQLNodeLocator.cs $Revision:   1.6  $");
			System.Console.WriteLine("BaseSQLParameterProcessor.cs $Revision:   1.7  $");
			System.Console.WriteLine("BaseSQLParenExpListManipulator.cs $Revision:   1.6  $");
			System.Console.WriteLine("BaseSQLParser.cs $Revision:   1.11  $");
			System.Console.WriteLine("BaseSQLPredicateParamProcessor.cs $Revision:   1.2  $");
			System.Console.WriteLine("BaseSQLScanner.cs $Revision:   1.12  $");
			System.Console.WriteLine("BaseSQLStringGenerator.cs $Revision:   1.10  $");
			System.Console.WriteLine("BaseSQLTableReference.cs $Revision:   1.1  $");
			System.Console.WriteLine("BaseSQLToken.cs $Revision:   1.7  $");
			System.Console.WriteLine("BaseSQLTreeNode.cs $Revision:   1.15  $");
			System.Console.WriteLine("BaseSQLTreeNodeSearch.cs $Revision:   1.6  $");
			System.Console.WriteLine("BaseSQLTreePostOrderTraverser.cs $Revision:   1.2  $");
			System.Console.WriteLine("BaseSQLTreePreOrderTraverser.cs $Revision:   1.8  $");
			System.Console.WriteLine("BaseSQLTreeTraversalVisitor.cs $Revision:   1.7  $");
			System.Console.WriteLine("BaseSQLTreeTraverser.cs $Revision:   1.12  $");
			System.Console.WriteLine("Tokens.cs $Revision:   1.8  $");
		}
	}

}
