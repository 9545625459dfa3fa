using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class RefCursorModeList : EnumNameTypeConverter
    {
        /// <summary>
        /// Hands the OracleRefCursorMode enum type to the enum-name converter base.
        /// </summary>
        public RefCursorModeList() : base(typeof(OracleRefCursorMode))
        {
        }
    }
}
