namespace NORSAREL.Constants
{
    /// <summary>
    /// Where NORSAREL.Logging writes entries that could not reach the database. These are static
    /// fields, not consts, so a host can point them elsewhere at start-up.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// The log file. A relative path is taken from the current working directory.
        /// </summary>
        public static string LogFile = "NORSAREL.log";

        /// <summary>
        /// The size in bytes at which the log file is rolled over.
        /// </summary>
        public static long MaxLogSize = 1024 * 1024;
    }
}
