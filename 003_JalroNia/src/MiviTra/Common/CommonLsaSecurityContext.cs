/*
 * Holds an opaque LSA handle from CommonSSPIWrapper for one service principal and forwards ticket,
 * session-key, domain and client-name queries to it, closing the handle on Dispose.
 */
namespace MiviTra.Common
{
  using System;

  internal sealed class CommonLsaSecurityContext : IDisposable
  {
    private object m_lsaInstance;

    internal CommonLsaSecurityContext(String servicePrincipalName)
    {
      m_lsaInstance = CommonSSPIWrapper.LsaInitialize(servicePrincipalName);
    }

    internal byte[] GetKerberosTicket(int requestFlags)
    {
      return CommonSSPIWrapper.LsaGetKerberosTicket(this.m_lsaInstance, requestFlags);
    }

    internal byte[] GetSessionKey()
    {
      return CommonSSPIWrapper.LsaGetSessionKey(m_lsaInstance);
    }

    internal String GetDomainName()
    {
      return CommonSSPIWrapper.LsaGetDomainName(m_lsaInstance);
    }

    internal String GetClientName()
    {
      return CommonSSPIWrapper.LsaGetClientName(m_lsaInstance);
    }

    /// <summary>
    /// The field is not cleared after closing.
    /// </summary>
    public void Dispose()
    {
      if (null != m_lsaInstance)
      {
        CommonSSPIWrapper.LsaClose(m_lsaInstance);
      }
    }
  }
}
