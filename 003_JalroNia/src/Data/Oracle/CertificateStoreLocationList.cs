/*
 * Hands the framework's X509 StoreLocation enum type to the enum-name converter base.
 */
using System.Security.Cryptography.X509Certificates;
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal sealed class CertificateStoreLocationList : EnumNameTypeConverter
    {
        public CertificateStoreLocationList() : base(typeof(StoreLocation))
        {
        }
    }
}
