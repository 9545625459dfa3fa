// Stand-in for an Oracle server: the server's half of the provider's logon cipher. The user's
// key is the first 8 bytes of SHA-1 over the upper-case user name and password; the session key
// goes to the client DES-encrypted with it (AUTH_SESSKEY, hex); the client answers with the
// password, zero-padded to 8-byte blocks and DES-encrypted with the session key, as hex digits
// followed by one digit giving the pad length.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Stubs.Oracle
{
	static class LogonCipher
	{
		static readonly byte[] ZeroIV = new byte[8];

		public static byte[] UserKey(string user, string password)
		{
			using (SHA1 sha = SHA1.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.ASCII.GetBytes(user.ToUpperInvariant() + password.ToUpperInvariant()));
				byte[] key = new byte[8];
				Array.Copy(hash, key, 8);
				return key;
			}
		}

		public static byte[] NewSessionKey()
		{
			byte[] key = new byte[8];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(key);
			return key;
		}

		public static byte[] Encrypt(byte[] key, byte[] data)
		{
			return Transform(key, data, true);
		}

		// The password the client sent, or null when the text is not in the expected form.
		public static string DecryptPassword(byte[] sessionKey, string hex)
		{
			if (hex == null || hex.Length < 17 || (hex.Length - 1) % 16 != 0)
				return null;
			byte[] encrypted = new byte[(hex.Length - 1) / 2];
			for (int i = 0; i < encrypted.Length; i++)
				encrypted[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			int pad = int.Parse(hex.Substring(hex.Length - 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			byte[] plain = Transform(sessionKey, encrypted, false);
			if (pad > plain.Length)
				return null;
			return Encoding.ASCII.GetString(plain, 0, plain.Length - pad);
		}

		public static string Hex(byte[] bytes)
		{
			var sb = new StringBuilder();
			foreach (byte b in bytes)
				sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		static byte[] Transform(byte[] key, byte[] data, bool encrypt)
		{
			using (DES des = DES.Create())
			{
				des.Mode = CipherMode.CBC;
				des.Padding = PaddingMode.None;
				ICryptoTransform transform;
				try
				{
					transform = encrypt ? des.CreateEncryptor(key, ZeroIV) : des.CreateDecryptor(key, ZeroIV);
				}
				catch (CryptographicException)
				{
					// A weak key is refused; both ends then use it with its last bit flipped.
					byte[] other = (byte[])key.Clone();
					other[7] ^= 0x01;
					transform = encrypt ? des.CreateEncryptor(other, ZeroIV) : des.CreateDecryptor(other, ZeroIV);
				}
				return transform.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
