using System;

namespace MiviTra.Common
{
    /// <summary>
    /// This class provides Encapsulates the management of the data elements necessary to GSSAPI Kerberos as a security mechanism.  This class is a managed wrapper for native Kerberos / Lsa functions.
    /// </summary>
    internal sealed class CommonLsaSecurityContext : IDisposable
    {
        private object m_lsaInstance;

        internal CommonLsaSecurityContext(string servicePrincipalName)
        {
            // The native context is created as soon as the object is built; Dispose must be called
            // to release it.
            m_lsaInstance = CommonSSPIWrapper.LsaInitialize(servicePrincipalName);
        }

        internal byte[] GetKerberosTicket(int requestFlags)
        {
            return CommonSSPIWrapper.LsaGetKerberosTicket(m_lsaInstance, requestFlags);
        }

        internal byte[] GetSessionKey()
        {
            return CommonSSPIWrapper.LsaGetSessionKey(m_lsaInstance);
        }

        internal string GetDomainName()
        {
            return CommonSSPIWrapper.LsaGetDomainName(m_lsaInstance);
        }

        internal string GetClientName()
        {
            return CommonSSPIWrapper.LsaGetClientName(m_lsaInstance);
        }

        //......................................................................
        public void Dispose()
        //......................................................................
        {
            // The handle is not cleared after closing, so calling Dispose a second time closes it
            // again.
            if (m_lsaInstance != null)
            {
                CommonSSPIWrapper.LsaClose(m_lsaInstance);
            }
        }
    }
}
