/*
 * Keeps idle connections in a SortedList keyed by a long, so enumeration and CopyTo run in
 * ascending key order, alongside per-options lists held in a Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Database.Common
{
    /// <summary>
    /// Idle list sorted by time and grouped by connection options.
    /// </summary>
    internal partial class SortedPool : PoolBase
    {
        private readonly SortedList<long, ConnectionBase> entries;
        private readonly Hashtable entriesByOptions;

        protected override int GetCount()
        {
            return entries.Count;
        }

        protected override void Clear()
        {
            entriesByOptions.Clear();
            entries.Clear();
        }

        protected override int CopyTo(ConnectionBase[] connections)
        {
            int count = 0;
            foreach (KeyValuePair<long, ConnectionBase> entry in entries)
            {
                connections[count++] = entry.Value;
            }
            return count;
        }

        /// <summary>
        /// Takes the first connection from the list for these options, or returns null when there
        /// is no list or it is empty; entries is not changed here.
        /// </summary>
        private ConnectionBase TakeFor(Options options)
        {
            ConnectionBase connection = null;
            List<ConnectionBase> list = (List<ConnectionBase>)entriesByOptions[options];
            if (list != null && list.Count > 0)
            {
                connection = list[0];
                list.RemoveAt(0);
            }
            return connection;
        }

        /// <summary>
        /// DateTime ticks are 100 ns, so each millisecond is 10,000 ticks; for example, 1,500 ms
        /// gives Now.Ticks plus 15,000,000. Local time is used.
        /// </summary>
        private long GetDeadlineTicks(int milliseconds)
        {
            return DateTime.Now.Ticks + milliseconds * 10000L;
        }
    }
}
