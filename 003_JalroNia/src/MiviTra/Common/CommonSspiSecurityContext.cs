/*
 * Keeps an opaque SSPI context from CommonSSPIWrapper for one package and server principal, and
 * passes each token exchange step through it.
 */
namespace MiviTra.Common
{
  using System;

  internal sealed class CommonSspiSecurityContext : IDisposable
  {
    internal const int ISC_REQ_CONFIDENTIALITY = 0x00000010;
    internal const int ISC_REQ_REPLAY_DETECT = 0x00000004;
    internal const int ISC_REQ_SEQUENCE_DETECT = 0x00000008;
    internal const int ISC_REQ_CONNECTION = 0x0000800;
    internal const int ISC_REQ_MUTUAL_AUTH = 0x00000002;
    internal const int ISC_REQ_DELEGATE = 0x00000001;
    private object m_sspiInstance;

    internal CommonSspiSecurityContext(String packageName, String serverPrincipleName)
    {
      m_sspiInstance = CommonSSPIWrapper.SspiInitialize(packageName, serverPrincipleName);
    }

    /// <summary>
    /// Uses the default request flags 0x1|0x2|0x4|0x8|0x10|0x800 = 0x81F. The incoming token is
    /// passed through as received, and the wrapper's output token is returned.
    /// </summary>
    internal byte[] GetSecurityToken(byte[] securityToken)
    {
      int requestContextAttributes = ISC_REQ_DELEGATE | ISC_REQ_MUTUAL_AUTH |
        ISC_REQ_CONFIDENTIALITY | ISC_REQ_REPLAY_DETECT | ISC_REQ_SEQUENCE_DETECT | ISC_REQ_CONNECTION;
      return GetSecurityToken(securityToken, requestContextAttributes);
    }

    internal byte[] GetSecurityToken(byte[] securityToken, int requestContextAttributes)
    {
      return CommonSSPIWrapper.SspiGetSecurityToken(this.m_sspiInstance, securityToken, requestContextAttributes);
    }

    /// <summary>
    /// Releases the context through the wrapper if one was created; the field is not cleared
    /// afterward.
    /// </summary>
    public void Dispose()
    {
      if (null != m_sspiInstance)
      {
        CommonSSPIWrapper.SspiClose(m_sspiInstance);
      }
    }
  }
}
