/*
 * Binds the shared enum converter base to the OracleUserIDPrivilege enum.
 */
namespace JalroNia.Oracle {
  internal sealed class OracleUserIDPrivilegeConverter : MiviTra.Common.CommonEnumConverter {
    public
      OracleUserIDPrivilegeConverter() : base(typeof(OracleUserIDPrivilege)) {
    }
  }
}
