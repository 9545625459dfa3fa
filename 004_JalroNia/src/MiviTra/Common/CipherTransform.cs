/*
 * Holds a key handle that NativeCrypto.CreateKey builds from the two constructor strings. It runs
 * byte arrays through NativeCrypto.Transform with that handle and a flag mask. Dispose hands the
 * handle to NativeCrypto.DestroyKey when it is set.
 */
namespace MiviTra.Common
{
    using System;

    internal sealed class CipherTransform : IDisposable
    {
        internal const int BlockSize = 16;
        internal const int FlagFour = 4;
        internal const int FlagEight = 8;
        internal const int FlagLarge = 2048;
        internal const int FlagTwo = 2;
        internal const int FlagOne = 1;

        private object Native;

        internal CipherTransform(string password, string pwdInterf)
        {
            Native = NativeCrypto.CreateKey(password, pwdInterf);
        }

        internal byte[] Encrypt(byte[] data)
        {
            // Fixed mask used by the one-argument overload; to use another mask, call the
            // two-argument overload.
            int flags = 2079;
            return Encrypt(data, flags);
        }

        internal byte[] Encrypt(byte[] data, int flags)
        {
            return NativeCrypto.Transform(Native, data, flags);
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (Native != null)
            {
                NativeCrypto.DestroyKey(Native);
            }
        }

        #endregion
    }
}
