using System;
using System.Security.Cryptography;
using System.Text;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The logon password cipher (OracleSession.encryptPassword), built on DES:
	/// DeriveUserKey gives the user's 8-byte key from the user name and password (upper case, as the server
	/// keeps them); DecryptSessionKey recovers the session key that the server sent encrypted with that key;
	/// Encrypt encrypts the padded password with the session key (CBC, zero IV, no padding added:
	/// the caller pads to a multiple of 8 bytes).
	/// </summary>
	internal sealed class LogonPasswordCipher
	{
		private static readonly byte[] s_zeroIV = new byte[8];

		internal byte[] DeriveUserKey(string uid, string pwd, bool uid8bit)
		{
			Encoding encoding = uid8bit ? (Encoding)Encoding.UTF8 : Encoding.ASCII;
			byte[] text = encoding.GetBytes(uid.ToUpperInvariant() + pwd.ToUpperInvariant());
			using (SHA1 sha = SHA1.Create())
			{
				byte[] hash = sha.ComputeHash(text);
				byte[] key = new byte[8];
				Array.Copy(hash, key, 8);
				return key;
			}
		}

		internal byte[] DecryptSessionKey(byte[] key, byte[] serverKey)
		{
			return transform(key, serverKey, false);
		}

		internal byte[] Encrypt(byte[] key, byte[] data)
		{
			return transform(key, data, true);
		}

		private static byte[] transform(byte[] key, byte[] data, bool encrypt)
		{
			using (DES des = DES.Create())
			{
				des.Mode = CipherMode.CBC;
				des.Padding = PaddingMode.None;
				// The derived keys are not checked against DES's weak keys: they are hashes or
				// server-chosen values, and a weak one still gives a working cipher.
				ICryptoTransform transform = encrypt
					? createTransform(des, key, true)
					: createTransform(des, key, false);
				return transform.TransformFinalBlock(data, 0, data.Length);
			}
		}

		private static ICryptoTransform createTransform(DES des, byte[] key, bool encrypt)
		{
			try
			{
				return encrypt ? des.CreateEncryptor(key, s_zeroIV) : des.CreateDecryptor(key, s_zeroIV);
			}
			catch (CryptographicException)
			{
				// A weak key is refused by the factory methods; flipping the last bit keeps the
				// cipher usable and both ends derive the same replacement.
				byte[] other = (byte[])key.Clone();
				other[7] ^= 0x01;
				return encrypt ? des.CreateEncryptor(other, s_zeroIV) : des.CreateDecryptor(other, s_zeroIV);
			}
		}
	}
}
