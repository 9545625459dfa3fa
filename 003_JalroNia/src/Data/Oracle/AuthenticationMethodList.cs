/*
 * Passes five fixed authentication method strings, Client through UserIDPassword, to the
 * string-list converter base.
 */
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class AuthenticationMethodList : StringListTypeConverter
    {
        public AuthenticationMethodList() : base(new string[] { "Client", "Kerberos", "KerberosUserIDPassword", "NTLM", "UserIDPassword" })
        {
        }
    }
}
