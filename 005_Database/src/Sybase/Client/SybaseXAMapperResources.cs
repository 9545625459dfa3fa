using System;
using Database.Common;

namespace Sybase.Client {
	/// <summary>
	///	The resource-manager half of the mapper: an open connection is registered under its
	///	resource manager id with the XA controller that serves it.
	/// </summary>
	public sealed partial class	SybaseXAMapper {

		/// <summary>
		///	Registers an open connection as resource manager rmid.
		/// </summary>
		/// <returns>
		///	0 on success, -1 if the connection is not open or the rmid is taken.
		/// </returns>
		public	static int xa_open (SybaseConnection connection, int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;

			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_open",
				  new object[] { rmid, flags });
			}

			lock (xa_info.SyncRoot) {
				if (connection == null || connection.State != System.Data.ConnectionState.Open || xa_info.ContainsKey(rmid))
					result = -1;
				else
					xa_info[rmid] = new ConnectionEntry(connection, new SybaseXaController(connection));
			}

			if (switch_a > 0) {
				TraceLogger.TraceExit("xa_open", result, switch_a);
			}

			return (result);
		}

		/// <summary>
		///	Removes resource manager rmid; the connection stays open with its owner.
		/// </summary>
		/// <returns>
		///	0 on success, -1 if the resource manager is unknown.
		/// </returns>
		public	static int xa_close (int rmid, int flags)
		{
			int result = 0;
			int switch_a = 0;

			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("xa_close",
				  new object[] { rmid, flags });
			}

			lock (xa_info.SyncRoot) {
				if (GetEntry(rmid) == null)
					result = -1;
				else
					xa_info.Remove(rmid);
			}

			if (switch_a > 0) {
				TraceLogger.TraceExit("xa_close", result, switch_a);
			}

			return (result);
		}

		private static SybaseXaController GetResource(int rmid) {
			ConnectionEntry entry = GetEntry(rmid);
			return entry == null ? null : entry.XA;
		}
	}
}
