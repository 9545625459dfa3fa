using Database.Common;
using System;
using System.Collections;
using System.Text;

namespace Sybase.Client {
	/// <summary>
	///	Provides a translation between native XA methods and the
	///	XA controller of a connection.
	/// </summary>
	public sealed partial class	SybaseXAMapper {

		/// <summary>
		/// Revision marker of this mapper file.
		/// </summary>
		internal const string RevisionTag = "$Revision:   1.2.5.0  $";

		/// <summary>
		///	Associate a resource manager with the current process.
		/// </summary>
		/// <param name="xid">XID of the branch to be started</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMNOFLAGS
		///	TMRESUME
		///	TMJOIN
		/// </param>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown or the
		///	operation failed.
		/// </returns>
		public	static int xa_start (SybaseXid xid, int rmid, int flags)
		{
			// Every XA entry point follows one convention: 0 on success, -1 for an unknown rmid or
			// any exception; the exception itself is swallowed.
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_start",
				  new object[] { xid, rmid, flags });
			}

			// GetResource maps the resource manager id to its XA controller and returns null when
			// none is registered.
			resource = GetResource(rmid);

			if (resource == null)
				result = -1;
			else
				try {
					resource.Start(xid, flags);
				}
				catch (System.Exception) {
					result = -1;
				}

            // Tested with switch_a rather than EnableTrace, so Exit runs only if Enter ran, even
            // when tracing is switched on or off during the call.
            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_start", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Disssociate the current process with the transaction branch
		///	specified by xid by marking it idle.
		/// </summary>
		/// <param name="xid">XID of the branch to be ended.</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMSUCCESS
		///	TMFAIL
		///	TMSUSPEND
		/// </param>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown or the
		///	operation failed.
		/// </returns>
		public	static int xa_end (SybaseXid xid, int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_end",
				  new object[] { xid, rmid, flags }); 
			}
			resource = GetResource(rmid);

			if (resource == null)
				result = -1;
			else
				try {
					resource.End(xid, flags);
				}
				catch (System.Exception) {
					result = -1;
				}

            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_end", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Request that the resource manager prepare for a transaction
		///	commitment.
		/// </summary>
		/// <param name="xid">XID of the branch to be prepared</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMNOFLAGS
		/// </param>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown or the
		///	operation failed.
		/// </returns>
		public	static int xa_prepare (SybaseXid xid, int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_prepare",
				  new object[] { xid, rmid, flags });
			}

			resource = GetResource(rmid);

			if (resource == null)
				result = -1;
			else
				try {
					resource.Prepare(xid, flags);
				}
				catch (System.Exception) {
					result = -1;
				}

            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_prepare", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Inform the resource manager to commit the specified branch of a
		///	global transaction.
		/// </summary>
		/// <param name="xid">XID of the branch to be committed</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMNOFLAGS
		///	TMONEPHASE
		/// </param>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown or the
		///	operation failed.
		/// </returns>
		public	static int xa_commit (SybaseXid xid, int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_commit",
				  new object[] { xid, rmid, flags });
			}

			resource = GetResource(rmid);

			if (resource == null)
				result = -1;
			else
				try {
					// The flags are passed through unchanged, so TMONEPHASE handling is up to the
					// controller.
					resource.Commit(xid, flags);
				}
				catch (System.Exception) {
					result = -1;
				}

            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_commit", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Request the resource manager to abort the branch specified
		///	by xid.
		/// </summary>
		/// <param name="xid">XID of the branch to be rolled back</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMNOFLAGS
		/// </param>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown or the
		///	operation failed.
		/// </returns>
		public	static int xa_rollback (SybaseXid xid, int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_rollback",
				  new object[] { xid, rmid, flags });
			}

			resource = GetResource(rmid);

			if (resource == null)
				result = -1;
			else
				try {
					resource.Rollback(xid, flags);
				}
				catch (System.Exception) {
					result = -1;
				}

            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_rollback", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Obtain a list of XIDs of branches that are currently in a
		///	prepared or heuristically completed state.
		/// </summary>
		/// <param name="count">The number of XIDs to return at a time.</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMSTARTRSCAN
		///	TMENDRSCAN
		///	TMNOFLAGS
		/// </param>
		/// <returns>If successful, the list of recovered XIDs.
		///	Otherwise, null is returned.
		///	</returns>
		public	static SybaseXid[] xa_recover (int count, int rmid, int flags)
		{
			int switch_a = 0;
			SybaseXaController resource;
			SybaseXid[] xids;
			ArrayList list;
			int index;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_recover",
				  new object[] { count, rmid, flags });
			}

			resource = GetResource(rmid);
			// Stays null for an unknown rmid, so a failure is null and not an empty array; an
			// empty array means nothing is left to recover.
			xids = null;
		
			if (resource != null)
				try {
					// The count is passed to the controller; the array size follows whatever
					// number of entries it returns.
					list = resource.Recover(count);
		
					xids = new SybaseXid[list.Count];
		
					for (index = 0; index < list.Count; ++index)
						xids[index] = (SybaseXid) list[index];
				}
				catch (System.Exception) {
					xids = null;
				}

            if (switch_a > 0) {
				// Traces -1 when the result is null, so failure can be told apart from an empty
				// scan.
				int count2 = (xids == null) ? -1 : xids.Length; 
				TraceLogger.TraceExit("xa_recover", count2,	switch_a, xids);
			}

			return (xids);
		}

		/// <summary>
		///	Forget about tranaction branch xid.	This method is used when the
		///	resource manager has unilaterally completed all work for branch xid's
		///	transaction.
		/// </summary>
		/// <param name="xid">XID of the branch to be forgotten</param>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMNOFLAGS
		/// </param>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown or the
		///	operation failed.
		/// </returns>
		public	static int xa_forget (SybaseXid xid, int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_forget",
				  new object[] { xid, rmid, flags });
			}

			resource = GetResource(rmid);

			if (resource == null)
				result = -1;
			else
				try {
					resource.Forget(xid, flags);
				}
				catch (System.Exception) {
					result = -1;
				}

            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_forget", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Test if the current process had a pending asynchronous operation
		///	for the Resource Manager rmid
		/// </summary>
		/// <param name="rmid">Resource Manager ID</param>
		/// <param name="flags">
		///	TMMULTIPLE
		///	TMNOHANG
		/// </param>
		/// <returns>
		///	0 if the resource manager is known, otherwise -1.
		/// </returns>
		public	static int xa_complete (int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;
			SybaseXaController resource;
		
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_complete",
				  new object[] { rmid, flags });
			}

			resource = GetResource(rmid);

			// Does not test for pending work; it only reports whether the rmid is known.
			if (resource == null)
				result = -1;

            if (switch_a > 0) {
				TraceLogger.TraceExit("xa_complete", result, switch_a);
			}

			return (result);
		}

		private static ConnectionEntry GetEntry(int rmid) {
			// The Hashtable indexer returns null for an unknown rmid; an entry of any type other
			// than ConnectionEntry throws InvalidCastException.
			return (ConnectionEntry)	xa_info[rmid];
		}

		/// <summary>
		///	Builds a string from the byte array branch qualifier
		/// </summary>
		/// <param name="bq">Branch Qualifier used as part of the XID</param>
		/// <returns>
		///	The string of characters that represent the branch qualifier
		/// </returns>
		private static string to_string(byte[] bq) {
			// Turns the branch qualifier into text: as connection string options when the bytes
			// parse that way, otherwise as hex.
			string result = null;

			if (bq == null)
				return "";
			try	{
				// Encoding.Default depends on the system code page, so the same bytes can decode
				// differently on other machines.
				string str = Encoding.Default.GetString(bq);
				MiviTra.Common.ConnectionStringOptions options = new SybaseConnectionStringOptions(str);
				// The text as given, password included (true asks for the sanitized copy).
				result = options.GetConnectionString(false);
			}
			catch (System.Exception) {
				// Used when the decoded text does not parse as connection options.
				result = MiviTra.Utility.UtilDataConversions.bytesToString(bq, bq.Length);
        	}
			return result;
		}

		/// <summary>
		/// Synchronized wrapper, because the static XA entry points may be called from many threads
		/// at once.
		/// </summary>
		private static Hashtable xa_info = Hashtable.Synchronized(new Hashtable());
	}
}
