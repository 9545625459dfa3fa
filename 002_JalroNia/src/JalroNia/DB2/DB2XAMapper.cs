/*
 * Exposes static XA entry points keyed by an integer resource id. Each call looks up an
 * XaMappingEntry in a shared synchronized table and forwards the request to that entry's
 * XaRequestHandler. Any exception, or a missing entry, is reported as -1. When the trace level is
 * above zero, the entry and exit of each call are traced. XaMappingEntry pairs a connection with
 * its handler. XaRequestHandler keeps the session, the network connection and the pending flag,
 * and its CheckError turns a nonzero native code into a trace line, or into an exception for
 * XaStart only.
 */
using System;
using System.Collections;
using Database.Common;

namespace JalroNia.DB2
{
    public sealed partial class DB2XAMapper
    {
        internal const string RevisionTag = "$Revision:   1.1.6.0  $";

        /// <summary>
        /// Maps boxed int resource ids to XaMappingEntry objects, shared by every caller of the
        /// static entry points. The synchronized wrapper serializes writes from several threads.
        /// Keys must be boxed int: a long or short key with the same value is a different key and
        /// is not found.
        /// </summary>
        private static Hashtable xaList = Hashtable.Synchronized(new Hashtable());

        private static XaMappingEntry GetMappingEntry(int rmid)
        {
            // The Hashtable indexer yields null for an unknown id, so the cast gives null rather
            // than throwing. A stored value of another type would throw InvalidCastException here.
            return (XaMappingEntry) xaList[rmid];
        }

        /// <summary>The XA handler registered for the resource id, null when none is.</summary>
        private static XaRequestHandler GetXAInfo(int rmid)
        {
            XaMappingEntry entry = GetMappingEntry(rmid);
            // A missing entry and an entry built with a null handler both give null, so callers
            // treat them alike.
            return entry == null ? null : entry.Handler;
        }

        private static string GetStringFromByteArray(byte[] b)
        {
            string s = null;

            // Null input gives an empty string rather than null, so callers can concatenate or
            // trace the result directly.
            if (b == null)
            {
                return "";
            }

            try
            {
                // Encoding.Default is the platform default encoding, so the same bytes can decode
                // differently on different systems.
                string cs = System.Text.Encoding.Default.GetString(b);
                DB2ConnectionOptions cstr = new DB2ConnectionOptions(cs);
                // Passing true to GetString is the only option shown. What it changes in the
                // output lies in DB2ConnectionOptions.
                s = cstr.GetConnectionString(true);
            }
            catch (Exception)
            {
                // If decoding or parsing the bytes as connection options throws for any reason,
                // the raw bytes are returned as hex over their full length instead.
                s = Database.Common.DataUtilities.ToHex(b, b.Length);
            }

            return s;
        }

        /// <summary>
        /// Start a distributed transaction.
        /// </summary>
        /// <param name="xid">xid of the new transaction to be started.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_start(DB2Xid xid, int rmid, int flags)
        {
            // ret stays 0 (success) unless a lookup or call fails. ptid stays 0 when tracing is
            // off, and the exit trace below runs only when the enter trace produced a positive id.
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_start", new object[] { xid, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            // An unregistered resource id is reported as -1 and throws nothing, so the caller
            // cannot tell it apart from a failed call.
            if (aXa == null)
            {
                ret = -1;
            }
            else
            {
                try
                {
                    // The handler's own return value is not examined; only an exception turns the
                    // result into -1. Through CheckError, a nonzero native code throws for
                    // XaStart.
                    aXa.XaStart(xid, flags);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_start", ret, ptid, new object[0]);

            return ret;
        }

        /// <summary>
        /// End the distributed transaction associated with xid.
        /// </summary>
        /// <param name="xid">xid of the transaction to be ended.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_end(DB2Xid xid, int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_end", new object[] { xid, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            if (aXa == null)
            {
                ret = -1;
            }
            else
            {
                try
                {
                    // Same lookup-forward-catch pattern as xa_start. Because CheckError throws
                    // only for XaStart, a nonzero native code here is traced but still leaves ret
                    // at 0.
                    aXa.XaEnd(xid, flags);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_end", ret, ptid, new object[0]);

            return ret;
        }

        /// <summary>
        /// Prepare the global transaction associated with xid.
        /// </summary>
        /// <param name="xid">xid of the transaction to be prepared.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_prepare(DB2Xid xid, int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_prepare", new object[] { xid, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            if (aXa == null)
            {
                ret = -1;
            }
            else
            {
                try
                {
                    aXa.XaPrepare(xid, flags);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_prepare", ret, ptid, new object[0]);

            return ret;
        }

        /// <summary>
        /// Commit the global transaction.
        /// </summary>
        /// <param name="xid">xid of the transaction to be committed.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_commit(DB2Xid xid, int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_commit", new object[] { xid, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            if (aXa == null)
            {
                ret = -1;
            }
            else
            {
                try
                {
                    // Only an exception thrown by the handler makes the commit report -1.
                    aXa.XaCommit(xid, flags);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_commit", ret, ptid, new object[0]);

            return ret;
        }

        /// <summary>
        /// Rollback the work done within a global transaction.
        /// </summary>
        /// <param name="xid">xid of the transaction to be rolled back.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_rollback(DB2Xid xid, int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_rollback", new object[] { xid, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            if (aXa == null)
            {
                ret = -1;
            }
            else
            {
                try
                {
                    aXa.XaRollback(xid, flags);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_rollback", ret, ptid, new object[0]);

            return ret;
        }

        /// <summary>
        /// Obtain a list of xids which the RM has prepared or heuristically completed.
        /// </summary>
        /// <param name="count">maximum number of xids to be returned.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>list of xids.</returns>
        public static DB2Xid[] xa_recover(int count, int rmid, int flags)
        {
            int ptid = 0;
            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_recover", new object[] { count, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            // Null covers both an unknown resource id and a failure. An empty array means the
            // handler answered with no xids.
            DB2Xid[] ret = null;
            if (aXa != null)
            {
                try
                {
                    ArrayList xids = aXa.XaRecover(count);
                    ret = new DB2Xid[xids.Count];
                    for (int i = 0; i < xids.Count; i++)
                    {
                        // Each element is cast to DB2Xid. A foreign element throws
                        // InvalidCastException, which the catch turns into a null result for the
                        // whole call, dropping any xids already copied.
                        ret[i] = (DB2Xid) xids[i];
                    }
                }
                catch (Exception)
                {
                    ret = null;
                }
            }
            if (ptid > 0)
            {
                // Traces -1 for a null result, otherwise the count. For example, three recovered
                // xids trace as 3.
                int rc = (ret == null) ? -1 : ret.Length;
                // The recovered array itself is passed as the trace arguments, so each xid is
                // traced through its ToString.
                Database.Common.TraceLogger.TraceExit("xa_recover", rc, ptid, ret);
            }
            return ret;
        }

        /// <summary>
        /// Forget about an xid that the RM has heuristically completed.
        /// </summary>
        /// <param name="xid">xid to be forgotten.</param>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_forget(DB2Xid xid, int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_forget", new object[] { xid, rmid, flags });

            XaRequestHandler aXa = GetXAInfo(rmid);
            if (aXa == null)
            {
                ret = -1;
            }
            else
            {
                try
                {
                    aXa.XaForget(xid, flags);
                }
                catch (Exception)
                {
                    ret = -1;
                }
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_forget", ret, ptid, new object[0]);

            return ret;
        }

        /// <summary>
        /// Check that the resource id is known.
        /// </summary>
        /// <param name="rmid">resource id.</param>
        /// <param name="flags">flags.</param>
        /// <returns>XA-status code.</returns>
        public static int xa_complete(int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;

            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_complete", new object[] { rmid, flags });

            // Only checks that a handler is registered. No request is sent, and flags is used only
            // for tracing.
            XaRequestHandler aXa = GetXAInfo(rmid);
            if (aXa == null)
            {
                ret = -1;
            }

            if(ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_complete", ret, ptid, new object[0]);

            return ret;
        }
    }

    /// <summary>
    /// Immutable pairing of a connection and its XA handler, stored as the value in the resource-id
    /// table.
    /// </summary>
    internal sealed class XaMappingEntry
    {
        private DB2Connection connection;
        private XaRequestHandler handler;

        internal XaMappingEntry(DB2Connection connection, XaRequestHandler handler)
        {
            this.connection = connection;
            this.handler = handler;
        }

        internal DB2Connection Connection
        {
            get
            {
                return connection;
            }
        }

        internal XaRequestHandler Handler
        {
            get
            {
                return handler;
            }
        }
    }

    internal sealed partial class XaRequestHandler
    {
        internal const string HandlerRevision = "$Revision:   1.5.4.0  $";
        internal const int VersionMajor = 3;
        internal const int VersionMinor = 0;

        /// <summary>
        /// Fixed at construction. Read through SubSystem by code that sends XA requests for this
        /// session.
        /// </summary>
        private readonly ConnectionSession subsystem;
        private JalroNia.DB2.DRDA.DrdaConnection networkService;
        private bool active;
        private bool pending;
        private int state;

        private int State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        internal bool Pending
        {
            get
            {
                return pending;
            }
            set
            {
                pending = value;
            }
        }

        /// <summary>
        /// Write-only, so the network connection can be replaced without being exposed.
        /// </summary>
        internal JalroNia.DB2.DRDA.DrdaConnection NetworkService
        {
            set
            {
                networkService = value;
            }
        }

        internal ConnectionSession SubSystem
        {
            get
            {
                return subsystem;
            }
        }

        internal XaRequestHandler(ConnectionSession subsystem)
        {
            this.subsystem = subsystem;
        }

        /// <summary>
        /// A code of 0 is a no-op. Any other code is written to the trace. For example,
        /// CheckError("XaEnd", -3) traces "XaEnd: DB2 XA Error Occurred. Native Error = -3" and
        /// returns.
        /// </summary>
        private void CheckError(string operation, int errorCode)
        {
            if (errorCode == 0)
            {
                return;
            }

            string message = operation + ": DB2 XA Error Occurred. Native Error = " + errorCode;
            TraceLogger.WriteTrace("{0}", message);
            // Only the exact operation name "XaStart" escalates to an exception, which xa_start
            // then turns into -1. Every other operation continues after tracing.
            if (operation == "XaStart")
            {
                throw new Exception(message);
            }
        }
    }
}
