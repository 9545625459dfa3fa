 /* ADO.NET DB2Interface Source File, $Revision: 1.2 $ */
namespace JalroNia.DB2
{
    /// <summary>
    /// String names for the two encryption method choices.
    /// </summary>
    internal class DB2EncryptionMethodValues
    {
        internal const string NoEncryption		    = "NoEncryption";
        internal const string DBEncryption	        = "DBEncryption";
    }

    //////////////////////////////////////////////////////////////////////
    //
    // PACKAGE: JalroNia.DB2 (jalronia.db2.jar)
    //
	// Converter for DB2Connection.EncryptionMethod property.
    internal sealed class DB2EncryptionMethodConverter : MiviTra.Common.CommonEnumConverter
    {
		/// <summary>
		/// Hands the base enum converter the DB2EncryptionMethod type, where the authentication and
		/// isolation-level converters pass a fixed string array.
		/// </summary>
		internal DB2EncryptionMethodConverter()
			: base (typeof(DB2EncryptionMethod))
		{
		}
    }
}
