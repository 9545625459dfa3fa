/*
 * Gives the shared string converter base three fixed names: Kerberos, KerberosUserIDPassword and
 * UserIDPassword.
 */
namespace JalroNia.Oracle {
  internal sealed class OracleAuthenticationMethodConverter : MiviTra.Common.CommonStringConverter {
    public OracleAuthenticationMethodConverter() : base(new string[]{
      "Kerberos",
      "KerberosUserIDPassword",
      "UserIDPassword",
    }) {
    } //OracleAuthenticationMethodConverter
  } //OracleAuthenticationMethodConverter
} //JalroNia.Oracle
