/*
 * Keeps a process-wide trace log. GetTraceLevel reads the level from JalroNia_Enable_Trace, or
 * SetTraceLevel sets it, and either one opens the output file. The trace methods then write
 * entries under the SyncRoot monitor, flushing each one. TraceEnter returns a call number that the
 * matching TraceExit prints, pairing the two entries. The level must be settled before those two
 * run, since they skip only at exactly 0 and otherwise write to TraceWriter.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;

namespace Database.Common
{
	internal class TraceLogger
	{
		internal const string RevisionString = "$Revision:   1.56.3.0  $";
		protected const string EnableTraceVariable = "JalroNia_Enable_Trace";
		protected const string TraceFileVariable = "JalroNia_Trace_File";
		protected const string RecreateTraceVariable = "JalroNia_Recreate_Trace";
		protected const string XaTraceFileVariable = "JalroNia_XA_Trace_File";
		protected const string TraceReentrantVariable = "JalroNia_Trace_Reentrant";
		internal const string SuppressTraceSlotName = "JalroNiaSuppressTrace";
		/// <summary>
		/// -1 means not read yet; 0 is off; above 0 is on, and 2 also forces the default file to be
		/// recreated.
		/// </summary>
		internal static int Level = -1;
		protected static string DefaultTraceFileName = "JalroNiaTrace.txt";
		protected static string DefaultXaTraceFilePath = "c:\\temp\\JalroNiaXATrace.txt";
		protected static string TraceFilePath = null;
		protected static int RecreateTrace = -1;
		/// <summary>
		/// Null until a file opens; every writer call assumes it is set whenever Level is above 0.
		/// </summary>
		protected static TextWriter TraceWriter = null;
		protected static int CallCounter = 0;
		protected static int ThreadCounter;
		protected static bool SuppressTracing = false;
		internal static object SyncRoot = new object();
		private static TraceLogger instance = new TraceLogger();

		internal static TextWriter Writer
		{
			get
			{
				return TraceWriter;
			}
		}

		/// <summary>
		/// Reads the environment once, with a second check under SyncRoot. A missing, non-positive
		/// or unparsable value gives 0, as does a failure to open the file. Above 0, it opens
		/// JalroNia_XA_Trace_File, or else DefaultXaTraceFilePath, for appending.
		/// </summary>
		internal static int GetTraceLevel()
		{
			if (Level >= 0)
			{
				return Level;
			}
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				if (Level < 0)
				{
					try
					{
						string text = Environment.GetEnvironmentVariable("JalroNia_Enable_Trace");
						if (text == null)
						{
							Level = 0;
						}
						else
						{
							Level = int.Parse(text);
							if (Level <= 0)
							{
								Level = 0;
							}
						}
						if (Level > 0)
						{
							string text2 = Environment.GetEnvironmentVariable("JalroNia_XA_Trace_File");
							if (text2 == null)
							{
								text2 = DefaultXaTraceFilePath;
							}
							OpenTraceFile(text2, false);
						}
					}
					catch (Exception)
					{
						Level = 0;
					}
				}
			}
			finally
			{
			Monitor.Exit(syncObject);
			}
			return Level;
		}
		/// <summary>
		/// Only the calling thread's slot changes, and nothing changes while SuppressTracing is
		/// true.
		/// </summary>
		internal static void BeginSuppress()
		{
			if (!SuppressTracing)
			{
				Thread.SetData(Thread.GetNamedDataSlot("JalroNiaSuppressTrace"), true);
			}
		}

		internal static void EndSuppress()
		{
			if (!SuppressTracing)
			{
				Thread.SetData(Thread.GetNamedDataSlot("JalroNiaSuppressTrace"), false);
			}
		}

		/// <summary>
		/// False on a thread whose slot was never set.
		/// </summary>
		internal static bool IsTraceSuppressed
		{
			get
			{
				LocalDataStoreSlot namedDataSlot = Thread.GetNamedDataSlot("JalroNiaSuppressTrace");
				if (namedDataSlot != null)
				{
					object data = Thread.GetData(namedDataSlot);
					if (data != null && data is bool)
					{
						return (bool)data;
					}
				}
				return false;
			}
		}

		private static void WriteParameters(DbParameterCollection parameters)
		{
			for (int i = 0; i < parameters.Count; i++)
			{
				DbParameter dbParameter = parameters[i];
				string arg = FormatValue(dbParameter.Value);
				TraceWriter.WriteLine("    Par #{0}: {1}, {2}, {3}, {4}, {5}, {6}", new object[]
				{
				i + 1,
				dbParameter.ParameterName,
				dbParameter.Direction,
				dbParameter.DbType,
				dbParameter.Size,
				GetTypeName(dbParameter.Value),
				arg
				});
			}
		}

		private static string GetTypeName(object value)
		{
			if (value == null)
			{
				return "Unknown";
			}
			return value.GetType().ToString();
		}

		/// <summary>
		/// null gives "null" and DBNull gives "&lt;NULL&gt;". Strings are quoted, byte arrays get a
		/// "0x" prefix and DateTime is shown to milliseconds. String arrays are comma-joined, so
		/// {"a", null} gives "a",&lt;NULL&gt;.
		/// </summary>
		private static string FormatValue(object obj)
		{
			if (obj == null)
			{
				return "null";
			}
			if (obj == DBNull.Value)
			{
				return "<NULL>";
			}
			if (obj is string)
			{
				return "\"" + obj + "\"";
			}
			if (obj is byte[])
			{
				byte[] array = (byte[])obj;
				return "0x" + MiviTra.Utility.UtilDataConversions.bytesToString(array, array.Length);
			}
			if (obj is DateTime)
			{
				return ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss.fff");
			}
			if (obj is string[])
			{
				StringBuilder stringBuilder = new StringBuilder();
				string[] array2 = obj as string[];
				bool flag = true;
				string[] array3 = array2;
				for (int i = 0; i < array3.Length; i++)
				{
					string text = array3[i];
					if (!flag)
					{
						stringBuilder.Append(",");
					}
					if (text == null)
					{
						stringBuilder.Append("<NULL>");
					}
					else
					{
						stringBuilder.Append("\"");
						stringBuilder.Append(text);
						stringBuilder.Append("\"");
					}
					flag = false;
				}
				return stringBuilder.ToString();
			}
			return obj.ToString();
		}

		protected internal static bool IsEnabled()
		{
			return Level > 0;
		}

		/// <summary>
		/// Clamps to 0 or above. The default file opens only if there is no writer yet, so later
		/// calls keep the same file.
		/// </summary>
		internal static void SetTraceLevel(int level)
		{
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				Level = level;
				if (Level <= 0)
				{
					Level = 0;
				}
				else
				{
					if (TraceWriter == null)
					{
						OpenDefaultTraceFile();
					}
				}
			}
			finally
			{
			Monitor.Exit(syncObject);
			}
		}

		internal static string TraceFile
		{
			get
			{
				if (TraceFilePath == null)
				{
					return DefaultTraceFileName;
				}
				return TraceFilePath;
			}
			set
			{
				TraceFilePath = value;
			}
		}

		internal static int RecreateTraceMode
		{
			get
			{
				return RecreateTrace;
			}
			set
			{
				RecreateTrace = value;
			}
		}

		/// <summary>
		/// An explicit TraceFile wins, then JalroNia_Trace_File, then DefaultTraceFileName relative
		/// to the current directory. Recreate is forced by level 2, otherwise read once from
		/// JalroNia_Recreate_Trace, and only 1 truncates. A non-numeric value throws
		/// FormatException out of SetTraceLevel.
		/// </summary>
		private static void OpenDefaultTraceFile()
		{
			if (TraceFilePath == null)
			{
				TraceFilePath = DefaultTraceFileName;
				string text = Environment.GetEnvironmentVariable("JalroNia_Trace_File");
				if (text != null)
				{
					TraceFilePath = text;
				}
			}
			if (Level == 2)
			{
				RecreateTrace = 1;
			}
			if (RecreateTrace == -1)
			{
				RecreateTrace = 0;
				string text2 = Environment.GetEnvironmentVariable("JalroNia_Recreate_Trace");
				if (text2 != null)
				{
					RecreateTrace = int.Parse(text2);
				}
			}
			bool flag = RecreateTrace == 1;
			OpenTraceFile(TraceFilePath, flag);
		}

		private static void OpenTraceFile(string filename, bool recreate)
		{
			// FileShare.ReadWrite lets others open the file while it is being written, and every
			// opening starts with the assembly header.
			FileMode mode = recreate ? FileMode.Create : FileMode.Append;
			FileStream stream = File.Open(filename, mode, FileAccess.Write, FileShare.ReadWrite);
			TraceWriter = new StreamWriter(stream);
			WriteAssemblyInfo();
		}

		internal static void WriteTrace(string format, params object[] args)
		{
			// Checking for 0 or below, rather than exactly 0, also skips the unread level -1.
			if (Level <= 0)
			{
				return;
			}
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				TraceWriter.WriteLine(format, args);
				TraceWriter.Flush();
			}
			finally
			{
			Monitor.Exit(syncObject);
			}
		}

		/// <summary>
		/// Logs the policy errors, the server subject and each chain element's issuer and subject,
		/// numbered from 0. It returns nothing, so the validation decision stays with the caller.
		/// </summary>
		internal static void TraceCertificateValidation(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (Level <= 0)
			{
				return;
			}
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				TraceWriter.WriteLine("ValidateServerCertificate Policy Errors: {0}", sslPolicyErrors);
				TraceWriter.WriteLine("Server Certificate: {0}", certificate.Subject);
				TraceWriter.WriteLine("Chain:");
				int num = 0;
				foreach (X509ChainElement current in chain.ChainElements)
				{
					TraceWriter.WriteLine("Element #{0}", num);
					TraceWriter.WriteLine("\tIssuer: {0}", current.Certificate.Issuer);
					TraceWriter.WriteLine("\tSubject: {0}", current.Certificate.Subject);
					num++;
				}
				TraceWriter.WriteLine("");
			}
			finally
			{
			Monitor.Exit(syncObject);
			}
		}

		/// <summary>
		/// The Default kind prints the stack at the call site via new StackTrace(); other kinds
		/// print e.StackTrace. Data entries follow, then each inner exception recursively as Inner,
		/// re-entering SyncRoot, which Monitor allows on the same thread.
		/// </summary>
		internal static void TraceException(Exception e, ExceptionKind kind)
		{
			if (Level <= 0)
			{
				return;
			}
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				TraceWriter.WriteLine("{0}: {1}", kind, e.GetType());
				TraceWriter.WriteLine("Message: {0}", e.Message);
				TraceWriter.WriteLine("Source: {0}", e.Source);
				TraceWriter.WriteLine("Stack Trace");
				if (kind == ExceptionKind.Default)
				{
					StackTrace value = new StackTrace();
					TraceWriter.WriteLine(value);
				}
				else
				{
					TraceWriter.WriteLine(e.StackTrace);
				}
				if (e.Data != null)
				{
					foreach (DictionaryEntry dictionaryEntry in e.Data)
					{
						TraceWriter.WriteLine("{0}: {1}", dictionaryEntry.Key, dictionaryEntry.Value);
					}
				}
				TraceWriter.WriteLine();
				if (e.InnerException != null)
				{
					TraceException(e.InnerException, ExceptionKind.Inner);
				}
				TraceWriter.Flush();
			}
			finally
			{
				Monitor.Exit(syncObject);
			}
		}

		/// <summary>
		/// The 42nd call gets id 42, written as "00000042 " because the custom format pads to eight
		/// digits and keeps the trailing space.
		/// </summary>
		internal static int TraceEnter(string method, params object[] args)
		{
			if (Level == 0)
			{
				return 0;
			}
			int num = Interlocked.Increment(ref CallCounter);
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				TraceWriter.Write(num.ToString("00000000 "));
				TraceWriter.Write(DateTime.Now.ToString("HH:mm:ss.fff "));
				string text = Thread.CurrentThread.Name;
				if (text == null)
				{
					// Thread.Name can be set only once, so an unnamed thread is named permanently,
					// for example "T3", and keeps that name in later entries.
					Thread.CurrentThread.Name = text = "T" + Interlocked.Increment(ref ThreadCounter);
				}
				else
				{
					// An empty name is shown as "T-" but left unchanged on the thread.
					if (text == string.Empty)
					{
						text = "T-";
					}
				}
				TraceWriter.Write(text + " ");
				TraceWriter.Write(method + " ");
				TraceWriter.WriteLine("ENTER");
				for (int i = 0; i < args.Length; i++)
				{
					TraceWriter.WriteLine("    Arg #{0}: {1}", i + 1, FormatValue(args[i]));
				}
				TraceWriter.WriteLine();
				TraceWriter.Flush();
			}
			finally
			{
			Monitor.Exit(syncObject);
			}
			return num;
		}

		internal static int TraceExit(string method, int returnValue, int traceId, params object[] args)
		{
			return Level == 0 ? 0 : WriteExit(method, null, returnValue, traceId, args);
		}

		/// <summary>
		/// The exit of a traced member of a provider object: its owner, its out values and what
		/// it returns.
		/// </summary>
		internal static int TraceExit(string method, object owner, object returnValue, int traceId, params object[] args)
		{
			return Level == 0 ? 0 : WriteExit(method, "    Object: " + FormatValue(owner), returnValue, traceId, args);
		}

		// An exit: the line naming its owner, if any, its out values and what it returns.
		private static int WriteExit(string method, string ownerLine, object returnValue, int traceId, object[] args)
		{
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				// traceId should be the value TraceEnter returned, so the enter and exit entries
				// share a number.
				TraceWriter.Write(traceId.ToString("00000000 "));
				TraceWriter.Write(DateTime.Now.ToString("HH:mm:ss.fff "));
				TraceWriter.Write(Thread.CurrentThread.Name + " ");
				TraceWriter.Write(method + " ");
				TraceWriter.WriteLine("EXIT");
				if (ownerLine != null)
				{
					TraceWriter.WriteLine(ownerLine);
				}
				for (int i = 0; i < args.Length; i++)
				{
					TraceWriter.WriteLine("    Out #{0}: {1}", i + 1, FormatValue(args[i]));
				}
				TraceWriter.WriteLine("    Return: " + FormatValue(returnValue));
				TraceWriter.WriteLine();
				TraceWriter.Flush();
			}
			finally
			{
				Monitor.Exit(syncObject);
			}
			return 0;
		}

		/// <summary> The text, type and parameters of a command about to run. </summary>
		internal static void TraceCommand(DbCommand command)
		{
			if (Level <= 0)
			{
				return;
			}
			lock (SyncRoot)
			{
				TraceWriter.WriteLine("    Command: {0} {1}", command.CommandType, FormatValue(command.CommandText));
				WriteParameters(command.Parameters);
				TraceWriter.Flush();
			}
		}

		/// <summary> The shape of a data reader a command returned. </summary>
		// No reader (the execute failed) is not traced.
		internal static void TraceReader(DbDataReader reader)
		{
			if (Level <= 0 || reader == null)
			{
				return;
			}
			lock (SyncRoot)
			{
				TraceWriter.WriteLine("    Reader: {0} fields, {1} records affected", reader.FieldCount, reader.RecordsAffected);
				TraceWriter.Flush();
			}
		}

		/// <summary> The rows of a table (a schema table, a schema collection). </summary>
		internal static void Dump(DataTable table)
		{
			if (Level <= 0 || table == null)
			{
				return;
			}
			lock (SyncRoot)
			{
				TraceWriter.WriteLine("    Table: {0}, {1} rows", table.TableName, table.Rows.Count);
				foreach (DataRow row in table.Rows)
				{
					StringBuilder line = new StringBuilder("     ");
					foreach (DataColumn column in table.Columns)
					{
						line.Append(' ').Append(column.ColumnName).Append('=').Append(FormatValue(row[column]));
					}
					TraceWriter.WriteLine(line.ToString());
				}
				TraceWriter.Flush();
			}
		}

		internal static void TraceError(Exception exception)
		{
			TraceException(exception, ExceptionKind.Default);
		}

		/// <summary>
		/// Errors from tracing are caught and dropped, so a logging failure cannot replace the
		/// exception being handled.
		/// </summary>
		internal static void TraceSwallowed(Exception exception)
		{
			try
			{
				TraceException(exception, ExceptionKind.Swallowed);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The rethrow site's stack and the exception go out under one lock, so other threads can't
		/// interleave lines; TraceException's nested lock is re-entrant.
		/// </summary>
		internal static void TraceRethrow(Exception exception)
		{
			try
			{
				if (IsEnabled())
				{
					object syncObject = SyncRoot;
					Monitor.Enter(syncObject);
					try
					{
						TraceWriter.WriteLine("Rethrowing exception.  Stack Trace for rethrow:");
						StackTrace value = new StackTrace();
						TraceWriter.WriteLine(value);
						TraceException(exception, ExceptionKind.Rethrown);
					}
					finally
					{
					Monitor.Exit(syncObject);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		internal static void Noop()
		{
		}

		/// <summary>
		/// Written each time a file opens; instance only serves to reach this class's assembly.
		/// </summary>
		private static void WriteAssemblyInfo()
		{
			object syncObject = SyncRoot;
			Monitor.Enter(syncObject);
			try
			{
				TraceWriter.WriteLine("Assembly Name:         {0}", instance.GetType().Assembly.GetName().FullName);
				TraceWriter.WriteLine("Assembly File Version: {0}", FileVersionInfo.GetVersionInfo(instance.GetType().Assembly.Location).FileVersion);
				TraceWriter.WriteLine();
				TraceWriter.Flush();
			}
			finally
			{
			Monitor.Exit(syncObject);
			}
		}
		/// <summary>
		/// Chooses which stack TraceException prints and labels the entry.
		/// </summary>
		internal enum ExceptionKind
		{
			Default,
			Swallowed,
			Rethrown,
			Inner
		}
	}
}
