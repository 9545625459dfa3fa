/*
 * Holds the process-wide trace level for the provider, forwarding reads and writes to TraceLogger.
 * It writes server messages to the trace only while that level is above zero, and it prints a
 * fixed list of file revision tags to the console. SybaseTransaction and SybaseXAMapper check
 * EnableTrace > 0 before calling TraceEnter and TraceExit, so setting the level to 0 also silences
 * their tracing.
 */
using Database.Common;
using System;

namespace Sybase.Client {
	/// <summary>
	///	The SybaseTrace class controls the tracing capabilities of the .NET 
	///	Data Provider for Sybase.
	/// </summary>
	public sealed class SybaseTrace {
		/// <summary>
		/// Read by DumpFootprints for this file's own line of output.
		/// </summary>
		internal const string RevisionTag = "$Revision:   1.26.5.0  $";

		/// <summary>
		/// Printed as the build ID in the footprint header.
		/// </summary>
		private const string BID = "0001";

		/// <summary>
		///	Gets or sets the trace level for the Sybase provider.
		///	A value of 0 means no tracing.
		/// </summary>
		public static int EnableTrace
		{
			get
			{
				// Reads TraceLogger.Level directly, so a level set through TraceLogger elsewhere
				// shows up here too.
				return TraceLogger.Level;
			}
			set
			{
				// The value is passed through unchanged; any range handling belongs to
				// TraceLogger.
				TraceLogger.SetTraceLevel(value);
			}
		}

		/// <summary>
		/// Writes a server message or error to the trace when tracing is on.
		/// </summary>
		internal static void Trace(SybaseError error) {
			// Checking the level first means no trace text is built while tracing is off.
			if (TraceLogger.Level > 0) {
				// Placeholders 0 to 3 take Number, Severity, SQLState and Message; the "state"
				// slot is filled from SQLState.
				TraceLogger.WriteTrace("Server message {0}, severity {1}, state {2}: {3}", error.Number, error.Severity, error.SQLState, error.Message);
			}
		}

		/// <summary>
		///	This functions prints out the file names and revision numbers
		///	to the Console.
		/// </summary>
		public static void DumpFootprints() {
			System.Console.WriteLine("TalraRa Connect.NET Sybase Provider");
			System.Console.WriteLine("Build ID = " + BID);
			System.Console.WriteLine();
			// Most revisions here are literal strings. Only the SybaseTrace, SybaseTransaction and
			// TraceLogger lines read a constant, so only those three follow changes to their
			// source.
			System.Console.WriteLine("SybaseColumn.cs $Revision:   1.18.1.0  $");
			System.Console.WriteLine("SybaseColumnCollection.cs $Revision:   1.18.4.0  $");
			System.Console.WriteLine("SybaseCommand.cs $Revision:   1.98.1.0  $");
			System.Console.WriteLine("SybaseCommandBuilder.cs $Revision:   1.37.3.0  $");
			System.Console.WriteLine("SybaseConnection.cs $Revision:   1.102.1.0  $");
			System.Console.WriteLine("SybaseDataAdapter.cs $Revision:   1.21.5.0  $");
			System.Console.WriteLine("SybaseDataReader.cs $Revision:   1.49.2.0  $");
			System.Console.WriteLine("SybaseError.cs $Revision:   1.13.5.0  $");
			System.Console.WriteLine("SybaseErrorCollection.cs $Revision:   1.10.5.0  $");
			System.Console.WriteLine("SybaseEscapeTranslator.cs$Revision:   1.8.5.0  $");
			System.Console.WriteLine("SybaseException.cs $Revision:   1.34.5.0  $");
			System.Console.WriteLine("SybaseInfoMessageEventArgs.cs $Revision:   1.10.5.0  $");
			System.Console.WriteLine("SybaseParameter.cs $Revision:   1.46.1.0  $");
			System.Console.WriteLine("SybaseParameterCollection.cs $Revision:   1.36.4.0  $");
			System.Console.WriteLine("SybaseSession.cs $Revision:   1.56.1.1  $");
			System.Console.WriteLine("SybaseTrace.cs " + RevisionTag);
			System.Console.WriteLine("SybaseTransaction.cs " + SybaseTransaction.RevisionTag);
			System.Console.WriteLine("SybaseXAResource.cs $Revision:   1.19.5.0  $");
			System.Console.WriteLine("SybaseTDS.cs $Revision:   1.18.4.0  $");
			System.Console.WriteLine("SybaseTDSCancelRequest.cs $Revision:   1.7.3.0  $");
			System.Console.WriteLine("SybaseTDSCommunication.cs $Revision:   1.60.2.0  $");
			System.Console.WriteLine("SybaseTDSCursorRequest.cs $Revision:   1.24.3.0  $");
			System.Console.WriteLine("SybaseTDSData.cs $Revision:   1.80.1.0  $");
			System.Console.WriteLine("SybaseTDSExecuteRequest.cs $Revision:   1.15.3.0  $");
			System.Console.WriteLine("SybaseTDSLOB.cs $Revision:   1.6.3.0  $");
			System.Console.WriteLine("SybaseTDSLoginRequest.cs $Revision:   1.36.1.0  $");
			System.Console.WriteLine("SybaseTDSLogoutRequest.cs $Revision:   1.13.3.0  $");
			System.Console.WriteLine("SybaseTDSOptionCmdRequest.cs $Revision:   1.12.3.0  $");
			System.Console.WriteLine("SybaseTDSReader.cs $Revision:   1.19.3.0  $");
			System.Console.WriteLine("SybaseTDSRequest.cs $Revision:   1.74.1.0  $");
			System.Console.WriteLine("SybaseTDSRPCRequest.cs $Revision:   1.15.1.0  $");
			System.Console.WriteLine("SybaseTDSWriter.cs $Revision:   1.10.4.0  $");
			System.Console.WriteLine("TraceLogger.cs " + Database.Common.TraceLogger.RevisionString);
		}
	}
}
