using System;
using System.Data;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Globalization;

namespace JalroNia.VisualStudio.DataTools.Common
{
    /// <summary>
    /// Class for sending output to the trace file.
    /// </summary>
    internal static class CommonTrace
    {
        private const string ENV_ENABLE_TRACE = "JalroNia_DDEX_Enable_Trace";
        private const string ENV_TRACE_FILE = "JalroNia_DDEX_Trace_File";
        private const string ENV_RECREATE_TRACE = "JalroNia_DDEX_Recreate_Trace";

        //
        // Default trace file to create
        //
        private const string c_defaultTraceFile = "JalroNiaDDEXTrace.txt";

        
        /// <summary>
        /// Level of trace requested by application.  This is not part
        /// of the property set of trace.  We will always pull the level
        /// of the environment.
        /// </summary>
        private static int s_level = -1;

        private static TextWriter s_writer = null;
        
        /// <summary>
        /// Enable output to the trace file if enabled by environment.  A return
        /// result of 0 means no tracing.  A return result of 1 means trace to file.
        /// </summary>
        internal static int Level
        {
            // Callers should read this before any other member: s_writer is only created here,
            // when the level comes out above zero, so every write method needs Level > 0 first.
            get
            {
                // The level is read from the environment once and cached; later changes to the
                // variables have no effect for the life of the process.
                if (s_level == -1)
                {
                    //
                    // The present implementation calls this function everywhere and
                    // checks that the output is non zero.  We need this call to be very fast
                    // when trace is off.  We will cache the trace level and then immediately
                    // exit the scope if it is zero.
                    //
                    try
                    {
                        string envValue = Environment.GetEnvironmentVariable(ENV_ENABLE_TRACE);
                        if (envValue == null)
                        {
                            s_level = 0;
                        }
                        else
                        {
                            // A value that is not an integer throws here and the catch below turns
                            // tracing off. Negative values are treated the same as zero.
                            s_level = Int32.Parse(envValue, CultureInfo.InvariantCulture);
                            if (s_level <= 0)
                            {
                                s_level = 0;
                            }
                        }

                        if (s_level > 0)
                        {
                            // Opening the file is inside the try on purpose. A bad file name, a
                            // locked file or an unparsable recreate setting also leaves the level
                            // at 0 rather than failing the caller.
                            OpenTraceFile();
                        }
                    }
                    catch (Exception)
                    {
                        //
                        // Make sure we will never fail
                        // if environment value is something
                        // invalid.
                        //
                        s_level = 0;
                    }
                }

                return s_level;
            }
        }

        private static void OpenTraceFile()
        {
            //
            // Trace file name can also be set by environment.
            //
            string envValue;
            // A relative default name is resolved against the current directory of the host
            // process.
            string traceFileName = c_defaultTraceFile;
            envValue = Environment.GetEnvironmentVariable(ENV_TRACE_FILE);
            if (envValue != null)
            {
                traceFileName = envValue;
            }

            //
            // Allow user to request recreation of trace file.
            //
            int recreateTrace = 0;
            envValue = Environment.GetEnvironmentVariable(ENV_RECREATE_TRACE);
            if (envValue != null)
            {
                recreateTrace = Int32.Parse(envValue, CultureInfo.InvariantCulture);
            }
            // Only the exact value 1 truncates the file. Any other integer appends, and a
            // non-integer throws into the caller's catch.
            bool boolRecreateTrace = (recreateTrace == 1 ? true : false);
            OpenTraceFile(traceFileName, boolRecreateTrace);
        }

        /// <summary>
        /// This function will create a new trace file if appropriate.
        /// </summary>
        /// <param name="traceFileName">File to create.</param>
        /// <param name="recreateTrace">True if we are going to truncate old trace file.</param>
        private static void OpenTraceFile(string traceFileName, bool recreateTrace)
        {
            // FileShare.ReadWrite lets the log be read, or opened by another process, while this
            // writer holds it.
            FileMode fileMode = recreateTrace ? FileMode.Create : FileMode.Append;
            FileStream fs = File.Open(traceFileName, fileMode, FileAccess.Write, FileShare.ReadWrite);
            
            // The writer is never closed. Each write method flushes right away, so output is not
            // lost if the process ends.
            s_writer = new StreamWriter(fs);
        }

        /// <summary>
        /// Joins the items with commas and no spaces; null items add nothing. For example {1, null,
        /// "a"} gives "1,,a". An empty array gives an empty string.
        /// </summary>
        internal static string GetList(object[] list)
        {

            StringBuilder builder = new StringBuilder();
            bool  bFirst = true;
            foreach (object o in list)
            {
                if (!bFirst)
                {
                    builder.Append(',');
                }
                builder.Append(o);
                bFirst = false;
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// Global access to tracing.
        /// </summary>
        /// <remarks>
        /// NOTE: This function in fact makes no checks and trace output is
        /// done on every call.  If function is expensive to call you must
        /// check the trace level yourself to avoid performance hit.
        /// </remarks>
        /// <param name="format">Format string</param>
        /// <param name="args">Args to Format string</param>
        internal static void TraceInformation(string format, params object[] args)
        {
            // The format is applied with the current culture. A literal '{' or '}' in format that
            // is not a placeholder throws FormatException, so use WriteLine for text that is not a
            // format string.
            s_writer.WriteLine(format, args);
            s_writer.Flush();
        }


        /// <summary>
        /// Write trace information verbatim.  No processing will be
        /// done on this string... Not even Format processing.
        /// </summary>
        /// <param name="s">String to output.</param>
        internal static void WriteLine(string s)
        {
            s_writer.WriteLine(s);
            s_writer.Flush();
        }


        /// <summary>
        /// Display a datatable to disk.
        /// </summary>
        /// <param name="table">The table to display.</param>
        internal static void WriteDataTable(DataTable table)
        {
            if (table == null)
                return;
            
            // The output has a header line of column names, then one line per row, each indented
            // four spaces. A blank line ends the table.
            s_writer.Write("    ");
            bool fFirst = true;
            foreach (DataColumn col in table.Columns)
            {
                if (!fFirst)
                {
                    s_writer.Write(", ");
                }
                s_writer.Write(col.ColumnName);
                fFirst = false;
            }
            s_writer.WriteLine("");
            
            foreach (DataRow row in table.Rows)
            {
                fFirst = true;
                s_writer.Write("    ");
                foreach (DataColumn col in table.Columns)
                {
                    if (!fFirst)
                        s_writer.Write(", ");

                    fFirst = false;
                    // DBNull values come out as empty text.
                    s_writer.Write(row[col]);
                }
                s_writer.WriteLine("");
            }
            s_writer.WriteLine("");
            s_writer.Flush();
        }


        /// <summary>
        /// Trace a datasourceinformation object.  We will attempt to fetch the
        /// (standard set of) datasourceinformation properties and display them to the 
        /// trace file.
        /// </summary>
        /// <param name="dataSourceInformation">The information object to dump</param>
        internal static void TraceDataSourceInformationProperties(Microsoft.VisualStudio.Data.DataSourceInformation dataSourceInformation)
        {
            s_writer.WriteLine("");
            s_writer.WriteLine("DataSourceInformation Properties");
            
            // The properties are listed in a fixed order so that traces from different providers
            // can be compared line by line.
            TraceDataSourceInformationProperty(dataSourceInformation, "DataSourceName");
            TraceDataSourceInformationProperty(dataSourceInformation, "DataSourceProduct");
            TraceDataSourceInformationProperty(dataSourceInformation, "DataSourceVersion");
            TraceDataSourceInformationProperty(dataSourceInformation, "DataSourceCulture");
            TraceDataSourceInformationProperty(dataSourceInformation, "SupportsNestedTransactions");
            TraceDataSourceInformationProperty(dataSourceInformation, "CommandPrepareSupport");
            TraceDataSourceInformationProperty(dataSourceInformation, "CommandDeriveParametersSupport");
            TraceDataSourceInformationProperty(dataSourceInformation, "CommandDeriveSchemaSupport");
            TraceDataSourceInformationProperty(dataSourceInformation, "CommandExecuteSupport");
            TraceDataSourceInformationProperty(dataSourceInformation, "CommandParameterSupport");
            TraceDataSourceInformationProperty(dataSourceInformation, "SupportsCommandTimeout");
            TraceDataSourceInformationProperty(dataSourceInformation, "DefaultCatalog");
            TraceDataSourceInformationProperty(dataSourceInformation, "DefaultSchema");
            TraceDataSourceInformationProperty(dataSourceInformation, "SupportsAnsi92Sql");
            TraceDataSourceInformationProperty(dataSourceInformation, "IdentifierPartsCaseSensitive");
            TraceDataSourceInformationProperty(dataSourceInformation, "IdentifierPartsStorageCase");
            TraceDataSourceInformationProperty(dataSourceInformation, "SupportsQuotedIdentifierParts");
            TraceDataSourceInformationProperty(dataSourceInformation, "QuotedIdentifierPartsCaseSensitive");
            TraceDataSourceInformationProperty(dataSourceInformation, "QuotedIdentifierPartsStorageCase");
            TraceDataSourceInformationProperty(dataSourceInformation, "IdentifierOpenQuote");
            TraceDataSourceInformationProperty(dataSourceInformation, "IdentifierCloseQuote");
            TraceDataSourceInformationProperty(dataSourceInformation, "ServerSeparator");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogSupportedInDml");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogIsSuffixed");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "CatalogSeparator");
            TraceDataSourceInformationProperty(dataSourceInformation, "SchemaSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "SchemaSupportedInDml");
            TraceDataSourceInformationProperty(dataSourceInformation, "SchemaInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "SchemaInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "SchemaMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "SchemaSeparator");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "IndexSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "IndexInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "IndexInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "IndexMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "ViewSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "ViewInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ViewInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ViewMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "ProcedureSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "ProcedureInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ProcedureInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ProcedureMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableAliasSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableAliasInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableAliasInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "TableAliasMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnAliasSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnAliasInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnAliasInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "ColumnAliasMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "UserSupported");
            TraceDataSourceInformationProperty(dataSourceInformation, "UserInvalidStartCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "UserInvalidCharacters");
            TraceDataSourceInformationProperty(dataSourceInformation, "UserMaxLength");
            TraceDataSourceInformationProperty(dataSourceInformation, "ParameterPrefix");
            TraceDataSourceInformationProperty(dataSourceInformation, "ParameterPrefixInName");
            TraceDataSourceInformationProperty(dataSourceInformation, "DateLiteralPrefix");
            TraceDataSourceInformationProperty(dataSourceInformation, "DateLiteralSuffix");
            TraceDataSourceInformationProperty(dataSourceInformation, "LikeClauseUnderscore");
            TraceDataSourceInformationProperty(dataSourceInformation, "LikeClauseUnderscoreEscape");
            TraceDataSourceInformationProperty(dataSourceInformation, "LikeClausePercent");
            TraceDataSourceInformationProperty(dataSourceInformation, "LikeClausePercentEscape");
            TraceDataSourceInformationProperty(dataSourceInformation, "Host");
            TraceDataSourceInformationProperty(dataSourceInformation, "SID");
            TraceDataSourceInformationProperty(dataSourceInformation, "ServiceName");
            TraceDataSourceInformationProperty(dataSourceInformation, "Database");
            TraceDataSourceInformationProperty(dataSourceInformation, "InstanceName");
            
            s_writer.WriteLine("");
            s_writer.Flush();
        }


        /// <summary>
        /// Display a single named property of a data source info object.  The default toString() function
        /// will work on any property.
        /// </summary>
        /// <param name="dataSourceInformation">DataSourceInformation object to query</param>
        /// <param name="propertyName">Property name to query</param>
        private static void TraceDataSourceInformationProperty(Microsoft.VisualStudio.Data.DataSourceInformation dataSourceInformation, string propertyName)
        {
            // Properties the provider does not report are skipped instead of printed as empty, so
            // the dump only shows what the source supplies.
            if (dataSourceInformation.Contains(propertyName))
            {
                s_writer.WriteLine("{0}: {1}", propertyName, dataSourceInformation[propertyName]);
            }
        }
     }
}
