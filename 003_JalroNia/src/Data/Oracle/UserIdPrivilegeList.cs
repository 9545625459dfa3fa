using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class UserIdPrivilegeList : EnumNameTypeConverter
    {
        /// <summary>
        /// Hands the OracleUserIDPrivilege enum type to the enum-name converter base.
        /// </summary>
        public UserIdPrivilegeList() : base(typeof(OracleUserIDPrivilege))
        {
        }
    }
}
