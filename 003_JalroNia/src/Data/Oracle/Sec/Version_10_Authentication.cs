/*
 * Login helper wrapper: getSessionKey derives a key from user, password and the constructor flag,
 * then decrypts encryptedKey with it; getEPasswd encrypts data with a given key.
 */
namespace JalroNia.Oracle.Sec;

public sealed class Version_10_Authentication
{
    private Version_10_AuthenticationHelper _helper;
    private bool _flag;

    public Version_10_Authentication (bool flag)
    {
        _flag = flag;
        _helper = new Version_10_AuthenticationHelper ();
    }

    public byte[] getSessionKey (string user, string password, byte[] encryptedKey)
    {
        return Version_10_AuthenticationHelper.DecryptSessionKey (_helper.DeriveKey (user, password, _flag), encryptedKey);
    }

    public byte[] getEPasswd (byte[] key, byte[] data)
    {
        return Version_10_AuthenticationHelper.EncryptPassword (key, data);
    }
}
