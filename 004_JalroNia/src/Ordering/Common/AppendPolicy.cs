/*
 * Picks the position just past the last element of the base's collection a, whatever the item's
 * sequence.
 */
namespace Ordering.Common
{
    internal class AppendPolicy : InsertPolicy
    {
        internal AppendPolicy(aa owner, ae settings, ac handler) : base(owner, settings, handler)
        {
        }

        protected override int GetInsertIndex(ConnectionBase item)
        {
            return this.a.Count;
        }
    }
}
