namespace Sybase.Client
{
	/// <summary>
	/// Types of encryption methods
	/// </summary>
	internal enum SybaseEncryptionMethod
	{
		/// <summary>
		/// No encryption.
		/// </summary>
		NoEncryption = 0,

		/// <summary>
		/// Secure Socket Layer.
		/// </summary>
		SSL
	}
}
