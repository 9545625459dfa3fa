using System;
using System.CodeDom;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Resources;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

namespace JalroNia.VisualStudio.DataTools.Common
{
    internal static class CommonUtility
    {
        #region Internals

        // general function that checks if string is null or empty
        internal static bool IsEmpty(string str)
        {
            // Whitespace-only strings count as not empty.
            return ((null == str) || (0 == str.Length)); 
        }

        // get sqlstate stored in DbException
        internal static string GetSQLState(DbException exception)
        {
            String SQLState = null;
            // The key is read only from exception.Data. Exceptions without it, or with a null
            // entry, report "00000".
            if (exception.Data != null)
                SQLState = (String)(exception.Data["JalroNia.SQLState"]);
            
            if (SQLState == null)
                SQLState = "00000";
            
            return SQLState;
        }
        
        /// <summary>
        /// SplitIntoParts.  Take a character delimited string and split it into
        /// component parts.
        /// </summary>
        /// <param name="partsCount">Expected number of parts in the array</param>
        /// <param name="identifier">Delimited string to split into parts.</param>
        /// <returns>Array of identifier parts.</returns>
        /// <exception cref="System.FormatException">Thrown if we find an invalid string</exception>
        internal static string[] SplitIntoParts(int partsCount, string identifier)
        {
            // Parts are kept in the order they appear, and unused leading slots are filled with
            // null later. For example partsCount 3 with "a.b" gives {null, "a", "b"}.
            string[] caParts = new string[partsCount];
            int iPart = 0;

            if (identifier != null)
            {
                int iStart = 0;
                int index = 0;
                bool isQuote = false;
                while (index < identifier.Length)
                {
                    // Inside double quotes, dots do not split. A doubled quote "" is an escaped
                    // quote and does not end the quoted section. The quotes stay in the returned
                    // part, for example "\"x.y\".z" with 2 parts gives {"\"x.y\"", "z"}.
                    if (isQuote)
                    {
                        //
                        // Skip ahead until finding a final quote. If we find an extra quote,
                        // we will skip over that.
                        //
                        if (identifier[index] == '\"')
                        {
                            if (index + 1 < identifier.Length && identifier[index + 1] == '\"')
                            {
                                index += 1; 
                            }
                            else
                            {
                                isQuote = false;
                            }
                        }
                        index += 1;
                    }
                    else
                    {
                        if (identifier[index] == '.')
                        {
                            // Throws when there are more dot-separated parts than partsCount. For
                            // example "a.b.c" with 2 parts throws.
                            if (iPart >= caParts.Length)
                            {
                                throw new System.FormatException();                                
                            }
                            //
                            // Note.  Although we will consume the dot, we will not return
                            // it in the resulting string.
                            //
                            caParts[iPart] = identifier.Substring(iStart, (index-iStart)).Trim();
                            iPart += 1;
                            iStart = index+1;
                        }
                        else if (identifier[index] == '\"')
                        {
                            isQuote = true;
                        }
                        index += 1;
                    }
                }

                // An empty or null identifier adds no part, so every slot comes back null. A
                // trailing dot such as "a." gives an empty last part, not null.
                if (identifier.Length > 0)
                {
                    if (iPart >= caParts.Length)
                    {
                        throw new System.FormatException();
                    }
                    caParts[iPart] = identifier.Substring(iStart).Trim();
                    iPart += 1;
                }
            }

            // we can expect we get back n parts, if we don't, fill in with null.
            int missedParts = caParts.Length - iPart;
            if (missedParts > 0)
            {
                // The parts are moved right by missedParts, working from the end so that no source
                // slot is overwritten before it is copied. Then the front slots are set to null.
                int index = caParts.Length;

                while (index > 0)
                {
                    index -= 1;
                    if (index >= missedParts)
                    {
                        caParts[index] = caParts[index - missedParts];
                    }
                    else
                    {
                        caParts[index] = null;
                    }
                }
            }
        
            return caParts;
        }
      

        /// <summary>
        /// SplitIntoParts.  Take a character delimited string and split it into
        /// component parts.
        /// </summary>
        /// <param name="partsCount">Expected number of parts in the array</param>
        /// <param name="identifier">Delimited string to split into parts.</param>
        /// <returns>Array of identifier parts.</returns>
        /// <exception cref="System.FormatException">Thrown if we find an invalid string</exception>
        internal static string[] SplitIntoPartsWithBrackets(int partsCount, string identifier)
        {
            String[] caParts = null;

            caParts = new string[partsCount];
            if(identifier != null)
            {
                int iPart = 0;
                int iStart = 0;
                int index = 0;
                char cSet = '\0';
                for(; index < identifier.Length; ++index)
                {
                    // Square brackets and double quotes each start a section where dots do not
                    // split. Inside a section only its own closer counts, and a doubled closer
                    // ("]]" or "\"\"") is an escaped character.
                    if('[' == identifier[index] && '\0' == cSet)
                    {
                        cSet = ']';
                    }
                    else if(']' == identifier[index] && ']' == cSet)
                    {
                        if(index < identifier.Length - 1 && ']' == identifier[index + 1])
                        {
                            ++index;
                        }
                        else
                        {
                            cSet = '\0';
                        }
                    }
                    else if('"' == identifier[index] && '\0' == cSet)
                    {
                        cSet = '"';
                    }
                    else if('"' == identifier[index] && '"' == cSet)
                    {
                        if(index < identifier.Length - 1 && '"' == identifier[index + 1])
                        {
                            ++index;
                        }
                        else
                        {
                            cSet = '\0';
                        }
                    }
                    else if('.' == identifier[index] && '\0' == cSet)
                    {
                        // Throws when there are more parts than partsCount, the same as
                        // SplitIntoParts. Unlike that method, parts are not trimmed.
                        if(iPart == caParts.Length)
                        {
                            throw new System.FormatException();
                        }
                        caParts[iPart] = identifier.Substring(iStart, index - iStart);
                        ++iPart;
                        iStart = index + 1;
                    }
                }
                if(identifier.Length > 0)
                {
                    if(iPart == caParts.Length)
                    {
                        throw new System.FormatException();
                    }
                    caParts[iPart] = identifier.Substring(iStart);
                }
            }

            // Right justification counts the trailing null slots. For example partsCount 3 with
            // "[a.b].c" gives {"[a.b]", "c", null}, then {null, "[a.b]", "c"}.
            int emptyElements = 0;

            // Right justify parts:
            for(int i = caParts.Length - 1; 0 <= i; --i)
            {
                if(null != caParts[i])
                {
                    break;
                }
                ++emptyElements;
            }

            string[] caCopyOfParts = caParts;
            caParts = new string[caCopyOfParts.Length];

            Array.Copy(caCopyOfParts, 0, caParts, emptyElements, caParts.Length - emptyElements);

            return caParts;
        }

        //
        // Function to log error in event log
        //
        internal static bool LogErrorInEventLog(System.Exception ex)
        {
            // Any failure, including creating the source without the rights to do so, is swallowed
            // and reported as false. Callers must not rely on the entry being written.
            EventLog myLog = new EventLog();
            try
            {
                //
                // Check to see whether the source exists
                // otherwise, we will need to create source
                //
                string evtLogSource = "Progress TalraRa";
                // An event source has to exist before WriteEntry can use it. Here it is registered
                // under the Application log the first time it is needed.
                if (!(EventLog.SourceExists(evtLogSource)))
                    EventLog.CreateEventSource(evtLogSource, "Application");

                myLog.Source = evtLogSource; 

                // write the error message to log
                myLog.WriteEntry(ex.Message,
                                EventLogEntryType.Error);

                return true;
            }
            catch (Exception)
            {
                // can't do anything anymore
            }

            return false;
        }
        #endregion
    }
}
