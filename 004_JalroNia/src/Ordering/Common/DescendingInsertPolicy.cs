/*
 * Finds where an item fits in the base's collection a so that descending sequence order holds,
 * scanning linearly from the front.
 */
namespace Ordering.Common
{
    using System;

    internal class DescendingInsertPolicy : InsertPolicy
    {
        internal DescendingInsertPolicy(aa owner, ae settings, ac handler) : base(owner, settings, handler)
        {
        }

        protected override int GetInsertIndex(ConnectionBase item)
        {
            int index = 0;
            index = 0;
            while (index < this.a.Count)
            {
                // The strict comparison puts ties after existing equals, so 5,3,3,1 with item 3
                // gives 3, and an empty a gives 0.
                if (item.sequence > this.a[index].sequence)
                {
                    break;
                }
                index++;
            }
            return index;
        }
    }
}
