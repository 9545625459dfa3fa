/*
 * Gives the shared string converter base exactly two accepted values, the strings "1" and "2".
 */
namespace JalroNia.Oracle {
  internal sealed class OracleWireProtocolModeConverter : MiviTra.Common.CommonStringConverter {
    public OracleWireProtocolModeConverter() : base(new string[]{
      "1",
      "2",
    }) {
    } //OracleWireProtocolModeConverter
  } //OracleWireProtocolModeConverter
} //JalroNia.Oracle
