/*
 * Ties a System.Transactions DTC transaction to an Oracle XA branch by driving a helper type
 * loaded at run time through reflection. Enlist loads the helper assembly and type once, in static
 * fields shared by every instance, then creates a helper instance and registers doXaWork as its
 * callback. It sets the helper's static trace writer and asks it to enlist the serialized
 * connection. On success it reads the XID the helper produced, keeps it, and starts the XA branch.
 * Later the helper calls doXaWork with command codes that map to XA start, end plus prepare,
 * commit or abort on the same OracleXaTransaction, keeping the latest native result in xaResult.
 */
namespace JalroNia.Oracle;

using System;
using System.Xml.Serialization;
using System.Transactions;
using MiviTra.Common;

sealed internal class DtcResourceManager
{
	internal const string RevisionTag = "$Revision:   1.29.6.0  $";

	//
	private readonly ConnectionContext _conn;

	//
	private readonly OracleXaTransaction _xa;
	
	// xa dynamic loaded assembly
    private static System.Reflection.Assembly xaassembly;
	
	//dynamic type
	private static Type tDtcResourceManaged;

	//guards the one-time load of the assembly and type
	private static readonly object xaLoadLock = new object();

    //dynamic object
	private object objDtcResourceManaged;

        // current local global XID
         private OracleXid xid;
        // current native return code
        private int xaResult;
        
    // Constructor.
    internal DtcResourceManager (ConnectionContext conn)
    {
        _conn = conn;
        // One XA transaction object per manager, built on the same connection, so every command
        // from doXaWork goes over that connection's channel.
        _xa = new OracleXaTransaction(conn);
    }
 
 
    // start a DTC distributed transaction with a pre-created instance of IDtcTransaction.
  internal int Enlist (IDtcTransaction dtcTransaction)
  {

        // The lock makes sure only one thread loads the assembly and resolves the type, since both
        // are static and shared by all instances; later calls skip the load.
        lock (xaLoadLock)
        {
        if (xaassembly == null)
        {
        	xaassembly = SecurityInterop.LoadServiceAssembly();
		tDtcResourceManaged = xaassembly.GetType ("JalroNia.OracleNativeHelper.OracleDTCResourceManaged");
	}
        }
    	// Each Enlist creates a fresh helper instance outside the lock, replacing any previous one
    	// held by this manager.
    	objDtcResourceManaged = xaassembly.CreateInstance ("JalroNia.OracleNativeHelper.OracleDTCResourceManaged");

    	// The delegate built from doXaWork must match this handler type's signature, which takes
    	// one int command code.
    	Type tDtcEventHandler = xaassembly.GetType ("JalroNia.OracleNativeHelper.OracleDTCEventHandler");

	//Delegate that is for the method in this class
    	Delegate j = Delegate.CreateDelegate (tDtcEventHandler, this, "doXaWork");
    	// Registering the delegate lets the helper call doXaWork on this instance for each
    	// transaction phase.
    	tDtcResourceManaged.InvokeMember ("addEvent", 
               System.Reflection.BindingFlags.Public | 
               System.Reflection.BindingFlags.InvokeMethod | 
               System.Reflection.BindingFlags.Instance, 
               null, 
               objDtcResourceManaged, 
               new Object[] { j });

    	// writer is a static field, so it is set with a null target and affects every helper
    	// instance, not only this one.
    	tDtcResourceManaged.InvokeMember ("writer", 
                System.Reflection.BindingFlags.Public | 
                System.Reflection.BindingFlags.SetField |
		System.Reflection.BindingFlags.Static,
                null,
                null,
                new Object[] { Tracer.GetWriter() });

	// The serialized connection is the name handed to the helper's enlist, together with the DTC
	// transaction.
	string name = _conn.Serialize();

        int i = (int )tDtcResourceManaged.InvokeMember ("enlist", 
                System.Reflection.BindingFlags.Public | 
                System.Reflection.BindingFlags.InvokeMethod |
                System.Reflection.BindingFlags.Instance,
                null,
                objDtcResourceManaged,
                new Object[] {name, "JalroNia.OracleHelper.dll", dtcTransaction});

        // A nonzero code from enlist drops the helper instance and is returned as is; no XID is
        // read and no XA branch is started.
        if (i != 0)
        {
               objDtcResourceManaged = null;
               return i;
        }

	// if success, get current local global xid.
	int formatID;
	byte[] gtrid;
    	byte[] bqual;
        // The XID parts are public instance fields that the helper filled in during enlist.
        formatID = (int)tDtcResourceManaged.InvokeMember ("xidFormatID",
                            System.Reflection.BindingFlags.Public | 
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.GetField,
                            null,
                            objDtcResourceManaged,
                            null);

        gtrid = (byte[])tDtcResourceManaged.InvokeMember ("xidGTrid",
                            System.Reflection.BindingFlags.Public | 
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.GetField,
                            null,
                            objDtcResourceManaged,
                            null);

        bqual = (byte[])tDtcResourceManaged.InvokeMember ("xidBQual",
                            System.Reflection.BindingFlags.Public | 
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.GetField,
                            null,
                            objDtcResourceManaged,
                            null);

	// save current global xid.
	this.xid = new OracleXid (formatID, gtrid, bqual);

	// start a distributed transaction.
        _xa.Start (this.xid, OracleXaTransaction.NoFlags);

        // Reaching here means Start succeeded, because Start throws through tracexa on any nonzero
        // result.
        return 0;
  }

  /// <summary>
  /// Codes 0, 2, 3 and 4 run start, end plus prepare, commit and abort; any other code does nothing
  /// and leaves xaResult unchanged.
  /// </summary>
  private void doXaWork (int xaCmd)
  {
      try
      {
        switch(xaCmd)
        {
        	// phase0 -> xa start
    		case 0:
    			this.xaResult = _xa.Start (this.xid, OracleXaTransaction.NoFlags);
			break;
		// phase2 -> xa end and prepare	
    		case 2:
			this.xaResult = _xa.End (this.xid, OracleXaTransaction.NoFlags);
    			// The End result is overwritten; Prepare returns ReadOnly (3) or Ok (0), or throws
    			// on any other native code.
    			this.xaResult = _xa.Prepare (this.xid, OracleXaTransaction.NoFlags);
			break;
		// phase3 -> xa commit
    		case 3:
    			// 3 is the ReadOnly value from Prepare, and in that case no commit request is
    			// sent.
    			if (this.xaResult != 3)
    				this.xaResult = _xa.Commit (this.xid, OracleXaTransaction.NoFlags);
			break;
		// abort
    		case 4:
    			// End is sent only while a branch is still active between Start and End.
    			if (_xa.IsActive()) 
				this.xaResult = _xa.End (this.xid, OracleXaTransaction.NoFlags);
    			// Rollback is skipped when the latest result is 3, whether it came from Prepare or
    			// from the End just above.
    			if (this.xaResult != 3)
    				this.xaResult = _xa.Rollback (this.xid, OracleXaTransaction.NoFlags);
			break;
        }
      }
      catch (Exception e)
      {
	    // Exceptions are traced and swallowed, so the helper never sees them and xaResult keeps
	    // its last assigned value.
	    Tracer.TraceException (e);
      }
  }
}
