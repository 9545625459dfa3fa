/*
 * Sends XA transaction-branch commands (start, end, prepare, commit, rollback, forget) to the
 * server over the session's shared packet, and turns the server's return codes into results.
 * Recover is the exception: it queries pending transactions through a cursor. Each command locks
 * the session, fills one of two reusable function objects, appends it to the packet, submits it
 * with the connection timeout and reads the reply back into the same object. Start saves a context
 * that Prepare, Commit, Rollback and Forget send back. Start also puts the session into manual
 * transaction mode and sets m_needXaEnd, and End undoes both, so the two calls must be paired.
 */
using System;
using MiviTra.Common;
using JalroNia.Oracle.Wire;
using System.Collections;
using System.Transactions;

namespace JalroNia.Oracle
{
    sealed internal class OracleXARequest {
		internal const string footprint = "$Revision:   1.1  $";

        /// <summary>
        /// XA flag values as callers pass them; Start and End translate them into the server's own
        /// flag values, and the other commands send fixed flags.
        /// </summary>
        internal const int TMNOFLAGS = 0; /* no flags */
        internal const int TMENDRSCAN = 0x00800000; /* end a recovery scan */
        internal const int TMFAIL = 0x20000000; /* dissociates caller and marks transaction as failed */
        internal const int TMJOIN = 0x00200000; /* caller is joining existing transaction */
        internal const int TMONEPHASE = 0x40000000; /* caller is using one-phase commit optimisation */
        internal const int TMRESUME = 0x08000000; /* caller is resuming association with suspended trans */
        internal const int TMSTARTRSCAN = 0x01000000; /* start a recovery scan */
        internal const int TMSUCCESS = 0x04000000; /* dissociates caller from trans. */
        internal const int TMSUSPEND = 0x02000000; /* caller is suspending, not ending, assoc. */
        /// <summary>
        /// Prepare returns this for a read-only branch; OracleXAResource then skips the commit or
        /// rollback.
        /// </summary>
        internal const int XA_RDONLY = 0x00000003;	// This transaction branch has been read-only and has been committed.
        internal const int XA_OK = 0;
        private readonly OracleSession m_session;
        private readonly int m_timeout;
        /// <summary>
        /// The packet and both function objects are reused by every call, so all use of them is
        /// serialized by locking m_session.
        /// </summary>
        private readonly OracleNSPTDAPacket m_NSPTDAPacket;
        private readonly TTIFUN_OJTASTARTEND m_ttifunStartEnd;
        private readonly TTIFUN_OJTATRAN m_ttifunTran;
        /// <summary>
        /// True between a successful Start and the next End; OracleXAResource checks it during
        /// rollback to decide whether End is still owed.
        /// </summary>
        private bool m_needXaEnd;
        /// <summary>
        /// Context returned by the last Start and sent back with each later transaction operation;
        /// it stays null until Start succeeds.
        /// </summary>
        private byte[] m_context;
        
        internal OracleXARequest(OracleSession session) {
            m_session = session;
            m_NSPTDAPacket = m_session.NSPTDAPacket;
            m_ttifunStartEnd = new TTIFUN_OJTASTARTEND();
            m_ttifunTran = new TTIFUN_OJTATRAN();
            m_timeout = m_session.Options.ConnectionTimeout;
        }
        
        internal bool NeedsXAEnd {
            get {
                return m_needXaEnd;
            }
        }

        /// <summary>
        /// Opens the branch for xid. VerifyReturnCode throws on any non-zero code here, so
        /// NeedsXAEnd becomes true only after the server accepts the start.
        /// </summary>
        internal int Start(OracleXid xid, int flags) {
            int ret;
            // The lock keeps another thread from appending to the shared packet between append and
            // reply.
            lock (m_session) {
                m_session.StartManualTransactionMode(false);
                
                int realFlags = 0;
                
                // TMNOFLAGS maps to 1 and TMJOIN or TMRESUME map to 4; any other value, such as
                // TMFAIL, is sent as 0.
                switch (flags) {
                    case TMNOFLAGS:
                        realFlags = 1;
                        break;
                        
                    case TMJOIN:
                    case TMRESUME:
                        realFlags = 4;
                        break;
                }

                // Operation 1 on the shared start/end object is used for start, and End sets 2 on
                // the same object.
                m_ttifunStartEnd.Operation = 1;	// operation
                m_ttifunStartEnd.Timeout = m_timeout;				// timeout
                m_ttifunStartEnd.Flags = realFlags;
                m_ttifunStartEnd.Xid = xid;
                
                m_NSPTDAPacket.appendTTISubPacket(m_ttifunStartEnd);
                
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunStartEnd, true);
                
                // Kept for the later Prepare, Commit, Rollback and Forget calls on this branch.
                m_context = m_ttifunStartEnd.Context;
                
                ret = m_ttifunStartEnd.XARet;
                
                VerifyReturnCode("XaStart", ret);
                
                m_needXaEnd = true;
            }
            
            return ret;
        }

        /// <summary>
        /// Closes the branch association. VerifyReturnCode only traces a non-zero code here, so
        /// manual mode is still stopped and NeedsXAEnd cleared when the server reports an error;
        /// the raw code is returned.
        /// </summary>
        internal int End(OracleXid xid, int flags) {
            int ret;
            lock (m_session) {
                int realFlags = 0;
                
                // TMSUCCESS and any unlisted flag are sent as 0, and TMSUSPEND or TMFAIL are sent
                // as 4.
                switch (flags) {
                    case TMSUCCESS:
                        realFlags = 0;
                        break;
                    
                    case TMSUSPEND:
                    case TMFAIL:
                        realFlags = 4;
                        break;
                }
    
                m_ttifunStartEnd.Operation = 2;				// operation
                m_ttifunStartEnd.Timeout = m_timeout;									// timeout
                m_ttifunStartEnd.Flags = realFlags;
                m_ttifunStartEnd.Xid = xid;
                
                m_NSPTDAPacket.appendTTISubPacket(m_ttifunStartEnd);
                
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunStartEnd, true);
                
                ret = m_ttifunStartEnd.XARet;

                VerifyReturnCode("XaEnd", ret);
                
                m_session.StopManualTransactionMode();
                
                m_needXaEnd = false;
            }
            
            return ret;
        }
    
        /// <summary>
        /// Asks the server to prepare the branch. It sends flags 0 together with the context saved
        /// by Start, and maps the server code to XA_OK or XA_RDONLY.
        /// </summary>
        internal int Prepare(OracleXid xid, int flags) {
            int ret;
            int xaRet;

            lock (m_session) {
                m_ttifunTran.Operation = 3;			// operation
                m_ttifunTran.Timeout = m_timeout;						// timeout
                m_ttifunTran.Flags = 0; // flags
                m_ttifunTran.Context = m_context;
                m_ttifunTran.Xid = xid;

                m_NSPTDAPacket.appendTTISubPacket(m_ttifunTran);
                
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunTran, true);

                xaRet = m_ttifunTran.XARet;
                
                // Server code 24767 or 4 becomes XA_RDONLY (3) and 1 becomes XA_OK (0); any other
                // code, for example 7, is traced and raised as an exception below.
                if (xaRet == 24767 || xaRet == 4) {
                    ret = XA_RDONLY;
                } else {
                    if (xaRet == 1) {
                        ret = XA_OK;
                    } else {
                        // Any other code is traced and then thrown, because VerifyReturnCode
                        // does not throw for prepare.
                        VerifyReturnCode("XaPrepare", xaRet);
                        throw new Exception("XaPrepare: Oracle XA Error Occurred. Native Error = " + xaRet);
                    }
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Commits with flags 2 and the saved context. It returns the server code unchanged; a
        /// non-zero code is only traced, not thrown, so callers must check the return value.
        /// </summary>
        internal int Commit(OracleXid xid, int flags) {
            int xaRet;
            
            lock (m_session) {
                m_ttifunTran.Operation = 1;									// operation
                m_ttifunTran.Timeout = m_timeout;									// timeout
                m_ttifunTran.Flags = 2;							// flags
                m_ttifunTran.Context = m_context;
                m_ttifunTran.Xid = xid;
                
                m_NSPTDAPacket.appendTTISubPacket(m_ttifunTran);
                
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunTran, true);

                xaRet = m_ttifunTran.XARet;
                
                VerifyReturnCode("XaCommit", xaRet);
            }
            
            return xaRet;
        }

        /// <summary>
        /// Rolls back with flags 3. Server code 3 counts as success and is returned as XA_OK; any
        /// other code is traced and returned as it came.
        /// </summary>
        internal int Rollback(OracleXid xid, int flags) {
            int ret;
            int xaRetCode;
            
            lock (m_session) {
                m_ttifunTran.Operation = 2;			// operation
                m_ttifunTran.Timeout = m_timeout;								// timeout
                m_ttifunTran.Flags = 3;	// flags
                m_ttifunTran.Context = m_context;
                m_ttifunTran.Xid = xid;
                
                m_NSPTDAPacket.appendTTISubPacket(m_ttifunTran);
                
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunTran, true);

                xaRetCode = m_ttifunTran.XARet;
                
                if (xaRetCode == 3) {
                    ret = XA_OK;
                } else {
                    VerifyReturnCode("XaRollback", xaRetCode);
                    ret = xaRetCode;
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Lists the xids of transactions pending on the server, one per row of the
        /// pending-transactions view. The count argument does not limit the number of rows read.
        /// </summary>
        internal ArrayList Recover(int count) {
            ArrayList mylist = new ArrayList();
	
            lock (m_session) {
                // The cursor is borrowed from the session and handed back in the finally block,
                // even when the query or a read throws.
                OracleCursor cursor = m_session.GetCursor();
                cursor.Timeout = m_timeout;
                
                try {
                    OracleColumnInfo[] ColumnInfo;
                    int formatID;
                    byte[] mid;
                    byte[] bid;
                    OracleXid xid;
                    
                    // Describes the three selected columns in query order: the format id, then the
                    // global id and the branch qualifier as byte arrays.
                    ColumnInfo = new OracleColumnInfo[3];
                    ColumnInfo[0] = new OracleColumnInfo("FORMATID", 2, 22);
                    ColumnInfo[1] = new OracleColumnInfo("GLOBALID", 23, 64);
                    ColumnInfo[2] = new OracleColumnInfo("BRANCHID", 23, 64);
                    
                    cursor.ExecuteQuery("SELECT formatid, globalid, branchid FROM SYS.DBA_PENDING_TRANSACTIONS", ColumnInfo);

                    while (cursor.Read()) {
                        formatID = cursor.Columns[0].getInt32();

                        mid = (byte[])cursor.Columns[1].getData();

                        bid = (byte[])cursor.Columns[2].getData();

                        xid = new OracleXid(formatID, mid, bid);
                        mylist.Add(xid);
                    }
                } finally {
                    m_session.ReleaseCursor(cursor);
                }
            }

            return mylist;
        }

        /// <summary>
        /// Takes two round trips, first on the start/end object and then a transaction operation 5
        /// with the saved context. A third RPC exchange follows only when the server answers 5.
        /// Unless a call throws, the method returns XA_OK.
        /// </summary>
        internal int Forget(OracleXid xid, int flags) {
            int ret = XA_OK;
            int xaRetCode;
            
            lock (m_session) {
                m_ttifunStartEnd.Operation = 1;
                m_ttifunStartEnd.Timeout = m_timeout;
                m_ttifunStartEnd.Flags = 4;
                m_ttifunStartEnd.Xid = xid;
                                
                m_NSPTDAPacket.appendTTISubPacket(m_ttifunStartEnd);
                
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunStartEnd, false);

                m_ttifunTran.Operation = 5;			// operation
                m_ttifunTran.Timeout = m_timeout;								// timeout
                m_ttifunTran.Flags = 2;	// flags
                m_ttifunTran.Context = m_context;
                m_ttifunTran.Xid = xid;
                
            
                m_NSPTDAPacket.appendTTISubPacket(m_ttifunTran);
                m_NSPTDAPacket.submit(m_timeout);
                m_NSPTDAPacket.processReply(m_ttifunTran, true);
                
                xaRetCode = m_ttifunTran.XARet;
                
                if (xaRetCode == 5) {
                    var rpc = new TTIFUN_ORPC();

                    m_NSPTDAPacket.appendTTISubPacket(rpc);

                    m_NSPTDAPacket.submit(m_timeout);
                    m_NSPTDAPacket.processReply(rpc, false);
                }
                
                xaRetCode=XA_OK;
                VerifyReturnCode("XaForget", xaRetCode);
            }
            
            return ret;
        }

        /// <summary>
        /// Returns quietly for XA_OK. Any other code is traced, but only the "XaStart" action
        /// throws, so every other caller must act on the code itself, as Prepare does by throwing.
        /// </summary>
        private void VerifyReturnCode(string action, int xaRet) {
            if (xaRet == XA_OK) {
                return;
            }
                        
            string errMsg = action + ": Oracle XA Error Occurred. Native Error = " + xaRet;
            OracleTrace.TraceError(errMsg);
            if (action == "XaStart") {
                throw new Exception(errMsg);
            }
        }
    }
}
