using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class ServerTypeList : StringListTypeConverter
    {
        /// <summary>
        /// Passes three fixed server type strings to the string-list converter base: an empty
        /// entry, then Shared and Dedicated.
        /// </summary>
        public ServerTypeList() : base(new string[] { "", "Shared", "Dedicated" })
        {
        }
    }
}
