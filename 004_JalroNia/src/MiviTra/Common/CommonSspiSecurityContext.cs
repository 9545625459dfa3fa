using System;

namespace MiviTra.Common
{
    /// <summary>
    /// This class provides Encapsulates the management of the data elements necessary to GSSAPI SSPI as a security mechanism.  This class is a managed wrapper for native SSPI functions.
    /// </summary>
    internal sealed class CommonSspiSecurityContext : IDisposable
    {
        internal const int ISC_REQ_CONFIDENTIALITY       = 0x00000010;
        internal const int ISC_REQ_REPLAY_DETECT         = 0x00000004;
        internal const int ISC_REQ_SEQUENCE_DETECT       = 0x00000008;
        internal const int ISC_REQ_CONNECTION            = 0x00000800;
        internal const int ISC_REQ_MUTUAL_AUTH           = 0x00000002;
        internal const int ISC_REQ_DELEGATE              = 0x00000001;

        private object              m_sspiInstance;

        internal CommonSspiSecurityContext(string packageName, string serverPrincipleName)
        {
            m_sspiInstance = CommonSSPIWrapper.SspiInitialize(packageName, serverPrincipleName);
        }

        /// <summary>
        /// Given an input security token, SSPI returns an output security token to send to the server.  This function can be called iteratively since the call may require multiple steps to authenticate.
        /// </summary>
        /// <param name="securityToken">A token input by the server to be validated, or null.</param>
        /// <returns>Security token to return to server.</returns>
        internal byte[] GetSecurityToken(byte[] securityToken)
        {
            // Asks for confidentiality, replay and sequence detection, connection-style context,
            // mutual authentication and credential delegation all at once.
            int     requestContextAttributes = ISC_REQ_CONFIDENTIALITY | ISC_REQ_REPLAY_DETECT | ISC_REQ_SEQUENCE_DETECT | ISC_REQ_CONNECTION | ISC_REQ_MUTUAL_AUTH | ISC_REQ_DELEGATE;
            return GetSecurityToken(securityToken, requestContextAttributes);
        }

        /// <summary>
        /// Each call continues the same handshake context, so server tokens must be passed in the
        /// order they arrive.
        /// </summary>
        internal byte[] GetSecurityToken(byte[] securityToken, int requestContextAttributes)
        {
            return CommonSSPIWrapper.SspiGetSecurityToken(m_sspiInstance, securityToken, requestContextAttributes);
        }

        //......................................................................
        public void Dispose()
        //......................................................................
        {
            // The handle is not cleared after closing, so calling Dispose a second time closes it
            // again.
            if (m_sspiInstance != null)
            {
                CommonSSPIWrapper.SspiClose(m_sspiInstance);
            }
        }
    }
}
