/*
 * Encryption levels 0 to 2; NoEncryption is 0, and so the default.
 */
namespace JalroNia.DB2
{
	internal enum EncryptionLevel
	{
		NoEncryption = 0,
		DBEncryption = 1,
		SSL          = 2,
	}
}
