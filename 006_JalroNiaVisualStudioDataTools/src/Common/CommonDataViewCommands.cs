using System;

namespace JalroNia.VisualStudio.DataTools.Common
{
    /// <summary>
    /// Defines the commands that appear on the data node context menus in the Server Explorer
    /// window (Table, View, etc.) as buttons at the top of the Server Explorer window and as
    /// toolbar buttons on the Add New Data Source page.
    /// </summary>
    internal static class CommonDataViewCommands
    {
        //
        // The command GUID must match the GUID in the Guids.cs file used by this 
        // PackageRegistration and used to define the shell commands in the command table(.vsct). 
        // This GUID is used when we register the command and our call to QueueStatus().
        //
        public static readonly Guid guidVSPackageBasedProviderCmdSet = 
            new Guid("00B01FE6-6D40-4378-BB74-D7C49172EE32");

        //
        // The command IDs are defined in the .vsct file in the "Symbols" section under "GuidSymbol".
        // For example, the cmdidPerformanceTuning value below corrseponds to the pattern found
        // in the .vsct file.
        //
        /// <summary>
        /// Defines the cmdidCreateTable command.
        /// </summary>
        public const int cmdidCreateTable           = 0x100;

        /// <summary>
        /// Defines the cmdidPerformanceTuning command.
        /// </summary>
        public const int cmdidPerformanceTuning     = 0x105;

        /// <summary>
        /// Defines the cmdidOpenDefinition command.
        /// </summary>
        public const int cmdidOpenDefinition        = 0x107;

        /// <summary>
        /// Defines the cmdidDropTable command.
        /// </summary>
        public const int cmdidDropTable             = 0x108;

        /// <summary>
        /// Defines the cmdidUpdateDefinition command.
        /// </summary>
        public const int cmdidUpdateDefinition      = 0x109;

        /// <summary>
        /// Defines the cmdidCopyDefinition command.
        /// </summary>
        public const int cmdidCopyDefinition        = 0x10A;

        /// <summary>
        /// Defines the cmdidAddNewView command.
        /// </summary>
        public const int cmdidAddNewView            = 0x110;

        /// <summary>
        /// Defines the cmdidOpenViewDefinition command.
        /// </summary>
        public const int cmdidOpenViewDefinition    = 0x111;

        /// <summary>
        /// Defines the cmdidDropView command.
        /// </summary>
        public const int cmdidDropView              = 0x112;

        /// <summary>
        /// Defines the cmdidUpdateViewDefinition command.
        /// </summary>
        public const int cmdidUpdateViewDefinition  = 0x113;

        /// <summary>
        /// Defines the cmdidCopyViewDefinition command.
        /// </summary>
        public const int cmdidCopyViewDefinition    = 0x114;

        /// <summary>
        /// Defines the cmdidTalraRaPerfTuningTools command.
        /// </summary>
        public const int cmdidTalraRaPerfTuningTools = 0x120;

        /// <summary>
        /// Defines the cmdidTalraRaDevCenterTools command.
        /// </summary>
        public const int cmdidTalraRaDevCenterTools = 0x121;
    }
}
