using System;
using System.Collections;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
    /// <summary>
    /// The XA verbs of one session (the older DB2XARequest): each holds the session lock for its
    /// request and reply, so verbs on a session never interleave. State keeps the code of the
    /// last verb; after a Prepare that answered XA_RDONLY, Commit and Rollback skip the server and
    /// report XA_OK.
    /// </summary>
    internal sealed partial class XaRequestHandler
    {
        private const int XaReadOnly = 3;

        /// <summary>The session's XA request, made on first use.</summary>
        private DrdaConnection Request
        {
            get
            {
                if (networkService == null)
                {
                    networkService = new DrdaConnection(subsystem);
                }
                return networkService;
            }
        }

        private int Send(DRDASyncType type, DB2Xid xid, int flags)
        {
            Request.Xid = xid;
            Request.XAflags = flags;
            Request.RequestType = type;
            Request.Submit();
            return (int)Request.XArc;
        }

        internal int XaStart(DB2Xid xid, int flags)
        {
            lock (subsystem)
            {
                State = Send(DRDASyncType.NEW_UOW, xid, flags);
                CheckError("XaStart", State);
                Pending = true;
                active = true;
                subsystem.IsAutoCommit = false;
            }
            return State;
        }

        internal int XaEnd(DB2Xid xid, int flags)
        {
            if (flags == 0)
            {
                flags = 0x04000000;   // TMSUCCESS
            }
            lock (subsystem)
            {
                State = Send(DRDASyncType.END_ASSOC_WITH_UOW, xid, flags);
                CheckError("XaEnd", State);
                active = false;
                subsystem.IsAutoCommit = true;
            }
            return State;
        }

        internal int XaPrepare(DB2Xid xid, int flags)
        {
            lock (subsystem)
            {
                State = Send(DRDASyncType.PREPARE_TO_COMMIT, xid, flags);
                CheckError("XaPrepare", State);
            }
            return State;
        }

        internal int XaCommit(DB2Xid xid, int flags)
        {
            Pending = false;
            lock (subsystem)
            {
                if (State == XaReadOnly)
                {
                    State = 0;
                }
                else
                {
                    State = Send(DRDASyncType.UOW_COMMITED, xid, flags);
                }
                CheckError("XaCommit", State);
            }
            return State;
        }

        internal int XaRollback(DB2Xid xid, int flags)
        {
            Pending = false;
            lock (subsystem)
            {
                if (State == XaReadOnly)
                {
                    State = 0;
                }
                else
                {
                    try
                    {
                        Send(DRDASyncType.UOW_ROLLEDBACK, xid, flags);
                    }
                    catch (DB2Exception e)
                    {
                        // Only error 2051 is absorbed; the code then comes from the reply so far.
                        if (e.Number != 2051)
                        {
                            throw;
                        }
                    }
                    State = (int)Request.XArc;
                }
                CheckError("XaRollback", State);
            }
            return State;
        }

        /// <summary>The prepared branches the server holds; an empty list when it answered with an error.</summary>
        internal ArrayList XaRecover(int count)
        {
            lock (subsystem)
            {
                State = Send(DRDASyncType.LIST_XIDS_TO_RECOVER, null, 0);
                CheckError("xaRecover", State);
                if (State == 0 && Request.XIDList != null)
                {
                    return Request.XIDList;
                }
                return new ArrayList();
            }
        }

        internal int XaForget(DB2Xid xid, int flags)
        {
            lock (subsystem)
            {
                State = Send(DRDASyncType.FORGET_UOW, xid, flags);
                CheckError("XaForget", State);
            }
            return State;
        }
    }
}
