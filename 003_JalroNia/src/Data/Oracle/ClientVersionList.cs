/*
 * Passes three fixed client version strings, 8, 10 and 11, to the string-list converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class ClientVersionList : StringListTypeConverter
    {
        public ClientVersionList() : base(new string[] { "8", "10", "11" })
        {
        }
    }
}
