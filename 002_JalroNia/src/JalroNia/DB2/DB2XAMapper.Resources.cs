using System.Data;

namespace JalroNia.DB2
{
    /// <summary>
    /// The resource-manager half of the mapper: an open connection is registered under its
    /// resource manager id with the XA handler of its session, which the xa_* entry points find
    /// by that id.
    /// </summary>
    public sealed partial class DB2XAMapper
    {
        /// <summary>Registers an open connection as resource manager rmid.</summary>
        /// <returns>0 on success, -1 if the connection is not open or the rmid is taken.</returns>
        public static int xa_open(DB2Connection connection, int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;
            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_open", new object[] { rmid, flags });

            lock (xaList.SyncRoot)
            {
                if (connection == null || connection.State != ConnectionState.Open || xaList.ContainsKey(rmid))
                    ret = -1;
                else
                    xaList[rmid] = new XaMappingEntry(connection, new XaRequestHandler(connection.Session));
            }

            if (ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_open", ret, ptid, new object[0]);
            return ret;
        }

        /// <summary>Removes resource manager rmid; the connection stays open with its owner.</summary>
        /// <returns>0 on success, -1 if the resource manager is unknown.</returns>
        public static int xa_close(int rmid, int flags)
        {
            int ret = 0;
            int ptid = 0;
            if (Database.Common.TraceLogger.Level > 0)
                ptid = Database.Common.TraceLogger.TraceEnter("xa_close", new object[] { rmid, flags });

            lock (xaList.SyncRoot)
            {
                if (GetMappingEntry(rmid) == null)
                    ret = -1;
                else
                    xaList.Remove(rmid);
            }

            if (ptid > 0)
                Database.Common.TraceLogger.TraceExit("xa_close", ret, ptid, new object[0]);
            return ret;
        }
    }
}
