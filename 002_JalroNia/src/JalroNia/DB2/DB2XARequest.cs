/*
 * Runs the XA branch verbs for one DB2Session by filling in a single lazily created DRDAXARequest
 * and sending it. Every verb locks the session, sets the Xid, flags and DRDASyncType, submits with
 * the connection timeout, processes the reply and copies the reply's XArc into XAReturnCode before
 * checking it. That stored code links the calls: when Prepare leaves XA_RDONLY, the next Commit or
 * Rollback sends nothing and reports XA_OK. Start and End also switch the session's auto-commit
 * and the Pending and NeedsXAEnd flags, and Commit and Rollback close the session once it reports
 * its XA transaction completed.
 */
using System;
using System.Collections;
using System.Threading;

using JalroNia.DB2.DRDA;
using MiviTra.Utility;

namespace JalroNia.DB2
{

    internal sealed class DB2XARequest
    {
        internal const string footprint = "$Revision:   1.3  $";

        /// <summary>
        /// The standard XA result for a read-only branch. Commit and Rollback compare the code left
        /// by the previous verb against it.
        /// </summary>
        internal const int XA_RDONLY = 0x00000003;
        internal const int XA_OK = 0;
		
        /// <summary>
        /// The session is also the lock object for every verb, so two verbs on the same session
        /// cannot interleave their use of the one shared request.
        /// </summary>
        private readonly DB2Session		m_session;
        /// <summary>
        /// Reused across verbs; each verb overwrites Xid, XAflags and RequestType before sending.
        /// </summary>
        private DRDAXARequest			m_xaRequest;

        /// <summary>
        /// Whether we need to call xaEnd in our transaction or not.
        /// </summary>
        private bool					m_needXaEnd;

        /// <summary>
        /// Set true by Start and cleared at the top of Commit and Rollback, before their outcome is
        /// known.
        /// </summary>
        private bool					m_pending;

        /// <summary>
        /// Holds the last XArc received and persists between calls, which is how Commit and
        /// Rollback learn what Prepare returned.
        /// </summary>
        private int XAReturnCode	
        {
            get { return m_xaReturnCode; } 
            set { m_xaReturnCode = value; }
        }

        private	int						m_timeout;
        private	int						m_xaReturnCode;


        internal bool Pending
        {
            get { return m_pending; }
            set { m_pending = value; }
        }

        /// <summary>
        /// Read from the session options on each access and passed both as the request's TimeOut
        /// and as the submit argument.
        /// </summary>
        private int Timeout
        {
            get { return Session.Options.ConnectionTimeout; }
        }

        internal DRDAXARequest Request 
        {
            get 
            {
                // Built on first use with this session; later verbs reuse the same instance.
                if(m_xaRequest == null)
                    m_xaRequest = new DRDAXARequest(Session);
                return m_xaRequest;
            }
            set { m_xaRequest = value; }
        }


        internal DB2Session Session
        {
            get { return m_session; }
        }

        internal bool NeedsXAEnd
        {
            get { return m_needXaEnd; }
            set { m_needXaEnd = value; }
        }

        internal DB2XARequest(DB2Session session)
        {
            m_session		= session;
        }

        internal int Start(DB2Xid xid, int flags)
        {
            lock(Session)
            {
                // call start
                Request.Xid = xid;
                Request.XAflags = flags;
                Request.RequestType = DRDASyncType.NEW_UOW;
                Request.TimeOut = Timeout;
                try
                {
                    Request.submitRequest(Timeout);
                }
                finally
                {
                    // Writer.empty runs whether or not submitRequest throws.
                    Request.Writer.empty();
                }
                Request.processReply();
                XAReturnCode = (int)Request.XArc;

                // A non-OK start throws inside VerifyReturnCode, so the state changes below happen
                // only after a successful start.
                VerifyReturnCode("XaStart", XAReturnCode);

                // adjust state as necessary
                Pending			= true;
                NeedsXAEnd		= true;
                // The branch runs with auto-commit off until End switches it back on.
                Session.IsAutoCommit = false;
            }
            return XAReturnCode;
        }

        internal int End(DB2Xid xid, int flags)
        {
            // A zero flag word is replaced before sending, so End with flags 0 sends 0x04000000.
            if(flags == 0)
                flags = 0x04000000;   // TMSUCCESS

            lock(Session)
            {
                Request.Xid = xid;
                Request.XAflags = flags;
                Request.RequestType = DRDASyncType.END_ASSOC_WITH_UOW;
                Request.submitRequest(Timeout);
                Request.processReply();
                XAReturnCode = (int)Request.XArc;

                VerifyReturnCode("XaEnd", XAReturnCode);

                NeedsXAEnd = false;

                // Auto-commit is restored as soon as the branch is ended, before any prepare,
                // commit or rollback.
                Session.IsAutoCommit = true;
            }
            return XAReturnCode;
        }

        internal int Prepare(DB2Xid xid, int flags)
        {
            lock(Session)
            {
                Request.Xid = xid;
                Request.XAflags = flags;
                Request.RequestType = DRDASyncType.PREPARE_TO_COMMIT;
                Request.submitRequest(Timeout);
                Request.processReply();
                // m_xaRequest is non-null here because the Request getter used above created it.
                XAReturnCode = (int)m_xaRequest.XArc;			

                VerifyReturnCode("XaPrepare", XAReturnCode);
            }
            return XAReturnCode;
        }

        internal int Commit(DB2Xid xid, int flags)
        {
            // Pending is cleared before the lock and before the commit result is known, so it
            // stays false even if the commit throws.
            Pending = false;
            lock(Session)
            {
                try
                {
                    // A read-only result from the previous verb means no round trip: for example,
                    // if Prepare returned 3, Commit returns 0 without sending a request.
                    if (XAReturnCode == XA_RDONLY)
                        XAReturnCode = XA_OK;
                    else
                    {
                        Request.Xid = xid;
                        Request.XAflags = flags;
                        Request.RequestType = DRDASyncType.UOW_COMMITED;
                        Request.submitRequest(Timeout);
                        Request.processReply();
                        XAReturnCode = (int)Request.XArc;
                    }

                    VerifyReturnCode("XaCommit", XAReturnCode);
                }
                finally
                {
                    // Runs even when the commit throws, closing the session once
                    // XaTransactionCompleted reports true.
                    if (m_session.XaTransactionCompleted())
                        m_session.Close();
                }

                return XAReturnCode;
            }
        }

        internal int Rollback(DB2Xid xid, int flags)
        {
            Pending = false;
            lock(Session)
            {
                try
                {
                    if (XAReturnCode == XA_RDONLY)
                        XAReturnCode = XA_OK;
                    else
                    {		
                        Request.Xid = xid;
                        Request.XAflags = flags;
                        Request.RequestType = DRDASyncType.UOW_ROLLEDBACK;
                        try
                        {		
                            Request.submitRequest(Timeout);
                            Request.processReply();
                        }
                        catch (DB2Exception e)
                        {
                            // A DB2Exception numbered 2051 is swallowed and the reply code is
                            // still read below; every other DB2Exception propagates.
                            if (e.Number != 2051)
                                throw e;
                        }

                        // XArc is read even after a swallowed exception, so the result reflects
                        // whatever the request holds at that point.
                        XAReturnCode = (int)m_xaRequest.XArc;
                    }                
			
                    VerifyReturnCode("XaRollback", XAReturnCode);
                }
                finally
                {
                    // Same closing rule as Commit: this runs on both success and failure.
                    if (m_session.XaTransactionCompleted())
                        m_session.Close();
                }

                return XAReturnCode;
            }
        }

        internal ArrayList Recover(int count)
        {
            ArrayList xidArray	= null;

            lock(Session)
            {
                Request.Xid = null;
                Request.XAflags = 0;
                Request.RequestType = DRDASyncType.LIST_XIDS_TO_RECOVER;
                Request.submitRequest(Timeout);
                Request.processReply();
                XAReturnCode = (int)m_xaRequest.XArc;

                VerifyReturnCode("xaRecover", XAReturnCode);

                // VerifyReturnCode only throws for start, so a failed recover reaches this check
                // and yields an empty list instead of an exception.
                if (XAReturnCode == XA_OK)
                {
                    xidArray = Request.XIDList;
                }
                else
                {
                    // If something bad happened just return an empty list
                    xidArray = new ArrayList();
                }
            }

            return xidArray;
        }

        internal int Forget(DB2Xid xid, int flags)
        {
            lock(Session)
            {
                Request.Xid = xid;
                Request.XAflags = flags;
                Request.RequestType = DRDASyncType.FORGET_UOW;
                Request.submitRequest(Timeout);
                Request.processReply();
                XAReturnCode = (int)m_xaRequest.XArc;

                VerifyReturnCode("XaForget", XAReturnCode);
            }
            return XAReturnCode;
        }

        /// <summary>
        /// Non-OK codes are always traced, but only "XaStart" throws; every other verb gets the
        /// code back and leaves judging it to the caller. The comparison matches the action string
        /// exactly.
        /// </summary>
        private void VerifyReturnCode(string action, int xaRet)
        {
            if (xaRet == XA_OK)
                return;

            string message = (action + ": DB2 XA Error Occurred. Native Error = " + xaRet );
            DB2Trace.writeError( message );
            
            if(action == "XaStart")
                throw new Exception(message);
        }
    }
}
