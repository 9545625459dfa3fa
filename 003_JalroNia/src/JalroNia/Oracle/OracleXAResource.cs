/*
 * Enlists the session in a DTC transaction through a native helper that is reached only by
 * reflection. On the first enlistment the helper assembly is loaded once per process and its type
 * cached in static fields. Each enlistment then creates a helper object, registers doXaWork as its
 * callback, enlists with the session's XA connection string, builds the xid from the helper's
 * fields and starts the branch. The helper later calls doXaWork with command numbers, and
 * m_xaRetCode carries one command's result into the next, so the prepare result decides whether
 * commit or rollback goes to the server.
 */
using System;
using System.Reflection;
using System.Transactions;
using System.Resources;
using MiviTra.Common;
using System.Security.Permissions ;
using System.EnterpriseServices; 

namespace JalroNia.Oracle
{
    sealed internal class OracleXAResource {
		internal const string footprint = "$Revision:   1.27  $";

		/* transaction processing defines */
		private const int  XA_START      = 0;
		private const int  XA_END        = 1;
		private const int  XA_PREPARE    = 2;
		private const int  XA_COMMIT     = 3;
		private const int  XA_ROLLBACK   = 4;
		private const int  ERR_NOT_IN_TRANSACTION = -1;
		private const int ERR_ENLIST_FAILED = -2;

        private readonly OracleSession m_session;
        private readonly OracleXARequest m_xaRequest;
        /// <summary>
        /// Shared by every instance; written only under s_dtcLoadLock on the first Enlist and
        /// reused afterwards.
        /// </summary>
        private static Assembly s_dtcAssembly;
        private static Type s_dtcType;
        // Guards the one-time load of the assembly and type.
        private static readonly object s_dtcLoadLock = new object();

        /// <summary>
        /// Helper object for this enlistment; it is reset to null when the helper refuses the
        /// enlistment.
        /// </summary>
        private object m_dtc;
        private OracleXid m_xid;
        /// <summary>
        /// Result of the last XA command run by doXaWork; commit and rollback read it to see
        /// whether prepare reported read-only.
        /// </summary>
        private int m_xaRetCode;

        internal OracleXAResource(OracleSession session) {
            m_session = session;
            m_xaRequest = new OracleXARequest(session);
        }
    
        /// <summary>
        /// Returns XA_OK after starting the branch, or the helper's own code when it refuses the
        /// enlistment. An exception from Start (a failed server start) goes out to the caller.
        /// </summary>
        internal int Enlist(IDtcTransaction dtcTran) {
		    string unqVersion; 
		    string unqAssembly;
            // enlist as dependent participant of DTC transaction with this resource
            lock (s_dtcLoadLock)
            {
            if(s_dtcAssembly == null) 
            {
                // The helper is loaded with the same version number as this assembly.
                unqVersion = GetType().Assembly.GetName().Version.ToString();
                unqAssembly =string.Format("JalroNia.OracleHelper, Version={0}, Culture=neutral, PublicKeyToken=bd608b1da7215e7a",unqVersion);
                s_dtcAssembly = Assembly.Load(unqAssembly);		  
                if(s_dtcAssembly == null) 
                {
                    throw CEM.CreateNoDtcInstallation();
                }
                CommonTrace.WriteLine("Oracle DTC: Loaded " + s_dtcAssembly.FullName + "\r\n");
                s_dtcType = s_dtcAssembly.GetType("JalroNia.OracleNativeHelper.OracleDTCResourceManaged");
            }
            }

            m_dtc = (Object) s_dtcAssembly.CreateInstance("JalroNia.OracleNativeHelper.OracleDTCResourceManaged");
            Type handlerType = s_dtcAssembly.GetType("JalroNia.OracleNativeHelper.OracleDTCEventHandler");
            
            // The delegate binds to doXaWork by name at run time, so renaming or changing the
            // signature of that method breaks enlistment only when it runs.
            Delegate handler = Delegate.CreateDelegate(handlerType, this, "doXaWork");
			
            s_dtcType.InvokeMember("addEvent", BindingFlags.InvokeMethod|BindingFlags.Instance|BindingFlags.Public, 
                null, m_dtc, new Object[] {handler});
            
            // CommonTrace.Writer is of type TraceListener, a class from a .NET
            // assembly, so it can be handed to the helper's static field as is.
            s_dtcType.InvokeMember("writer", BindingFlags.Static|BindingFlags.Public|BindingFlags.SetField,
                                null, null, new Object[] {CommonTrace.Writer});

            var xaConnStr = m_session.XAConnectionString;
            object[] dtcArgs = {xaConnStr, "JalroNia.OracleHelper.dll", dtcTran};
            int enlistValue = (int) s_dtcType.InvokeMember("enlist", BindingFlags.InvokeMethod|BindingFlags.Instance|BindingFlags.Public,
                null, m_dtc, dtcArgs);
            
            // On refusal neither m_xid nor the server branch is set up, so doXaWork has no branch
            // to act on.
            if (enlistValue != OracleXARequest.XA_OK) {
                m_dtc = null;
                return enlistValue;
            }

            // The helper exposes the transaction id as three public fields, which together form
            // the xid used for every later command.
            int fmtid = (int) s_dtcType.InvokeMember("xidFormatID",BindingFlags.GetField|BindingFlags.Instance|BindingFlags.Public, null, m_dtc, new Object[]{});
            byte[] gtrid = (byte[]) s_dtcType.InvokeMember("xidGTrid",BindingFlags.GetField|BindingFlags.Instance|BindingFlags.Public, null, m_dtc, new Object[]{});
            byte[] bqual = (byte[]) s_dtcType.InvokeMember("xidBQual",BindingFlags.GetField|BindingFlags.Instance|BindingFlags.Public, null, m_dtc, new Object[]{});
      
            m_xid = new OracleXid(fmtid, gtrid, bqual);
        
            m_xaRequest.Start(m_xid, OracleXARequest.TMNOFLAGS);
                 
            return OracleXARequest.XA_OK;
        }

        /// <summary>
        /// Callback run by the helper. Command 0 starts the branch, 2 ends and then prepares it, 3
        /// commits and 4 rolls back; any other number, XA_END included, does nothing. Flags are
        /// always TMNOFLAGS.
        /// </summary>
        private void doXaWork(int xaCmd) {
            try {
                int xaFlags = OracleXARequest.TMNOFLAGS;
    
                switch (xaCmd)
                {
                    case XA_START:
                        xaFlags = OracleXARequest.TMNOFLAGS;
                        m_xaRetCode = m_xaRequest.Start(m_xid, xaFlags);
                        break;
                        
                    case XA_PREPARE:
                        // End must come before Prepare so the association is closed and manual
                        // mode stopped; its result is then overwritten by Prepare's XA_OK or
                        // XA_RDONLY.
                        m_xaRetCode = m_xaRequest.End(m_xid, xaFlags);
                        m_xaRetCode = m_xaRequest.Prepare(m_xid, xaFlags);
                        break;
                        
                    case XA_COMMIT:
                        // A read-only prepare (3) has nothing to commit, so no commit is sent.
                        if (m_xaRetCode != OracleXARequest.XA_RDONLY) {
                            m_xaRetCode = m_xaRequest.Commit(m_xid, xaFlags);
                        }
                        break;
    
                    case XA_ROLLBACK:
                        // End is sent only if a Start is still open, which happens when rollback
                        // arrives without a prior prepare.
                        if (m_xaRequest.NeedsXAEnd) {
                            m_xaRetCode = m_xaRequest.End(m_xid, xaFlags);
                        }
                        
                        if (m_xaRetCode != OracleXARequest.XA_RDONLY) { // if not read only, issue rollback
                            m_xaRetCode = m_xaRequest.Rollback(m_xid, xaFlags);
                        }
                        break;
                }
            } catch (Exception e) {
                CommonTrace.TraceExceptionWithoutRethrow(e);
            }
        }
    }
}
