/*
 * Holds an opaque native session created from one string argument and exposes read methods. Each
 * read method passes the session to a single native call and returns its result as bytes, text, a
 * number or an array of longs. Dispose closes the session when one was created. Unlike GssContext,
 * no exception is caught or mapped here, so native failures reach callers as thrown.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Resources;
using JalroNia.Common;

namespace MiviTra.Common
{
    sealed internal class NativeHandle : IDisposable
    {
        object _session;

        internal NativeHandle(string udp)
        {
            _session = NativeCrypto.sx_session_create(udp);
        }

        /// <summary>
        /// The length hint goes to the native call together with the session.
        /// </summary>
        internal byte[] ReadChunk(int spnegoLengthHint)
        {
            return NativeCrypto.sx_session_create(_session, spnegoLengthHint);
        }

        internal byte[] ReadBlob()
        {
            return NativeCrypto.sx_session_spnego_hint(_session);
        }

        internal string ReadText()
        {
            return NativeCrypto.sx_session_target_name(_session);
        }

        internal string ReadName()
        {
            return NativeCrypto.sx_session_effective_server_principal_name(_session);
        }

        internal byte[] ReadToken()
        {
            return NativeCrypto.sx_session_channel_bindings_hash(_session);
        }

        internal byte[] ReadPayload()
        {
            return NativeCrypto.sx_session_key(_session);
        }

        internal int ReadCount()
        {
            return NativeCrypto.sx_session_granted_flags(_session);
        }

        internal long[] ReadIds()
        {
            return NativeCrypto.sx_session_times(_session);
        }

        public void Dispose()
        {
            if (_session != null)
            {
                NativeCrypto.sx_session_close(_session);
            }
        }
    }
}
