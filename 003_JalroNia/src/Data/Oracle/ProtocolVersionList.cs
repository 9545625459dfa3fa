using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class ProtocolVersionList : StringListTypeConverter
    {
        /// <summary>
        /// Passes two fixed protocol version strings, 1 and 2, to the string-list converter base.
        /// </summary>
        public ProtocolVersionList() : base(new string[] { "1", "2" })
        {
        }
    }
}
