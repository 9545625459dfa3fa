namespace JalroNia.Oracle
{
	/// <summary>
	/// How the connection's traffic is encrypted.
	/// </summary>
	public enum OracleEncryptionMethod
	{
		NoEncryption = 0
	}
}
