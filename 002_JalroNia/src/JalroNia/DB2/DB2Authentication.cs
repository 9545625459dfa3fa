 /* ADO.NET DB2Interface Source File, $Revision: 1.2 $ */
namespace JalroNia.DB2
{
    /// <summary>
    /// String constants for the authentication method names; the converter below lists four of
    /// them, and Client is not among its choices.
    /// </summary>
    internal class DB2AuthenticationMethodValues
    {
        internal const string Kerberos		    = "Kerberos";
        internal const string EncryptedUIDPassword = "EncryptedUIDPassword";
        internal const string EncryptedPassword	= "EncryptedPassword";
        internal const string ClearText		    = "ClearText";
        internal const string Client		    = "Client";
    }
    
    //////////////////////////////////////////////////////////////////////
    //
    // PACKAGE: JalroNia.DB2 (jalronia.db2.jar)
    //
	// Converter for DB2Connection.AuthenticationMethod property.
    internal sealed class DB2AuthenticationMethodConverter : MiviTra.Common.CommonStringConverter
    {
		/// <summary>
		/// Hands the base string converter a fixed array of four names, in alphabetical order:
		/// ClearText, EncryptedPassword, EncryptedUIDPassword and Kerberos.
		/// </summary>
		internal DB2AuthenticationMethodConverter()
			: base (new string[] {"ClearText", "EncryptedPassword", "EncryptedUIDPassword", "Kerberos"})
		{
		}
    }
}
