using System;
using System.Collections;
using System.Transactions;
using System.Reflection;
using System.Security.Cryptography;

namespace JalroNia.DB2
{
    // A DB2XAResource object provides support for distributed transactions.
    // 
    // A DB2XAResource object is used to manage the association
    // between a distributed transaction and a DB2 connection.  The XA interface is an implementation 
    // of the XA Specification created by The Open Group association.
    // 
    // The DB2XAResource class is specified as part of the XA interface.  The DB2XAResource class
    // gets used by a transaction management service to associate transactions with database connections.
    public sealed partial class DB2XAResource
    {
        #region "Members"

        internal const string XaRevision = "$Revision:   1.16.6.0  $";

        internal ConnectionSession session;
        internal XaRequestHandler xaRequest;
        internal bool autoClose;

        /// <summary>
        /// States of the transaction association. STATE_INVALID is 0, so a newly created object
        /// starts out invalid by default.
        /// </summary>
        const int STATE_INVALID = 0;
        const int STATE_ACTIVE = 1;
        const int STATE_FINISH_PENDING = 2;
        const int STATE_END_PENDING = 3;

        const int STATE_SUSPENDED = 4;
        const int XID_INVALID = -1;
        const int DB2XA_TIMEOUT_MIN = -2;

        object msdtcXaTransaction;
        DB2Xid trxId;
        int resourceId;

        static Assembly _WrapperAssembly = null;
        static Type xaWrapperType = null;

        #endregion "Members"

        #region "Constructors"

        // Sets up a newly created {@code DB2XAResource} object, using the specified physical database
        // connection.
        // @param connection Connection associated with the XAResource.
        public DB2XAResource(DB2Connection connection)
        {
            Session = connection.Session;
        }

		internal DB2XAResource (ConnectionSession subsystem)
		{
			Session = subsystem;
		}

        #endregion "Constructors"

        #region "Properties"

        internal ConnectionSession Session
        {
            get
            {
                return session;
            }
            set
            {
                session = value;
            }
        }

        /// <summary>The connection the session serves.</summary>
        internal DB2Connection Connection
        {
            get
            {
                return (DB2Connection)session.GetOwner();
            }
        }

        internal bool AutoClose
        {
            get
            {
                return autoClose;
            }
            set
            {
                autoClose = value;
            }
        }

        /// <summary>
        /// The handler is created lazily from the current Session on first use. If Session is
        /// changed afterwards, the handler already built keeps the old session.
        /// </summary>
        internal XaRequestHandler XARequest
        {
            get
            {
                if (xaRequest == null)
                {
                    // There is no lock here, so two threads arriving at the same moment can each
                    // build a handler, and only one of them is kept.
                    xaRequest = new XaRequestHandler(Session);
                }
                return xaRequest;
            }
        }

        #endregion "Properties"

        #region "Close"

        // Causes connection to be closed.
        public void Close()
        {
            // Any exception from closing is swallowed, so Close never throws and the caller gets
            // no sign that closing failed.
            try
            {
                Connection.Close();
            }
            catch (Exception)
            {
            }
        }

        #endregion "Close"

        #region "Methods"

        // Starts work on behalf of a transaction branch specified in xid.
        public int xaStart(DB2Xid xid, int flags)
        {
            // These methods return the handler's own status code directly. Exceptions are not
            // caught here, unlike the static DB2XAMapper entry points.
            return XARequest.XaStart(xid, flags);
        }
        
        // Ends the work performed on behalf of a transaction branch .
        // The resource manager disassociates the XA resource from the transaction branch
        // specified and lets the transaction complete.
        public int xaEnd(DB2Xid xid, int flags)
        {
            return XARequest.XaEnd(xid, flags);
        }

        // Ask resource manager to prepare for a transaction commit of the transaction branch specified.
        public int xaPrepare(DB2Xid xid, int flags)
        {
            return XARequest.XaPrepare(xid, flags);
        }

        // Tells resource manager to commit the specific transaction.
        public int xaCommit(DB2Xid xid, int flags)
        {
            return XARequest.XaCommit(xid, flags);
        }

        // Tells the resource manager to roll back work done on behalf of a transaction branch.
        public int xaRollback(DB2Xid xid, int flags)
        {
            return XARequest.XaRollback(xid, flags);
        }

        // Obtains a list of prepared transaction branches from a resource manager.
        // The transaction manager calls this method several times during recovery processing.
        public ArrayList xaRecover(int count)
        {
            // This returns the handler's list unconverted. DB2XAMapper.xa_recover casts each
            // element to DB2Xid.
            return XARequest.XaRecover(count);
        }

        // Tells the resource manager to forget about a heuristically completed transaction
        // branch.
        public int xaForget(DB2Xid xid, int flags)
        {
            return XARequest.XaForget(xid, flags);
        }

        #endregion "Methods"

    }
}
