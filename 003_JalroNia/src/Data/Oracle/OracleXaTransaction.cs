/*
 * Runs the XA protocol for one connection by writing request messages to its channel and reading
 * back each reply's result code. Two reusable request objects are shared by all calls. The start
 * request carries the start, end and first forget messages, and the prepare request carries the
 * prepare, commit, rollback and second forget messages. Each method locks the ConnectionContext so
 * one call's write and reply cannot interleave with another on the same channel. Start stores the
 * reply's session data, which the later phases send back. Recover reads pending transactions with
 * a SQL query instead.
 */
namespace JalroNia.Oracle;

using System;
using MiviTra.Common;
using JalroNia.Oracle.Wire;

sealed internal class OracleXaTransaction
{
    internal const string RevisionTag = "$Revision:   1.6.2.0  $";
    //                                           
    internal const int EndRscan    = 0x00800000;
    internal const int Fail        = 0x20000000;
    internal const int Join        = 0x00200000;
    internal const int NoFlags     = 0;
    internal const int OnePhase    = 0x40000000;
    internal const int Resume      = 0x08000000;
    internal const int StartRscan  = 0x01000000;
    internal const int Success     = 0x04000000;
    internal const int Suspend     = 0x02000000;
    /// <summary>
    /// ReadOnly is what Prepare returns for native codes 24767 and 4; callers compare results
    /// against 3 to skip commit or rollback.
    /// </summary>
    internal const int ReadOnly    = 3;
    internal const int Ok          = 0;

    readonly private ConnectionContext _conn;
    readonly private int _timeout;
    readonly private RequestChannel _channel;
    readonly private XaStartRequest _startRequest;
    readonly private XaPrepareRequest _prepareRequest;
    /// <summary>
    /// Set to true only after a successful Start and back to false by End.
    /// </summary>
    private bool _active;
    /// <summary>
    /// Filled from the Start reply; null until Start has run, and then sent with prepare, commit,
    /// rollback and forget.
    /// </summary>
    private byte[] _sessionData;
	
    // Constructor.
    internal OracleXaTransaction (ConnectionContext conn)
    {
        this._conn = conn;
        this._channel = this._conn.GetChannel();
        this._startRequest = new XaStartRequest(conn);
        this._prepareRequest = new XaPrepareRequest(conn);
        // The timeout is read once here and used for every write flush and request afterwards.
        this._timeout = this._conn.GetSettings().GetCommandTimeout();
    }

    internal bool IsActive ()
    {
        return this._active;
    }
		
    // XA start
    internal int Start (OracleXid xid , int flags)
    { 
        int error = 0, type;
        ConnectionContext thisconn;
		
        // Locking the connection object serializes all XA calls that share this channel and the
        // two request objects.
        lock (thisconn = this._conn)
        {
            _conn.TestIfValid(false);

            type = 0;
            // NoFlags maps to type 1, Join or Resume to 4, and any other flag value leaves type 0.
            switch(flags)
            {
            case NoFlags:
                type = 1;
                break;
            case Join:
            case Resume:
                type = 4;
                break;
            }
	            
            // send a request with 2PC start info.
            _startRequest.SetFlag(1);
            _startRequest.SetTimeout(_timeout);
            _startRequest.SetFlags(type);
            _startRequest.SetXid(xid);
            _channel.Write(_startRequest);
            _channel.Flush(_timeout);

            // receive the 2PC start message from Oracle and check if the error.
            _channel.ReadReply(_startRequest, true);
            // Session data is kept before the result check; on a nonzero code tracexa throws, so
            // _active is not set and the error is never returned.
            _sessionData = _startRequest.GetData();
            error = _startRequest.GetResultCode();
            tracexa("XaStart", error);
            _active = true;
        }
        return error;
    }

    // XA end
    internal int End (OracleXid xid, int flags)
    {
        int error = 0, type;
        ConnectionContext thisconn;
		
        lock (thisconn = this._conn)
        {
            type = 0;
            // Success maps to 0, Suspend or Fail to 4, and any other value, NoFlags included, also
            // to 0.
            switch(flags)
            {
            case Success:
                type = 0;
                break;
            case Suspend:
            case Fail:
                type = 4;
                break;
            }
	    
            // send a request with 2PC end info.
            _startRequest.SetFlag(2);
            _startRequest.SetTimeout(_timeout);
            _startRequest.SetFlags(type);
            _startRequest.SetXid(xid);
            _channel.Write(_startRequest);
            _channel.Flush(_timeout);

            // receive the 2PC end message from Oracle and check if the error.
            _channel.ReadReply(_startRequest, true);
            error = _startRequest.GetResultCode();
            tracexa("XaEnd", error);
            // End closes down the connection after the reply, whatever the result code; a nonzero
            // code is traced but returned, not thrown.
            _conn.CloseDown();
            _active = false;
        }
        return error;   
    }

    // XA prepare
    internal int Prepare (OracleXid xid, int flags)
    {
        int error = 0;
        ConnectionContext thisconn;
		
        lock (thisconn = this._conn)
        {
            _prepareRequest.SetFlag(3);
            _prepareRequest.SetTimeout(_timeout);
            _prepareRequest.SetFlags(0);
            _prepareRequest.SetData(_sessionData);
            _prepareRequest.SetXid(xid);
            _channel.Write(_prepareRequest);
            _channel.Flush(_timeout);

            // receive the 2PC prepare message from Oracle and check if the error.
            _channel.ReadReply(_prepareRequest, true);
            error = _prepareRequest.GetResultCode();
            // Only native 1, 4 and 24767 return normally, as Ok (0) or ReadOnly (3); every other
            // code, 0 included, is thrown below.
            if (error == 24767 || error == 4)
                return 3;
            if (error == 1)
                return 0;
            tracexa("XaPrepare", error);
            // Any other code is traced and then thrown, because tracexa does not throw for prepare.
            throw new Exception ("XaPrepare: Oracle XA Error Occurred. Native Error = " + error);
        }
    }

    // XA commit
    internal int Commit (OracleXid xid, int flags)
    {
        int error = 0;
        ConnectionContext thisconn;
		
        lock (thisconn = this._conn)
        {
            try
            {
                // Commit uses selector 1 with flags 2 on the prepare request and resends the
                // session data from Start.
                _prepareRequest.SetFlag(1);
                _prepareRequest.SetTimeout(_timeout);
                _prepareRequest.SetFlags(2);
                _prepareRequest.SetData(_sessionData);
                _prepareRequest.SetXid(xid);
                _channel.Write(_prepareRequest);
                _channel.Flush(_timeout);

                // receive the 2PC commit message from Oracle and check if the error.
                _channel.ReadReply(_prepareRequest, true);
                error = _prepareRequest.GetResultCode();
                // A nonzero commit result is traced and returned, not thrown.
                tracexa("XaCommit", error);
            }
            finally
            {
                // Runs even when the write or reply fails, closing the connection if a close was
                // requested while the transaction was open.
                if (_conn.IsCloseRequested())
                    _conn.Close();
            }
        }
        return error;
    }

    // XA rollback
    internal int Rollback (OracleXid xid, int flags)
    {
        int error = 0;
        ConnectionContext thisconn;
		
        lock (thisconn = this._conn)
        {
            try
            {
                _prepareRequest.SetFlag(2);
                _prepareRequest.SetTimeout(_timeout);
                _prepareRequest.SetFlags(3);
                _prepareRequest.SetData(_sessionData);
                _prepareRequest.SetXid(xid);
                _channel.Write(_prepareRequest);
                _channel.Flush(_timeout);

                // receive the 2PC rollback message from Oracle and check if the error.
                _channel.ReadReply(_prepareRequest, true);
                error = _prepareRequest.GetResultCode();
                // Native 3 is reported as Ok without tracing; the finally block still runs on this
                // early return.
                if (error == 3)
                    return 0;
                tracexa("XaRollback", error);
            }
            finally
            {
                if (_conn.IsCloseRequested())
                    _conn.Close();
            }
        }
        return error;
    }

    // retrieve the in-doubt transactions.
    internal System.Collections.ArrayList Recover (int flags)
    {
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        ConnectionContext thisconn;

        lock (thisconn = this._conn)
        {
            // Pending transactions come from the SYS.DBA_PENDING_TRANSACTIONS view rather than
            // from an XA message.
            CommandExecutor cmd = _conn.CreateCommand("SELECT formatid, globalid, branchid FROM SYS.DBA_PENDING_TRANSACTIONS", _timeout, CacheMode.NoCache);
            try
            {
                // Describes the three output columns so each row reads as an int format ID and two
                // byte arrays.
                ColumnDefinition[] describe_outBinds = new ColumnDefinition[]
                {
                    new ColumnDefinition ("FORMATID", 2, 22),
                    new ColumnDefinition ("GLOBALID", 23, 64),
                    new ColumnDefinition ("BRANCHID", 23, 64)
                };
                cmd.setout_describes ("SELECT formatid, globalid, branchid FROM SYS.DBA_PENDING_TRANSACTIONS", describe_outBinds);

                // Each row becomes one OracleXid; an empty result gives an empty list.
                while (cmd.Read ())
                {
                    int formatid = cmd.CurrentRow().GetColumn(0).GetInt32();
                    byte[] gbytes = (byte[])cmd.CurrentRow().GetColumn(1).GetValue();
                    byte[] bbytes = (byte[])cmd.CurrentRow().GetColumn(2).GetValue();
                    OracleXid xid = new OracleXid (formatid, gbytes, bbytes);
                    list.Add (xid);
                }
            }
            finally
            {
                // The command is closed even if describing or reading fails.
                cmd.Close ();
            }
        }
        return list;
    }
	
    // XA Forget
    internal int Forget (OracleXid xid, int flags)
    {
        int error = 0;
        ConnectionContext thisconn;
		
        lock (thisconn = this._conn)
        {
            // Forget first sends the start request with selector 1 and flags 4, then the prepare
            // request with selector 5.
            _startRequest.SetFlag(1);
            _startRequest.SetTimeout(_timeout);
            _startRequest.SetFlags(4);
            _startRequest.SetXid(xid);
            _channel.Write(_startRequest);
            _channel.Flush(_timeout);
            _channel.ReadReply(_startRequest, false);

            _prepareRequest.SetFlag(5);
            _prepareRequest.SetTimeout(_timeout);
            _prepareRequest.SetFlags(2);
            _prepareRequest.SetData(_sessionData);
            _prepareRequest.SetXid(xid);
            _channel.Write(_prepareRequest);
            _channel.Flush(_timeout);

            // receive the 2PC forget message from Oracle and check if the error.
            _channel.ReadReply(_prepareRequest, true);
            error = _prepareRequest.GetResultCode();
            // On native result 5 a session setup request is written and read before the method
            // finishes.
            if (error == 5)
            {
                SessionSetupRequest setup = new SessionSetupRequest();
                _channel.Write(setup);
                _channel.Flush(_timeout);
                _channel.ReadReply(setup, false);
            }

            // The result is reset to 0, so Forget returns 0 whenever it does not throw and tracexa
            // logs nothing.
            error = 0;
            tracexa("XaForget", error);
        }
        return error;
    }

    // trace the xa protocol error.    
    private void tracexa (string func, int error)
    {
        // Zero means no error and is not traced; any other code is traced, and only XaStart also
        // throws.
        if(error == 0)
               return;

        string errmsg;
        errmsg = func + ": Oracle XA Error Occurred. Native Error = " +  error;
        OracleTrace.TraceError(errmsg);

        if (func == "XaStart")
        	   throw new Exception (errmsg);
    }
}
