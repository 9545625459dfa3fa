/*
 * Keeps a fixed array of column values and closes all of them through CloseAll. The first call
 * with a non-empty array closes each value in order and sets the flag that Deleted reports, so
 * later calls do nothing. With an empty array the flag stays false.
 */
using System.Collections.Generic;

namespace Sybase.Client
{
    internal sealed class ItemGroup
    {
        internal const string RevisionTag = "$Revision:   1.18.4.0  $";

        private System.Globalization.CompareInfo m_compareInfo;

        internal List<string> Names;

        // Collection of values
        internal readonly ColumnValue[] Items;

        private System.Collections.Hashtable  m_slotLookup;

        private bool m_deleted;

        internal ItemGroup(ColumnValue[] slots)
        {
            Items = slots;
        }

        internal bool Deleted
        {
            get
            {
                return m_deleted;
            }
        }

        internal int Count
        {
            get
            {
                return Items.Length;
            }
        }

        internal void CloseAll()
        {
            int slotsLen = Items.Length;
            // The flag is set inside the loop, so it becomes true only after at least one value
            // has been closed.
            if (!m_deleted)
            {
                for (int i = 0; i < slotsLen; i++)
                {
                    ColumnValue slot = Items[i];
                    slot.Close();
                    m_deleted = true;
                }
            }
        }
    }
}
