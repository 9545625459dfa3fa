/*
 * Holds the shared constants for the data tools: connection-string option keys and values, project
 * template and provider names, toolbox assembly identity parts, per-provider SQL wording,
 * punctuation, wizard step names and dialog checkbox names. The arrays DataAdapterName and
 * InfoTable use one provider order (SQL Server, DB2, Oracle, Sybase, Shadow), so a single index
 * selects matching entries across them. TalraRaProjectTemplateName has only the first four of
 * those. FixUpDataView loads an embedded XML resource, rewrites one command handler reference when
 * the host Visual Studio version does not start with "8", and returns the text in a fresh
 * MemoryStream rewound to the start.
 */
using System;
using System.Data;
using System.CodeDom;
using System.Drawing;
using Microsoft.VisualStudio.Data;
using System.Reflection;
using System.Resources;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.IO;
using Microsoft.Win32;
using EnvDTE;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

namespace JalroNia.VisualStudio.DataTools.Common
{
    /// <summary>
    /// Never instantiated, because the constructor is private; every member is const or static.
    /// </summary>
    internal sealed class Constants
    {
        #region Internal String
        // internal constants used by the common and different ADO.Net data providers
        private const string footprint = "$Revision:   1.15  $";
        /// <summary>
        /// Connection-string keywords, written with spaces exactly as they appear in the option
        /// name, for example "Max Pool Size" rather than MaxPoolSize.
        /// </summary>
        internal const string ConnectionReset = "Connection Reset";
        internal const string CursorDescriptionCache = "Cursor Description Cache";
        internal const string CursorsWithHold = "Cursors With Hold";
        internal const string DeferPrepare = "Defer Prepare";
        internal const string Enlist = "Enlist";
        internal const string LoadBalanceTimeout = "Load Balance Timeout";
        internal const string MaxPoolSize = "Max Pool Size";
        internal const string MinPoolSize = "Min Pool Size";
        internal const string MaxStatementCacheSize = "Max Statement Cache Size";
        internal const string StatementCacheMode = "Statement Cache Mode";
        internal const string PersistSecurityInfo = "Persist Security Info";
        internal const string Pooling = "Pooling";
        internal const string CacheColumnInfo = "Cache Column Info";
        internal const string Encryption = "Encryption";
        internal const string UpdateBatchSize = "UpdateBatchSize";
        internal const string TextSize = "Text Size";
        internal const string CloneConnectionIfNeeded = "Clone Connection If Needed";
        internal const string PacketSize = "Packet Size";
        internal const string SelectMethod = "Select Method";
        internal const string FetchBufferSize = "Fetch Buffer Size";
        internal const string FetchArraySize = "Fetch Array Size";
        internal const string ServerType = "Server Type";
        internal const string ServerSideResultSetCache = "Enable Server Result Cache";
        internal const string BatchUpdateBehavior = "Batch Update Behavior";
        internal const string WireProtocolMode = "Wire Protocol Mode";
        internal const string SchemaOptions = "Schema Options";
        internal const string SessionDataUnit = "Session Data Unit";

        /// <summary>
        /// Option values, not keywords; the ArrayBind names pair with BatchUpdateBehavior, and
        /// Dedicated, Cursor and Direct are SelectMethod-style choices.
        /// </summary>
        internal const string NoOptimizations = "NoOptimizations";
        internal const string ArrayBindOnlyInserts = "ArrayBindOnlyInserts";
        internal const string ArrayBindWhenPossible = "ArrayBindWhenPossible";
        internal const string Dedicated = "Dedicated";
        internal const string Cursor = "Cursor";
        internal const string Direct = "Direct";


        /// <summary>
        /// Zip template file names, indexed SQL Server, DB2, Oracle, Sybase; there is no Shadow
        /// entry, so index 4 is out of range here.
        /// </summary>
        internal static readonly string [] TalraRaProjectTemplateName = 
            {
            "Progress TalraRa SQL Server Project.zip",
              "Progress TalraRa DB2 Project.zip", 
              "Progress TalraRa Oracle Project.zip",  
             "Progress TalraRa Sybase Project.zip" 
            }; 

        /// <summary>
        /// The generic provider template lives apart from the indexed array above, and each
        /// ProjectName value is the matching file name without ".zip".
        /// </summary>
        internal const string TalraRaGenericProviderProject = "Progress TalraRa Generic Provider Project.zip";
        internal const string TalraRaDB2ProjectName = "Progress TalraRa DB2 Project";
        internal const string TalraRaOracleProjectName = "Progress TalraRa Oracle Project";
        internal const string TalraRaSqlServerProjectName = "Progress TalraRa SQL Server Project";
        internal const string TalraRaSybaseProjectName = "Progress TalraRa Sybase Project";
        internal const string TalraRaGenericProviderProjectName = "Progress TalraRa Generic Provider Project";
        internal const string TalraRaShadowProjectName = "Progress TalraRa Shadow Project";

        /// <summary>
        /// Language identifiers used to choose between the C# and VB code paths, for example the
        /// two declarations further down.
        /// </summary>
        internal const string Csharp = "CSharp";
        internal const string VisualBasic = "VisualBasic";

        /// <summary>
        /// Each assembly name also appears as the last column of the matching InfoTable row.
        /// </summary>
        internal const string DB2ProviderAssembly = "JalroNia.DB2";
        internal const string OracleProviderAssembly = "JalroNia.Oracle";
        internal const string SqlServerProviderAssembly = "JalroNia.SQLServer";
        internal const string SybaseProviderAssembly = "JalroNia.Sybase";
        internal const string ShadowProviderAssembly = "JalroNia.Shadow";
        #endregion

        #region Guid
        // internal constants for DataConnecton UIControl

        internal readonly static string [] DataAdapterName = 
            {
                "SQLServerDataAdapter", 
                "DB2DataAdapter", 
                "OracleDataAdapter", 
                "SybaseDataAdapter", 
                "ShadowDataAdapter"
            }; 
        #endregion

        #region Strings
        internal const string ToolBoxAssemblyVersion = "3.5.0.0";
        internal const string ToolBoxAssemblyCulture = "Neutral";
        internal const string ToolBoxAssemblyPublicKeyToken = "c84cd5c63851e072";
        /// <summary>
        /// Starts with a comma so the result can be appended straight after an assembly or type
        /// name to make a full name.
        /// </summary>
        internal const string StringFormatForFullName = ",Version={0},Culture={1},PublicKeyToken={2}";

        /// <summary>
        /// Toolbox tab captions, one per provider; the Shadow caption is declared separately below.
        /// </summary>
        internal const string DB2TabName = "Connect for ADO.NET DB2 Provider";
        internal const string OracleTabName = "Connect for ADO.NET Oracle Provider";
        internal const string SqlServerTabName = "Connect for ADO.NET SQL Provider";
        internal const string SybaseTabName = "Connect for ADO.NET Sybase Provider";

        /// <summary>
        /// Five GUID strings in braces, the same count as DataAdapterName.
        /// </summary>
        internal readonly static string [] ProiverGuid = 
            {
                "{CFFDE449-2534-4c5c-828F-D7539645255D}",
                "{4C265A67-0C8E-48d1-A97F-462FC80AF696}",
                "{8A881BD0-083F-4d7d-8FA1-5BB701321245}",
                "{026A99CB-39F4-4454-9A19-702F000E8333}",
                "{367588FA-E58E-4E8C-B68D-B819D5E3FC67}"
            };


        internal const string ShadowTabName = "Shadow ADO.NET Provider";

        // begin db2/oracle/sybase connection object modification
        internal const string GuidDataCmdId = "{501822E1-B5AF-11d0-B4DC-00A0C91506EF}";
        /// <summary>
        /// Used together with GuidDataCmdId, since a Visual Studio command is identified by its
        /// GUID plus a numeric ID.
        /// </summary>
        internal const uint CmdIdModifyConnection = 0x3025;
        // end db2/oracle/sybase connection object modification

        // for sybase connection object modification
        internal const string ConnectionName = "My Connection";

        /// <summary>
        /// Server type names, one for each of the five providers.
        /// </summary>
        internal const string MicrosoftSqlServer = "Microsoft SQL Server";
        internal const string SybaseSqlServer = "Sybase SQL Server";
        internal const string Db2Server = "DB2";
        internal const string OracleServer = "Oracle";
        internal const string ShadowServer = "Shadow Server";

        // info table
        internal static readonly string [,] InfoTable = 
        {
             {"\"", "\"", "DROP COLUMN", "ALTER COLUMN", "", "", "DEFAULT", "JalroNia.SQLServer" }, // sqlserver
             {"\"", "\"", "DROP COLUMN", "ALTER COLUMN", "SET DATA TYPE ", "", "WITH DEFAULT", "JalroNia.DB2" }, // db2
             {"\"", "\"", "DROP COLUMN", "MODIFY", "", "NULL", "DEFAULT", "JalroNia.Oracle" }, // oracle
             {"[", "]", "DROP", "MODIFY", "", "NULL", "DEFAULT","JalroNia.Sybase" }, // sybase
             {"", "", "DROP COLUMN", "ALTER COLUMN", "SET DATA TYPE ", "", "WITH DEFAULT", "JalroNia.Shadow" }, // shadow
        };

        /// <summary>
        /// Base name of the resource set used for this assembly's localized strings.
        /// </summary>
        internal const string DatatoolResource = "JalroNia.VisualStudio.DataTools.Resources";

        /// <summary>
        /// Punctuation pieces for building SQL and connection strings; Tab holds four spaces, not a
        /// tab character.
        /// </summary>
        internal const string EqualsSign = "=";
        internal const string PlusSign = "+";
        internal const string Space = " ";
        internal const string Semicolon = ";";
        internal const string EmptyQuotes = "\"\"";
        internal const string DoubleQuotes = "\"";
        internal const string DotSeparator = ".";
        internal const string Tab = "    ";
        internal const string CarriageReturnLineFeed = "\r\n";
        internal const string OpeningSquareBracket = "[";
        internal const string ClosingSquareBracket = "]";
        internal const string OpeningAngleBracket = "(";
        internal const string ClosingAngleBracket = ")";
        internal const string Comma = ",";
        #endregion

        #region Misc Constants
        //
        // Performance Tuning Wizard

        //
        // we need to generate a SharedGlobalVariable to hold the data we get back
        // from the UI side of the performance tuning wizard.
        //
        internal const string GeneratedPerfWizardOptionsDeclarationCSharp = "String GeneratedPerfWizardOptions;";
        /// <summary>
        /// C# and VB forms of the same declaration; both declare the variable named by
        /// GeneratedPerfWizardOptions.
        /// </summary>
        internal const string GeneratedPerfWizardOptionsDeclarationVB = "Dim GeneratedPerfWizardOptions As String";
        internal const string GeneratedPerfWizardOptions = "GeneratedPerfWizardOptions";

        /// <summary>
        /// Suffix appended to names that refer to columns.
        /// </summary>
        internal const string ColumnSuffix = "Column";

        // new table wizard
        internal const string Welcome = "Welcome";
        /// <summary>
        /// Wizard and step identifiers; Finished is upper case, unlike the other step names.
        /// </summary>
        internal const string PerformaceTuningWizardFramework = "PerformaceTuningWizardFramework";
        internal const string ShowResult = "ShowResult";
        internal const string TableWizardName = "TableWizard";

        internal const string WelcomeStep = "WelcomeStep";
        internal const string TableNameStep = "TableName";
        internal const string ColumnDetailStep = "AddColumn"; 
        internal const string PrimaryKeyStep = "AddPrimaryKey";
        internal const string UniqueKeyStep = "AddUniqueKey";
        internal const string ForeignKeyStep = "AddForeignKey";
        internal const string ReviewSqlStep = "ReviewSql";
        internal const string ReviewSqlEditStep = "ReviewSqlEdit";
        internal const string Finished = "FINISHED";
        /// <summary>
        /// Bare file names; the FullPath constants below are the same files as manifest resource
        /// names, qualified with the namespace and folder.
        /// </summary>
        internal const string LogoFileName = "talraralogo.jpg";
        internal const string BackgroundImageFileName = "wizardSideA.bmp";
        internal const string LogoFullPath = "JalroNia.VisualStudio.DataTools.WizardFramework.talraralogo.jpg";
        internal const string BackgroundImageFullPath = "JalroNia.VisualStudio.DataTools.WizardFramework.wizardSideA.bmp";
   
        /// <summary>
        /// Label given to a data type that cannot be identified.
        /// </summary>
        internal const string UnknownDataType = "Unknown";

         // new view wizard
        internal const string ViewWizardName = "ViewWizard";
        /// <summary>
        /// View wizard step names, kept apart from the table wizard names so the two wizards never
        /// clash.
        /// </summary>
        internal const string WelcomeStepView = "WelcomeStepView";
        internal const string ViewNameStep    = "ViewName";
        internal const string SelectTablesStep = "SelectTables";
        internal const string ReviewSqlViewStep = "ReviewSqlView";

        /// <summary>
        /// Names for the table definition view and its information step.
        /// </summary>
        internal const string OpenTableDefinitionName = "OpenTableDefinition";
        internal const string ShowTableInformationStep = "ShowTableInformation";

        internal const string DevCenterWebpageUrl = "http://www.devcenter.example/developer/net/index.asp";

        /// <summary>
        /// Same keywords as InfoTable columns 2, 3 and 6; Sybase uses DROP and MODIFY, and DB2 uses
        /// WITH DEFAULT.
        /// </summary>
        internal const string DropColumn = "DROP COLUMN";
        internal const string DropColumnSybase = "DROP";
        internal const string AlterColumn = "ALTER COLUMN";
        internal const string AlterColumnSybase = "MODIFY";

        internal const string DefaultValue = "DEFAULT";
        internal const string DefaultValueDb2 = "WITH DEFAULT";

        // file dialog
        internal const string ShowDescription     = "cbxShowDescription";
        /// <summary>
        /// Control names of checkboxes in the options dialog; each begins with "cbx".
        /// </summary>
        internal const string IncludeSynonyms     = "cbxIncludeSynonyms";
        internal const string ColumnDefaults      = "cbxColumnDefaults";
        internal const string ParameterDefaults   = "cbxParameterDefaults";
        internal const string ParameterDirections = "cbxParameterDirections";
        internal const string ProcedureDefinition = "cbxProcedureDefinition";
        internal const string ViewDefinition      = "cbxShowViewDefinition";
        internal const string IgnorePermissions   = "cbxIgnorePermissions";
        internal const string ShowAll             = "cbxShowAll";
        internal const string ShowNone            = "cbxShowNone";
        /// <summary>
        /// Lock target for FixUpDataView, so only one call at a time loads and rewrites a resource.
        /// </summary>
        static object syncObject = new object();
        #endregion

        /// <summary>
        /// Private so no instance can be created; callers reach every member through the type name.
        /// </summary>
        private Constants()
        {
        }

        #region Internal Functions

        //
        // FixUpDataView loads an XML resource from this assembly
        // and then checks the version of VS.  If it sees that the
        // version is not right for the command ID it replaces that
        // guid with the right one.
        //
        internal static MemoryStream FixUpDataView(string xmlName)
        {
            // The whole load, rewrite and copy runs under the lock.
            lock (syncObject)
            {
                //
                // Load resource from manifest
                //
                Assembly assembly = Assembly.GetExecutingAssembly();
                // xmlName must be the full manifest resource name, namespaced like LogoFullPath;
                // for an unknown name this returns null and the StreamReader constructor then
                // throws.
                Stream s = assembly.GetManifestResourceStream(xmlName);
                StreamReader reader = new StreamReader(s);
                String AFile = reader.ReadToEnd();
                // Closing the reader also closes the resource stream, so the resource is fully
                // read and released before the text is edited.
                reader.Close();

                //
                // Check if the command ID is matching the correct version of VS
                // If not, we'll need to replace it with the right guid.
                //
                EnvDTE.DTE dte = Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
                // Compares against the DTE version string; for example "8.0" keeps the text as
                // loaded, while "9.0" or "10.0" takes the replacement.
                if (!dte.Version.StartsWith("8"))
                {
                    // Replaces every occurrence of the command handler name with a bare GUID
                    // string.
                    AFile = AFile.Replace("Microsoft.VisualStudio.DataTools.DBPackage.VDT_OLEDB_CommandHandler_TableTools", "884DD964-5327-461f-9F06-6484DD540F8F");
                }

                //
                // Slightly awkward operation here. We could modify the DataView to change the command id.
                // If we instead opt to generate files, we need to make sure the files only exist for Whidbey
                // or Everett. We'll do it at runtime.
                //
                var localstream = new MemoryStream(AFile.Length);
                // The writer is flushed but never closed, because closing it would also close
                // localstream before the caller can read it; the initial capacity counts
                // characters, and the MemoryStream grows if the encoded bytes need more room.
                StreamWriter writer = new StreamWriter(localstream);
                writer.Write(AFile);
                writer.Flush();
                // Writing leaves the position at the end, so it is reset to zero; otherwise the
                // caller would read nothing.
                localstream.Position = 0;
                return localstream;
            }
        }

        #endregion Internal Functions
    }
}
