namespace Sybase.Client
{
	/// <summary>
	/// Types of authentication methods
	/// </summary>
	internal enum SybaseAuthenticationMethod
	{
		/// <summary>
		/// Kerberos authentication.
		/// </summary>
		Kerberos = 0,

		/// <summary>
		/// Cleartext user id and password.
		/// </summary>
		UserIDPassword,

		/// <summary>
		/// Obfuscated user id and password.
		/// </summary>
		EncryptedPassword,
	}
}
