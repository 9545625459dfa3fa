/*
 * Records errors and history events through the MV8 data context built from the "MV8" connection
 * string. Errors go to the database first and fall back to a size-capped text file when that write
 * throws. History events go to the database only, and their failures are dropped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Configuration;

using NORSAREL.DataAccess.MV;
using NORSAREL.Constants;

namespace NORSAREL.Logging
{
    public static class Logger
    {
        /// <summary>
        /// Any exception from the database path, including the range checks, sends the entry to the
        /// file; exceptions from the file path reach the caller.
        /// </summary>
        public static void LogError(Project project, ErrorLevel level, String ex)
        {
            try
            {
                LogSql((Int32)project, (Int32)level, ex);
            }
            catch
            {
                LogFile((Int32)project, (Int32)level, ex);
            }
        }

        public static void LogHistory(Int32 IPID, String Event, String detail)
        {
            // Every failure here, including a missing "MV8" connection string, is swallowed, so
            // history rows can be lost without notice.
            try
            {
                // The identifier is zero-padded to nine digits, e.g. 42 prints as 000000042.
                Debug.WriteLine("Log History | " + IPID.ToString("000000000") + " | Event: " + Event + " | Detail: " + detail);

                using (MV8DataContext mv8Database = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString))
                {
                    History h = new History();
                    h.IPID = IPID;
                    h.Event = Event;
                    h.Detail = detail;
                    h.datetime = DateTime.Now;

                    mv8Database.Histories.InsertOnSubmit(h);
                    mv8Database.SubmitChanges();
                }
            }
            catch
            {

            }
        }

        private static void LogSql(Int32 ProjectCode, Int32 ErrorLevel, String exc)
        {
            // Both codes are cast to Byte for the Severity and Product columns, so values outside
            // 0 to 255 throw before anything is written.
            if (!(ErrorLevel >= 0 && ErrorLevel <= 255))
            {
                throw new ArgumentOutOfRangeException("ErrorLevel");
            }

            if (!(ProjectCode >= 0 && ProjectCode <= 255))
            {
                throw new ArgumentOutOfRangeException("ProjectCode");
            }

            Debug.WriteLine(exc);

            // This is the stack of the logging call itself, not of whatever produced the message.
            String StackText = System.Environment.StackTrace;

            using (MV8DataContext dbMv = new MV8DataContext(ConfigurationManager.ConnectionStrings["MV8"].ConnectionString))
            {
                Error err = new Error();
                err.datetime = DateTime.Now;
                err.Ex = exc;
                err.Location = "";
                err.Severity = (Byte)ErrorLevel;
                err.Product = (Byte)ProjectCode;
                err.StackTrace = StackText;

                dbMv.GetTable<Error>().InsertOnSubmit(err);
                dbMv.SubmitChanges();
            }
        }

        private static void LogFile(Int32 ProjectCode, Int32 ErrorLevel, String exc)
        {
            // Codes are right-aligned to four characters, e.g. project 3, level 2 gives "│    3 │
            // 2 │ message".
            String line = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")
                  + " │ " + ProjectCode.ToString().PadLeft(4)
                  + " │ " + ErrorLevel.ToString().PadLeft(4)
                  + " │ " + exc + Environment.NewLine;

            String file = NORSAREL.Constants.Logging.LogFile;

            // Rolling happens only once the existing file has reached MaxLogSize, before this line
            // is appended.
            if (LogFileManagement.isLogFull())
                LogFileManagement.RollLogs();

            try
            {
                File.AppendAllText(file, line);
            }
            catch
            {
                // After a failed append the log is rolled and the append retried once; if that
                // also fails, a 250 ms pause follows and the file is overwritten with only this
                // line.
                try
                {
                    LogFileManagement.RollLogs();
                    File.AppendAllText(file, line);
                }
                catch
                {
                    Thread.Sleep(250);
                    File.WriteAllText(file, line);
                }
            }
        }

        /// <summary>
        /// These numbers are what is stored as Product, so renumbering changes the meaning of rows
        /// already written.
        /// </summary>
        public enum Project
        {
            Other = 0,
            KcArchitecture = 1,
            Meta = 2,
            MV = 3,
            Business = 4
        }

        public enum ErrorLevel
        {
            Information = 1,
            Warning = 2,
            Error = 3,
            Critical = 4
        }
    }
}
