/*
 * Binds the shared enum converter base to the OracleBatchUpdateBehavior enum.
 */
namespace JalroNia.Oracle {
  internal sealed class OracleBatchUpdateBehaviorConverter : MiviTra.Common.CommonEnumConverter {
    public OracleBatchUpdateBehaviorConverter() : base(typeof(OracleBatchUpdateBehavior)) {
    }
  }
}
