/*
 * Binds the shared enum converter base to the OracleEncryptionMethod enum.
 */
namespace JalroNia.Oracle {
  internal sealed class OracleEncryptionMethodConverter : MiviTra.Common.CommonEnumConverter {
    public
      OracleEncryptionMethodConverter() : base(typeof(OracleEncryptionMethod)) {
    }
  }
}
