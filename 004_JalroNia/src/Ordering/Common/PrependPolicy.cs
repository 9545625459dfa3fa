/*
 * Always picks index 0, the front of the base's collection a, whatever the item's sequence.
 */
namespace Ordering.Common
{
    internal class PrependPolicy : InsertPolicy
    {
        internal PrependPolicy(aa owner, ae settings, ac handler) : base(owner, settings, handler)
        {
        }

        protected override int GetInsertIndex(ConnectionBase item)
        {
            return 0;
        }
    }
}
