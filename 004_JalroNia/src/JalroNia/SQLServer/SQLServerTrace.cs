/*
 * Exposes provider tracing as a thin layer over the shared CommonTrace class. EnableTrace reads
 * and sets the common trace level, so setting it here changes tracing for all code that checks
 * CommonTrace. DumpFootprints prints a header and the revision string of each provider file to the
 * console, then lets CommonTrace print the common files. writeError formats one server error or
 * message into the trace output. Every member is static; the public constructor creates an
 * instance that holds no state.
 */
using System;
using System.Resources;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
    public sealed class SQLServerTrace
    {
        internal const string Footprint = "$Revision:   1.12.5.0  $";
        private const string BuildId = "0001";   // Build ID

        public SQLServerTrace() {}

        /// <summary>
        /// Reads go straight to CommonTrace.EnableTrace and writes go through SetEnableTrace, so
        /// this property keeps no value of its own.
        /// </summary>
        public static int EnableTrace
        {
            get { return CommonTrace.EnableTrace; }
            set { CommonTrace.SetEnableTrace(value); }
        }

        /// <summary>
        /// Prints to standard output, not to the trace, so it works with tracing switched off.
        /// </summary>
        public static void DumpFootprints()
        {
            Console.WriteLine("TalraRa Connect.NET " + "SQLServer" + " Provider");
            // The build ID is written as a literal here, so it has to be kept in step with the
            // BuildId constant by hand.
            Console.WriteLine("Build ID = " + "0001");
            Console.WriteLine();

            // Each revision is a literal copy of that file's Footprint constant, so a changed
            // constant must be updated here as well.
            Console.WriteLine("SQLServerAlternateServer.cs " + "$Revision:   1.6.5.0  $");
            Console.WriteLine("SQLServerColumn.cs " + "$Revision:   1.14.3.0  $");
            Console.WriteLine("SQLServerColumnCollection.cs " + "$Revision:   1.10.4.0  $");
            Console.WriteLine("SQLServerCommand.cs " + "$Revision:   1.34.4.0  $");
            Console.WriteLine("SQLServerCommandBuilder.cs " + "$Revision:   1.14.4.0  $");
            Console.WriteLine("SQLServerConnection.cs " + "$Revision:   1.34.1.0  $");
            Console.WriteLine("SQLServerConnectionOptions.cs " + "$Revision:   1.26.1.0  $");
            Console.WriteLine("SQLServerCounters.cs " + "$Revision:   1.7.1.0  $");
            Console.WriteLine("SQLServerDataAdapter.cs " + "$Revision:   1.9.5.0  $");
            Console.WriteLine("SQLServerDataReader.cs " + "$Revision:   1.23.4.0  $");
            Console.WriteLine("SQLServerError.cs " + "$Revision:   1.9.5.0  $");
            Console.WriteLine("SQLServerErrorCollection.cs " + "$Revision:   1.4.5.0  $");
            Console.WriteLine("SQLServerErrorManagement.cs " + "$Revision:   1.4.5.0  $");
            Console.WriteLine("SQLServerEscapeTranslator.cs " + "$Revision:   1.6.5.0  $");
            Console.WriteLine("SQLServerException.cs " + "$Revision:   1.15.5.0  $");
            Console.WriteLine("SQLServerFactory.cs " + "$Revision:   1.15.5.0  $");
            Console.WriteLine("SQLServerInfoMessageEventArgs.cs " + "$Revision:   1.7.5.0  $");
            Console.WriteLine("SQLServerMetaDataCollection.cs " + "$Revision:   1.17.3.0  $");
            Console.WriteLine("SQLServerMetaDataCollectionNames.cs " + "$Revision:   1.7.5.0  $");
            Console.WriteLine("SQLServerMetaDataFactory.cs " + "$Revision:   1.13.3.0  $");
            Console.WriteLine("SQLServerMetaType.cs " + "$Revision:   1.2.4.0  $");
            Console.WriteLine("SQLServerParameter.cs " + "$Revision:   1.25.1.0  $");
            Console.WriteLine("SQLServerParameterCollection.cs " + "$Revision:   1.18.5.0  $");
            Console.WriteLine("SQLServerPermission.cs " + "$Revision:   1.3.5.0  $");
            Console.WriteLine("SQLServerPermissionAttribute.cs " + "$Revision:   1.3.5.0  $");
            Console.WriteLine("SQLServerSession.cs " + "$Revision:   1.36.3.1  $");
            Console.WriteLine("SQLServerSessionFactory.cs " + "$Revision:   1.24.1.2  $");
            Console.WriteLine("SQLServerSPInfo.cs " + "$Revision:   1.6.5.0  $");
            Console.WriteLine("SQLServerTrace.cs " + "$Revision:   1.12.5.0  $");
            Console.WriteLine("SQLServerTransaction.cs " + "$Revision:   1.8.5.0  $");
            Console.WriteLine("SQLServerTDS.cs " + "$Revision:   1.10.4.0  $");
            Console.WriteLine("SQLServerTDSBatchRequest.cs " + "$Revision:   1.13.4.0  $");
            Console.WriteLine("SQLServerTDSCancelRequest.cs " + "$Revision:   1.5.5.0  $");
            Console.WriteLine("SQLServerTDSCommunication.cs " + "$Revision:   1.26.4.0  $");
            Console.WriteLine("SQLServerTDSCursorRequest.cs " + "$Revision:   1.10.5.0  $");
            Console.WriteLine("SQLServerTDSData.cs " + "$Revision:   1.40.3.0  $");
            Console.WriteLine("SQLServerTDSDTCRequest.cs " + "$Revision:   1.13.4.0  $");
            Console.WriteLine("SQLServerTDSExecuteRequest.cs " + "$Revision:   1.6.5.0  $");
            Console.WriteLine("SQLServerTDSLOB.cs " + "$Revision:   1.5.3.0  $");
            Console.WriteLine("SQLServerTDSLoginRequest.cs " + "$Revision:   1.19.4.0  $");
            Console.WriteLine("SQLServerTDSLogoutRequest.cs " + "$Revision:   1.7.4.0  $");
            Console.WriteLine("SQLServerTDSReader.cs " + "$Revision:   1.14.4.0  $");
            Console.WriteLine("SQLServerTDSRequest.cs " + "$Revision:   1.39.4.0  $");
            Console.WriteLine("SQLServerTDSRPCRequest.cs " + "$Revision:   1.10.4.0  $");
            Console.WriteLine("SQLServerTDSWriter.cs " + "$Revision:   1.12.3.0  $");

            // The common files are listed after the provider files, so the provider entries come
            // first in the output.
            CommonTrace.DumpFootprints();
        }


        /// <summary>
        /// Writes an error or message the server sent to the trace.
        /// </summary>
        internal static void writeError(SQLServerError error)
        {
            // Number, class, line, procedure and message fill placeholders 0 to 4 in that order,
            // and each entry ends with CRLF.
            CommonTrace.WriteLine("SQL Server message {0}, class {1}, line {2}, procedure {3}: {4}\r\n",
                error.Number, error.Class, error.LineNumber, error.Procedure, error.Message);
        }
    }
}
