/*
 * Logger records messages and exceptions as DebugInfo rows for one project and can open or
 * annotate matching bug records. A constructor resolves the project by name or ID and fixes
 * ProjectID and debugLevel. Every Write overload goes through WriteInternal, which stamps the row
 * with the time, level and a formatted stack trace and submits it at once. The string overloads
 * are filtered by severity against debugLevel; the exception overloads are not. OpenBug then
 * checks for bugs with the same description and project, and either creates one through BugLogger
 * or appends a note to each match. All queries and submits share the single data context that
 * Dispose closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using NORSAREL.DataAccess.BuggerAll;
using NORSAREL.Business.Bugs;

namespace NORSAREL.Architecture.Logging
{
    public class Logger : IDisposable
    {
        /// <summary>
        /// Info is an alias with the same value as NoDetail, 1.
        /// </summary>
        public enum DebugLevel { Invalid = 0, NoDetail = 1, MinorDetail =2, MajorDetail = 3, RidiculousDetail = 4, Info = NoDetail };
        public enum Severity { Invalid = 0, Information = 1, Warning = 2, Error = 3, Critical = 4  };

        /// <summary>
        /// The level is set only in constructors. A Logger built with Invalid (0) needs severity 5
        /// or more, so no string message ever passes.
        /// </summary>
        public readonly DebugLevel debugLevel = DebugLevel.Invalid;
        /// <summary>
        /// The value -1 means no project was resolved. WriteInternal refuses to write while it
        /// holds.
        /// </summary>
        public readonly int ProjectID = -1;

        private BuggerAllDataContext dc = new BuggerAllDataContext();

        /// <summary>
        /// This constructor always throws, so every usable Logger comes from one of the project
        /// lookups below.
        /// </summary>
        public Logger()
        {
            throw new NotImplementedException("This constructor for use in Unit Tests only");
        }

        /// <summary>
        /// The name match ignores case, and the first matching project wins. The level defaults to
        /// RidiculousDetail, which lets every string message through.
        /// </summary>
        public Logger(string ProjectName)
        {
            debugLevel = DebugLevel.Invalid;
            ProjectID = -1;
            dc = new BuggerAllDataContext();

            // Count and First each run the query, so the project table is read twice.
            var map = from p in dc.Projects where p.Name.ToLower() == ProjectName.ToLower() select p;
            if (map.Count() == 0)
                throw new ArgumentOutOfRangeException("ProjectName", "ProjectName passed to logger does not exist in BuggerAll Database (" + ProjectName + ")");

            ProjectID = map.First().ID;
            debugLevel = DebugLevel.RidiculousDetail;
        }

        /// <summary>
        /// This constructor does the same lookup by name but uses the level the caller passes.
        /// </summary>
        public Logger(string ProjectName, DebugLevel lvl)
        {
            debugLevel = DebugLevel.Invalid;
            ProjectID = -1;
            dc = new BuggerAllDataContext();

            var map = from p in dc.Projects where p.Name.ToLower() == ProjectName.ToLower() select p;
            if (map.Count() == 0)
                throw new ArgumentOutOfRangeException("ProjectName", "ProjectName passed to logger does not exist in BuggerAll Database (" + ProjectName + ")");

            ProjectID = map.First().ID;
            debugLevel = lvl;
        }

        /// <summary>
        /// The ID is kept only if a project row with that ID exists; otherwise it throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Logger(Int32 projectID)
        {
   
            debugLevel = DebugLevel.Invalid;
            ProjectID = -1;
            dc = new BuggerAllDataContext();

            var map = from p in dc.Projects where p.ID == projectID select p;
            if (map.Count() == 0)
                throw new ArgumentOutOfRangeException("projectID", "Project ID passed to logger does not exist in BuggerAll Database");

            ProjectID = projectID;
            debugLevel = DebugLevel.RidiculousDetail;

        }

        public Logger(Int32 projectID, DebugLevel lvl)
        {

            debugLevel = DebugLevel.Invalid;
            ProjectID = -1;
            dc = new BuggerAllDataContext();

            var map = from p in dc.Projects where p.ID == projectID select p;
            if (map.Count() == 0)
                throw new ArgumentOutOfRangeException("projectID", "Project ID passed to logger does not exist in BuggerAll Database");

            ProjectID = projectID;
            debugLevel = lvl;
        }

        /// <summary>
        /// Exceptions skip the severity filter and are always written. Detail is built from the top
        /// message, then one line per inner exception, then ex.ToString(). For example, A wrapping
        /// B gives "A", "InnerException: B", then the full dump.
        /// </summary>
        public int Write(Exception ex, Severity sev)
        {
            if (ex == null)
                throw new ArgumentException("Can't write null exception to error log", ex);

            string Detail; // just aggregate the following lines of code into this var

            Detail = ex.Message;
            Exception iex = ex;
            while (iex.InnerException != null)
            {
                Detail += "\r\nInnerException: " + iex.InnerException.Message;
                iex = iex.InnerException;
            }
            Detail += "\r\n" + ex.ToString();

            // The short description is only the outer message. The return value is the new row's
            // ID.
            return WriteInternal(ex.Message, Detail, sev).ID;
        }

        public int Write(string Description, string Detail, Severity Sev)
        {
            // The filter passes when severity >= 5 - debugLevel. At NoDetail (1) only Critical (4)
            // passes; at RidiculousDetail (4) every severity from Information (1) up passes.
            // A filtered message writes nothing and returns -1.
            if ((Int16)Sev >= 5 - (Int16)this.debugLevel)
                return WriteInternal(Description ?? "(Null description)", Detail, Sev).ID;

            return -1;
        }

        /// <summary>
        /// This overload builds Detail the same way as the one above and can also pass the saved
        /// row to OpenBug.
        /// </summary>
        public int Write(Exception ex, Severity sev, bool OpenBugAutomatically)
        {
            if (ex == null)
                throw new ArgumentException("Can't write null exception to error log", ex);

            string Detail; // just aggregate the following lines of code into this var

            Detail = ex.Message;
            Exception iex = ex;
            while (iex.InnerException != null)
            {
                Detail += "\r\nInnerException: " + iex.InnerException.Message;
                iex = iex.InnerException;
            }
            Detail += "\r\n" + ex.ToString();

            var di = WriteInternal(ex.Message, Detail, sev);
            if (OpenBugAutomatically)
                OpenBug(di);
            return di.ID;
        }

        /// <summary>
        /// OpenBug runs only when the message passes the filter. A filtered call returns -1 and
        /// opens no bug.
        /// </summary>
        public int Write(string Description, string Detail, Severity Sev, bool OpenBugAutomatically)
        {
            if ((Int16)Sev >= 5 - (Int16)this.debugLevel)
            {
                var di = WriteInternal(Description ?? "(Null description)", Detail, Sev);
                if (OpenBugAutomatically)
                    OpenBug(di);
                return di.ID;
            }
            return -1;
        }

        /// <summary>
        /// Bugs are matched on description and project, not on detail, so repeated messages with
        /// different details count as the same bug.
        /// </summary>
        public void OpenBug(DebugInfo di)
        {
            if (di == null)
                throw new ArgumentNullException("di", "DebugInfo object is null; can't use!");

            var existing = FindExistingBugs(di);
            // A new bug's priority is 5 minus severity, so Critical (4) becomes Critical (1) and
            // Information (1) becomes Planned (4). The project ID is cast straight to KnownProject.
            if (existing == null)
            {
                // no bug exists yet, so create it
                BugLogger.Write(KnownCategory.AutoGenerated, (KnownPriority)(5 - di.Severity), (KnownProject)(di.ProjectID), di.Description, di.Detail,di.ID);
            }
            else
            {
                // Each matching bug gets a timestamped note. When more than one matches, each also
                // gets a duplicate warning.
                foreach (var bug in existing)
                {
                    bug.Detail = bug.Detail.Trim() + "\r\n\r\nAttempted to recreate another bug was avoided at " + (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")) + ".";
                    if (existing.Count() > 1)
                        bug.Detail += "\r\nMultiple duplicate bugs detected. Bug!";
                }
                // One submit saves the edits to all the bugs this shared context tracks.
                dc.SubmitChanges();
            }
        }

        /// <summary>
        /// A null description is replaced by the public string overloads, but an empty one still
        /// reaches here and throws.
        /// </summary>
        private DebugInfo WriteInternal(string Description, string Detail, Severity Sev)
        {
            if (ProjectID == -1)
                throw new NORSAREL.Exceptions.GenericException("Project ID property not set; cannot write error!");

            if(string.IsNullOrEmpty(Description))
                throw new ArgumentNullException("Description","Can't write a DebugInfo without the non-nullable Description!");

            DebugInfo di = new DebugInfo();

            di.Severity = (Int16)Sev;
            di.ProjectID = this.ProjectID;
            di.DateTime = DateTime.Now;
            di.DebugLevel = (Int16)debugLevel;
            di.Description = Description;
            di.Detail = Detail;
            di.ProjectID = this.ProjectID;
            // The stack trace is captured inside the logger, so its own frames are included.
            di.StackTrace = FormatStackTrace(Environment.StackTrace);

            dc.DebugInfos.InsertOnSubmit(di);
            // The row is submitted at once, and callers read di.ID after this call.
            dc.SubmitChanges();

            return di;
        }

        /// <summary>
        /// A lookup with no match returns null rather than an empty list, and OpenBug tests for
        /// that null.
        /// </summary>
        protected List<Bug> FindExistingBugs(DebugInfo di)
        {
            var qry = from b in dc.Bugs where b.Description == di.Description && b.ProjectID == di.ProjectID select b;
            if (qry.Count() == 0)
                return null;

            return qry.ToList();
        }

        /// <summary>
        /// For example, "  at A  at B" gets a line break before each "  at". After splitting,
        /// trimming and rejoining, the empty first line is dropped by the final Trim, giving "at A"
        /// and "at B" on separate lines.
        /// </summary>
        static  public String FormatStackTrace(String StackTrace)
        {
            if (String.IsNullOrEmpty(StackTrace))
                throw new ArgumentNullException("StackTrace", "Stack trace is empty; nothing to format!");

            // Get rid of multiple spaces, and put each call on its own line
            StackTrace = StackTrace.Replace("\r\n  at ", "  at");
            StackTrace = StackTrace.Replace("  at", "\r\n  at");

            // Line feeds are split on after carriage returns are removed, so each entry can be
            // trimmed on its own.
            var splits = StackTrace.Replace("\r", "").Split('\n');
            for (Int32 i = 0; i < splits.Length; i++)
                splits[i] = splits[i].Trim();

            return String.Join("\r\n", splits).Replace("\r\n\r\n", "\r\n").Trim();
        }

        /// <summary>
        /// The connection is closed first, then the context is disposed.
        /// </summary>
        public void Dispose()
        {
            if(dc.Connection!=null)
                dc.Connection.Close();

            if( dc != null )
                dc.Dispose();
        }
    }
}
