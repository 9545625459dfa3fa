/*
 * Binds the shared enum converter base to the framework's X509 certificate StoreLocation enum
 * type.
 */
using System.Security.Cryptography.X509Certificates;

namespace JalroNia.Oracle
{
  internal sealed class OracleCertificateStoreLocationConverter : MiviTra.Common.CommonEnumConverter
  {
    // ***** Constructors *****

    public OracleCertificateStoreLocationConverter() : base(typeof(StoreLocation)) {}
  }
}
