namespace JalroNia.Oracle {
  //Converts string to OracleServerType enum
  internal sealed class OracleServerTypeConverter : MiviTra.Common.CommonStringConverter {
    /// <summary>
    /// The empty string must stay first as the unspecified choice, alongside Shared and Dedicated.
    /// </summary>
    public OracleServerTypeConverter() : base(new string[]{
      "", //This is the unspecified option
      "Shared", 
      "Dedicated"
    }) {
    } //OracleServerTypeConverter
  } //OracleServerTypeConverter
} //JalroNia.Oracle
