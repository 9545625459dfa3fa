/*
 * Binds the shared enum converter base to the OracleCommitBehavior enum.
 */
namespace JalroNia.Oracle {
  internal sealed class OracleCommitBehaviorConverter : MiviTra.Common.CommonEnumConverter {
    public
      OracleCommitBehaviorConverter() : base(typeof(OracleCommitBehavior)) {
    }
  }
}
