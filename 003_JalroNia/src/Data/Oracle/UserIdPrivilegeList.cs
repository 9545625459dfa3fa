using MiviTra.Common;

namespace Data.Oracle
{
    /// <summary>
    /// Offers the names of OracleUserIDPrivilege as choices.
    /// </summary>
    internal sealed class UserIdPrivilegeList : EnumNameTypeConverter
    {
        public UserIdPrivilegeList() : base(typeof(OracleUserIDPrivilege))
        {
        }
    }
}
