/*
 * Rotates the text log that serves as the logger's fallback: the size check tells callers when to
 * roll, and rolling moves the current file to a timestamped name and starts an empty one.
 */
using System;
using System.IO;

using NORSAREL.Constants;

namespace NORSAREL.Logging
{
    public static class LogFileManagement
    {
        internal static bool isLogFull() 
        { 
            FileInfo info = new FileInfo(NORSAREL.Constants.Logging.LogFile);
            return info.Exists && info.Length >= NORSAREL.Constants.Logging.MaxLogSize; 
        }

        internal static void RollLogs()
        {
            // The archive keeps only the base name and extension, so it resolves against the
            // current directory, named like base_MMddyyyy_HHmmss plus the original extension.
            File.Move(NORSAREL.Constants.Logging.LogFile, Path.GetFileNameWithoutExtension(NORSAREL.Constants.Logging.LogFile) + "_" + DateTime.Now.ToString("MMddyyyy_HHmmss") + Path.GetExtension(NORSAREL.Constants.Logging.LogFile));
            File.WriteAllText(NORSAREL.Constants.Logging.LogFile, "");
        }
    }
}
